/*
 * Plain holder for a noise value, a gauge value and an index.
 */
namespace Welnovel.Chromatogram.Checkup.Process {
    public class NoiseGauge
    {
        public double Noise { get; set; }
        public double Gauge { get; set; }

        public long Index { get; set; }
    }
}
