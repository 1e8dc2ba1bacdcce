/*
 * Converts a detector's sampling reading to and from a scaled 32-bit integer.
 */
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia
{
    internal class DetectorDataPacket : DetectorPacketBase
    {
        private double _samplingValue;

        public string SamplingValuePropertyName = "SamplingValue";

        /// <summary>
        /// The type goes into the high nibble and the number into the low nibble: type value 1 with
        /// number 2 gives 0x12. A number above 15 also sets type bits.
        /// </summary>
        public DetectorDataPacket(DetectorType detectorType, byte detectorNumber)
            : base((byte)(((byte)detectorType) << 4 | detectorNumber))
        {
        }

        protected override byte C
        {
            get
            {
                return 0xa0;
            }
        }

        public override void Serialize(Wrapper wrapper)
        {
            // Uses a factor of 1000: a received 1234 reads as 1.234. Eight trailing bytes are
            // skipped.
            wrapper.AsUInt32(() => SamplingValue * 1000.0, u => SamplingValue = u / 1000.0);
            wrapper.Skip(8);
            if (wrapper is ReaderWrapper)
                RaiseUpdated();
        }

        public double SamplingValue
        {
            get { return _samplingValue; }
            set { SetProperty(ref _samplingValue, value, () => SamplingValue); }
        }
    }
}
