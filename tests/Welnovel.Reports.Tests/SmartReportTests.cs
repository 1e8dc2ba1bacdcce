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
        /// <summary>
        /// The master template merged with the slave templates the process registers for a run, laid
        /// out by its default settings.
        /// </summary>
        private static SmartReportWrapper Layout()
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
            return wrapper;
        }

        [Fact]
        public void TheMasterTemplateShowsTheSlavePagesItsDefaultSettingsName()
        {
            var wrapper = Layout();

            // A band for each of the 11 slave pages, and the master's title band.
            Assert.Equal(12, wrapper.MainPage.Bands.Count);
            Assert.Equal(new[] { "pSlaveSampleInfo", "pSlaveGraph", "pSlaveTablePeak", "pSlaveCalibration", "pSlaveInstrumentMethod" },
                wrapper.Pages.Where(p => p.IsVisible).Select(p => p.Id).ToArray());
        }

        /// <summary>
        /// The template editor (TemplateEditor) clones a table page behind its source and hides another;
        /// the layout it stores in the settings brings both back when the template is laid out again.
        /// </summary>
        [Fact]
        public void TheEditorsClonedAndHiddenPagesComeBackFromTheStoredLayout()
        {
            var edited = Layout();
            var table = edited.Pages.First(p => p.Id == "pSlaveTablePeak");
            // As ComamndCloneExecuted and CoammandHideExecuted do.
            edited.Pages.Insert(edited.Pages.IndexOf(table) + 1, table.Clone("c1"));
            var graph = edited.Pages.First(p => p.Id == "pSlaveGraph");
            graph.IsVisible = false;
            var stored = edited.Serialize();

            var restored = Layout();
            restored.Deserialize(stored);

            var visible = restored.Pages.Where(p => p.IsVisible).OrderBy(p => p.Order).ToArray();
            Assert.DoesNotContain(visible, p => p.Id == "pSlaveGraph");
            var index = System.Array.FindIndex(visible, p => p.Id == "pSlaveTablePeak" && string.IsNullOrEmpty(p.CloneId));
            Assert.Equal("c1", visible[index + 1].CloneId);
        }

        /// <summary>
        /// A stored layout may hold a page that the template no longer has (here the peak table of an
        /// older template under another id, its band switched off and filtered): it is skipped, and its
        /// bands do not land on the page stored before it.
        /// </summary>
        [Fact]
        public void AStoredPageTheTemplateNoLongerHasLeavesThePageBeforeItAsStored()
        {
            System.Func<string, string[]> bandsShown = stored =>
            {
                var wrapper = Layout();
                wrapper.Deserialize(stored);
                var table = (TablePageWrapper)wrapper.Pages.First(p => p.Id == "pSlaveTablePeak");
                return table.FlatBands.OfType<DataBandWrapper>().Select(b => b.Band.Name + " " + b.IsEnabled + " " + b.Filter).ToArray();
            };
            var saved = Layout().Serialize();
            var document = System.Xml.Linq.XDocument.Parse(saved);
            var page = document.Root.Elements().First(e => (string)e.Attribute("Id") == "pSlaveTablePeak");
            var gone = new System.Xml.Linq.XElement(page);
            gone.SetAttributeValue("Id", "pSlaveTableGone");
            foreach (var band in gone.Descendants("Band"))
            {
                band.SetAttributeValue("IsVisible", "False");
                band.SetAttributeValue("Filter", "false");
            }
            page.AddAfterSelf(gone);

            var shown = bandsShown(document.Declaration + document.ToString());

            Assert.Equal(new[] { "dSlaveTablePeakSHOW True " }, shown);
        }

        /// <summary>
        /// Each text field of the shipped templates (the master merged with its slaves, alone and with the slaves
        /// CalcPhthalides.Process's Init registers; BioliquidAlcoholReport.Process's and CalcPhthalides.Process's) names a data source and a member of the rows that the process
        /// registers for the run.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData(null, true)]
        [InlineData("BioliquidAlcoholReport")]
        [InlineData("CalcPhthalides")]
        public void EveryFieldOfTheTemplatesIsBoundToTheDataTheProcessRegisters(string process, bool phthalidesSlave = false)
        {
            var chromatogram = Runs.Chromatogram("Sample 42");
            var data = new PluginData { Package = new ChromatogramPackage { Chromatogram = chromatogram } };
            TemplatesRegistrator.RegisterTemplates(data);
            if (phthalidesSlave)
                new CalcPhthalides.CalcPhthalides().Init(data, new Extras());
            var settings = new SmartReportSettings(new Extras(), chromatogram.UserInfo, null);
            var report = new SmartReport<SmartReportSettings> { Settings = settings };
            var template = process == null ? Resources.MasterMainPage
                : (byte[])new System.Resources.ResourceManager(process + ".Properties.Resources", System.Reflection.Assembly.Load(process + ".Process")).GetObject("ReportTemplate");
            using (var stream = new MemoryStream(template))
                report.SmartLoad(stream);
            report.Merge(data.ReportTemplates.Select(t => (Welnovel.Chromatogram.SmartReport.Process.ReportTemplate)new ResourceReportTemplate(t.Name, t.Template, t.DefaultSettings)).ToList());

            // The manager's template loading and its templates manager run on WPF: here it only hands on the settings.
            var manager = (ReportSettingsManager)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(ReportSettingsManager));
            typeof(ReportSettingsManager).GetField("_settings", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(manager, settings);

            ReportProcessor.PrepareReportData(data, manager, report);

            var fields = report.AllObjects.OfType<FastReport.TextObject>().Select(t => t.Text).Where(t => t.StartsWith("[")).ToArray();
            Assert.NotEmpty(fields);
            Assert.Equal(phthalidesSlave, report.AllObjects.OfType<FastReport.TextObject>().Any(t => t.Name.StartsWith("tdSlavePhthalides")));
            foreach (var field in fields)
            {
                var path = field.Trim('[', ']').Split('.');
                var source = report.GetDataSource(path[0]);
                Assert.True(source != null && source.Enabled, field);
                // This run has no passport user fields.
                if (source.Rows.Count == 0) continue;
                var type = source.Rows[0].GetType();
                foreach (var member in path.Skip(1))
                {
                    var property = type.GetProperty(member);
                    Assert.True(property != null, field);
                    type = property.PropertyType;
                }
            }
        }
    }
}
