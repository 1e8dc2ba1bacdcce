/*
 * Carries a detector's auxiliary setup. Serialize moves an OnOffControl byte, three raw bytes and
 * two 32-bit values through the Wrapper, in that order, and raises Updated only after a read. The
 * P header byte is fixed per instance by the constructor.
 */
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia
{
    internal class DetectorAuxParameterSetupPacket : DetectorPacketBase
    {
        public string OnOffControlPropertyName = "OnOffControl";

        public string B1PropertyName = "B1";

        public string B2PropertyName = "B2";

        public string B3PropertyName = "B3";

        public string D1PropertyName = "D1";

        public string D2PropertyName = "D2";

        protected override byte C
        {
            get { return 0x23; }
        }

        public override void Serialize(Wrapper wrapper)
        {
            // The enum travels as its underlying byte. On read, the byte is cast straight to
            // OnOffControl, so a value with no named member is stored as is rather than rejected.
            wrapper.AsByte(() => (byte)OnOffControl, b => OnOffControl = (OnOffControl)b);
            wrapper.AsByte(() => B1, b => B1 = b);
            wrapper.AsByte(() => B2, b => B2 = b);
            wrapper.AsByte(() => B3, b => B3 = b);
            // The two 32-bit values follow the four single-byte fields, so the order of these
            // calls fixes the layout that any device reply must match.
            wrapper.AsUInt32(() => D1, u => D1 = u);
            wrapper.AsUInt32(() => D2, u => D2 = u);
            if (wrapper is ReaderWrapper)
                RaiseUpdated();
        }

        public DetectorAuxParameterSetupPacket(byte p)
            : base(p)
        {
        }

        private OnOffControl _onOffControl;

        public OnOffControl OnOffControl
        {
            get { return _onOffControl; }
            set { SetProperty(ref _onOffControl, value, () => OnOffControl); }
        }

        private byte _b1;

        public byte B1
        {
            get { return _b1; }
            set { SetProperty(ref _b1, value, () => B1); }
        }

        private byte _b2;

        public byte B2
        {
            get { return _b2; }
            set { SetProperty(ref _b2, value, () => B2); }
        }

        private byte _b3;

        public byte B3
        {
            get { return _b3; }
            set { SetProperty(ref _b3, value, () => B3); }
        }

        private uint _d1;

        public uint D1
        {
            get { return _d1; }
            set { SetProperty(ref _d1, value, () => D1); }
        }

        private uint _d2;

        public uint D2
        {
            get { return _d2; }
            set { SetProperty(ref _d2, value, () => D2); }
        }
    }
}
