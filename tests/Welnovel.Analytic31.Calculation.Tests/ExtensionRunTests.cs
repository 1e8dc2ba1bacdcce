using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Analytic31.Calculation.Tests
{
    /// <summary>
    /// Each extension as the program runs it: found by Id after Extensions.Init, its settings filled
    /// with chosen chromatograms, then Calculate.
    /// </summary>
    public class ExtensionRunTests
    {
        /// <summary>
        /// Calculations is static, so only the first test in a process reads the extension folder;
        /// later constructors reuse the loaded extensions.
        /// </summary>
        public ExtensionRunTests()
        {
            Program.Init();
            if (Extensions.Calculations == null)
            {
                Extensions.Init(Paths.Extension);
            }
        }

        /// <summary>
        /// Chooses the chromatograms of a project for the first groups, as the selector does.
        /// </summary>
        private static ICalculation Select(string id, string project, params string[][] groups)
        {
            // GroupsInfo must already hold at least as many groups as are given, or the index
            // throws. Groups past those given keep their settings.
            var extension = Extensions.GetExtension(id);
            var settings = extension.GetSettings();
            for (var i = 0; i < groups.Length; i++)
            {
                settings.GroupsInfo[i].Project = Program.Project(project);
                settings.GroupsInfo[i].Chromatograms = groups[i].ToList();
            }
            return extension;
        }

        [Fact]
        public void RtlPutsTheChromatogramsOfTheGroupIntoOnePackage()
        {
            // The saved array is passed as the single group, so only GroupsInfo[0] is filled.
            var chromatograms = Program.Save("rtl", Program.Chromatogram(1, "Метан", 1), Program.Chromatogram(2, "Метан", 2));
            var extension = Select("Welnovel.Analytic31.RTL", "rtl", chromatograms);

            extension.Calculate();

            var package = Assert.IsType<ChromatogramPackage>(extension.Result);
            Assert.Same(package, extension.ReportResult);
            // Sorted first, because the test does not rely on the order of the package's
            // chromatograms.
            Assert.Equal(new[] { 1, 2 }, package.AllChromatograms.Select(a => a.Number).OrderBy(a => a));
        }

        [Fact]
        public void MdlIsStudentsValueTimesTheDeviationOfSevenSpikedRuns()
        {
            // The mean is 1.0, the sum of squares is 0.1, and s = sqrt(0.1 / 6) ≈ 0.1291, so MDL ≈
            // 3.143 × 0.1291 ≈ 0.406.
            var values = new[] { 1.0, 1.1, 0.9, 1.2, 0.8, 1.0, 1.0 };
            var spiked = Program.Save("mdl", values.Select((v, i) => Program.Chromatogram(i + 1, "Бензол", v)).ToArray());
            var extension = Select("Welnovel.Analytic31.MDL", "mdl", spiked);

            extension.Calculate();

            var component = Assert.Single(((dynamic)extension.Result).Components);
            var mean = values.Average();
            var s = Math.Sqrt(values.Sum(v => (v - mean) * (v - mean)) / (values.Length - 1));
            Assert.Equal("Бензол", (string)component.Name);
            Assert.Equal(mean, (double)component.XMid, 6);
            // t(0.99; n - 1 = 6) = 3.143
            Assert.Equal(3.143 * s, (double)component.MDLs, 3);
        }

        [Fact]
        public void AveragesCombineTheChosenChromatogramsIntoOneResult()
        {
            var chromatograms = Program.Save("middle", Program.Chromatogram(1, "Этан", 1), Program.Chromatogram(2, "Этан", 3));
            var extension = Select(Extensions.CalcMiddleId, "middle", chromatograms);

            extension.Calculate();

            dynamic result = extension.Result;
            Assert.Equal(2, ((ChromatogramPackage)result.Package).AllChromatograms.Count());
            // Two runs of the same peak give one averaged peak, not one per run.
            var peak = Assert.Single((ResultPeak[])result.CalcMidle);
            Assert.Equal("Этан", peak.Peak.Name);
        }

        [Fact]
        public void AveragesTakeAChannelNamedWithASuffixAsTheSameChannel()
        {
            var numbered = Program.Chromatogram(1, "Этан", 1);
            var plain = Program.Chromatogram(2, "Этан", 3);
            // Only the first run's channel carries the "-1" suffix, yet the average still comes
            // out on one channel named without it.
            numbered.Chromatogram.Channels[0].Name = "ПИД-1";
            // a detector's channels (a non-permanent one is taken for a mass spectrometer's)
            numbered.Chromatogram.Channels[0].IsPermanent = plain.Chromatogram.Channels[0].IsPermanent = true;
            var extension = Select(Extensions.CalcMiddleId, "middlenames", Program.Save("middlenames", numbered, plain));

            extension.Calculate();

            var peak = Assert.Single((ResultPeak[])((dynamic)extension.Result).CalcMidle);
            Assert.Equal("ПИД", peak.Channel.Name);
        }

        [Fact]
        public void SearchReportsTheChromatogramsOfTheProjectThatMatchTheQuery()
        {
            var saved = Program.Save("search", Program.Chromatogram(1, "Метан", 1), Program.Chromatogram(2, "Гексан", 1));
            // The view is handed this store under the "DataStore" key, and the search reads the
            // project from it.
            var store = Common.CreateStore(Program.Project("search"));
            var extension = Extensions.GetExtension("Welnovel.Analytic31.Search");
            ((dynamic)extension.GetSettings()).PeakName = "Гекс";
            extension.SetHost(Program.View<IAnalytic31View>(Tuple.Create("DataStore", (object)store)));
            var found = new System.Collections.Generic.List<object>();
            extension.OnPartCalc += (sender, part) =>
            {
                // Null parts carry nothing and are skipped.
                if (part != null)
                {
                    found.AddRange(((System.Collections.IEnumerable)part).Cast<object>());
                }
            };

            extension.Calculate();

            // The matches reach the view from the search's reporting worker.
            System.Threading.SpinWait.SpinUntil(() => found.Count > 0, 15000);
            // SpinUntil gives up silently after 15 s, and the test then fails here on an empty
            // list.
            var match = Assert.Single(found);
            // Of the two peak names, only "Гексан" contains "Гекс".
            Assert.Equal(2, ((dynamic)match).Number);
        }
    

        [Fact]
        public void CalibrationControlAcceptsALinearCalibrationByItsDetermination()
        {
            var analysis = Program.Chromatogram(1, "Бензол", 0);
            analysis.Chromatogram.Channels[0].Peaks[0].Calculation.Area = 150;
            analysis.Chromatogram.ProcessCalibration.Type = CalibrationType.ExternalStandard;
            // External standard with no norm, no basic component and no response for unknown
            // peaks, so the concentration checked below comes from the calibration alone.
            analysis.Chromatogram.ProcessQuantitation.Norm = 0;
            analysis.Chromatogram.ProcessQuantitation.Basic = null;
            analysis.Chromatogram.ProcessQuantitation.Unknowns = DefaultResponse.None;
            var packages = new List<ChromatogramPackage> { analysis };
            // Levels 1 to 3 give 10/100, 20/200 and 30/300. That is an exact line with a response
            // of 10 per unit, so R² = 1 clears the 0.99 normative.
            for (var level = 1; level <= 3; level++)
            {
                var standard = Program.Chromatogram(level + 1, "Бензол", 0, ChromatogramPurpose.Calibration);
                standard.Chromatogram.Channels[0].Peaks[0].Concentration.Value = 10 * level;
                standard.Chromatogram.Channels[0].Peaks[0].Calculation.Area = 100 * level;
                packages.Add(standard);
            }
            var extension = Select("Welnovel.Analytic31.CalibrationControl", "calibration", Program.Save("calibration", packages.ToArray()));
            dynamic settings = extension.GetSettings();
            settings.ControlNormative = 0.99;
            // Parsed by name against the setting's own enum type; if that type has no "R2",
            // Enum.Parse throws.
            settings.ControlTypeEnum = (dynamic)Enum.Parse(settings.ControlTypeEnum.GetType(), "R2");

            // PlannerCalc is used rather than Calculate because it hands back the plan result as
            // well as the report.
            var result = extension.PlannerCalc(extension.GetSettings(), new CalculationObject(null));

            // The planner gets Ok, the report the verdict in the first value slots of the chromatogram.
            Assert.Equal(ConsoleResult.Ok, result.PlanResult);
            var chromatogram = ((ChromatogramPackage)result.ReportResult).Chromatogram;
            Assert.Equal(0, chromatogram.Doubles.Value0);
            Assert.StartsWith("Градуировка приемлема", chromatogram.Strings.Value0);
            // 150 / (100 / 10)
            Assert.Equal(15, chromatogram.Channels[0].Peaks[0].Calculation.Concentration.Value, 6);
        }
    }
}
