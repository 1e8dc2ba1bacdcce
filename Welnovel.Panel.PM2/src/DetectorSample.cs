/*
 * Two Sample decoders for a four-byte reading. Both take service bits from byte 0 and a big-endian
 * 24-bit value from bytes 1 to 3.
 */
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.PM2
{
    public class DetectorSample : Sample
    {
        private bool _isAnalysis;

        protected override void DecodeSample(byte[] value)
        {
            DecodeService(value[0]);

            value[0] = 0;
            var lValue = value[1]<<16 | value[2]<<8 | value[3];
            // E.g. bytes 01 23 45 give 0x012345; bit 0 is set, so IsAnalysis is true, and dropping
            // the four low bits leaves 0x1234, i.e. 4660.
            IsAnalysis = (lValue & 1) == 1;
            lValue>>=4;
            Value = lValue;
        }

        public bool IsAnalysis
        {
            get { return _isAnalysis; }
            set { SetProperty(ref _isAnalysis, value); }
        }
    }

    public class SensorSample : Sample
    {
        protected override void DecodeSample(byte[] value)
        {
            DecodeService(value[0]);

            value[0] = 0;
            var lValue = value[1]<<16 | value[2]<<8 | value[3];
            // Scaled by 1/10000, so a raw 100000 becomes 10.0.
            Value = lValue/10000.0;
        }
    }
}
