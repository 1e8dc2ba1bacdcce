/*
 * Registers the chromatogram provider under a fixed id and display name.
 */
namespace Welnovel.AnalogTransmitter.DataProvider.Chromatogram
{
    public class ChromatogramDataProviderPlugin : ITransmitterDataProviderPlugin
    {
        private const string ID = "ChromatogramDataProvider";
        static string PluginName = "Хроматограмма. Концентрация";

        public string Id
        {
            get { return ID; }
        }

        public string Name
        {
            get { return PluginName; }
        }

        public ITransmitterDataProvider GetProvider()
        {
            // Each call makes a fresh instance, but all instances share the provider's static
            // caches and timers.
            return new ChromatogramDataProvider();
        }

    }


}
