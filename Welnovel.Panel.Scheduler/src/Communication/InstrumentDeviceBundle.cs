/*
 * Holds a plugin and its device as a mutable pair with no identifier.
 */
using Welnovel.Panel.Peripheral.Common;

namespace Welnovel.Panel.Scheduler.Communication
{
    internal class InstrumentDeviceBundle
    {
        public IPeripheralPlugin Plugin { get; set; }
        public IPeripheralDevice Device { get; set; }
    }
}
