using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Report2.Process;
using Welnovel.Chromatogram.Report2.Sections;
using Xunit;

namespace Welnovel.Reports.Tests
{
    public class Report2Tests
    {
        /// <summary>
        /// The Report2 process, run by the process engine on a chromatogram, writes the report's HTML with
        /// a row per peak in the peak table (its default columns, read by the paths the settings name) and
        /// the sample information (the program's build, the note of a channel made by subtraction).
        /// </summary>
        [Fact]
        public void TheProcessRendersTheChromatogramsHtmlReport()
        {
            var existed = File.Exists(ReportEngine.TempFileHtml);
            try
            {
                var chromatogram = Runs.Chromatogram("Sample 42");
                chromatogram.Channels.First().Peaks["CH4"].Calculation.Time = 1.25;
                // A channel made by subtraction: its content and ion range.
                chromatogram.Channels.First().AdditionInfo = "Blank-7|12.5|99.5";
                var process = new Process(Report.id);
                var sections = ReportSettings.InitSections();
                // No file formats: the HTML is only rendered (the HTML format would open the file in a browser).
                sections.First(s => s.Id == ReportEngine.Id).Parameters.First(p => p.Name == ReportEngine.ReportFormats).Value = "";
                // The chart is drawn by WPF, which Mono lacks.
                sections.First(s => s.Id == ChromatogramChart.Id).IsActive = false;
                new ReportSettings(Report.id, new PluginData { Package = new ChromatogramPackage { Chromatogram = chromatogram } }, process.Extras)
                {
                    SectionsString = ReportSettings.SaveReportSettingsToString(sections)
                };

                Runs.Run(chromatogram, process);

                var html = File.ReadAllText(ReportEngine.TempFileHtml);
                Assert.DoesNotContain("color:red", html);
                Assert.Contains("<td>C2H6</td>", html);
                // CH4's row: its retention time and its channel as the detector.
                Assert.Matches("<td>CH4 </td>.*>1.250</td>.*<td>FID </td>", html);
                // The column captions are the resources read under the parameters' names, not the names.
                Assert.DoesNotContain("PeaksResultParam.", html);
                // The build line carries the program's version, the subtraction line its channel, range and content.
                Assert.Matches(@"<td>SampleInfoApp</td>\s*<td>[^<]*\d+\.\d+\.\d+\.\d+</td>", html);
                var subtraction = Regex.Match(html, "<p>([^<]*Blank-7[^<]*)</p>").Groups[1].Value;
                Assert.All(new[] { "FID", "12.5", "99.5" }, part => Assert.Contains(part, subtraction));
            }
            finally
            {
                if (!existed) File.Delete(ReportEngine.TempFileHtml);
            }
        }

        /// <summary>
        /// With its default settings Report2 names each report from the run's analysis time and the report's
        /// own time, so the reports of two runs stand apart in the reports folder.
        /// </summary>
        [Fact]
        public void EachReportIsWrittenUnderItsOwnDefaultName()
        {
            var folder = Path.Combine(Runs.Root, "Report2 names");
            var existed = File.Exists(ReportEngine.TempFileHtml);
            foreach (var day in new[] { 1, 2 })
            {
                var chromatogram = Runs.Chromatogram("Sample " + day);
                chromatogram.AnalyseDate = new DateTime(2026, 3, day, 10, 0, 0);
                var process = new Process(Report.id);
                var sections = ReportSettings.InitSections();
                var engine = sections.First(s => s.Id == ReportEngine.Id).Parameters;
                engine.First(p => p.Name == ReportEngine.ReportFormats).Value = "TXT";
                engine.First(p => p.Name == ReportEngine.ReportPath).Value = folder;
                // Not opened in a viewer after writing.
                engine.First(p => p.Name == "ReportEngineOpen").Value = false;
                sections.First(s => s.Id == ChromatogramChart.Id).IsActive = false;
                new ReportSettings(Report.id, new PluginData { Package = new ChromatogramPackage { Chromatogram = chromatogram } }, process.Extras)
                {
                    SectionsString = ReportSettings.SaveReportSettingsToString(sections)
                };

                Runs.Run(chromatogram, process);
            }

            var names = Directory.GetFiles(folder, "*.txt").Select(Path.GetFileName).OrderBy(a => a).ToArray();
            Assert.Equal(2, names.Length);
            Assert.StartsWith("2026-03-01 10-00-00 -- ", names[0]);
            Assert.StartsWith("2026-03-02 10-00-00 -- ", names[1]);
            if (!existed) File.Delete(ReportEngine.TempFileHtml);
        }

        [Fact]
        public void TheMvi1329TableShowsEachValueUnderItsOwnHeader()
        {
            var table = SpecialMVI1329.GetMainTable(new BioliquidResult { Convergence = 0.03, ConvergenceStandart = "ОК" });
            var status = table.SimpleHeaders.IndexOf(Welnovel.Chromatogram.Report2.Properties.Resources.MVI1329ConvergenceStandart);
            Assert.Equal("ОК", table.Table[0][status].GetValue());
        }

        /// <summary>The retention temperature is the temperature channel's value at the peak top times the correction factor (1 by default).</summary>
        [Fact]
        public void TheRetentionTemperatureIsTheOvenValueAtThePeakTop()
        {
            var chromatogram = Runs.Chromatogram("Sample T");
            var oven = new Channel { Name = "Oven" };
            oven.Samples.Data = Enumerable.Repeat(120.0, 600).ToArray();
            chromatogram.Channels.Add(oven);
            chromatogram.Channels["FID"].Peaks["CH4"].Points = new PeakPoints();
            var section = SpecialRetentionTemperature.Default();
            section.Parameters.First(p => p.Name == "RetentionTemperatureTemperatureChannelName").Value = "Oven";
            section.Parameters.First(p => p.Name == "RetentionTemperatureComponentName").Value = "CH4";
            var data = new PluginData { Package = new ChromatogramPackage { Chromatogram = chromatogram } };

            var line = SpecialRetentionTemperature.GetReportSection(data, section).SubSections[0].Messages[0].GetValue();

            Assert.EndsWith("CH4 : 120", line);
        }
    }
}
