/*
 * Plugin contract that adds, to plugin info and metadata, a factory for a transmitter data
 * provider.
 */
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.AnalogTransmitter.DataProvider
{
    public interface ITransmitterDataProviderPlugin:IPluginInfo,IPluginMetadata
    {
        ITransmitterDataProvider GetProvider();
        
    }
}
