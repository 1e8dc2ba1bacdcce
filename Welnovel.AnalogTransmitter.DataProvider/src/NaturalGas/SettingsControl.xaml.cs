/*
 * Settings panel for the natural gas provider. Its Settings dependency property holds the settings
 * object the markup binds to. The file button opens a dialog in the folder of the current file and
 * writes the chosen path to Settings.FilePath, which changes the gas file GasManager shares among
 * all gas providers.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace Welnovel.AnalogTransmitter.DataProvider.NaturalGas
{
    public partial class SettingsControl : UserControl
    {
        // --- Dependency properties ---

        public static readonly DependencyProperty SettingsProperty =
            DependencyProperty.Register("Settings", typeof(NaturalGasDataProviderSettings), typeof(SettingsControl), new PropertyMetadata(null));

        public NaturalGasDataProviderSettings Settings
        {
            get { return (NaturalGasDataProviderSettings)GetValue(SettingsProperty); }
            set { SetValue(SettingsProperty, value); }
        }

        // --- Ctor ---

        public SettingsControl()
        {
            InitializeComponent();
        }

        // --- Event handlers ---

        private void FileSelectionButtonClick(object sender, RoutedEventArgs e)
        {
            // Without bound settings there is no file to show or update.
            if (Settings == null) return;

            OpenFileDialog dialog = new OpenFileDialog { InitialDirectory = System.IO.Path.GetDirectoryName(Settings.FilePath), FileName = Settings.FilePath };
            // A cancelled dialog returns false, so the current path is kept.
            if (dialog.ShowDialog().Value) Settings.FilePath = dialog.FileName;
        }
    }
}
