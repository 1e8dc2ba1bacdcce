using System.IO;
using System.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.SmartReport.Process;
using Welnovel.Chromatogram.SmartReport.Process.Helpers;
using Welnovel.Chromatogram.SmartReport.Process.Properties;
using Welnovel.Chromatogram.SmartReport.Process.Wrappers;
using Xunit;

namespace Welnovel.Reports.Tests
{
    /// <summary>
    /// The SmartReport process and its templates manager run on the WPF dispatcher (Application.Current),
    /// which Mono lacks: here the logic under them - the slave templates the process registers, merged into
    /// the master template (as Analytic31Console registers it) and laid out by its default settings.
    /// </summary>
    public class SmartReportTests
    {
        [Fact]
        public void TheMasterTemplateShowsTheSlavePagesItsDefaultSettingsName()
        {
            var chromatogram = Runs.Chromatogram("Sample 42");
            var data = new PluginData { Package = new ChromatogramPackage { Chromatogram = chromatogram } };
            TemplatesRegistrator.RegisterTemplates(data);
            var slaves = data.ReportTemplates.Select(t => (Welnovel.Chromatogram.SmartReport.Process.ReportTemplate)new ResourceReportTemplate(t.Name, t.Template, t.DefaultSettings)).ToList();
            var report = new SmartReport<SmartReportSettings> { Settings = new SmartReportSettings(new Extras(), chromatogram.UserInfo, null) };
            using (var stream = new MemoryStream(Resources.MasterMainPage))
                report.SmartLoad(stream);

            report.Merge(slaves);
            var wrapper = new SmartReportWrapper(report, Resources.DefaultSettings);
            wrapper.Deserialize(Resources.DefaultSettings);

            Assert.Equal(11, wrapper.MainPage.Bands.Count);
            Assert.Equal(new[] { "pSlaveSampleInfo", "pSlaveGraph", "pSlaveTablePeak", "pSlaveCalibration", "pSlaveInstrumentMethod" },
                wrapper.Pages.Where(p => p.IsVisible).Select(p => p.Id).ToArray());
        }
    }
}
