using System;
using System.IO;
using System.Linq;
using Welnovel.Analytic31.Combine;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Calculations;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Reference;
using Welnovel.ReportHelper;
using Xunit;

namespace Welnovel.Combine.Tests
{
    public class Gost57975Tests : IClassFixture<CombineFolder>
    {
        private readonly CombineFolder _folder;

        public Gost57975Tests(CombineFolder folder)
        {
            _folder = folder;
        }

        // Name, group, formula, molar mass, boiling temperature, sum factor at 20 °C (NaN: none in the reference), mol %.
        private static readonly Tuple<string, string, string, double, double, double, double>[] Gas =
        {
            Tuple.Create("CH4", "", "CH4", 16.043, -161.5, 0.0447, 90.0),
            Tuple.Create("C2H6", "", "C2H6", 30.069, -88.6, 0.0922, 6.0),
            Tuple.Create("N2", "", "N2", 28.013, -195.8, 0.0173, 3.0),
            Tuple.Create("н-гексан", "гексаны", "C6H14", 86.177, 68.7, 0.289, 0.6),
            Tuple.Create("2-метилпентан", "гексаны", "C6H14", 86.177, 60.3, double.NaN, 0.4),
        };

        /// <summary>A run of the gas: one TCD channel, area 10 per mol % (times areaFactors[i]), sample volume 1.</summary>
        private Welnovel.Chromatogram.Model.Chromatogram Run(int number, bool certified, params double[] areaFactors)
        {
            var channel = new Channel { Name = "TCD", IsIntegrable = true };
            for (var i = 0; i < Gas.Length; i++)
            {
                var peak = new Peak { Name = Gas[i].Item1, Group = Gas[i].Item2, Points = new PeakPoints() };
                // Area is mol % × 10 × factor, and peaks past the given factors take 1. For
                // example, CH4 gives 900, or 918 with a factor of 1.02.
                peak.Calculation.Area = Gas[i].Item7 * 10 * (i < areaFactors.Length ? areaFactors[i] : 1);
                peak.Calculation.Concentration = new DeltaValue { Value = Gas[i].Item7, Delta = 0 };
                if (certified)
                    peak.Concentration = new PeakConcentration { Value = Gas[i].Item7, Delta = Gas[i].Item7 / 100 };
                channel.Peaks.Add(peak);
            }
            // The day of the month is the run number, so numbers must stay within 1..31. The file
            // name is the number padded to four digits.
            var chromatogram = new Welnovel.Chromatogram.Model.Chromatogram { Name = "Gas", Number = number, Provider = Path.Combine(_folder.Project, ".chromatograms", number.ToString("D4") + ".chrx"), AnalyseDate = new DateTime(2026, 3, number) };
            chromatogram.Sample.Name = certified ? "ГСО" : "Газ";
            chromatogram.Sample.Volume.Value = 1;
            chromatogram.Channels.Add(channel);
            // Only certified runs are written to disk. They are named by number in
            // CommonCalibrationChromatograms rather than put in the package.
            if (certified)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(chromatogram.Provider));
                ChromatogramPackageSerializer.Serialize(new ChromatogramPackage { Chromatogram = chromatogram }, chromatogram.Provider, DataFormat.Xml);
            }
            return chromatogram;
        }

        /// <summary>The section with the gas components as its reference and the given calibration runs.</summary>
        private CombineSettings Settings(string calibrationRuns)
        {
            var reference = new ReferencePackage();
            foreach (var c in Gas)
            {
                var component = new Component { Names = { c.Item1, c.Item1 == "CH4" ? "methane" : c.Item1 }, Formula = c.Item3, MolarMass = c.Item4, BoilingTemperature = c.Item5 };
                // NaN leaves 2-метилпентан without a 20 °C sum factor, which the fraction test
                // depends on.
                if (!double.IsNaN(c.Item6))
                    component.Temperatures2SumFactors.Add(new Temperature2SumFactor { Temperature = 20, SumFactor = c.Item6 });
                reference.Components.Add(component);
            }
            var dir = Path.Combine(Analytic3DataPath.References, Gost57975_1_2017.Id);
            Directory.CreateDirectory(dir);
            reference.Serialize(Path.Combine(dir, "gas.ref"));
            var settings = new CombineSettings();
            var calculation = Gost57975_1_2017.DefaultSettings();
            calculation.Parameters.First(p => p.Name == "CommonReference").Value = "gas.ref";
            // A list of run numbers such as "12,13".
            calculation.Parameters.First(p => p.Name == "CommonCalibrationChromatograms").Value = calibrationRuns;
            settings.Calculations.Add(calculation);
            return settings;
        }

        private ReportSection Section(CombineSettings settings, Welnovel.Chromatogram.Model.Chromatogram run)
        {
            var data = DataPreparation.PreparationProcess(new CombineData(new ChromatogramPackage { Chromatogram = run }, _folder.Project), settings);
            return Gost57975_1_2017.GetReportSection(data, settings, Gost57975_1_2017.Id);
        }

        private static Cells Row(ReportSection section, string id, string name) =>
            section.SubSections.First(s => s.Id == id && s.Table != null).Table.First(r => r[0].GetValue() == name);

        [Fact]
        public void ComposesTheGasByTheCalibrationRunAndItsFractions()
        {
            // Only the file matters here, so the returned run is dropped.
            Run(11, true);

            var section = Section(Settings("11"), Run(1, false));

            // Calibrated by the certified run (same areas): the composition is the certified one.
            Assert.Equal(Gost57975_1_2017.Id, section.Id);
            Assert.Equal(90.0, ((DeltaValueRounded)Row(section, "IndComp", "CH4")[1].Value).Value, 6);
            // The hexanes form one fraction: Σx, x-weighted boiling point, molar mass and the mass
            // concentration Σx·M / (100·Z·Vm) with Z = 1 - (Σx·√b)² by GOST 31369; the isomer without a
            // sum factor takes n-hexane's (its group's), which the section notes.
            var hexanes = Row(section, "Fr", "гексаны");
            // Only n-hexane's factor enters, weighted by the whole hexane fraction of 0.01. Σ =
            // 0.04023 + 0.005532 + 0.000519 + 0.00289 = 0.049171, so z ≈ 0.99758.
            var z = 1 - Math.Pow(0.9 * 0.0447 + 0.06 * 0.0922 + 0.03 * 0.0173 + 0.01 * 0.289, 2);
            Assert.Equal(1.0, (double)hexanes[3].Value, 6);
            Assert.Equal(0.6 * 68.7 + 0.4 * 60.3, (double)hexanes[1].Value, 6);
            Assert.Equal(86.177, (double)hexanes[2].Value, 6);
            // Σx·M = 1.0 × 86.177, which gives 86.177 / (100 × 0.99758 × 0.0240551) ≈ 35.91.
            Assert.Equal(86.177 / (100 * z * 0.0240551), (double)hexanes[5].Value, 6);
            Assert.Contains(section.SubSections.First(s => s.Id == "Fr").Messages, m => m.GetValue() == string.Format(Resources.Gost57975AlternativeCalcSumFactor, "2-метилпентан"));
            Assert.Contains(section.SubSections, s => s.Id == "FrTemp");
        }

        [Fact]
        public void TheFirstOfTheListedBlankRunsGivesTheSignalToNoiseCheck()
        {
            Run(15, true);
            var settings = Settings("15");
            // Run 16 is never created. The check needs only the first listed run.
            settings.Calculations.First(c => c.Id == Gost57975_1_2017.Id).Parameters.First(p => p.Name == "CommonChromatogramBlank").Value = "15 16";

            var section = Section(settings, Run(6, false));

            Assert.Contains(section.SubSections, s => s.Id == "SignNoise");
        }

        [Fact]
        public void ARunLeftOutOfTheTableGetsNoColumnInTheInputComposition()
        {
            Run(14, true);
            var left = Run(5, false);
            // Value9 set to "left out" keeps run 5 out of the input composition even though it is
            // in the package.
            left.Strings.Value9 = "left out";
            var package = new ChromatogramPackage { Chromatogram = Run(4, false) };
            package.AddChromatogram(left);
            var settings = Settings("14");
            var data = DataPreparation.PreparationProcess(new CombineData(package, _folder.Project), settings);

            var section = Gost57975_1_2017.GetReportSection(data, settings, Gost57975_1_2017.Id);

            // Only run 4 has a column, and every row (the sum too) has one cell per header.
            var input = section.SubSections.First(s => s.Id == "InConc");
            Assert.Equal(new[] { "#4" }, input.SimpleHeaders.Where(h => h.StartsWith("#")));
            // Every row, the sum row included, has one cell per header.
            Assert.All(input.Table, row => Assert.Equal(input.SimpleHeaders.Count, row.Count));
        }

        [Fact]
        public void CalibrationIsUnacceptableWhenTheFactorsSpreadBeyondTheNorm()
        {
            Run(12, true);
            // Only methane's area is 2 % higher in the second run; ethane and the rest keep a
            // factor of 1.
            Run(13, true, 1.02, 1.0);

            var section = Section(Settings("12,13"), Run(2, false));

            // Methane's factors spread by 2 %, beyond 75·U/x = 75·(0.006·90 + 0.9)/90 = 1.2 %; ethane's do not spread.
            var methane = Row(section, "GradCtrl", "CH4");
            // The last cell holds the verdict and the one before it holds the norm.
            Assert.Equal(Resources.CommonUnacceptable, methane[methane.Count - 1].GetValue());
            Assert.Equal(1.2, (double)methane[methane.Count - 2].Value, 6);
            var ethane = Row(section, "GradCtrl", "C2H6");
            Assert.Equal(Resources.CommonAcceptable, ethane[ethane.Count - 1].GetValue());
        }
    }
}
