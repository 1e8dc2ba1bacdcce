/*
 * WPF settings panel for a SpecialCalcDataProvider, reached through the Provider dependency
 * property that the provider's Presenter sets to itself. Its button lets the user pick the report
 * file that the provider's settings point to.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.IO;


namespace Welnovel.AnalogTransmitter.DataProvider.SpecialCalc
{
    /// <summary>
    /// Логика взаимодействия для SpecialCalcSettingsControl.xaml
    /// </summary>
    public partial class SettingsControl : UserControl
    {
        public static readonly DependencyProperty ProviderProperty =
            DependencyProperty.Register("Provider", typeof(SpecialCalcDataProvider), typeof(SettingsControl), new PropertyMetadata(null));

        public SpecialCalcDataProvider Provider
        {
            get { return (SpecialCalcDataProvider)GetValue(ProviderProperty); }
            set { SetValue(ProviderProperty, value); }
        }



        public SettingsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens a file picker starting from the current report file; the chosen path is only
        /// stored when the dialog returns true.
        /// </summary>
        private void FileSelectionButtonClick(object sender, RoutedEventArgs e)
        {
            // Returns without opening a dialog when there are no settings to edit. Provider itself
            // must already be set, as the Presenter getter does.
            if (Provider.SpecialCalcSettings == null)
                return;
            var fd = new OpenFileDialog();
            // An empty path leaves the folder null, so the dialog picks its own start folder;
            // "C:\data\r.xml" starts in "C:\data".
            fd.InitialDirectory = string.IsNullOrEmpty(Provider.SpecialCalcSettings.FilePath) ? null : Path.GetDirectoryName(Provider.SpecialCalcSettings.FilePath);
            fd.FileName = Provider.SpecialCalcSettings.FilePath;
            var result = fd.ShowDialog();
            // Cancelling gives false, so the stored path stays unchanged.
            if (result.Value)
                Provider.SpecialCalcSettings.FilePath = fd.FileName;
        }
    }
}
