using System;
using System.Collections.Generic;
using System.IO;
using Welnovel.Chromatogram.Model;
using Welnovel.ReportHelper;
using Xunit;

namespace Welnovel.Report.Tests
{
    public class ReportTests
    {
        /// <summary>
        /// One section holding a numbered table whose first column merges repeated values, then a
        /// key/value table.
        /// </summary>
        private static List<ReportSection> BuildReport()
        {
            var composition = new ReportSubSection
            {
                Id = "Composition", Name = "Состав", Style = TableStyle.BaseTable, Table = new ReportTable(),
                GroupForColumns = { 0 }, IsNumerableMessages = true, Messages = new Cells()
            };
            composition.AddKeyAndSimpleHeader("Group", "Группа");
            // The part after '|' is the unit: HTML writes it after a comma, plain text keeps only
            // the name.
            composition.AddKeyAndSimpleHeader("Conc", "Концентрация|%");
            composition.Table.Add(new Cells("Алканы", new Cell(12.34567, "F2")));
            // G2 keeps two significant digits, so the plain text shows 0.00012.
            composition.Table.Add(new Cells("Алканы", new Cell(0.00012345, "G2")));
            // NaN is written as an empty cell.
            composition.Table.Add(new Cells { "Арены", new Cell(double.NaN, "F2") });
            // With IsNumerableMessages the message gets the prefix "1. ", and as an error it is
            // shown red in HTML.
            composition.Messages.AddCellError("Сумма не равна 100");

            var info = new ReportSubSection { Id = "Info", Style = TableStyle.KeyValueTable, Table = new ReportTable() };
            info.Table.Add(new Cells("Прибор", "Кристалл"));
            // The key, not the shown name, is written as <Key> in the XML export.
            info.AddKey("Instrument", "Прибор");

            var section = new ReportSection { Id = "Gost", Name = "ГОСТ" };
            section.AddSubSection(composition);
            section.AddSubSection(info);
            return new List<ReportSection> { section };
        }

        [Fact]
        public void ReportOfSectionsIsWrittenAsHtmlTextAndExportData()
        {
            var report = BuildReport();

            var html = report.ProcessSectionsToHtml().ToString();
            Assert.Contains("<h1>ГОСТ</h1>", html);
            Assert.Contains("<th>Концентрация, %</th>", html);
            // The repeated group name stands once over its two rows.
            Assert.Contains(@"<td rowspan=""2"">Алканы</td><td>12.35</td>", html);
            Assert.Contains(@"<p style=""color: red;"">1. Сумма не равна 100</p>", html);

            var text = report.ProcessSectionsToPlain(";").ToString();
            Assert.Contains("Группа;Концентрация;", text);
            Assert.Contains("Алканы;0.00012;", text);
            Assert.Contains("Арены;;", text);

            // A unique name keeps concurrent runs from sharing the file, and it is deleted even
            // when an assert fails.
            var file = Path.Combine(Path.GetTempPath(), "WelnovelReportTests_" + Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                var data = ReportSectionProcessor.GetExportData(report);
                ReportSectionProcessor.SerializeXml(data, file);
                var xml = File.ReadAllText(file);
                Assert.Contains("<Key>Instrument</Key>", xml);
                Assert.Contains("Кристалл", xml);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void NumbersAreRoundedByTheirFormat()
        {
            Assert.Equal("12.3", 12.3456.Round("G3"));
            Assert.Equal("1.235", 1.23456.Round("F3"));
            Assert.Equal("1.2e‑4", 0.00012.Round("E1"));
            Assert.Equal("", double.NaN.Round("F2"));
            // 1234 to two significant digits is 1200.
            Assert.Equal("1200", 1234.0.RoundToSignificantDigits(2));

            // The delta keeps two significant digits when its first digit is below 3, and the value its decimals.
            var rounded = new DeltaValueRounded(1.23456, 0.0271);
            // Delta 0.0271 starts with 2, so it keeps 0.027, three decimals, and the value 1.23456
            // is rounded to 1.235.
            Assert.Equal("1.235", rounded.ValueString);
            Assert.Equal("0.027", rounded.DeltaString);
        }

        [Fact]
        public void CalibrationFormulaKeepsTheSignOfItsFirstTerm()
        {
            // The highest coefficient is zero, so the first printed term is the negative K1.
            var function = new PolynomialCalibrationFunction { Degree = 2, IsK0Zero = false, K = new Doubles(new[] { 1.5, -2.5, 0.0 }) };
            Assert.Equal("Y = -2.5∙X + 1.5", function.FuncToString("F1"));
        }
    }
}
