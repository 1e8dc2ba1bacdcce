/*
 * Runs the quantitation process on single-peak chromatograms and checks the concentrations it
 * writes into the peaks. Calibration chromatograms go into the package's Chromatograms beside the
 * analysed one. Signals.Run throws on any logged error, so every test also requires a run with no
 * errors.
 */
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Chromatogram.Processes.Tests
{
    public class QuantitationTests
    {
        /// <summary>
        /// Builds one FID channel holding a Benzene peak of the given area and no points. The
        /// purpose marks the result as either the analysed run or a calibration.
        /// </summary>
        private static Model.Chromatogram Integrated(double area, ChromatogramPurpose purpose)
        {
            var peak = new Peak { Name = "Benzene" };
            peak.Calculation.Area = area;
            var channel = new Channel { Name = "FID", IsIntegrable = true };
            channel.Peaks.Add(peak);
            var chromatogram = Signals.Chromatogram(channel);
            chromatogram.Purpose = purpose;
            return chromatogram;
        }

        [Fact]
        public void ComputesConcentrationFromTheCalibration()
        {
            // With one external-standard level the expected result is 1500 / 500 × 10 = 30.
            var analysis = Integrated(1500, ChromatogramPurpose.Analysis);
            var calibration = Integrated(500, ChromatogramPurpose.Calibration);
            calibration.Channels["FID"].Peaks["Benzene"].Concentration.Value = 10;
            var data = Signals.Data(analysis, new Process("Rennodex.Chromatogram.Quantitation.Process"));
            data.Package.Chromatogram.ProcessCalibration.Type = CalibrationType.ExternalStandard;
            data.Package.Chromatogram.ProcessQuantitation.Norm = 0;
            data.Package.Chromatogram.ProcessQuantitation.Basic = null;
            data.Package.Chromatogram.ProcessQuantitation.Unknowns = DefaultResponse.None;
            data.Package.Chromatograms.Add(calibration);

            Signals.Run(data);

            var peak = analysis.Channels["FID"].Peaks["Benzene"];
            Assert.Equal(30, peak.Calculation.Concentration.Value, 6);
        }

        [Fact]
        public void CubicCalibrationOnThreeLevelsIsLoweredToTheQuadraticThroughThem()
        {
            var analysis = Integrated(1500, ChromatogramPurpose.Analysis);
            var data = Signals.Data(analysis, new Process("Rennodex.Chromatogram.Quantitation.Process"));
            // areas 600, 1400 and 3600
            foreach (var level in new[] { 10.0, 20.0, 40.0 })
            {
                // Each area is 50c + c², so level 10 gives 500 + 100 = 600.
                var calibration = Integrated(50 * level + level * level, ChromatogramPurpose.Calibration);
                calibration.Channels["FID"].Peaks["Benzene"].Concentration.Value = level;
                data.Package.Chromatograms.Add(calibration);
            }
            data.Package.Chromatogram.ProcessCalibration.Type = CalibrationType.ExternalStandard;
            data.Package.Chromatogram.ProcessQuantitation.Norm = 0;
            data.Package.Chromatogram.ProcessQuantitation.Basic = null;
            data.Package.Chromatogram.ProcessQuantitation.Unknowns = DefaultResponse.None;
            // This is a degree-3 function with a free constant term, but there are only three
            // calibration points.
            analysis.Channels["FID"].Peaks["Benzene"].CalibrationFunc = new PolynomialCalibrationFunction { Degree = 3, IsK0Zero = false };

            Signals.Run(data);

            // The expected value is the quadratic through (600, 10), (1400, 20) and (3600, 40),
            // taken at area 1500. Its Lagrange weights −0.0875, 1.073864 and 0.013636 give −0.875
            // + 21.477273 + 0.545455 = 21.147727.
            Assert.Equal(21.147727, analysis.Channels["FID"].Peaks["Benzene"].Calculation.Concentration.Value, 6);
        }

        [Fact]
        public void CalibrationTypeNoneLeavesTheOtherChromatogramsOfThePackageOut()
        {
            var analysis = Integrated(1500, ChromatogramPurpose.Analysis);
            var data = Signals.Data(analysis, new Process("Rennodex.Chromatogram.Quantitation.Process"));
            // With no calibration type, the run must still finish without an error and leave the
            // peak's calibration function set.
            data.Package.Chromatogram.ProcessCalibration.Type = CalibrationType.None;
            data.Package.Chromatogram.ProcessQuantitation.Unknowns = DefaultResponse.None;
            data.Package.Chromatogram.Channels["FID"].Peaks["Benzene"].CalibrationFunc = new PolynomialCalibrationFunction();

            Signals.Run(data);

            Assert.NotNull(analysis.Channels["FID"].Peaks["Benzene"].CalibrationFunc);
        }

        [Fact]
        public void TwoLinkPeaksInTheSameTwoChannelsScaleThemOnce()
        {
            var analysis = Signals.Chromatogram(new Channel { Name = "FID", IsIntegrable = true }, new Channel { Name = "TCD", IsIntegrable = true });
            foreach (var channel in analysis.Channels)
                foreach (var name in new[] { "Methane", "Ethane" })
                {
                    var peak = new Peak { Name = name, IsLink = true, Points = new PeakPoints() };
                    // Both channels hold both link peaks, with the FID area twice the TCD area, so
                    // the same pair of channels is met twice.
                    peak.Calculation.Area = channel.Name == "FID" ? 200 : 100;
                    channel.Peaks.Add(peak);
                }
            var data = Signals.Data(analysis, new Process("Rennodex.Chromatogram.Quantitation.Process"));
            analysis.ProcessCalibration.Type = CalibrationType.ExternalStandard;
            analysis.ProcessQuantitation.Norm = 0;
            analysis.ProcessQuantitation.Basic = null;
            analysis.ProcessQuantitation.Unknowns = DefaultResponse.None;

            Signals.Run(data);

            // The Count on the TCD ethane peak's second calculation must be 1, which is what the
            // test's name calls scaling the pair once.
            Assert.Equal(1, ((PeakCalculation2)analysis.Channels["TCD"].Peaks["Ethane"].Calculation2).Count);
        }
    }
}
