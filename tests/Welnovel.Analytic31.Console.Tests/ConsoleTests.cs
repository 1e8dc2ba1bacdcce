using System.IO;
using System.Linq;
using Welnovel.Analytic31.CalibrationControl;
using Welnovel.Analytic31.Combine;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model.Helpers;
using Xunit;

namespace Welnovel.Analytic31.Console.Tests
{
    /// <summary>
    /// Each mode of Analytic31Console, run as the scheduler and the Panel start it.
    /// </summary>
    public class ConsoleTests
    {
        private const string CalibrationControl = "Welnovel.Analytic31.CalibrationControl";

        /// <summary>
        /// A process's exit status is the low byte of the code Main returns.
        /// </summary>
        private static int ExitCode(ConsoleResult result)
        {
            return (int)result & 0xFF;
        }

        [Fact]
        public void ShowPlanerExtensionListsTheExtensionsThatRunInThePlannerWithTheirTypes()
        {
            using (var program = new ConsoleProgram())
            {
                // The second run loads the extensions from the cache the first one wrote.
                foreach (var run in new[] { "folder", "cache" })
                {
                    Assert.Equal(0, program.Run("/showplanerextension"));

                    Assert.Contains("Id: " + CalibrationControl + "\nНазвание: Контроль градуировки\nГруппа: \nТип: Grad", program.Output);
                    Assert.Contains("Id: Welnovel.Analytic31.Calculation.CalculationMiddle", program.Output);
                    // MDL is no planner extension.
                    Assert.DoesNotContain("Welnovel.Analytic31.MDL", program.Output);
                }
            }
        }

        [Fact]
        public void BuildPlannerExtensionInfoWritesTheFileTheSchedulerReads()
        {
            using (var program = new ConsoleProgram())
            {
                Assert.Equal(0, program.Run("/buildplannerextensioninfo"));

                // Read as Planner.GetPlannerExtensionsInfo reads it (that one joins "Instruments\Planner"
                // with a backslash, which only the program's MONO_IOMAP maps here).
                var extensions = Serializer.DeserializeFromXml<PlannerExtension[]>(Path.Combine(program.Data, "Instruments", "Planner", Planner.PlannerInfoFileName));
                var calibration = Assert.Single(extensions, a => a.Id == CalibrationControl);
                Assert.Equal(ExtensionType.Grad, calibration.Type);
                Assert.Equal(ExtensionType.Common, Assert.Single(extensions, a => a.Id == "Welnovel.Analytic31.Calculation.CalculationMiddle").Type);
                Assert.DoesNotContain(extensions, a => a.Id == "Welnovel.Analytic31.MDL");
            }
        }

        [Fact]
        public void PlannerExecuteRunsTheExtensionWithItsPlanOnTheChromatogramsOfTheParameterFile()
        {
            using (var program = new ConsoleProgram())
            {
                var chromatograms = program.Save("control", ConsoleProgram.Chromatogram(1, "Бензол"), ConsoleProgram.Chromatogram(2, "Бензол"));
                // The plan as the planner editor saves it: the extension's settings in a storage file.
                var plan = Path.Combine(program.Root, "R2.plan");
                var storage = new UniversalStorage();
                new CalibrationControlSettings { ControlTypeEnum = ControlType.R2, ControlNormative = 0.99 }.RegisterIn(storage);
                storage.SaveToFile(plan);
                var param = Planner.MakeExtensionParamFile(CalibrationControl, plan, chromatograms);
                try
                {
                    // The runs hold no calibration: it is not acceptable, and each chromatogram is
                    // named for the scheduler.
                    Assert.Equal((int)ConsoleResult.BadChroms, program.Run("plannerexecute=" + param));
                }
                finally
                {
                    File.Delete(param);
                }

                var bad = program.Output.Split('\n').Where(a => a.StartsWith(PlannerMessage.cBadChrom)).Select(a => a.Substring(PlannerMessage.cBadChrom.Length).Trim());
                Assert.Equal(chromatograms.OrderBy(a => a), bad.OrderBy(a => a));
                Assert.Contains("R2", program.Output);
            }
        }

