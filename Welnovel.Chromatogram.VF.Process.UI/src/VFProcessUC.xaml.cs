/*
 * Shows a VFProcessSettings object for editing and lets the user choose its storage folder.
 * Replacing Settings raises PropertyChanged so bindings pick up the new object. The button handler
 * opens a Windows Forms folder dialog at the current StoreFolder and writes the chosen path back
 * only on OK.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using Welnovel.Chromatogram.Model;
using System.Windows.Forms;
namespace Welnovel.Chromatogram.VF.Process.UI
{
    /// <summary>
    /// VFProcessUC.xaml 的交互逻辑
    /// </summary>
    public partial class VFProcessUC : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        public VFProcessUC()
        {
            this.InitializeComponent();
        }

        private VFProcessSettings _settings;
        public VFProcessSettings Settings
        {
            get
            {
                return _settings;
            }
            set
            {
                _settings = value;
                // Changes to StoreFolder itself do not raise this event here.
                OnPropertyChanged("Settings");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // A local copy keeps the null check and the call on the same handler.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            folderBrowserDialog.SelectedPath = Settings.StoreFolder;
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Settings.StoreFolder = folderBrowserDialog.SelectedPath;
            }
        }
    }

}
