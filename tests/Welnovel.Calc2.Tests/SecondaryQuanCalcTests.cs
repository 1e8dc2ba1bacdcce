using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Calc.Tests
{
    public class SecondaryQuanCalcTests
    {
        /// <summary>
        /// Builds a run with two integrable FID peaks, A and B, of equal area and the same entered
        /// concentration. The purpose decides whether it is the analysed run or a calibration.
        /// </summary>
        private static Chromatogram.Model.Chromatogram Run(ChromatogramPurpose purpose, double area, double concentration)
        {
            var channel = new Channel { Name = "FID", IsIntegrable = true };
            channel.Peaks.Add(Signals.Peak("A", 1, area));
            channel.Peaks.Add(Signals.Peak("B", 2, area));
            foreach (var peak in channel.Peaks)
                peak.Concentration.Value = concentration;
            var chromatogram = Signals.Chromatogram(channel);
            chromatogram.Purpose = purpose;
            return chromatogram;
        }

        [Fact]
        public void KeepsTheFoundConcentrationsAndFillsTheRestByThePrimaryCalibration()
        {
            var analysis = Run(ChromatogramPurpose.Analysis, 200, 0);
            var peaks = analysis.Channels["FID"].Peaks;
            // A gets a found concentration of 5, which the process must keep. B stays at 0, so the
            // process has to fill it in.
            peaks["A"].Calculation.Concentration.Value = 5;
            var data = Signals.Data(analysis, new Process("Rennodex.Chromatogram.SecondaryQuanCalc.Process"));
            data.Package.Chromatogram.ProcessCalibration.Type = CalibrationType.Normalization;
            data.Package.Chromatogram.ProcessQuantitation.Norm = 0;
            data.Package.Chromatogram.ProcessQuantitation.Basic = null;
            data.Package.Chromatogram.ProcessQuantitation.Unknowns = DefaultResponse.None;
            // In the calibration run each peak has area 100 at concentration 1, so B's area of 200
            // gives 200 / 100 · 1 = 2.
            data.Package.Chromatograms.Add(Run(ChromatogramPurpose.Calibration, 100, 1));

            Signals.Run(data);

            Assert.Equal(5, peaks["A"].Calculation.Concentration.Value);
            Assert.Equal(2, peaks["B"].Calculation.Concentration.Value, 9);
            // Filling in B must not change the calibration type the chromatogram was set to.
            Assert.Equal(CalibrationType.Normalization, data.Package.Chromatogram.ProcessCalibration.Type);
        }
    }
}
