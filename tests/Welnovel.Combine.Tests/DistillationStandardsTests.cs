using System;
using System.IO;
using System.Linq;
using Welnovel.Analytic31.Combine;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Calculations;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Reference;
using Welnovel.ReportHelper;
using Xunit;

namespace Welnovel.Combine.Tests
{
    public class DistillationStandardsTests : IClassFixture<CombineFolder>
    {
        private readonly CombineFolder _folder;

        public DistillationStandardsTests(CombineFolder folder)
        {
            _folder = folder;
        }

        /// <summary>
        /// A simulated-distillation run: one normalisation channel (marked by the fractions process) whose
        /// signal holds a Gaussian peak per paraffin (name, time in min, height), each with response factor 1.
        /// </summary>
        private Welnovel.Chromatogram.Model.Chromatogram SimDis(int number, bool marked, params Tuple<string, double, double>[] peaks)
        {
            var channel = new Channel { Name = "DistillationNormDetectorDefault", IsIntegrable = true };
            channel.Samples.Frequency = 1;
            var data = new double[600];
            foreach (var p in peaks)
            {
                for (var i = 0; i < data.Length; i++)
                    data[i] += p.Item3 * Math.Exp(-Math.Pow((i / 60.0 - p.Item2) / 0.05, 2));
                channel.Peaks.Add(new Peak { Name = p.Item1, CalibrationFunc = new AverageCalibrationFunction { K = 1 }, Points = new PeakPoints { Begin = new TimeResponse { Time = p.Item2 - 0.25 }, Top = new TimeResponse { Time = p.Item2, Response = p.Item3 }, End = new TimeResponse { Time = p.Item2 + 0.25 } } });
            }
            channel.Samples.Data = data;
            var chromatogram = new Welnovel.Chromatogram.Model.Chromatogram { Name = "SimDis", Number = number, Provider = Path.Combine(_folder.Project, ".chromatograms", number + ".chrx"), AnalyseDate = new DateTime(2026, 2, number) };
            chromatogram.Channels.Add(channel);
            if (marked)
                chromatogram.Processes.Add(new Process("Welnovel.Chromatogram.Fractions.Id"));
            return chromatogram;
        }

        private static Tuple<string, double, double> P(string name, double time, double height) => Tuple.Create(name, time, height);

        /// <summary>
        /// Adds the section with the paraffins C5..C40 as its reference: boiling points (above C10 a step of this
        /// test's choosing), a Russian and an other-culture name each (the calculator keys every name once).
        /// </summary>
        private static CalculationSettings Section(CombineSettings settings, CalculationSettings calculation, string reportSections)
        {
            var boiling = new[] { 36.1, 68.7, 98.4, 125.7, 150.8, 174.1 };
            var reference = new ReferencePackage();
            for (var n = 5; n <= 40; n++)
                reference.Components.Add(new Component { Names = { "н-C" + n, "C" + n }, Formula = "C" + n + "H" + (2 * n + 2), MolarMass = 14.027 * n + 2.016, BoilingTemperature = n <= 10 ? boiling[n - 5] : 174.1 + 15 * (n - 10) });
            var dir = Path.Combine(Analytic3DataPath.References, calculation.Id);
            Directory.CreateDirectory(dir);
            reference.Serialize(Path.Combine(dir, "simdis.ref"));
            calculation.Parameters.First(p => p.Name == "CommonReference").Value = "simdis.ref";
            // The charts are drawn by WPF (absent under Mono): the report takes the tables.
            calculation.Parameters.First(p => p.Name == "CommonReportSections").Value = reportSections;
            settings.Calculations.Add(calculation);
            return calculation;
        }

        private CombineData Prepare(CombineSettings settings, params Welnovel.Chromatogram.Model.Chromatogram[] runs)
        {
            var package = new ChromatogramPackage { Chromatogram = runs[0] };
            foreach (var run in runs.Skip(1))
                package.AddChromatogram(run);
            return DataPreparation.PreparationProcess(new CombineData(package, _folder.Project), settings);
        }

        private static ReportTable Table(ReportSection section, string id) => section.SubSections.First(s => s.Id == id && s.Table != null).Table;

        private static Cells Row(ReportTable table, string name) => table.First(r => (r[0].Value as string) == name);

