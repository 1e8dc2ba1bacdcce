/*
 * Reports whether a heater is on. Serialize moves a HeatingIsOn byte and the heater byte, then
 * skips ten more for a twelve-byte body. It raises Updated after a read.
 */
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia
{
    internal class TemperatureProgramUpdatePacket : HeaterPacketBase
    {
        protected override byte M
        {
            get { return 0x72; }
        }

        protected override byte P
        {
            get { return 0x00; }
        }

        protected override byte C
        {
            get { return 0x20; }
        }

        public override void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => HeatingIsOn, b => HeatingIsOn = b);
            wrapper.AsByte(() => (byte)Heater, b => Heater = (Heaters)b);
            wrapper.Skip(10);
            if (wrapper is ReaderWrapper)
                RaiseUpdated();
        }

        /// <summary>
        /// SelectPacket in HeaterPacketBase uses this to parse incoming bytes and learn the heater
        /// without touching held packets.
        /// </summary>
        protected override HeaterPacketBase GetNewInstance()
        {
            return new TemperatureProgramUpdatePacket();
        }

        private byte _heatingIsOn;
        public string HeatingIsOnPropertyName = "HeatingIsOn";


        public byte HeatingIsOn
        {
            get { return _heatingIsOn; }
            set { SetProperty(ref _heatingIsOn, value, () => HeatingIsOn); }
        }
    }
}
