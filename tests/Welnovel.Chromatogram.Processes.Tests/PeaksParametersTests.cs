using System.Linq;
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Chromatogram.Processes.Tests
{
    public class PeaksParametersTests
    {
        [Fact]
        public void ComputesPlatesAsymmetryAndResolutionOfThePeaks()
        {
            var fid = Signals.Channel("FID");
            var data = Signals.Data(Signals.Chromatogram(fid),
                new Process("Rennodex.Chromatogram.Recognition.Process"),
                new Process("Rennodex.Chromatogram.PeaksParameters.Process"));

            Signals.Run(data);

            // Peaks are ordered by top time so that index i matches Signals.Peaks[i]. Entries
            // without Points are left out.
            var peaks = fid.Peaks.Where(p => p.Points != null).OrderBy(p => p.Points.Top.Time).ToArray();
            Assert.Equal(true, data.CalculationInfo["PeakParametersExecuted"]);
            for (var i = 0; i < peaks.Length; i++)
            {
                // Plates follow (tR / σ)² with a 5 percent margin.
                var expectedPlates = System.Math.Pow(Signals.Peaks[i].Item1 / Signals.Peaks[i].Item3, 2);
                Assert.InRange(peaks[i].Calculation.Plates / expectedPlates, 0.95, 1.05);
                Assert.InRange(peaks[i].Calculation.Asymmetry, 0.95, 1.05);
                // The width at half height is 2.355 · σ, with σ = 0.05 min, about 0.118 min.
                Assert.InRange(peaks[i].Calculation.Width, 2.355 * 0.05 * 0.95, 2.355 * 0.05 * 1.05);
            }
            // 2·Δt / (1.699·(w1 + w2)) with half-height widths of 2.355·σ.
            Assert.InRange(peaks[0].Calculation.Resolution, 9.5, 10.2);
            // The last peak has no following peak, so its resolution is NaN.
            Assert.True(double.IsNaN(peaks[2].Calculation.Resolution));
            // The default column is 50 cm long, that is 0.5 m.
            Assert.Equal(peaks[0].Calculation.Plates / 0.5, peaks[0].Calculation.PlatesPerMeter, 6);
        }

        [Fact]
        public void WidthAndAsymmetryOfNegativePeaksAreMeasured()
        {
            // The test peaks turned downwards, each marked from 0.4 min before to 0.4 min after its top.
            var fid = Signals.Channel("FID", scale: -1);
            foreach (var p in Signals.Peaks)
            {
                fid.Peaks.Add(new Peak
                {
                    Points = new PeakPoints
                    {
                        Begin = new TimeResponse { Time = p.Item1 - 0.4, Response = Signals.Baseline(p.Item1 - 0.4) },
                        Top = new TimeResponse { Time = p.Item1, Response = Signals.Baseline(p.Item1) - p.Item2 },
                        End = new TimeResponse { Time = p.Item1 + 0.4, Response = Signals.Baseline(p.Item1 + 0.4) },
                    }
                });
            }
            // No recognition runs here: the parameters come from the hand-set points above.
            var data = Signals.Data(Signals.Chromatogram(fid), new Process("Rennodex.Chromatogram.PeaksParameters.Process"));

            Signals.Run(data);

            foreach (var peak in fid.Peaks)
            {
                // The tops lie below their begin and end points, so the peaks count as negative.
                Assert.True(peak.Points.IsNegative);
                Assert.InRange(peak.Calculation.Width, 2.355 * 0.05 * 0.95, 2.355 * 0.05 * 1.05);
                Assert.InRange(peak.Calculation.Asymmetry, 0.95, 1.05);
            }
        }
    }
}