        [Fact]
        public void Astm7096DistilsTheRunsIntoTheirBoilingCurvesCompositionAndRepeatability()
        {
            var settings = new CombineSettings();
            Section(settings, Astm7096_19.DefaultSettings(), "DistillationFractionalCompositionByDistillatePercentage\nDistillationCompositionComponents\nCommonRepeatability");
            var runs = new[] { 10.0, 12.0 }.Select((c5, i) => SimDis(i + 1, true, P("C5", 1, c5), P("C6", 2, 20), P("C7", 3, 30), P("C8", 4, 20), P("C9", 5, 10), P("C10", 6, 10))).ToArray();

            var section = Astm7096_19.GetReportSection(Prepare(settings, runs), settings, Astm7096_19.Id);

            // Mass shares of each run are its peak areas' shares (equal widths, response factor 1).
            var composition = Table(section, "IndComp");
            Assert.Equal(30.0, (double)Row(composition, "C7")[1].Value, 6);
            Assert.Equal(100 * 12.0 / 102, (double)Row(composition, "C5")[2].Value, 6);
            // 30..60 % of the first run is C7, so 50 % is off at its boiling point; 95 % at C10's.
            var offPercent = Table(section, "FrDist");
            Assert.InRange((double)Row(offPercent, "50")[1].Value, 98.0, 99.0);
            Assert.InRange((double)Row(offPercent, "95")[1].Value, 173.5, 174.5);
            // Repeatability per percent-off point against the standard's limits: both runs boil off 50 %
            // within 1.1 degrees, but the second run's larger C5 moves its 10 % point by more than 0.5.
            var repeatability = section.SubSections.First(s => s.Id == "Rep").Table;
            var at50 = repeatability.First(r => (double)r[0].Value == 50);
            var at10 = repeatability.First(r => (double)r[0].Value == 10);
            Assert.Equal(1.1, (double)at50[5].Value);
            Assert.Equal("CommonAcceptable", at50[6].Value);
            Assert.True((double)at10[4].Value > 0.5);
            Assert.Equal("CommonUnacceptable", at10[6].Value);
        }

        [Fact]
        public void Gost57851SeparatedGasHasItsRepeatabilityAndExpandedUncertainty()
        {
            var settings = new CombineSettings();
            Section(settings, Gost57851_1_2017.DefaultSettings(), "CommonRepeatability\nDistillationComposition\nDistillationReportSections_GS_PhysicalCharacteristicsShort");
            var runs = new[] { 3.6, 4.0 }.Select((c5, i) =>
            {
                var run = SimDis(i + 1, true, P("C5", 1, c5), P("C6", 2, 3.8), P("C7", 3, 3.8), P("C8", 4, 3.8), P("C9", 5, 3.8));
                run.CalcType.Id = "SimDisSeparatedGas";
                run.Extras.Add(new Welnovel.Chromatogram.Model.Extra { Key = "315Volume", Value = 100.0 });
                return run;
            }).ToArray();

            var section = Gost57851_1_2017.GetReportSection(Prepare(settings, runs), settings, Gost57851_1_2017.Id);

            // Repeatability: the limit is 1.2 U of the mean (U = 0.033 x + 0.07 for C2..C10); C5's two runs
            // (19.14 and 21.27) differ by more than it, the equal runs of C6 by nothing.
            var repeatability = Table(section, "RepSg");
            var c5 = Row(repeatability, "C5");
            Assert.Equal(2.127, (double)c5[4].Value, 3);
            Assert.Equal(1.2 * (0.033 * (double)c5[3].Value + 0.07), (double)c5[5].Value, 9);
            Assert.Equal("Distillation_Repeatability_Unacceptable", c5[6].Value);
            Assert.Equal("Distillation_Repeatability_Acceptable", Row(repeatability, "C6")[6].Value);
            // Composition of the averaged runs: molar and mass fractions with their expanded uncertainty.
            var composition = Table(section, "GrCompSg");
            var c5Composition = composition.First(r => ((string)r[0].Value).EndsWith("C5"));
            Assert.Equal("20.00 ± 0.73", ((string)c5Composition[2].Value).Replace('\u00a0', ' '));
            Assert.Equal("14.40 ± 0.53", ((string)c5Composition[3].Value).Replace('\u00a0', ' '));
            // The physical characteristics name each value with its unit.
            Assert.Contains(Table(section, "AddCalcSg"), r => ((string)r[0].Value).Contains(Resources.Gost31369CombustionHeatVolumeSi));
        }

