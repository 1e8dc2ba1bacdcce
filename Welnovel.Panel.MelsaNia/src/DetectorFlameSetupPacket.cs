/*
 * Holds a detector's flame settings and moves them through a Wrapper. The order is an AutoIgnition
 * byte, three raw bytes, IgnitionThreshold as a scaled 32-bit integer, and then D2. Updated is
 * raised only after a read.
 */
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia
{
    internal class DetectorFlameSetupPacket : DetectorPacketBase
    {
        public string AutoIgnitionPropertyName = "AutoIgnition";

        public string B1PropertyName = "B1";

        public string B2PropertyName = "B2";

        public string B3PropertyName = "B3";

        public string IgnitionThresholdPropertyName = "IgnitionThreshold";

        public string D2PropertyName = "D2";

        /// <summary>
        /// p is stored by DetectorPacketBase and returned as the P header byte.
        /// </summary>
        public DetectorFlameSetupPacket(byte p) : base(p)
        {
        }

        protected override byte C
        {
            get { return 0x27; }
        }

        public override void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => AutoIgnition, b => AutoIgnition = b);
            wrapper.AsByte(() => B1, b => B1 = b);
            wrapper.AsByte(() => B2, b => B2 = b);
            wrapper.AsByte(() => B3, b => B3 = b);
            // The threshold travels in tenths: 12.5 goes out as 125, and a received 125 reads back
            // as 12.5. A read-back value therefore has at most tenth resolution.
            wrapper.AsUInt32(() => IgnitionThreshold*10.0, u => IgnitionThreshold = u/10.0);
            wrapper.AsUInt32(() => D2, u => D2 = u);
            if (wrapper is ReaderWrapper)
                RaiseUpdated();
        }

        private byte _autoIgnition;

        public byte AutoIgnition
        {
            get { return _autoIgnition; }
            set { SetProperty(ref _autoIgnition, value, () => AutoIgnition); }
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

        /// <summary>
        /// Kept as a double in the caller's units; only Serialize applies the factor of 10.
        /// </summary>
        private double _ignitionThreshold;

        public double IgnitionThreshold
        {
            get { return _ignitionThreshold; }
            set { SetProperty(ref _ignitionThreshold, value, () => IgnitionThreshold); }
        }

        private uint _d2;

        public uint D2
        {
            get { return _d2; }
            set { SetProperty(ref _d2, value, () => D2); }
        }
    }
}
