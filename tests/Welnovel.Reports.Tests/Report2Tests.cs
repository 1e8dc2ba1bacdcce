using System;
using System.IO;
using System.Linq;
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
        /// a row per peak in the peak table (its default columns, read by the paths the settings name).
        /// </summary>
        [Fact]
        public void TheProcessRendersTheChromatogramsHtmlReport()
        {
            var existed = File.Exists(ReportEngine.TempFileHtml);
            try
            {
                var chromatogram = Runs.Chromatogram("Sample 42");
                chromatogram.Channels.First().Peaks["CH4"].Calculation.Time = 1.25;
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
            }
            finally
            {
                if (!existed) File.Delete(ReportEngine.TempFileHtml);
            }
        }
    }
}