        [Fact]
        public void PlannerExecuteRunsCombineOnThePlansChromatogramsAndWritesItsReport()
        {
            using (var program = new ConsoleProgram())
            {
                var chromatograms = program.Save("helium", ConsoleProgram.Chromatogram(1, "He"), ConsoleProgram.Chromatogram(2, "He"));
                // The plan as the planner editor saves it: Combine's default sections in a storage file.
                var plan = Path.Combine(program.Root, "Combine.plan");
                var storage = new UniversalStorage();
                new CombineSettings().RegisterIn(storage);
                storage.SaveToFile(plan);
                var param = Planner.MakeExtensionParamFile(CombineExtension.CombineExtensionId, plan, chromatograms);
                try
                {
                    Assert.Equal(0, program.Run("plannerexecute=" + param));
                }
                finally
                {
                    File.Delete(param);
                }

                // The report is written under the data root's Reports folder.
                var report = Directory.GetFiles(Path.Combine(program.Data, "Reports"), "*.html", SearchOption.AllDirectories).Single();
                Assert.Contains("<h1>CommonInfo</h1>", File.ReadAllText(report));
            }
        }

        [Fact]
        public void PlannerExecuteGivesItsOwnCodesForAMissingOrBadParameterFileAndAnUnknownExtension()
        {
            using (var program = new ConsoleProgram())
            {
                var missing = Path.Combine(program.Root, "missing.xml");
                Assert.Equal(ExitCode(ConsoleResult.FileNotFound), program.Run("plannerexecute=" + missing));

                var corrupted = Path.Combine(program.Root, "corrupted.xml");
                File.WriteAllText(corrupted, "not xml");
                Assert.Equal(ExitCode(ConsoleResult.FileCorrupted), program.Run("plannerexecute=" + corrupted));

                var unknown = Planner.MakeExtensionParamFile("Welnovel.Analytic31.Unknown", null);
                try
                {
                    Assert.Equal(ExitCode(ConsoleResult.ExtensionNotFound), program.Run("plannerexecute=" + unknown));
                }
                finally
                {
                    File.Delete(unknown);
                }
            }
        }

        [Fact]
        public void WithoutWcfModeTheProgramPrintsItsIntroAndEnds()
        {
            using (var program = new ConsoleProgram())
            {
                Assert.Equal(0, program.Run());

                Assert.Contains("Данная версия аналитика работает только с Панелью управления", program.Output);
            }
        }

        /// <summary>
        /// The Panel's analysis host is reached over a duplex net.pipe channel, which Mono's WCF does
        /// not carry: the program loads the processing plugins and the user processes, then its
        /// connection fails as it would with no Panel running, and it ends.
        /// </summary>
        [Fact]
        public void WcfModeLoadsThePluginsAndEndsWhenThePanelCannotBeReached()
        {
            // User processes live in the common application data folder, outside the data root.
            var userProcess = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "Welnovel", "Analytic31", "UserProcess");
            var cache = Path.Combine(userProcess, "CustomProcessCache.info");
            var hadCache = File.Exists(cache);
            using (var program = new ConsoleProgram())
            {
                // Welnovel.Chromatogram.Report2.Process.UI's editor holds a WinForms WebBrowser that Mono cannot finalize: it would end the
                // process once the edit plugins are loaded.
                program.LeaveOut("Welnovel.Chromatogram.Report2.Process.UI.dll");
                try
                {
                    Assert.Equal(0, program.Run("wcfsessionid=" + System.Guid.NewGuid().ToString("N")));
                }
                finally
                {
                    if (!hadCache && File.Exists(cache))
                    {
                        File.Delete(cache);
                    }
                }

                Assert.Contains("Загрузка плагинов завершена", program.Output);
                Assert.Contains("Ошибка подключения к панели", program.Output);
            }
        }
    }
}
