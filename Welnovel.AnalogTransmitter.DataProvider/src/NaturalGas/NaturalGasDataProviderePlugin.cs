/*
 * Registers the natural gas data provider under a fixed id and a localized name; each GetProvider
 * call creates a new NaturalGasDataProvider.
 */
using Welnovel.AnalogTransmitter.DataProvider.Properties;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.AnalogTransmitter.DataProvider.NaturalGas
{
    public class NaturalGasDataProviderePlugin : ITransmitterDataProviderPlugin
    {
        private const string ID = "NaturalGasDataProvider";

        public string Id { get { return ID; } }
        public string Name { get { return PluginName; } }

        private static string PluginName = Resources.NaturalGas;

        public ITransmitterDataProvider GetProvider()
        {
            return new NaturalGasDataProvider();
        }
    }
}
