/*
 * Holds an eight-byte payload: three auxiliary heating bytes, a fourth byte B3 and a 32-bit D1,
 * each exposed as a property that goes through SetProperty. Serialize walks these fields in one
 * fixed order with getter and setter pairs, so the same sequence serves both encoding and
 * decoding. Only a ReaderWrapper pass ends with RaiseUpdated. The M, P and C overrides give this
 * packet its fixed bytes.
 */
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia
{
    internal class AuxHeatingPacket : PacketBase
    {
        public override void Serialize(Wrapper wrapper)
        {
            // Field order here is the wire order; moving or removing a line shifts every later
            // byte in both directions.
            wrapper.AsByte(() => AuxHeating1, b => AuxHeating1 = b);
            wrapper.AsByte(() => AuxHeating2, b => AuxHeating2 = b);
            wrapper.AsByte(() => AuxHeating3, b => AuxHeating3 = b);
            wrapper.AsByte(() => B3, b => B3 = b);
            wrapper.AsUInt32(() => D1, b => D1 = b);

            // Called only after a read, once all five fields hold decoded values; writing the
            // packet raises no update.
            if (wrapper is ReaderWrapper)
                RaiseUpdated();
        }

        private byte _auxHeating1;
        public string AuxHeating1PropertyName = "AuxHeating1";
        public byte AuxHeating1
        {
            get { return _auxHeating1; }
            set { SetProperty(ref _auxHeating1, value, AuxHeating1PropertyName); }
        }

        private byte _auxHeating2;
        public string AuxHeating2PropertyName = "AuxHeating2";
        public byte AuxHeating2
        {
            get { return _auxHeating2; }
            set { SetProperty(ref _auxHeating2, value, AuxHeating2PropertyName); }
        }

        private byte _auxHeating3;
        public string AuxHeating3PropertyName = "AuxHeating3";
        public byte AuxHeating3
        {
            get { return _auxHeating3; }
            set { SetProperty(ref _auxHeating3, value, AuxHeating3PropertyName); }
        }

        private byte _b3;
        public string B3PropertyName = "B3";
        public byte B3
        {
            get { return _b3; }
            set
            {
                SetProperty(ref _b3, value, B3PropertyName);
            }
        }

        private uint _d1;
        public string D1PropertyName = "D1";

        public uint D1
        {
            get { return _d1; }
            set
            {
                SetProperty(ref _d1, value, D1PropertyName);
            }
        }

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
            get { return 0x22; }
        }
    }
}
