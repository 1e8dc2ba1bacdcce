using System.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.SmartReport.Process;
using Welnovel.Chromatogram.SmartReport.Process.Helpers;
using Welnovel.Chromatogram.SmartReport.Process.Properties;
using Xunit;

namespace Welnovel.Reports.Tests
{
    /// <summary>
    /// The SmartReport process runs its report on the WPF dispatcher (Application.Current), which Mono lacks:
    /// here the logic under it - the templates the process and the program register, merged into the master
    /// template and laid out by its default settings.
    /// </summary>
    public class SmartReportTests
    {
        [Fact]
        public void TheMasterTemplateShowsTheSlavePagesItsDefaultSettingsName()
        {
            var chromatogram = Runs.Chromatogram("Sample 42");
            var data = new PluginData { Package = new ChromatogramPackage { Chromatogram = chromatogram } };
            TemplatesRegistrator.RegisterTemplates(data);
            data.ReportTemplates.Add(new Welnovel.Chromatogram.Model.ReportTemplate(Resources.Process_Standard, Resources.MasterMainPage) { DefaultSettings = Resources.DefaultSettings });
            var settings = new SmartReportSettings(new Extras(), chromatogram.UserInfo, new TemplatesManager(data.ReportTemplates, data.ReportTemplatesPath));

            using (var manager = new ReportSettingsManager(settings))
            {
                Assert.True(manager.Initialized.WaitOne(20000));
                manager.PrepareReport();

                Assert.Equal(Resources.Process_Standard, settings.TemplateId);
                var shown = new[] { "pSlaveSampleInfo", "pSlaveGraph", "pSlaveTablePeak", "pSlaveCalibration", "pSlaveInstrumentMethod" };
                Assert.Equal(shown, manager.Report.Pages.Select(p => p.Id).ToArray());
                Assert.Equal(shown.Select(p => ReportMerger.Band + p).ToArray(), manager.Report.MainPage.Bands.OfType<FastReport.DataBand>().Select(b => b.Name).ToArray());
            }
        }
    }
}
