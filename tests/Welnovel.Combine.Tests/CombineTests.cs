using System;
using System.IO;
using System.Linq;
using Welnovel.Analytic31.Combine;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Calculations;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Xunit;

namespace Welnovel.Combine.Tests
{
    /// <summary>A temporary data root with a project folder; removed with the report files Combine writes.</summary>
    public sealed class CombineFolder : IDisposable
    {
        /// <summary>
        /// A unique root per fixture, so parallel runs do not collide.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "combine-" + Guid.NewGuid().ToString("N"));

        public CombineFolder()
        {
            Directory.CreateDirectory(Project);
            // Points the data path at this root for every test in the class.
            Analytic3DataPath.TmpRoot = Root;
        }

        public string Project => Path.Combine(Root, "Projects", "Gas");

        /// <summary>A natural-gas chromatogram of the project with its calculated concentrations.</summary>
        public Welnovel.Chromatogram.Model.Chromatogram Gas(int number, params Tuple<string, double>[] concentrations)
        {
            var channel = new Channel { Name = "TCD", IsIntegrable = true };
            foreach (var c in concentrations)
            {
                var peak = new Peak { Name = c.Item1, Points = new PeakPoints() };
                // Area is ten times the concentration, and the delta is 1% of it: 30 gives 30 ±
                // 0.3.
                peak.Calculation.Area = c.Item2 * 10;
                peak.Calculation.Concentration = new DeltaValue { Value = c.Item2, Delta = c.Item2 / 100 };
                channel.Peaks.Add(peak);
            }
            // The number is also used as the day of the analysis date, so it must be a valid day
            // of the month, 1 to 31, or the DateTime constructor throws.
            var chromatogram = new Welnovel.Chromatogram.Model.Chromatogram { Name = "Gas", Number = number, Provider = Path.Combine(Project, ".chromatograms", number + ".chrx"), AnalyseDate = new DateTime(2026, 1, number) };
            chromatogram.Channels.Add(channel);
            return chromatogram;
        }

        public void Dispose()
        {
            Analytic3DataPath.TmpRoot = null;
            if (Directory.Exists(Root)) Directory.Delete(Root, true);
            // The report engine's temporary HTML and its .xml lie outside Root, so they are
            // deleted separately.
            foreach (var file in new[] { ReportEngine.TempFileHtml, Path.ChangeExtension(ReportEngine.TempFileHtml, ".xml") }.Where(File.Exists))
                File.Delete(file);
        }
    }

    /// <summary>
    /// Combine settings carrying the package and the project as the host hands them on with a run
    /// (CombineStream's settings add a settings file, whose loading shows WPF message boxes).
    /// </summary>
    public class HandedCombineSettings : CombineSettings
    {
        public ChromatogramPackage Package { get; set; }

        public string Project { get; set; }
    }

    /// <summary>
    /// One CombineFolder is shared by all tests of this class.
    /// </summary>
    public class CombineTests : IClassFixture<CombineFolder>
    {
        private readonly CombineFolder _folder;

        public CombineTests(CombineFolder folder)
        {
            _folder = folder;
        }

        private ChromatogramPackage Package()
        {
            var gas = new[] { Tuple.Create("CH4", 95.0), Tuple.Create("C2H6", 4.0), Tuple.Create("N2", 1.0) };
            // Two chromatograms with the same gases, so each component appears twice among all
            // peaks.
            var package = new ChromatogramPackage { Chromatogram = _folder.Gas(1, gas) };
            package.AddChromatogram(_folder.Gas(2, gas));
            return package;
        }

        [Fact]
        public void HandedRunBuildsTheSectionsAndWritesTheReport()
        {
            var extension = new CombineExtension();

            var planned = extension.PlannerCalc(new HandedCombineSettings { Project = _folder.Project, Package = Package() }, null);

            var data = Assert.IsType<CombineData>(planned.Result);
            Assert.Equal(ConsoleResult.Ok, planned.PlanResult);
            Assert.Equal(2, data.AllPeaks.Count(p => p.Name == "CH4"));
            Assert.Contains(data.ReportSections, s => s.Name == "CommonInfo");
            // The report file is ReportPath with ".html" appended.
            Assert.Contains("<h1>CommonInfo</h1>", File.ReadAllText(data.ReportPath + ".html"));
            // The result view (Welnovel.Analytic31.Combine.UI) shows the temporary HTML the report engine leaves behind.
            Assert.Contains("<h1>CommonInfo</h1>", File.ReadAllText(ReportEngine.TempFileHtml));
        }

        [Fact]
        public void AReportWhoseNameHasADotIsCopiedToTheLimsFolder()
        {
            var settings = new HandedCombineSettings { Project = _folder.Project, Package = Package() };
            // The dot in "Gas 1.5" must not be taken for an extension. The LIMS copy is expected
            // as "Gas 1.5.html".
            settings.Package.Chromatogram.Sample.Name = "Gas 1.5";
            settings.Calculations.First(c => c.Id == ReportEngine.Id).Parameters.First(p => p.Name == "ReportFileNameTemplate").Value = Path.Combine(_folder.Root, "Reports", "{SampleName}");
            var lims = settings.Calculations.First(c => c.Id == Lims.Id);
            // The LIMS copy is turned on explicitly for this test.
            lims.IsActive = true;
            var folder = Directory.CreateDirectory(Path.Combine(_folder.Root, "Lims")).FullName;
            lims.Parameters.First(p => p.Name == "LimsFolder").Value = folder;

            new CombineExtension().PlannerCalc(settings, null);

            Assert.True(File.Exists(Path.Combine(folder, "Gas 1.5.html")));
        }

        [Fact]
        public void PlannerSettingsKeepTheirSectionsAndEnumValuesAsAString()
        {
            var settings = new CombineSettings();
            var en589 = En589_2008.DefaultSettings();
            // Mass is set so the enum must survive the round trip through the string form.
            en589.Parameters.First(p => p.Name == "CommonConcType").Value = ConcType.Mass;
            settings.Calculations.Add(en589);

            var stored = settings.CalculationsAsString;
            var restored = new CombineSettings { CalculationsAsString = stored };

            var calculation = restored.Calculations.Single(c => c.Id == En589_2008.Id);
            Assert.Equal(ConcType.Mass, calculation.Parameters.First(p => p.Name == "CommonConcType").Value);
            // A parameter that was never changed keeps its default, 101.325, after restoring.
            Assert.Equal(101.325, calculation.Parameters.First(p => p.Name == "En589AtmPressure").Value);
            // The calculations come back in the same order.
            Assert.Equal(settings.Calculations.Select(c => c.Id), restored.Calculations.Select(c => c.Id));
        }

        [Fact]
        public void ComponentsSummedByGroupAddTheirUncertaintiesInQuadrature()
        {
            var chromatogram = _folder.Gas(1, Tuple.Create("i-C4H10", 30.0), Tuple.Create("n-C4H10", 40.0));
            foreach (var peak in chromatogram.Channels[0].Peaks)
                peak.Group = "C4";
            var data = DataPreparation.PreparationProcess(new CombineData(new ChromatogramPackage { Chromatogram = chromatogram }, _folder.Project), new CombineSettings());

            // Sums by group are on by default: 30 ± 0.3 and 40 ± 0.4 give 70 ± 0.5.
            var group = DataPreparation.GetAllGruppedPeaks(data.AllPeaks, false).Single();
            // √(0.3² + 0.4²) = √0.25 = 0.5. A plain sum of the deltas would give 0.7.
            Assert.Equal(70.0, group.Conc.Value, 9);
            Assert.Equal(0.5, group.Conc.Delta, 9);
        }
    }
}
