using System.Linq;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Analytic31.Calculation.Tests
{
    public class LoadingTests
    {
        public LoadingTests()
        {
            Program.Init();
        }

        [Fact]
        public void PluginsComeFromTheProgramFolderAndProcessesAndAreThenServedFromTheCache()
        {
            PluginsCache.LoadPlugins();

            var ids = PluginsCache.Processes.Select(a => a.Id).ToArray();
            // Only *.Process.dll / *.UI.dll files are plugin libraries: DataProcess.dll beside them adds nothing.
            Assert.Contains(PluginsCache.Processes, a => a.GetType().Assembly.GetName().Name == "Welnovel.Chromatogram.FormulaCalculator.Process");
            Assert.Contains(PluginsCache.Processes, a => a.GetType().Assembly.GetName().Name == "Welnovel.Chromatogram.CopyChannel.Process");
            Assert.Contains(PluginsCache.Processes, a => a.GetType().Assembly.GetName().Name == "Welnovel.Chromatogram.Checkup.Process");
            Assert.DoesNotContain(PluginsCache.Processes, a => a.GetType().Assembly.GetName().Name == "Welnovel.Analytic31.DataProcess");

            Assert.True(PluginsCache.LoadCache());

            // From the cache the plugins are proxies that load their library on first use.
            Assert.All(PluginsCache.Processes, a => Assert.IsAssignableFrom<CacheBase<IProcessPlugin>>(a));
            Assert.Equal(ids.OrderBy(a => a), PluginsCache.Processes.Select(a => a.Id).OrderBy(a => a));
        }

        [Fact]
        public void ExtensionsInitFindsTheCalculationsOfTheExtensionFolder()
        {
            Extensions.Init(Paths.Extension);

            var ids = Extensions.Calculations.Select(a => a.Id).ToArray();
            Assert.Contains(Extensions.CalcMiddleId, ids);
            Assert.Contains("Welnovel.Analytic31.MDL", ids);
            Assert.Contains("Welnovel.Analytic31.RTL", ids);
            Assert.Contains("Welnovel.Analytic31.Search", ids);
            Assert.Contains("Welnovel.Analytic31.CalibrationControl", ids);
            // A library with types that cannot load still gives the ones that did.
            Assert.Contains("Welnovel.Analytic31.SequenceReview", ids);
            // Settings belong to their calculation by Id (the WPF settings editors do not load under Mono).
            Assert.Equal("Welnovel.Analytic31.MDL", Extensions.GetSettings("Welnovel.Analytic31.MDL").IdCalculation);
        }
    }
}
