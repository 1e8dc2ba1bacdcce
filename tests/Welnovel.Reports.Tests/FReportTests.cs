using System.IO;
using System.Linq;
using FastReport;
using Welnovel.Chromatogram.FReport.Process;
using Welnovel.Chromatogram.FReport.Process.Data;
using Welnovel.Chromatogram.FReport.Process.Helpers;
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Reports.Tests
{
    /// <summary>
    /// The FReport process runs its report on the WPF dispatcher (Application.Current), which Mono lacks:
    /// here the logic under it - the template the process registers, chosen by the settings and loaded.
    /// </summary>
    public class FReportTests
    {
        /// <summary>The data root must be set before the report process's static fields read it (Mono may run them when the test is compiled).</summary>
        static FReportTests()
        {
            Assert.NotNull(Runs.Root);
        }

        [Fact]
        public void TheSettingsChooseAndLoadTheTemplateTheProcessRegisters()
        {
            var data = new PluginData { Package = new ChromatogramPackage { Chromatogram = Runs.Chromatogram("Sample 42") } };
            ((IPluginInit)new ReportProcess()).Init(data, new Extras());

            var settings = new ReportSettings(new Extras(), data);
            var template = settings.ReportManager.GetReport(settings.TemplatePath);
            var report = new WelnovelReport<ReportSettings> { Settings = settings };
            using (var stream = new MemoryStream(template.ReportTemplate.Template))
                report.SmartLoad(stream);

            Assert.Equal(ReportProcess.ReportTemplate.Name, settings.TemplatePath);
            Assert.Single(report.Pages.OfType<ReportPage>().Single().AllObjects.OfType<DataBand>());
        }

        /// <summary>
        /// The editor builds the settings before any chromatogram is loaded, and a chromatogram may have no
        /// channel to draw: both give an empty result.
        /// </summary>
        [Fact]
        public void SettingsAndChartsAreBuiltWithNothingToShow()
        {
            Assert.Null(new ReportSettings(new Extras(), new PluginData { Package = null }).Chromatogram);

            var chromatogram = Runs.Chromatogram("Sample 42");
            chromatogram.Channels[0].IsIntegrable = false;
            Assert.Empty(new GraphicData(chromatogram, true, 10, false).Parts);
        }
    }
}
