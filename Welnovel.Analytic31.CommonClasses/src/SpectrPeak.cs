/*
 * Wraps a peak together with its own copy of the top point and a settable WidthH2.
 */
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses
{
    public class SpectrPeak
    {
        public Peak Peak { get; private set; }
        public double WidthH2 { get; set; }

        public SpectrPeak(Peak peak)
        {
            Peak = peak;
            // The nested initializer writes into the Top object that PeakPoints already holds, so
            // Top must be non-null after construction.
            Points = new PeakPoints { Top = {Time = peak.Points.Top.Time, Response = peak.Points.Top.Response } };
        }

        public PeakPoints Points { get; private set; }
    }
}
