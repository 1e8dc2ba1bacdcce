/*
 * Settings page for the natural gas provider, registered under the id NaturalGasModBusProvider.
 * GetControl builds a fresh instance bound to the host's DataContext: Settings comes from its
 * Provider.NaturalGasSettings, and Param comes from the context object itself. The file button
 * edits Settings.FilePath through an open-file dialog.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic.ModBus.ModBusParams.ProviderParam.Providers.NaturalGas;
using System.IO;
using Microsoft.Win32;
using System.Windows.Data;
using Welnovel.Analytic.ModBus.UI.UserControls.Providers;
using Welnovel.ModBus.Slave;

namespace Welnovel.Analytic.ModBus.UI.UserControls.Providers.NaturalGas
{
    /// <summary>
    /// NaturalGasModBusProviderUI.xaml 的交互逻辑
    /// </summary>
    public partial class NaturalGasModBusProviderUI : UserControl, IProviderUiPlugin
    {
        public static readonly DependencyProperty SettingsProperty = DependencyProperty.Register(nameof(Settings), typeof(NaturalGasModBusProviderSettings), typeof(NaturalGasModBusProviderUI), new PropertyMetadata(null));
        public static readonly DependencyProperty ParamProperty = DependencyProperty.Register(nameof(Param), typeof(ModBusParam), typeof(NaturalGasModBusProviderUI), new PropertyMetadata(null));

        public NaturalGasModBusProviderSettings Settings
        {
            get
            {
                return (NaturalGasModBusProviderSettings)GetValue(SettingsProperty);
            }
            set
            {
                SetValue(SettingsProperty, value);
            }
        }

        public ModBusParam Param
        {
            get
            {
                return (ModBusParam)GetValue(ParamProperty);
            }
            set
            {
                SetValue(ParamProperty, value);
            }
        }

        public NaturalGasModBusProviderUI()
        {
            InitializeComponent();
        }

        public string id
        {
            get
            {
                return "NaturalGasModBusProvider";
            }
        }
        /// <summary>
        /// Returns a new control on each call rather than this instance, so every host gets its own
        /// bindings.
        /// </summary>
        public FrameworkElement GetControl()
        {
            NaturalGasModBusProviderUI self = new NaturalGasModBusProviderUI();
            self.SetBinding(NaturalGasModBusProviderUI.SettingsProperty, new Binding("Provider.NaturalGasSettings"));
            // An empty Binding targets the DataContext itself, so the context object has to be a
            // ModBusParam for Param to be set.
            self.SetBinding(NaturalGasModBusProviderUI.ParamProperty, new Binding());
            return self;
        }

        private void FileSelectionButtonClick(object sender, RoutedEventArgs e)
        {
            // Without bound settings there is no path to seed the dialog from and nowhere to write
            // the chosen path.
            if (Settings == null)
            {
                return;
            }

            // The dialog reopens at the current file. For C:\data\gas.csv it starts in C:\data.
            // With no path set, InitialDirectory stays null and the dialog uses its default
            // folder.
            OpenFileDialog dialog = new OpenFileDialog()
            {
                InitialDirectory = string.IsNullOrEmpty(Settings.FilePath) ? null : Path.GetDirectoryName(Settings.FilePath),
                FileName = Settings.FilePath
            };

            // ShowDialog returns a nullable bool that is true only when a file is confirmed.
            // Cancelling leaves FilePath unchanged.
            if (dialog.ShowDialog().Value)
            {
                Settings.FilePath = dialog.FileName;
            }
        }
    }
}
