/*
 * Each test builds a chromatogram through the Signals helpers and attaches one process by its id
 * string. It puts the process settings in process.Extras and the sample inputs in the
 * chromatogram's Extras, runs it with Signals.Run, then checks the peaks or the sample. The
 * processes covered are mass-to-volume conversion, two kinds of normalization, dilution from
 * extraction volumes, an internal standard's concentration, and an air nitrogen correction.
 * Results are read back from the same Channel and Peak objects that were passed in, so the
 * processes change them in place.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Xunit;

namespace Welnovel.Calc.Tests
{
    /// <summary>The concentration calculations, each run as a process of the chromatogram's queue.</summary>
    public class CalculationTests
    {
        /// <summary>
        /// Every peak gets concentration 10 and Value1 800, and the chromatogram's density is 720.
        /// Peak B then holds mass 10 in Value0 and 9 in Value1, matching 10 * 720 / 800 = 9.
        /// </summary>
        [Fact]
        public void CalcMassVolumeConvertsMassToVolumeByTheDensities()
        {
            var channel = Signals.Integrated("FID");
            foreach (var peak in channel.Peaks)
            {
                peak.Calculation.Concentration.Value = 10;
                peak.Doubles.Value1 = 800;
            }
            var process = new Process("Rennodex.Chromatogram.CalcMassVolume.Id");
            // The settings hold an enum as its int value, as the process stores it.
            Signals.Set(process.Extras, "UnitsDimension", (int)CalcMassVolume.CalcMassVolume.Dimension.Mass);
            Signals.Set(process.Extras, "IsNormalization", false);
            var data = Signals.Data(Signals.Chromatogram(channel), process);
            // Density is set on the package's chromatogram, which Signals.Data has just built
            // around the channel.
            Signals.Set(data.Package.Chromatogram.Extras, "Density", 720.0);

            Signals.Run(data);

            var b = channel.Peaks["B"];
            Assert.Equal(10, b.FormulaResult.Value0, 9);
            Assert.Equal(9, b.FormulaResult.Value1, 9);
        }

        /// <summary>
        /// Each FID peak gets 10 and each TCD peak 30. The FID sum is checked in Value0 and the TCD
        /// sum in Value1, and each must reach 100 on its own. A single total across both channels
        /// would leave each sum below 100.
        /// </summary>
        [Fact]
        public void CalcMassVolumeNormalizesEachChannelToItsOwnTotal()
        {
            var fid = Signals.Integrated("FID");
            var tcd = Signals.Integrated("TCD");
            foreach (var peak in fid.Peaks)
                peak.Calculation.Concentration.Value = 10;
            foreach (var peak in tcd.Peaks)
                peak.Calculation.Concentration.Value = 30;
            foreach (var peak in fid.Peaks.Concat(tcd.Peaks))
                peak.Doubles.Value1 = 800;
            var process = new Process("Rennodex.Chromatogram.CalcMassVolume.Id");
            Signals.Set(process.Extras, "UnitsDimension", (int)CalcMassVolume.CalcMassVolume.Dimension.Mass);
            Signals.Set(process.Extras, "IsNormalization", true);
            var data = Signals.Data(Signals.Chromatogram(fid, tcd), process);
            Signals.Set(data.Package.Chromatogram.Extras, "Density", 720.0);

            Signals.Run(data);

            Assert.Equal(100, fid.Peaks.Sum(p => p.FormulaResult.Value0), 9);
            Assert.Equal(100, tcd.Peaks.Sum(p => p.FormulaResult.Value1), 9);
        }

        /// <summary>
        /// S is marked Reper and keeps its 10. X and Y, at 20 and 40, share the 90 left of the
        /// default total of 100 in a 1:2 ratio, giving 30 and 60.
        /// </summary>
        [Fact]
        public void SeparateNormalizationScalesTheRegularPeaksOfEachChannelToWhatTheStandardLeaves()
        {
            var channel = new Channel { Name = "ПИД-1", IsIntegrable = true };
            foreach (var (name, concentration) in new[] { ("S", 10.0), ("X", 20.0), ("Y", 40.0) })
            {
                var peak = new Peak { Name = name };
                peak.Calculation.Concentration.Value = concentration;
                channel.Peaks.Add(peak);
            }
            channel.Peaks["S"].Identification = PeakIdentification.Reper;
            var data = Signals.Data(Signals.Chromatogram(channel), new Process("Rennodex.Chromatogram.SeparateNormalization.Id"));

            Signals.Run(data);

            Assert.Equal(10, channel.Peaks["S"].Calculation.Concentration.Value, 9);
            Assert.Equal(30, channel.Peaks["X"].Calculation.Concentration.Value, 9);
            Assert.Equal(60, channel.Peaks["Y"].Calculation.Concentration.Value, 9);
        }

        [Fact]
        public void SeparateNormalizationNormalizesEachChannelToItsNormSetting()
        {
            var channel = new Channel { Name = "ПИД-1", IsIntegrable = true };
            foreach (var (name, concentration) in new[] { ("S", 10.0), ("X", 20.0), ("Y", 40.0) })
            {
                var peak = new Peak { Name = name };
                peak.Calculation.Concentration.Value = concentration;
                channel.Peaks.Add(peak);
            }
            channel.Peaks["S"].Identification = PeakIdentification.Reper;
            var process = new Process("Rennodex.Chromatogram.SeparateNormalization.Id");
            // Norm1 at 50 replaces the default total of 100 for this channel's normalization.
            Signals.Set(process.Extras, "Norm1", 50.0);
            var data = Signals.Data(Signals.Chromatogram(channel), process);

            Signals.Run(data);

            // 50 % less the standard's 10 is shared by X and Y in their ratio.
            Assert.Equal(10, channel.Peaks["S"].Calculation.Concentration.Value, 9);
            // The 40 left after the standard splits 1:2, into 40/3 ≈ 13.33 and 80/3 ≈ 26.67.
            Assert.Equal(40.0 / 3, channel.Peaks["X"].Calculation.Concentration.Value, 9);
            Assert.Equal(80.0 / 3, channel.Peaks["Y"].Calculation.Concentration.Value, 9);
        }

        /// <summary>
        /// No peaks are needed: the process only writes the sample's Dilution, working from
        /// ExtractVolume 2, SampleVolume 1000 and the two unit settings.
        /// </summary>
        [Fact]
        public void CalcExtractionSetsTheDilutionFromTheVolumesAndUnits()
        {
            var process = new Process("Rennodex.Chromatogram.CalcExtraction.Id");
            Signals.Set(process.Extras, "dAnalysis", (int)CalcExtraction.CalcExtraction.UnitsAnalysis.Ug);
            Signals.Set(process.Extras, "dCalibration", (int)CalcExtraction.CalcExtraction.UnitsCalibration.Mg);
            var data = Signals.Data(Signals.Chromatogram(Signals.Channel("FID")), process);
            Signals.Set(data.Package.Chromatogram.Extras, "ExtractVolume", 2.0);
            Signals.Set(data.Package.Chromatogram.Extras, "SampleVolume", 1000.0);

            Signals.Run(data);

            // 1000 * (2 / 1000), calibrated in mg and reported in µg: * 1000 (mg) / 1 (µg)
            Assert.Equal(2000, data.Package.Chromatogram.Sample.Dilution, 9);
        }

        /// <summary>
        /// StandardMass 2.5 divided by SolventVolume 0.5 gives 5. That goes to the Concentration of
        /// the peak named by IstdName, not to its Calculation, with the unit мг/мл.
        /// </summary>
        [Fact]
        public void CalcIstdConcentrationSetsTheStandardPeakFromMassAndSolventVolume()
        {
            var channel = Signals.Integrated("FID");
            var process = new Process("Rennodex.Chromatogram.CalcISTDConcentration.Id");
            Signals.Set(process.Extras, "IstdName", "B");
            Signals.Set(process.Extras, "SolventVolume", 0.5);
            var data = Signals.Data(Signals.Chromatogram(channel), process);
            Signals.Set(data.Package.Chromatogram.Extras, "StandardMass", 2.5);

            Signals.Run(data);

            Assert.Equal(5, channel.Peaks["B"].Concentration.Value);
            Assert.Equal("мг/мл", channel.Peaks["B"].Concentration.Unit);
        }

        /// <summary>
        /// Oxygen (Кислород) at 1 and nitrogen (Азот) at 10 sit on one TCD channel, with
        /// CorrectionAir set to correct by concentration.
        /// </summary>
        [Fact]
        public void Calc14920SubtractsTheAirNitrogenFromTheNitrogenConcentration()
        {
            var channel = new Channel { Name = "TCD", IsIntegrable = true };
            channel.Peaks.Add(Signals.Peak("Кислород", 1.0, 100));
            channel.Peaks.Add(Signals.Peak("Азот", 1.5, 1000));
            channel.Peaks["Кислород"].Calculation.Concentration.Value = 1;
            channel.Peaks["Азот"].Calculation.Concentration.Value = 10;
            var process = new Process("Rennodex.Chromatogram.Calc14920.Id");
            Signals.Set(process.Extras, "CorrectionAir", (int)Calc14920.Calc14920.CorrectionAir.Conc);
            var data = Signals.Data(Signals.Chromatogram(channel), process);
            // Norm is zeroed before the run, and the expected values are the unscaled corrected
            // ones.
            data.Package.Chromatogram.ProcessQuantitation.Norm = 0;

            Signals.Run(data);

            // The default ratio B/A "3/1": 10 - 3 * 1.
            Assert.Equal(7, channel.Peaks["Азот"].Calculation.Concentration.Value, 9);
            // After the correction, the oxygen concentration must be exactly 0.
            Assert.Equal(0, channel.Peaks["Кислород"].Calculation.Concentration.Value);
        }
    }
}
