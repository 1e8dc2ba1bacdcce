/*
 * Carries one calibration value as the first byte of a 12-byte body, pads the remaining eleven
 * bytes, and signals listeners once a read has filled it.
 */
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia
{
    public class AsCalibrationPacket : PacketBase
    {
        protected override byte P { get { return 0x0B; } }
        protected override byte C { get { return 0x30; } }

        public override void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => (byte) Calibration, calibration => Calibration = (AsCalibration) calibration);
            wrapper.Skip(11);
            // The update is raised only after reading, when the property already holds the
            // received value; writing does not raise it.
            if (wrapper is ReaderWrapper)
            {
                RaiseUpdated();
            }
        }

        public const string CalibrationPropertyName = "Calibration";

        private AsCalibration _calibration;

        public AsCalibration Calibration
        {
            get { return _calibration; }
            set { SetProperty(ref _calibration, value, CalibrationPropertyName); }
        }
    }
}
