/*
 * Holds a detector's parameter setup and moves it through a Wrapper in one fixed order: four
 * single-byte flags, two 16-bit values, then one 32-bit value. The same Serialize body serves both
 * reading and writing, and Updated is raised only after a read. The P byte comes from the
 * constructor.
 */
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia
{
    internal class DetectorParameterSetupPacket : DetectorPacketBase
    {
        /// <summary>
        /// A second copy of the constructor's p. The P override below returns it, which is the same
        /// byte DetectorPacketBase already returns for P.
        /// </summary>
        private readonly byte _p;

        public string IsFlameOnPropertyName = "IsFlameOn";

        public string TurnOnHighVoltagesPropertyName = "TurnOnHighVoltages";

        public string TurnOnOpticalFilterHeatingPropertyName = "TurnOnOpticalFilterHeating";

        public string B3PropertyName = "B3";

        public string CurrentPropertyName = "Current";

        public string W3PropertyName = "W3";

        public string D2PropertyName = "D2";

        protected override byte C
        {
            get { return 0x20; }
        }

        protected override byte P
        {
            get
            {
                return _p;
            }
        }

        public DetectorParameterSetupPacket(byte p)
            : base(p)
        {
            _p = p;
        }

        public override void Serialize(Wrapper wrapper)
        {
            // The three flags are plain bytes, not bools, so any value the device sends is kept
            // unchanged.
            wrapper.AsByte(() => IsFlameOn, b => IsFlameOn = b);
            wrapper.AsByte(() => TurnOnHighVoltages, b => TurnOnHighVoltages = b);
            wrapper.AsByte(() => TurnOnOpticalFilterHeating, b => TurnOnOpticalFilterHeating = b);
            wrapper.AsByte(() => B3, b => B3 = b);
            // Current and W3 are 16-bit on the wire, unlike the 32-bit fields of the other
            // detector setup packets. The body here is therefore four bytes, then two 16-bit
            // values, then D2.
            wrapper.AsUInt16(() => Current, u => Current = u);
            wrapper.AsUInt16(() => W3, u => W3 = u);
            wrapper.AsUInt32(() => D2, u => D2 = u);
            if (wrapper is ReaderWrapper)
                RaiseUpdated();
        }
        private byte _isFlameOn;

        public byte IsFlameOn
        {
            get { return _isFlameOn; }
            set { SetProperty(ref _isFlameOn, value, () => IsFlameOn); }
        }

        private byte _turnOnHighVoltages;

        public byte TurnOnHighVoltages
        {
            get { return _turnOnHighVoltages; }
            set { SetProperty(ref _turnOnHighVoltages, value, () => TurnOnHighVoltages); }
        }

        private byte _turnOnOpticalFilterHeating;

        public byte TurnOnOpticalFilterHeating
        {
            get { return _turnOnOpticalFilterHeating; }
            set { SetProperty(ref _turnOnOpticalFilterHeating, value, () => TurnOnOpticalFilterHeating); }
        }

        private byte _b3;

        public byte B3
        {
            get { return _b3; }
            set { SetProperty(ref _b3, value, () => B3); }
        }

        private ushort _current;

        public ushort Current
        {
            get { return _current; }
            set { SetProperty(ref _current, value, () => Current); }
        }

        private ushort _w3;

        public ushort W3
        {
            get { return _w3; }
            set { SetProperty(ref _w3, value, () => W3); }
        }

        private uint _d2;

        public uint D2
        {
            get { return _d2; }
            set { SetProperty(ref _d2, value, () => D2); }
        }
    }
}
