using System.IO;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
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
                Assert.Equal(0, program.Run("/showplanerextension"));

                Assert.Contains("Id: " + CalibrationControl, program.Output);
                Assert.Contains("Тип: Grad", program.Output);
                Assert.Contains("Id: Welnovel.Analytic31.Calculation.CalculationMiddle", program.Output);
                // MDL is no planner extension.
                Assert.DoesNotContain("Welnovel.Analytic31.MDL", program.Output);
            }
        }

        [Fact]
        public void BuildPlannerExtensionInfoWritesTheFileTheSchedulerReads()
        {
            using (var program = new ConsoleProgram())
            {
                Assert.Equal(0, program.Run("/buildplannerextensioninfo"));

                Assert.True(File.Exists(Path.Combine(program.Data, "Instruments", "Planner", Planner.PlannerInfoFileName)));
                var extensions = Planner.GetPlannerExtensionsInfo();
                var calibration = Assert.Single(extensions, a => a.Id == CalibrationControl);
                Assert.Equal(ExtensionType.Grad, calibration.Type);
                Assert.Equal(ExtensionType.Common, Assert.Single(extensions, a => a.Id != CalibrationControl).Type);
            }
        }

        [Fact]
        public void PlannerExecuteRunsTheExtensionOnTheChromatogramsOfTheParameterFile()
        {
            using (var program = new ConsoleProgram())
            {
                var chromatograms = program.Save("control", ConsoleProgram.Chromatogram(1, "Бензол"), ConsoleProgram.Chromatogram(2, "Бензол"));
                var param = Planner.MakeExtensionParamFile(CalibrationControl, null, chromatograms);
                try
                {
                    // No calibrated peak: the calibration is not acceptable, and each chromatogram is
                    // named for the scheduler.
                    var code = program.Run("plannerexecute=" + param); File.WriteAllText("/tmp/a31trial/dbg.txt", string.Join("\n", chromatograms) + "\n" + program.Output + File.ReadAllText(param));
                    Assert.Equal((int)ConsoleResult.BadChroms, code);
                }
                finally
                {
                    File.Delete(param);
                }

                var bad = program.Output.Split('\n').Where(a => a.StartsWith(PlannerMessage.cBadChrom)).Select(a => a.Substring(PlannerMessage.cBadChrom.Length).Trim());
                Assert.Equal(chromatograms.OrderBy(a => a), bad.OrderBy(a => a));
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
    }
}
