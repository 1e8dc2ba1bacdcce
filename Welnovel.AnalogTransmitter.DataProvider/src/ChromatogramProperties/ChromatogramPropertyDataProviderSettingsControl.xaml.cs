/*
 * Code-behind for the chromatogram property settings view. It holds the owning provider in a
 * Provider dependency property. When a property is picked in the data panel, it stores that
 * property's path as the provider's ValuePath and closes the PopSelect popup.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.AnalogTransmitter.DataProvider.ChromatogramProperties.DataPanelControl;
using Welnovel.AnalogTransmitter.DataProvider.ChromatogramProperties.Wrappers;

namespace Welnovel.AnalogTransmitter.DataProvider.ChromatogramProperties
{
    /// <summary>
    /// Interaction logic for ChromatogramPropertyDataProviderSettingsControl.xaml
    /// </summary>
    public partial class ChromatogramPropertyDataProviderSettingsControl : UserControl
    {
        public static readonly DependencyProperty ProviderProperty = DependencyProperty.Register(
        "Provider", typeof(ChromatogramPropertyDataProvider), typeof(ChromatogramPropertyDataProviderSettingsControl), new PropertyMetadata(default(ChromatogramPropertyDataProvider)));

        public ChromatogramPropertyDataProviderSettingsControl()
        {
            InitializeComponent();
        }

        public ChromatogramPropertyDataProvider Provider
        {
            get { return (ChromatogramPropertyDataProvider) GetValue(ProviderProperty); }
            set { SetValue(ProviderProperty, value); }
        }

        /// <summary>
        /// Provider must be non-null when the panel reports a selection. Writing ValuePath changes
        /// the settings object that the provider is listening to.
        /// </summary>
        private void SelectionChanged(DataPanel panel, PropertyWrapper propertyWrapper)
        {
            Provider.ProviderSettings.ValuePath = propertyWrapper.Path; 
            PopSelect.IsOpen = false;
        }
    }
}
