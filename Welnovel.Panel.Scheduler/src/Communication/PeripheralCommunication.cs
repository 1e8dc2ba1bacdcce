/*
 * Pairs the channel and master passed to a plugin when it creates a device; setters are internal.
 */
using Welnovel.Panel.Peripheral.Common;

namespace Welnovel.Panel.Scheduler.Communication
{
    class PeripheralCommunication : IPeripheralCommunication
    {
        public IPeripheralChannel Channel { get; internal set; }
        public IPeripheralMaster Master { get; internal set; }
    }
}
