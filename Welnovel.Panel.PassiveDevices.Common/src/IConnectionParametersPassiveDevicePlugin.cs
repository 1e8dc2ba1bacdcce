/*
 * Describes a passive-device plugin that also exposes fixed connection parameters through
 * ChannelSettings.
 */
using Welnovel.Panel.Common;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.PassiveDevices.Common
{
    public interface IConnectionParametersPassiveDevicePlugin : IPassiveDevicePlugin, IPluginMetadata
    {
        ConnectionParameters ChannelSettings { get; }
    }
}
