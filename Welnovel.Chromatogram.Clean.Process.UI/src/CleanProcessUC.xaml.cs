/*
 * WPF user control that exposes a settings object for binding and lets the user choose a storage
 * folder. Assigning Settings raises PropertyChanged so bindings refresh, and the button opens a
 * folder browser at the current StoreFolder, writing the new path back only on OK.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Chromatogram.Clean.Process.UI;
using Microsoft.Win32;

namespace Welnovel.Chromatogram.Clean.Process.UI
{
    /// <summary>
    /// Interaction logic for CleanProcessUC.xaml
    /// </summary>
    public partial class CleanProcessUC : UserControl, INotifyPropertyChanged
    {
        private CleanProcessSettings _settings;

        /// <summary>
        /// Initializes a new instance of the <see cref="CleanProcessUC"/> class.
        /// </summary>
        public CleanProcessUC()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets Configuration for clean process
        /// </summary>
        public CleanProcessSettings Settings
        {
            get
            {
                return _settings;
            }
            set
            {
                _settings = value;
                // Raised on every assignment, even when the same object is assigned again.
                OnPropertyChanged("Settings");
            }
        }

        /// <summary>
        /// Event handler.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Copying to a local means the null check and the call use the same delegate even if a
            // handler is removed in between.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            // Settings must already be set here; the plugin's GetUserControl sets it when it
            // creates the control.
            dlg.SelectedPath = Settings.StoreFolder;
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Settings.StoreFolder = dlg.SelectedPath;
            }
        }
    }
}
