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

            var peaks = fid.Peaks.Where(p => p.Points != null).OrderBy(p => p.Points.Top.Time).ToArray();
            Assert.Equal(true, data.CalculationInfo["PeakParametersExecuted"]);
            for (var i = 0; i < peaks.Length; i++)
            {
                var expectedPlates = System.Math.Pow(Signals.Peaks[i].Item1 / Signals.Peaks[i].Item3, 2);
                Assert.InRange(peaks[i].Calculation.Plates / expectedPlates, 0.95, 1.05);
                Assert.InRange(peaks[i].Calculation.Asymmetry, 0.95, 1.05);
                Assert.InRange(peaks[i].Calculation.Width, 2.355 * 0.05 * 0.95, 2.355 * 0.05 * 1.05);
            }
            // 2·Δt / (1.699·(w1 + w2)) with half-height widths of 2.355·σ.
            Assert.InRange(peaks[0].Calculation.Resolution, 9.5, 10.2);
            Assert.True(double.IsNaN(peaks[2].Calculation.Resolution));
            // The default column is 50 cm long, that is 0.5 m.
            Assert.Equal(peaks[0].Calculation.Plates / 0.5, peaks[0].Calculation.PlatesPerMeter, 6);
        }
    }
}
