namespace Welnovel.AnalogTransmitter.DataProvider.GlobalError
{
    /// <summary>
    /// Плагин провайдера сигнала общей авари
    /// </summary>
    public class GlobalErrorDataProviderPlugin : ITransmitterDataProviderPlugin
    {
        /// <summary>
        /// Идентификатор плагина
        /// </summary>
        public string Id
        {
            // Fixed identifier returned for this plugin kind.
            get { return "GlobalErrorDataProviderPlugin"; }
        }

        /// <summary>
        /// Название плагина
        /// </summary>
        public string Name
        {
            get { return "Сигнал общей аварии"; }
        }

        /// <summary>
        /// Провайдер сигнала общей аварии
        /// </summary>
        /// <returns></returns>
        public ITransmitterDataProvider GetProvider()
        {
            // Each call gives a new provider with default settings and its own subscription to the
            // bus registry.
            return new GlobalErrorDataProvider();
        }
    }
}
