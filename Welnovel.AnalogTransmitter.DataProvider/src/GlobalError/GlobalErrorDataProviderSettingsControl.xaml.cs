namespace Welnovel.AnalogTransmitter.DataProvider.GlobalError
{
    /// <summary>
    /// Interaction logic for GlobalErrorDataProviderSettingsControl.xaml
    /// </summary>
    public partial class GlobalErrorDataProviderSettingsControl
    {
        /// <summary>
        /// creates new instance of GlobalErrorDataProviderSettingsControl
        /// </summary>
        public GlobalErrorDataProviderSettingsControl()
        {
            // DataContext comes from the provider's Presenter binding, not from here.
            InitializeComponent();
        }
    }
}
