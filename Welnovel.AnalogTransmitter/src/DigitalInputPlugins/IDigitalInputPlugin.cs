/*
 * Plugin contract for digital inputs: an identifier plus a method returning its processor.
 */
using System.Windows.Controls;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.AnalogTransmitter.DigitalInputPlugins
{
    public interface IDigitalInputPlugin : IPluginInfo, IPluginMetadata
    {
        string Id { get; }
		IDigitalInputProcessor GetProcessor();
    }
}
