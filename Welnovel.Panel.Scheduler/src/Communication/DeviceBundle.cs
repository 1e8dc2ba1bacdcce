/*
 * Groups a peripheral device with the plugin that produced it and an identifier, all set once in
 * the constructor and read-only outside it.
 */
using Welnovel.Panel.Peripheral.Common;

namespace Welnovel.Panel.Scheduler.Communication
{
    public class DeviceBundle
    {
        public DeviceBundle(IPeripheralDevice device, IPeripheralPlugin plugin, string id)
        {
            Device = device;
            Plugin = plugin;
            Id = id;
        }

        public IPeripheralPlugin Plugin { get; private set; }
        public IPeripheralDevice Device { get; private set; }
        public string Id { get; private set; }
    }
}
