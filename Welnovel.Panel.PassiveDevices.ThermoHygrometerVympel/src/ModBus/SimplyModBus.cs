/*
 * Concrete master that keeps the base request and reply handling unchanged and answers true from
 * the packet-completeness hook for any data.
 */
using Welnovel.Panel.PassiveDevices.Common;

namespace Welnovel.Panel.PassiveDevices.ThermoHygrometerVympel.ModBus
{
    public class SimplyModBus : ModBusMaster
    {
        public SimplyModBus(IPassiveDeviceChannel connection, byte targetDeviceId)
            : base(connection,targetDeviceId)
        {
            
        }

        protected override bool PacketFull(object sender, byte[] data)
        {
            return true;
        }
    }
}
