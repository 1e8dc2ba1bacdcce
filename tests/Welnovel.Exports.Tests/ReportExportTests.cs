using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Export2ExcelStream;
using OfficeOpenXml;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Xunit;

namespace Welnovel.Exports.Tests
{
    public class ReportExportTests : Exports
    {
        /// <summary>
        /// The HTML export class draws its PNG charts with WPF controls, so Mono cannot load it; the settings
        /// under it, which install the report template into the data root on first use, load no WPF type.
        /// </summary>
        [Fact]
        public void HtmlSettingsInstallTheShippedTemplate()
        {
            var data = new PluginData { Package = new ChromatogramPackage { Chromatogram = Processed() } };
            var settings = new Export2HTML.Export2HTMLSettings(Export2HTML.Export2HTML.id, data, new Extras());

            var shipped = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates", "Export2HTML", "Template.html"));
            Assert.Equal(shipped, File.ReadAllText(settings.TemplateHtml));
            Assert.Contains("[Peaks]", shipped);
            Assert.Contains("[Chromatogram]", shipped);
        }

        /// <summary>
        /// Export2Excel fills its template through a WPF-using executor (message boxes, chart pictures of each
        /// channel), which Mono cannot load; the settings under it install the shipped template workbook, whose
        /// template sheet the executor copies for each analysis.
        /// </summary>
        [Fact]
        public void ExcelSettingsInstallTheShippedTemplateWorkbook()
        {
            var data = new PluginData { Package = new ChromatogramPackage { Chromatogram = Processed() } };

            var settings = new Export2Excel.Export2ExcelSettings(Export2Excel.Export2Excel.id, data, new Extras());

            using (var package = new ExcelPackage(new FileInfo(settings.TemplateXlsx)))
            {
                Assert.NotNull(package.Workbook.Worksheets[settings.TemplateSheetName]);
            }
        }

        // The data under Export2Excel's template (ExportData, as the executor builds it) averages a peak
        // over the parallel runs that have it.
        [Fact]
        public void ExcelDataAveragesAPeakOverTheRunsThatHaveIt()
        {
            var package = new ChromatogramPackage { Chromatogram = Processed() };
            var parallel = Processed();
            parallel.Number = 13;
            parallel.Channels[0].Peaks.RemoveAt(1);
            package.AddChromatogram(parallel);
            package.Chromatogram.Instrument = package.Chromatogram.Provider = "";

            var c2h6 = new Export2Excel.ExportData(package.Chromatogram).Xpeaks.Single(p => p.Name == "C2H6");
            Assert.Equal(80.25, c2h6.Xparams.Single(p => p.Key == "PeakAreaAverage").Value);
        }

        [Fact]
        public void ExcelStreamAddsOneRowPerAnalysisAndKeepsMinMaxAverage()
        {
            var parameters = Serializer.SerializeToBase64String(new ObservableCollection<ExportParam>
            {
                new ExportParam { Type = Export2ExcelStream.Export2ExcelStream.ParamSampleName, Header = "Sample", Value = "" },
                new ExportParam { Type = Export2ExcelStream.Export2ExcelStream.ParamPeakConc, Header = "CH4", Value = "CH4|FID" },
            });
            foreach (var run in new[] { Tuple.Create(0, 2.5), Tuple.Create(1, 3.5), Tuple.Create(1, 1.5) })
            {
                var chromatogram = Processed(run.Item2);
                chromatogram.AnalyseDate = AnalyseDate.AddHours(run.Item1);
                Run(chromatogram, Export2ExcelStream.Export2ExcelStream.id, Set("ExportParams", parameters));
            }

            // The file name comes from the default pattern under the reports folder.
            using (var package = new ExcelPackage(new FileInfo(Path.Combine(Analytic3DataPath.Reports, "MyData.xlsx"))))
            {
                var sheet = package.Workbook.Worksheets["Data"];
                Assert.Equal("Sample", sheet.Cells[2, 2].Value);
                Assert.Equal("CH4", sheet.Cells[2, 3].Value);
                // The re-run of the second analysis rewrote its row instead of adding one.
                Assert.Equal(9, sheet.Dimension.End.Row);
                Assert.Equal(AnalyseDate, DateTime.FromOADate((double)sheet.Cells[8, 1].Value));
                Assert.Equal("Air", sheet.Cells[8, 2].Value);
                Assert.Equal(2.5, sheet.Cells[8, 3].Value);
                Assert.Equal(1.5, sheet.Cells[9, 3].Value);
                // Minimum with its date, maximum with its date, average.
                Assert.Equal(1.5, sheet.Cells[3, 3].Value);
                Assert.Equal(AnalyseDate.AddHours(1), DateTime.FromOADate((double)sheet.Cells[4, 3].Value));
                Assert.Equal(2.5, sheet.Cells[5, 3].Value);
                Assert.Equal(2.0, sheet.Cells[7, 3].Value);
            }
        }

        [Fact]
        public void ExcelStreamStillSavesAfterAnAnalysisWithoutThePeak()
        {
            var parameters = Serializer.SerializeToBase64String(new ObservableCollection<ExportParam>
            {
                new ExportParam { Type = Export2ExcelStream.Export2ExcelStream.ParamPeakConc, Header = "CH4", Value = "CH4|FID" },
            });
            var withoutPeak = Processed();
            withoutPeak.Channels[0].Peaks.RemoveAt(0);
            var next = Processed(3.5);
            next.AnalyseDate = AnalyseDate.AddHours(1);
            foreach (var chromatogram in new[] { withoutPeak, next })
                Run(chromatogram, Export2ExcelStream.Export2ExcelStream.id, Set("ExportParams", parameters));

            using (var package = new ExcelPackage(new FileInfo(Path.Combine(Analytic3DataPath.Reports, "MyData.xlsx"))))
            {
                var sheet = package.Workbook.Worksheets["Data"];
                Assert.Null(sheet.Cells[8, 2].Value);
                Assert.Equal(3.5, sheet.Cells[9, 2].Value);
                // The empty cell is left out of the average.
                Assert.Equal(3.5, sheet.Cells[7, 2].Value);
            }
        }

        [Fact]
        public void ExcelStreamSavesACombineColumnBeforeCombineHasAResult()
        {
            var parameters = Serializer.SerializeToBase64String(new ObservableCollection<ExportParam>
            {
                new ExportParam { Type = Export2ExcelStream.Export2ExcelStream.ParamCombine, Header = "Wobbe", Value = "", Extra = "Wobbe" },
            });
            Run(Processed(), Export2ExcelStream.Export2ExcelStream.id, Set("ExportParams", parameters));

            using (var package = new ExcelPackage(new FileInfo(Path.Combine(Analytic3DataPath.Reports, "MyData.xlsx"))))
            {
                var sheet = package.Workbook.Worksheets["Data"];
                Assert.Equal(AnalyseDate, DateTime.FromOADate((double)sheet.Cells[8, 1].Value));
                Assert.Null(sheet.Cells[8, 2].Value);
            }
        }
    }
}