        [Fact]
        public void Gost57851SeparatedGasByFractionsWithMethaneByDifferenceHasItsGroupComposition()
        {
            var settings = new CombineSettings();
            var calculation = Section(settings, Gost57851_1_2017.DefaultSettings(), "DistillationComposition");
            calculation.Parameters.First(p => p.Name == "DistillationCalculate").Value = CompositionCalculationType.ByComponentTemperatureFractions;
            calculation.Parameters.First(p => p.Name == "DistillationMethane").Value = DistillationMethane.ByDifferenсe;
            var runs = Enumerable.Range(1, 2).Select(i =>
            {
                var run = SimDis(i, true, P("C5", 1, 3.8), P("C6", 2, 3.8), P("C7", 3, 3.8));
                run.CalcType.Id = "SimDisSeparatedGas";
                return run;
            }).ToArray();

            var section = Gost57851_1_2017.GetReportSection(Prepare(settings, runs), settings, Gost57851_1_2017.Id);

            // The group tables built apart from the fraction tables get their sort data too, so the
            // group composition by difference is made.
            Assert.Contains(section.SubSections, s => s.Id == "GrCompSg");
        }

        [Fact]
        public void Gost57851UncertaintyClassesFollowTheComponentAndTheMethod()
        {
            var components = new[] { "CH4", "H2S", "CH3OH", "C3H8" }.Select(f => DistComponent.Create(new Component { Names = { f }, Formula = f })).ToList();
            var byDifference = new Gost57851_1_2017_ExpandedUncertaintyCalculator(components, DistillationMethane.ByDifferenсe, DistillationMethanol.Water);
            var byAnalysis = new Gost57851_1_2017_ExpandedUncertaintyCalculator(components, DistillationMethane.ByAnalysis, DistillationMethanol.Direct);

            // Methane has an uncertainty only when it is measured, not when it is the rest to 100 %.
            Assert.Equal(Gost57851_1FractionExpandedUncertaintyType.Methane, byAnalysis.GetDgType("CH4"));
            Assert.Equal(0.47 - 0.0007 * 90, byAnalysis.CalcExpandedUncertainty(90, Gost57851_1FractionExpandedUncertaintyType.Methane), 9);
            Assert.True(double.IsNaN(byDifference.CalcExpandedUncertainty(90, Gost57851_1FractionExpandedUncertaintyType.Methane)));
            // Sulphur compounds and methanol have their own ranges; methanol's depend on how it is determined.
            Assert.Equal(Gost57851_1FractionExpandedUncertaintyType.Sulphide, byAnalysis.GetDgType("H2S"));
            Assert.Equal(Gost57851_1FractionExpandedUncertaintyType.Methanol, byAnalysis.GetDgType("CH3OH"));
            Assert.Equal(0.15 * 0.02 + 0.0005, byAnalysis.CalcExpandedUncertainty(0.02, Gost57851_1FractionExpandedUncertaintyType.Methanol), 9);
            Assert.Equal(0.1 * 0.02 + 0.0002, byDifference.CalcExpandedUncertainty(0.02, Gost57851_1FractionExpandedUncertaintyType.Methanol), 9);
            Assert.Equal(Gost57851_1FractionExpandedUncertaintyType.C2C10, byAnalysis.GetDgType("C3H8"));
            // Outside every range there is no uncertainty (NaN), which the absolute errors report as 0.
            Assert.True(double.IsNaN(byAnalysis.CalcExpandedUncertainty(30, Gost57851_1FractionExpandedUncertaintyType.C2C10)));
        }

        [Fact]
        public void Gost57851_2UncertaintyTablesRunOnPastTheirBandLimits()
        {
            var components = new[] { "C3H8" }.Select(f => DistComponent.Create(new Component { Names = { f }, Formula = f })).ToList();
            var condensate = new Gost57851_2_2017_DcExpandedUncertaintyCalculator(components, DistillationResponseFactor.Absolute, DistillationCalibrationUnits.Molar);
            var gas = new Gost57851_2_2017_DgExpandedUncertaintyCalculator(components);

            // The condensate's relative uncertainty goes on from 16 % at 10 % (21 - 0.5·10) down the next band.
            Assert.Equal(16.0, condensate.CalcExpandedUncertaintyByMolar(10), 9);
            Assert.Equal(19 - 0.3 * 20, condensate.CalcExpandedUncertaintyByMolar(20), 9);
            // Above 30 % the gas component's absolute uncertainty goes on at 0.016·x + 0.7, 1.18 at 30 %.
            Assert.Equal(0.016 * 50 + 0.7, gas.CalcExpandedUncertainty(50, Gost57851_2DgFractionExpandedUncertaintyType.Component), 9);
        }

