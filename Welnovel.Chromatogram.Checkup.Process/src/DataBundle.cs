/*
 * Plain carrier of noise, gauge, interval bounds, drift and a drift-in-norm flag, with no logic.
 */
namespace Welnovel.Chromatogram.Checkup.Process
{
    public class DataBundle
    {
        public double Noise { get; set; }
        public double Gauge { get; set; }
        public double BeginInterval { get; set; }
        public double EndInterval { get; set; }
        public double Drift { get; set; }
        public bool IsDriftInNorm { get; set; }
    }
}
