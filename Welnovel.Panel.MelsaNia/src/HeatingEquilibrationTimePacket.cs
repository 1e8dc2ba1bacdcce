/*
 * Sends or receives one heater's equilibration time as a 32-bit value. The heater byte comes
 * first, then three skipped bytes, the time and four more skipped bytes, twelve in all. The Heater
 * property comes from HeaterPacketBase, and GetNewInstance gives that base a fresh object of this
 * type.
 */
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia
{
    internal class HeatingEquilibrationTimePacket : HeaterPacketBase
    {
        private uint _equilibrationTime;
        public string EquilibrationTimePropertyName = "EquilibrationTime";

        protected override byte M
        {
            get { return 0x72; }
        }

        protected override byte P
        {
            get { return 0x01; }
        }

        protected override byte C
        {
            get { return 0x23; }
        }

        public override void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => (byte)Heater, b => Heater = (Heaters)b);
            wrapper.Skip(3);
            // The time is copied unscaled, unlike the temperatures in the other heater packets,
            // which are multiplied by 1000.
            wrapper.AsUInt32(() => EquilibrationTime, u => EquilibrationTime = u);
            wrapper.Skip(4);

            if (wrapper is ReaderWrapper)
                RaiseUpdated();
        }

        public uint EquilibrationTime
        {
            get { return _equilibrationTime; }
            set
            {
                SetProperty(ref _equilibrationTime, value, EquilibrationTimePropertyName);
            }
        }

        protected override HeaterPacketBase GetNewInstance()
        {
            return new HeatingEquilibrationTimePacket();
        }
    }
}
