/*
 * Export options dialog whose WindowWidth and CountIons values are registered in UniversalStorage
 * under keys sharing one prefix, so they can be saved and restored. Confirming calls
 * UpdateStoreStartWith with that prefix and accepts the dialog.
 */
using System.Windows;
using System.Windows.Controls;
using static Welnovel.Analytic31.CommonClasses.Storage;
using System.ComponentModel;

namespace Welnovel.Analytic31.UserControls.Windows
{
    /// <summary>
    /// Логика взаимодействия для WindowExportPanelMode.xaml
    /// </summary>
    public partial class WindowExportPanelMode : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by both storage keys and by the update call on confirm; changing it changes the
        /// stored key names.
        /// </summary>
        private const string prefix = "exportModeToPanelTxt_";
        public WindowExportPanelMode()
        {
            InitializeComponent();

            Title = Properties.Resources.WindowExportPanelMode_WindowExportPanelMode_Параметры_экспорта;

            // The field initializers have already run, so the defaults passed here are 0.5 and 3.
            // The setter delegates unbox the stored object back to double and int.
            UniversalStorage.Register(prefix + "WindowWidth", 
                () => WindowWidth, 
                a => WindowWidth = (double)a,
                _windowWidth);

            UniversalStorage.Register(prefix + "CountIons",
                () => CountIons,
                a => CountIons = (int)a,
                _countIons);
        }

        private double _windowWidth = 0.5;
        public double WindowWidth
        {
            get { return _windowWidth; }
            set { _windowWidth = value;
            OnPropertyChanged("WindowWidth"); }
        }

        private int _countIons=3;
        public int CountIons 
        {
            get { return _countIons; }
            set { _countIons = value;
            OnPropertyChanged("CountIons"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            // Uses the same prefix as both registrations in the constructor, so the call is made
            // with the prefix that both stored keys begin with.
            UniversalStorage.UpdateStoreStartWith(prefix);
            // Setting DialogResult on a window shown with ShowDialog also closes it.
            DialogResult = true;
        }
    }
}
