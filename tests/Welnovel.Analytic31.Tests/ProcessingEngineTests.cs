using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Analytic31.Tests
{
    public class ProcessingEngineTests
    {
        public ProcessingEngineTests()
        {
            Engine.Init();
        }

        [Fact]
        public void RunExecutesOnlyTheEnabledProcessesOfTheChromatogram()
        {
            var package = new ChromatogramPackage();
            package.Chromatogram.Processes.Add(new Process(Engine.MarkId));
            package.Chromatogram.Processes.Add(new Process(Engine.MarkId) { IsEnabled = false });
            package.Chromatogram.Processes.Add(new Process("Welnovel.Tests.Missing"));
            var engine = new SimpleCalculation();

            var result = engine.Run(new PluginData { Package = package }, new ProjectSettings(new UniversalStorage()), true);

            // A single bracketed MarkId means the disabled copy added nothing, and the unknown id
            // neither threw nor wrote.
            Assert.Equal("[" + Engine.MarkId + "]", result.Package.Chromatogram.Comment);
            // The caller's package is left as it was when the run works on a clone.
            Assert.Null(package.Chromatogram.Comment);
        }
    }
}