        [Fact]
        public void ARunWithoutTheSimDisMarkingIsReportedNotDistilled()
        {
            var settings = new CombineSettings();
            Section(settings, Astm7096_19.DefaultSettings(), "CommonChromatograms\nDistillationCompositionComponents");
            var run = SimDis(1, false, P("C5", 1, 10), P("C6", 2, 20));

            var section = Astm7096_19.GetReportSection(Prepare(settings, run), settings, Astm7096_19.Id);

            // The channel bears the normalisation name but the run lacks the fractions process.
            Assert.Contains("DistillationErrorCheckSimDisMarkup", section.SubSections.SelectMany(s => s.Messages).Select(m => m.GetValue()));
            Assert.DoesNotContain(section.SubSections, s => s.Id == "IndComp");
        }

        [Fact]
        public void Gost57851_3ExtendedModeShowsThePeaksTableBesideTheChosenSections()
        {
            var settings = new CombineSettings();
            Section(settings, Gost57851_3_2017.DefaultSettings(), "CommonSettings");
            var config = new Gost57851_3_2017_Config(settings, Gost57851_3_2017.Id, Gost57851_3_2017.Id);
            var result = new Gost57851_3_2017_CalculationResult
            {
                ShortName = Resources.Distillation_Composition_UGC,
                Repeatability = new RepeatabilityResult { DistillationCommonResult = new DistillationCommonResult(new System.Collections.Generic.List<DistillationPackageResult>()) }
            };

            var subSections = new Gost57851_3_2017_ReportBuilder(config, true).MakeReportSubSections(Gost57851_3_2017.Id, Prepare(settings, SimDis(1, true, P("C5", 1, 10))), settings, result);

            // Only the settings were chosen; the extended mode adds its peaks table after them.
            Assert.Equal(new[] { "CalcSettings", "Peak" }, subSections.Select(s => s.Id));
        }

        [Fact]
        public void EveryStandardBroughtInRunsInThePlanner()
        {
            var ids = new[] { "Astm2598_16", "Astm2887_22", "Astm2887_24", "Astm7096_19", "Astm7096_25", "Astm7169_11", "Astm2421_2021", "En27941", "Astm7900_0_2018", "Astm7900_35_2018", "Astm7900_0_2025", "Astm7900_35_2025", "En15199_4_0_2015", "En15199_4_35_2015", "Gost57851_1_2017", "Gost57851_2_2017", "Gost57851_3_2017", "StoRaldeza55A", "StoRaldeza55B", "StoRaldeza56", "RRaldeza59_2010",
                "Astm6730_19", "Astm6733_01", "Astm5134_13", "Gost31371_7_2020_1", "Gost32507_2013a", "Gost32507_2013b", "Gost32507_35_2013b", "Gost34858_2022", "MI_313939_31_665_2023", "Gost32918_2014", "Gost54484_2011", "Gost34723_2021_1" };
            var settings = new HandedCombineSettings { Project = _folder.Project };
            foreach (var id in ids)
                settings.Calculations.Add(settings.GetCalculationSettings(id));
            var gas = new[] { Tuple.Create("CH4", 95.0), Tuple.Create("C2H6", 3.0), Tuple.Create("C3H8", 1.0), Tuple.Create("N2", 1.0) };
            settings.Package = new ChromatogramPackage { Chromatogram = _folder.Gas(1, gas) };
            settings.Package.AddChromatogram(_folder.Gas(2, gas));

            var data = (CombineData)new CombineExtension().PlannerCalc(settings, null).Result;

            // Each section is found by its id in the Calculations namespace and written (with its own notes
            // about what the gas runs lack); one that threw would end the report with the error in red.
            Assert.Equal(ids.Length, data.ReportSections.Count(s => ids.Contains(s.Name)));
            Assert.DoesNotContain("color:red", File.ReadAllText(ReportEngine.TempFileHtml));
            // The self-check of a standard whose signed library is absent refuses its section.
            Assert.Contains(data.ReportSections.First(s => s.Name == "RRaldeza59_2010").SubSections.SelectMany(s => s.Messages), m => m.GetValue().StartsWith("HashIncorrect"));
        }
    }
}
