/*
 * Concrete master that keeps the base framing and parsing hooks unchanged and answers every
 * PacketFull query with true.
 */
using Welnovel.Panel.PassiveDevices.Common;

namespace Welnovel.Panel.PassiveDevices.Thermohygrometer.ModBus
{
    public class SimplyModBus : ModBusMaster
    {
        public SimplyModBus(IPassiveDeviceChannel connection, byte targetDeviceId)
            : base(connection, targetDeviceId)
        {
        }

        protected override bool PacketFull(object sender, byte[] data)
        {
            return true;
        }
    }
}
