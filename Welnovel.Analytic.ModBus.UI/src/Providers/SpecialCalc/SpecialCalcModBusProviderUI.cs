/*
 * Serves both as the provider UI plugin with id SpecialCalcModBusProvider and as the settings
 * editor that plugin produces. ProvidersUiPluginManager creates one instance to act as the plugin.
 * GetControl then builds a separate instance whose Settings is bound to the provider's
 * SpecialCalcSettings and whose Param is bound to the whole DataContext. The file button edits
 * Settings.FilePath through an open-file dialog.
 */
using System.IO;
using System.Windows;
using System.Windows.Data;
using Welnovel.Analytic.ModBus.ModBusParams;
using Welnovel.Analytic.ModBus.ModBusParams.ProviderParam.Providers.SpecialCalc;
using Welnovel.ModBus.Slave;
using Microsoft.Win32;

namespace Welnovel.Analytic.ModBus.UI.UserControls.Providers.SpecialCalc
{
    /// <summary>
    /// Interaction logic for SpecialCalcModBusProviderUI.xaml
    /// </summary>
    public partial class SpecialCalcModBusProviderUI : IProviderUiPlugin
    {
        public static readonly DependencyProperty SettingsProperty = DependencyProperty.Register("Settings",
            typeof (SpecialCalcModBusProviderSettings), typeof (SpecialCalcModBusProviderUI),
            new PropertyMetadata(default(SpecialCalcModBusProviderSettings)));

        public static readonly DependencyProperty ParamProperty = DependencyProperty.Register(
            "Param", typeof (ModBusParam), typeof (SpecialCalcModBusProviderUI), new PropertyMetadata(default(ModBusParam)));


        #region Constructors

        public SpecialCalcModBusProviderUI()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        public SpecialCalcModBusProviderSettings Settings
        {
            get { return (SpecialCalcModBusProviderSettings) GetValue(SettingsProperty); }
            set { SetValue(SettingsProperty, value); }
        }

        public ModBusParam Param
        {
            get { return (ModBusParam) GetValue(ParamProperty); }
            set { SetValue(ParamProperty, value); }
        }

        #endregion

        #region Methods

        private void FileSelectionButtonClick(object sender, RoutedEventArgs e)
        {
            // Without bound settings there is nowhere to store the chosen path, so the button does
            // nothing.
            if (Settings == null)
            {
                return;
            }

            var dig = new OpenFileDialog()
            {
                InitialDirectory = string.IsNullOrEmpty(Settings.FilePath) ? null : Path.GetDirectoryName(Settings.FilePath),
                FileName = Settings.FilePath
            };

            // ShowDialog returns false on cancel, which leaves FilePath untouched.
            if ((bool)dig.ShowDialog())
            {
                Settings.FilePath = dig.FileName;
            }
        }

        #endregion

        #region Implementation of IProviderUiPlugin

        public string id
        {
            // This must equal the provider id that the combo box selects, or GetPlugin will not
            // find this plugin.
            get { return "SpecialCalcModBusProvider"; }
        }

        public FrameworkElement GetControl()
        {
            var ul = new SpecialCalcModBusProviderUI();

            ul.SetBinding(SettingsProperty, new Binding("Provider.SpecialCalcSettings"));
            ul.SetBinding(ParamProperty, new Binding());

            return ul;
        }

        #endregion
    }
}
