/*
 * A plugin that names itself and creates a passive device per connection id.
 */
using Welnovel.Panel.Common;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.PassiveDevices.Common
{
    public interface IPassiveDevicePlugin : IPluginMetadata
    {
        string Name { get;}
        IPassiveDevice GetDevice(string connectionId);
    }
}
