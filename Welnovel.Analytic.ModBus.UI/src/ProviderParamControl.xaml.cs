/*
 * Edits a ModBusProviderParam. The combo box lists the static
 * ModBusProviderParam.AvailableProviders, and choosing one loads that provider's settings editor
 * into CcProvider, looked up by id in ProvidersUiPluginManager. The value control shows the
 * parameter's Value as text with three decimals.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Analytic.ModBus.ModBusParams.ProviderParam;
using Welnovel.ModBus.Slave;
using Welnovel.ModBus.Slave.UI.Interfaces;
using Welnovel.ModBus.Slave.UI.UserControls;

namespace Welnovel.Analytic.ModBus.UI.UserControls
{
    /// <summary>
    /// Interaction logic for ProviderParamControl.xaml
    /// </summary>
    public partial class ProviderParamControl : UserControl, IModBusParamControl
    {
        #region Constructors

        public ProviderParamControl()
        {
            InitializeComponent();
            CbProviders.ItemsSource = ModBusProviderParam.AvailableProviders;
        }

        /// <summary>
        /// The settings editor of the chosen provider (Providers.ProvidersUiPluginManager), bound
        /// to the parameter.
        /// </summary>
        private void ProviderSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var param = DataContext as ModBusProviderParam;
            // CcProvider is cleared when DataContext is not a ModBusProviderParam. It is also
            // cleared when no plugin has the selected id, since ?. then yields null.
            CcProvider.Content = param == null ? null : Providers.ProvidersUiPluginManager.GetPlugin(CbProviders.SelectedValue as string)?.GetControl();
        }

        #endregion

        #region Implementation of IModBusParamControl

        public System.Type ParamType
        {
            get { return typeof(ModBusProviderParam); }
        }

        public FrameworkElement GetSettingsControl()
        {
            return new ProviderParamControl
            {
            };
        }

        public FrameworkElement GetValaueControl()
        {
            var textBlock = new TextBlock();
            // No Source is set, so the binding reads Value from the TextBlock's DataContext
            // wherever it is placed; 2.71828 shows as 2.718.
            textBlock.SetBinding(TextBlock.TextProperty, new Binding("Value")
            {
                StringFormat = "F3"
            });
            return textBlock;
        }


        #endregion
    }
}
