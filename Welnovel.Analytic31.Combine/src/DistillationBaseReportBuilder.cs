/*
 * Turns a DistillationCommonResult, which holds several distillation runs, into report
 * sub-sections: tables, charts and messages. Each run is usually one column, and most tables end
 * with an average column. MakeReportSubSections splits ReportConfig.CommonReportSections on '\n'
 * to choose which builders to call and in what order. Standard control, peak tables and
 * repeatability are public entry points that callers use directly. Each run's
 * LinearChangeTemperature2Percent curve is read with Time2Value (recovery percent to temperature)
 * and Value2Time (temperature to recovered percent). Charts go through GenReportChartImage, which
 * draws a bitmap on the WPF dispatcher and stores it as Base64.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.Quantitation.Process;
using Welnovel.Reference;
using Welnovel.ReportHelper;
using Welnovel.UI.Chart;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Builds the report sub-sections for a set of distillation runs; each run becomes a column,
    /// and most tables end with an average column over all runs.
    /// </summary>
    public class DistillationBaseReportBuilder : IDistillationReportBuilder<DistillationCommonResult>
    {
        /// <summary>
        /// The config is stored exactly as given. Every section check later calls Split on
        /// CommonReportSections, so a null section string makes those calls throw a
        /// NullReferenceException.
        /// </summary>
        public DistillationBaseReportBuilder(IDistillationReportConfig config)
        {
            ReportConfig = config;
        }

        /// <summary>
        /// Read-only after construction. It supplies the section list, the round format, the
        /// component sort mode, the C+ grouping settings and the chart pixel sizes used throughout
        /// the builders.
        /// </summary>
        public IDistillationReportConfig ReportConfig { get; }

        /// <summary>
        /// Unit suffix for composition headers when output is by mass: "%" followed by the
        /// localized mass word. The tables choose it when IsVolumeOutputUnit is false.
        /// </summary>
        private static string MassPercentMeasurementUnit => "%" + Resources.CommonMass;

        /// <summary>
        /// Unit suffix for volume output. CorrelationWithD86 uses this suffix whatever
        /// IsVolumeOutputUnit says, while the composition tables switch between this one and the
        /// mass suffix.
        /// </summary>
        private static string VolumePercentMeasurementUnit => "%" + Resources.DistillationUnitTypeVolume;

        #region Make some reports from some structure report tables

        /// <summary>
        /// Shorthand for a row whose key and title are the same string, rounded with the "R"
        /// format.
        /// </summary>
        private static Cells GetOrCreateRowInDict(IDictionary<string, Cells> dict, string rowKeyAndTitle, int countItems)
        {
            return GetOrCreateRowInDict(dict, rowKeyAndTitle, rowKeyAndTitle, countItems, @"R");
        }

        /// <summary>
        /// Returns the existing row when the key is already present, and then countItems and
        /// firstCell are ignored. A new row holds firstCell followed by countItems - 1 zeros.
        /// </summary>
        private static Cells GetOrCreateRowInDict<TDictKey, TFirstCell>(IDictionary<TDictKey, Cells> dict, TDictKey rowKey, TFirstCell firstCell, int countItems, string round)
        {
            Cells newRow;
            if (dict.TryGetValue(rowKey, out newRow))
                return newRow;

            // A new row is filled with 0.0 as a double, so each value cell starts as a boxed zero
            // that carries the given round format.
            newRow = MakeRow(firstCell, countItems, 0.0D, round);
            // Add rather than the indexer is used. It cannot collide, because TryGetValue just
            // reported the key as missing.
            dict.Add(rowKey, newRow);

            return newRow;
        }

        /// <summary>
        /// Builds a missing row from a full item array instead of a title plus zeros. The array
        /// follows the MakeRow(object[], string) rules, so it needs at least two items, or a single
        /// nested array that holds at least two.
        /// </summary>
        private static Cells GetOrCreateRowInDict<TDictKey>(IDictionary<TDictKey, Cells> dict, TDictKey rowKey, object[] data, string round)
        {
            Cells newRow;
            if (dict.TryGetValue(rowKey, out newRow))
                return newRow;

            newRow = MakeRow(data, round);
            dict.Add(rowKey, newRow);

            return newRow;
        }

        /// <summary>
        /// countItems includes the first cell, so it must be at least 2, or MakeRow throws. For
        /// example, countItems = 4 gives the title plus three zero cells.
        /// </summary>
        private static Cells MakeRow<TValue, TFirstCell>(TFirstCell firstCell, int countItems, TValue defaultValue, string round = @"R")
        {
            // Enumerable.Repeat throws on a negative count, so countItems = 0 fails here before
            // MakeRow can check the length. countItems = 1 yields no zeros, and MakeRow rejects
            // the one-item array instead.
            var resRS = Enumerable.Repeat(defaultValue, countItems - 1).Cast<object>();
            // Cast<object> boxes each default value, so typed defaults can share one object[] with
            // a title of any type.
            return MakeRow(new object[] { firstCell }.Concat(resRS).ToArray(), round);
        }

        private static Cells MakeRow(object[] rowItems, string round)
        {
            // A single object[] argument is unwrapped, so a params call that passes one array
            // builds the same row as passing the array directly.
            if (rowItems.Length == 1 && rowItems[0] is object[])
                rowItems = (object[])rowItems[0];

            // A row needs a title and at least one value cell.
            if (rowItems.Length < 2)
                throw new ArgumentException(@"Must be >=2", nameof(rowItems));

            // The first item becomes the row title; every other item becomes a cell with the given
            // round format.
            var resRow = new Cells(rowItems[0]);

            // Cells start at index 1 because index 0 was taken as the row title. The title gets no
            // round format; only the value cells do.
            for (int index = 1; index < rowItems.Length; index++)
                resRow.Add(new Cell(rowItems[index], round));

            return resRow;
        }

        /// <summary>
        /// Params wrapper used by the peak tables. Separate values passed here become the row
        /// directly, and a single object[] is unwrapped by the overload it forwards to. The round
        /// format comes first because a params parameter has to be last.
        /// </summary>
        private static Cells MakeRow(string round, params object[] rowItems)
        {
            return MakeRow(rowItems, round);
        }

        #endregion Make some reports from some structure report tables

        #region Common report helpers

        /// <summary>
        /// Sections are listed one per line and matched exactly. "CommonReportShowAll" turns on
        /// every section. Any line with trailing whitespace or a '\r' will not match.
        /// </summary>
        public bool IsIncludeSubSection(string subSectionName)
        {
            // An empty section string splits into one empty entry, so no named section matches and
            // this returns false for any non-empty name.
            var somesToInclude = ReportConfig.CommonReportSections.Split('\n');
            return somesToInclude.Contains("CommonReportShowAll") || somesToInclude.Contains(subSectionName);
        }

        /// <summary>
        /// Returns an empty list when there are no runs. Otherwise sub-sections are added in the
        /// fixed order below, which is the order they appear in the report.
        /// </summary>
        public IEnumerable<ReportSubSection> MakeReportSubSections(DistillationCommonResult distillationCommonResult, IDistillationCalculationConfig calcConfig, ReferencePackage reference = null)
        {
            // A list is returned on every path, so callers get an empty sequence rather than null
            // when nothing is selected.
            List<ReportSubSection> subs = new List<ReportSubSection>();

            // The builders below compute averages, minima and axis limits across runs. This guard
            // keeps them from running on an empty run list.
            if (distillationCommonResult.DistillationBaseResults.Count < 1)
                return subs;

            #region tables

            // The section list is split once here and reused for every check below.
            // IsIncludeSubSection, by contrast, splits the string again on each call.
            var somesToInclude = ReportConfig.CommonReportSections.Split('\n');
            var isAllInReport = somesToInclude.Contains("CommonReportShowAll");

            // Volatility and FlashPoint return lists, which are empty for unsupported method Ids,
            // so AddRange is used. The single-section builders further down use Add, and several
            // of them can return null, so null entries can end up in the result.
            if (isAllInReport || somesToInclude.Contains("DistillationVolatility"))
                subs.AddRange(Volatility(distillationCommonResult, calcConfig));

            if (isAllInReport || somesToInclude.Contains("DistillationFlashPoint"))
                subs.AddRange(FlashPoint(distillationCommonResult, calcConfig));

            #endregion tables

            #region charts

            // This chart builder returns a section on both of its paths. When drawing fails, the
            // section carries an error message and no image.
            if (isAllInReport || somesToInclude.Contains("DistillationChartDistOffPercent2Temperature"))
                subs.Add(GetDistOff2TemperatureChart(distillationCommonResult, calcConfig));

            // Adds null when no run has a named, monotonic peak on a used channel, because
            // GetTime2BoilTempChart returns null in that case.
            if (isAllInReport || somesToInclude.Contains("DistillationChartTemperatureFromTime"))
                subs.Add(GetTime2BoilTempChart(distillationCommonResult));
            #endregion charts

            #region tables
            if (isAllInReport || somesToInclude.Contains("DistillationFractionalCompositionByDistillatePercentage"))
                subs.Add(GetFractionalCompositionByDistillatePercentageTable(distillationCommonResult, calcConfig));

            if (isAllInReport || somesToInclude.Contains("DistillationFractionalCompositionByDistillationTemperature"))
                subs.Add(GetFractionalCompositionByDistillationTemperatureTable(distillationCommonResult, calcConfig));

            if (isAllInReport || somesToInclude.Contains("DistillationCustomCompositionFractionsByTemperatureShort"))
                subs.Add(GetCustomFractionalCompositionByDistillationTemperatureTable(distillationCommonResult, calcConfig));

            // Passes the optional reference package, which Custom correlation mode needs for its
            // coefficients. Without it, that mode returns null and a null entry is added.
            if (isAllInReport || somesToInclude.Contains("DistillationCorrelationShortTitle"))
                subs.Add(CorrelationWithD86(distillationCommonResult, calcConfig, reference));

            if (isAllInReport || somesToInclude.Contains("DistillationCompositionFractions"))
                subs.Add(GetTemperatureFractionCompositionTable(distillationCommonResult, calcConfig));

            if (isAllInReport || somesToInclude.Contains("DistillationCustomCompositionFractions"))
                subs.Add(GetCustomTemperatureFractionCompositionTable(distillationCommonResult, calcConfig));

            if (isAllInReport || somesToInclude.Contains("DistillationCompositionComponentsFractions"))
                subs.Add(GetComponentFractionCompositionTable(distillationCommonResult, calcConfig));

            if (isAllInReport || somesToInclude.Contains("DistillationCompositionGroup"))
                subs.Add(GetGroupCompositionTable(distillationCommonResult, calcConfig));

            if (isAllInReport || somesToInclude.Contains("DistillationCompositionComponents"))
                subs.Add(GetComponentCompositionTable(distillationCommonResult, calcConfig));

            if (isAllInReport || somesToInclude.Contains("DistillationGroupProfiles"))
                subs.Add(GetGroupProfilesTable(distillationCommonResult));

            // Adds a heading sub-section plus one table for each run that has component data, or
            // adds nothing when no run has any.
            if (isAllInReport || somesToInclude.Contains("DistillationDistillateByComponent"))
                subs.AddRange(GetDistillationOffByComponentTable(distillationCommonResult, calcConfig));

            #endregion tables

            return subs;
        }

        /// <summary>
        /// Returns null when chromatograms are not selected in the section list, so callers must
        /// handle null.
        /// </summary>
        public ReportSubSection GetChromatogramInfo(CombineData data, List<string> warningMsg = null)
        {
            // Repeats the test of IsIncludeChromatogramsInfo inline. Both accept either show-all
            // or "CommonChromatograms".
            var somesToInclude = ReportConfig.CommonReportSections.Split('\n');
            var isAllInReport = somesToInclude.Contains("CommonReportShowAll");
            if (!isAllInReport && !somesToInclude.Contains("CommonChromatograms"))
                return null;
            return GetCommonChromatogramInfo(data, warningMsg);
        }

        /// <summary>
        /// Static and unfiltered: it builds the chromatogram section without reading the section
        /// list, so it needs no builder instance. All chromatograms of the package go into one
        /// untitled group.
        /// </summary>
        public static ReportSubSection GetCommonChromatogramInfo(CombineData data, List<string> warningMsg)
        {
            return GetChromatogramsSubSection(warningMsg, new[] { GetChromatogramsInfo(data.Package.AllChromatograms) });
        }

        /// <summary>
        /// Returns null when the chromatogram section is not selected, the same rule
        /// GetChromatogramInfo applies.
        /// </summary>
        public ReportSubSection GetAnalysisAndStandardChromatogramsInfo(IEnumerable<Chromatogram.Model.Chromatogram> analysisChromatograms, IEnumerable<Chromatogram.Model.Chromatogram> standardChromatograms, List<string> warningMsg = null)
        {
            if (!IsIncludeChromatogramsInfo())
                return null;
            return GetCommonAnalysisAndStandardChromatogramsInfo(analysisChromatograms, standardChromatograms, warningMsg);
        }

        /// <summary>
        /// Standards are listed before analyses. Each group gets its title row only when it holds
        /// at least one chromatogram.
        /// </summary>
        public static ReportSubSection GetCommonAnalysisAndStandardChromatogramsInfo(IEnumerable<Chromatogram.Model.Chromatogram> analysisChromatograms, IEnumerable<Chromatogram.Model.Chromatogram> standardChromatograms, List<string> warningMsg)
        {
            return GetChromatogramsSubSection(warningMsg, new[]
            {
                GetChromatogramsInfo(standardChromatograms, Resources.DistillationStandardChromatograms),
                GetChromatogramsInfo(analysisChromatograms, Resources.DistillationCalculationChromatograms)
            });
        }

        /// <summary>
        /// Merges the rows of several chromatogram tables into one three-column table. Warnings are
        /// appended as error-styled messages.
        /// </summary>
        private static ReportSubSection GetChromatogramsSubSection(List<string> warningMsg, params ReportTable[] chromatogramsInfo)
        {
            // Rows are copied group by group in array order, so the caller's array order sets the
            // group order in the merged table.
            var chromatogramCommonInfo = new ReportTable();
            foreach (var chromatogramsCom in chromatogramsInfo)
                foreach (var chromatogramsRowCom in chromatogramsCom)
                    chromatogramCommonInfo.Add(chromatogramsRowCom);

            // The three empty headers give three unlabeled columns, matching the date, number and
            // sample-name cells of each chromatogram row.
            var commonInfoSubSection = new ReportSubSection
            {
                Name = Resources.CommonChromatograms,
                Id = "CalcChr",
                IsNumerableMessages = false,
                Table = chromatogramCommonInfo,
                SimpleHeaders = new List<string> { string.Empty, string.Empty, string.Empty },
                Style = TableStyle.PageWidthWithLeftColumn,
                IsColSpan = true,
                Messages = new Cells(),
            };
            // A null or empty warning list leaves Messages as an empty Cells. Each warning becomes
            // its own error-styled cell, so messages stay separate.
            if (warningMsg != null && warningMsg.Count() > 0)
                warningMsg.ForEach(m => commonInfoSubSection.Messages.AddCell(m, CellStyle.ErrorCell, "R"));
            return commonInfoSubSection;
        }

        private bool IsIncludeChromatogramsInfo()
        {
            var somesToInclude = ReportConfig.CommonReportSections.Split('\n');
            var isAllInReport = somesToInclude.Contains("CommonReportShowAll");
            return (isAllInReport || somesToInclude.Contains("CommonChromatograms"));
        }

        public static ReportTable GetChromatogramsInfo(IEnumerable<Chromatogram.Model.Chromatogram> chromatograms, string title = null)
        {
            var chromatogramCommonInfo = new ReportTable();
            // The title row is only added when a title is given and there is at least one
            // chromatogram, so an empty group leaves no heading behind.
            if (!string.IsNullOrEmpty(title) && chromatograms.Count() > 0)
                chromatogramCommonInfo.Add(Cells.Get(title, "///", "///"));
            // Orders rows by calculation type, then sample name, then analysis date, so standards
            // and analyses stay grouped.
            foreach (var chrm in chromatograms.OrderBy(chrm => chrm.CalcType, ChromatogramCalcTypeComparer.GetInstance()).ThenBy(chrm => chrm.Sample.Name).ThenBy(chrm => chrm.AnalyseDate))
            {
                // HH gives a 24-hour clock and the seconds are included. The same text is used for
                // export and, after space replacement, for display.
                var dateText = $"{chrm.AnalyseDate:yyyy-MM-dd HH:mm:ss}";
                // Sample.Name has already been read for sorting above; here a null name becomes
                // empty so that Replace does not throw.
                var sampleName = chrm.Sample.Name ?? "";

                // The plain value is kept for export. The display string uses non-breaking spaces
                // so the date and sample name do not wrap.
                chromatogramCommonInfo.Add(new Cells(new Cell(dateText, "R") { ValueString = dateText.Replace(" ", "&nbsp;") },
                    new Cell($@"#{chrm.Number}", "R"),
                    new Cell(sampleName, "R") { ValueString = sampleName.Replace(" ", "&nbsp;") }));
            }
            return chromatogramCommonInfo;
        }
        #endregion Common report helpers


        #region Standard control
        /// <summary>
        /// Builds the reference-material check table: for each reference row, the temperature at
        /// that recovery in every run, their average, the certified temperature, the difference and
        /// the allowed difference. Returns an empty list when the section is not selected and
        /// isNeedCheckInclude is true.
        /// </summary>
        public List<ReportSubSection> StandardControl(DistillationCommonResult distillationCommonResult, ReferencePackage reference, IDistillationCalculationConfig calcConfig, List<string> messages, bool isNeedCheckInclude = true)
        {
            // Every path returns this list: empty when the section is not selected, otherwise the
            // table, possibly preceded by a notice sub-section.
            var res = new List<ReportSubSection>();

            if (isNeedCheckInclude)
            {
                var somesToInclude = ReportConfig.CommonReportSections.Split('\n');
                var isAllInReport = somesToInclude.Contains("CommonReportShowAll");
                if (!isAllInReport && !somesToInclude.Contains("DistillationReportSections_StandardControl"))
                    return res;
            }

            // The first header names the recovery axis in volume or mass percent, whichever
            // matches the output unit.
            var ctrlData = new ReportSubSection
            {
                Id = "Ctrl",
                Style = TableStyle.PageWidth,
                SimpleHeaders = new List<string> { calcConfig.IsVolumeOutputUnit ? Resources.DistillationVolumePercentSep : Resources.DistillationMassPercentSep },
                Table = new ReportTable(),
                Messages = new Cells(),
                XlsxNumericParseWithCkeck = true
            };

            // Headers come from PackageIds, while run cells are added in DistillationBaseResults
            // order. Columns line up only when both lists have the same count and order.
            foreach (var packageId in distillationCommonResult.PackageIds)
                ctrlData.SimpleHeaders.Add(packageId);

            // The five trailing headers match the five cells added after the run cells: average,
            // certified temperature, difference, allowed difference and acceptability.
            ctrlData.SimpleHeaders.Add(Resources.Distillation_Repeatability_Average);
            ctrlData.SimpleHeaders.Add(Resources.Astm7169StandardTemperature);
            ctrlData.SimpleHeaders.Add(Resources.Distillation_Repeatability_Difference);
            ctrlData.SimpleHeaders.Add(Resources.Distillation_Repeatability_AllowableDifference);
            ctrlData.SimpleHeaders.Add(Resources.CommonAcceptability);

            // This table always uses the configured round format; ReportExt.IsNotRound is not read
            // here, unlike most other builders.
            var round = ReportConfig.RoundFormat;

            IEnumerable<LinearChange> changes;
            // Without a "ReferenceMaterial" table only the header-only table is returned, with no
            // rows and no name.
            var library = reference?.GetTable("ReferenceMaterial") ?? null;

            if (library != null)
            {
                // changes is a lazy Select. It is enumerated again for each reference row and once
                // more for the count check after the loop.
                changes = distillationCommonResult.DistillationBaseResults.Select(r => r.LinearChangeTemperature2Percent);
                foreach (var lRow in library)
                {
                    // Reference row layout: [0] recovery percent, [1] certified temperature, [2]
                    // allowed difference. Missing or unparsable cells become NaN.
                    var valueCount = lRow.Count();
                    var off = valueCount < 1 ? double.NaN : CombineBase.ToDoubleSafe(lRow[0], double.NaN);
                    // Recoveries outside 0.5..99.5 are still reported, but marked with the error
                    // style.
                    var inRange = off >= 0.5 && off <= 99.5;

                    // Temperatures are only interpolated for recoveries in (0, 100]; outside that,
                    // every run cell is left blank.
                    var isValidOff = off > 0 && off <= 100;
                    // By default the label is off.ToString(), so 10 shows as "10" and NaN shows as
                    // the culture's NaN text. Only 0.5 and 99.5 get a fixed one-decimal label with
                    // a prefix.
                    var offStr = off.ToString();
                    if (NumericExtension.IsEqual(off, 0.5))
                        offStr = $"(IBP) {off:F1}";
                    if (NumericExtension.IsEqual(off, 99.5))
                        offStr = $"(FBP) {off:F1}";

                    var standardTemperature = valueCount < 2 ? double.NaN : CombineBase.ToDoubleSafe(lRow[1], double.NaN);
                    var allowableDifference = valueCount < 3 ? double.NaN : CombineBase.ToDoubleSafe(lRow[2], double.NaN);

                    // The label cell always carries Mark, and ErrorCell is OR-ed in only for an
                    // out-of-range recovery; 0 adds no style. The display text uses non-breaking
                    // spaces so "(IBP) 0.5" stays on one line.
                    var cRow = new Cells(new Cell(offStr, (inRange ? 0 : CellStyle.ErrorCell) | CellStyle.Mark, "R") { ValueString = offStr.Replace(" ", "&nbsp;") });

                    // tSum and tCount cover valid runs only, so a run with an empty curve does not
                    // pull the average toward zero.
                    var tSum = 0D;
                    var tCount = 0;
                    foreach (var change in changes)
                    {
                        // A run with an empty curve or an invalid recovery gives NaN. That run is
                        // skipped in the average and shown as a blank cell.
                        var tT = (change.Count() < 1) || !isValidOff ? double.NaN : change.Time2Value(off);
                        var invalid = double.IsNaN(tT);
                        tSum += invalid ? 0.0D : tT;
                        if (!invalid)
                            tCount++;

                        cRow.AddCell(invalid ? new Cell("", "R") : new Cell(tT, round));
                    }

                    // Only valid runs count toward the average. For example, runs of 250 and 252
                    // plus one invalid run give avg = 251 with tCount = 2.
                    var avg = tCount > 0 ? (tSum / tCount) : double.NaN;
                    // With tCount = 0 the average is NaN, so del is NaN too, and the cells below
                    // show blanks. Example: an average of 251 against a certified 250 gives del =
                    // 1.
                    var del = Math.Abs(avg - standardTemperature);
                    // When there is no valid run or no certified temperature, acceptability is
                    // "-". The comparison del <= allowableDifference is false when either side is
                    // NaN.
                    var acc = (tCount == 0 || double.IsNaN(standardTemperature)) ? "-" : CombineHelper.GetAcceptability(del <= allowableDifference);
                    cRow.AddCell(tCount == 0 ? new Cell("", CellStyle.Mark, "R") : new Cell(avg, round));
                    cRow.AddCell(double.IsNaN(standardTemperature) ? new Cell("-", CellStyle.Mark, "R") : new Cell(standardTemperature, round));
                    // Checked in this order: no valid run gives a blank, and a missing certified
                    // temperature gives "-".
                    cRow.AddCell(tCount == 0 ? new Cell("", CellStyle.Mark, "R") :
                        double.IsNaN(standardTemperature) ? new Cell("-", CellStyle.Mark, "R") : new Cell(del, round));
                    cRow.AddCell(double.IsNaN(allowableDifference) ? new Cell("-", CellStyle.Mark, "R") : new Cell(allowableDifference, round));
                    // The acceptability cell is blank without valid runs and "-" without an
                    // allowed difference. Otherwise it shows acc, which is itself "-" when the
                    // certified temperature is missing.
                    cRow.AddCell($@"{(tCount == 0 ? "" : (double.IsNaN(allowableDifference) ? "-" : acc))}", CellStyle.Acceptability, "R");
                    ctrlData.Table.Add(cRow);
                }

                // The caller's messages are attached only inside this branch. Without a reference
                // table they are not copied to the table.
                messages.ForEach(m => ctrlData.Messages.AddCell(m, CellStyle.ErrorCell, "R"));
                // When no standard chromatograms were selected, a separate named sub-section
                // carrying only the notice goes first, and the table stays unnamed.
                if (changes.Count() < 1)
                {
                    var std = new ReportSubSection
                    {
                        Id = "Ctrl",
                        Name = Resources.DistillationReportSections_StandardControl,
                        Style = TableStyle.PageWidth,
                        Messages = new Cells(Resources.Astm7169StandardCromatogramsNotSelected)
                    };
                    res.Add(std);
                }
                else
                    ctrlData.Name = Resources.DistillationReportSections_StandardControl;
            }

            // The table sub-section is always added last. It gets a name only when a reference
            // table was found and at least one run curve exists.
            res.Add(ctrlData);

            return res;
        }
        #endregion Standard control


        #region Raport make volatility, flash point, temperature from time

        /// <summary>
        /// Only produced for the listed method configurations; any other Id gives an empty list.
        /// </summary>
        public List<ReportSubSection> Volatility(DistillationCommonResult distillationCommonResult, IDistillationCalculationConfig calcConfig)
        {
            // The Id has to equal one of these eight strings exactly, case included. FlashPoint
            // and CorrelationWithD86 guard on the same list.
            if (calcConfig.Id != @"Astm2887_22" && calcConfig.Id != @"Astm2887_24" &&
                    calcConfig.Id != @"Astm6352_19" && calcConfig.Id != @"Astm6352_24" &&
                    calcConfig.Id != @"Astm7213_15" && calcConfig.Id != @"Astm7213_23" &&
                    calcConfig.Id != @"Astm7500_15" && calcConfig.Id != @"Astm7500_24")
                return new List<ReportSubSection>();

            if (distillationCommonResult.DistillationBaseResults.Count() < 1)
                return new List<ReportSubSection>();

            // Holds the per-run rows and stays unnamed. It is returned second, after the named
            // summary sub-section.
            var addCalcVolatilityTable = new ReportSubSection
            {
                Id = "AddCalcVolatility",
                Style = TableStyle.PageWidthWithLeftColumn,
                SimpleHeaders = new List<string> { string.Empty, string.Empty, string.Empty },
                Table = new ReportTable()
            };

            // With VolatilityByAstm6417 set, a run counts only if its 0.5 % temperature is at
            // least 126 and its 99.5 % temperature is at most 615. Other runs get a message row
            // and are left out of the average.
            const double ASTM_RANGE_PERCENT_IBP = 0.5;
            const double ASTM_RANGE_TEMPERATURE_IBP = 126;

            const double ASTM_RANGE_PERCENT_FBP = 99.5;
            const double ASTM_RANGE_TEMPERATURE_FBP = 615;

            // vDegree is always the temperature at which the recovered percent is read. vByAstm
            // adds the range check and changes the summary label, but not the temperature used.
            var vDegree = calcConfig.Volatility;
            var vByAstm = calcConfig.VolatilityByAstm6417;

            var allVTimes = new List<double>();

            // With IsNotRound the "R" format shows every digit. Otherwise the configured format is
            // used for both the per-run texts and the average text.
            var round = ReportExt.IsNotRound ? "R" : ReportConfig.RoundFormat;

            foreach (var packageResult in distillationCommonResult.DistillationBaseResults)
            {
                var linearChange = packageResult.LinearChangeTemperature2Percent;

                if (vByAstm)
                {
                    var isValidVolatilityByAstm = true;
                    // Example: a run whose 99.5 % temperature is 620 fails (620 > 615) and gets an
                    // FBP message row. If its 0.5 % temperature is also 120, an IBP row follows,
                    // because both checks run before the skip.
                    var vTemperatureFBP = linearChange.Time2Value(ASTM_RANGE_PERCENT_FBP);
                    if (vTemperatureFBP > ASTM_RANGE_TEMPERATURE_FBP)
                    {
                        isValidVolatilityByAstm = false;
                        addCalcVolatilityTable.Table.Add(Cells.Get(packageResult.PackageId, "&nbsp;&nbsp;&nbsp;", string.Format(Resources.DistillationVolatilityFBPNotValid, vTemperatureFBP.ToString(round), ASTM_RANGE_TEMPERATURE_FBP.ToString("F0"))));
                    }
                    var vTemperatureIBP = linearChange.Time2Value(ASTM_RANGE_PERCENT_IBP);
                    if (vTemperatureIBP < ASTM_RANGE_TEMPERATURE_IBP)
                    {
                        isValidVolatilityByAstm = false;
                        addCalcVolatilityTable.Table.Add(Cells.Get(packageResult.PackageId, "&nbsp;&nbsp;&nbsp;", string.Format(Resources.DistillationVolatilityIBPNotValid, vTemperatureIBP.ToString(round), ASTM_RANGE_TEMPERATURE_IBP.ToString("F0"))));
                    }

                    // A failed run is skipped entirely: it gets no value row and adds nothing to
                    // allVTimes.
                    if (!isValidVolatilityByAstm)
                        continue;
                }

                // Gives the recovered percent at the configured volatility temperature. NaN shows
                // as "-" and is left out of the average.
                var vTime = linearChange.Value2Time(vDegree, double.NaN, true);
                if (!double.IsNaN(vTime))
                    allVTimes.Add(vTime);

                // The same mass suffix is appended whatever the output unit. The plain string is
                // kept, and the display copy swaps spaces for non-breaking spaces.
                var vTimeStr = double.IsNaN(vTime) ? "-" : vTime.ToString(round) + " " + Resources.DistillationVolatilityMass;

                // Three cells per row match the three empty headers. The middle cell is a fixed
                // spacer of three non-breaking spaces.
                addCalcVolatilityTable.Table.Add(new Cells(new Cell(packageResult.PackageId, "R"), new Cell(@"&nbsp;&nbsp;&nbsp;", "R"), new Cell(vTimeStr, "R") { ValueString = vTimeStr.Replace(" ", "&nbsp;") }));
            }

            // This averaged sub-section is returned before the per-run rows, so the summary
            // appears first.
            var addVolatilityTable = new ReportSubSection
            {
                Id = "AddCalcVolatility",
                Name = Resources.DistillationVolatility,
                Style = TableStyle.PageWidthWithLeftColumn,
                SimpleHeaders = new List<string> { string.Empty, string.Empty, string.Empty },
                Table = new ReportTable()
            };

            // NaN when no run produced a value.
            var avgVTime = allVTimes.Count() <= 0 ? double.NaN : CombineHelper.AverageBySettings(allVTimes, true, c => c, double.NaN);
            var avgVTimeStr = double.IsNaN(avgVTime) ? "-" : avgVTime.ToString(round) + " " + Resources.DistillationVolatilityMass;
            // The label depends only on vByAstm: the ASTM text, or the temperature text filled
            // with vDegree formatted by the same round format.
            var avgVTString = vByAstm ? Resources.DistillationVolatilityByAstm : string.Format(Resources.DistillationVolatilityByTemperature, vDegree.ToString(round));

            // The spacer here is five non-breaking spaces, while the per-run rows use three.
            addVolatilityTable.Table.Add(new Cells(new Cell(avgVTString, "R"), new Cell(@"&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;", "R"), new Cell(avgVTimeStr, "R") { ValueString = avgVTimeStr.Replace(" ", "&nbsp;") }));

            return new List<ReportSubSection> { addVolatilityTable, addCalcVolatilityTable };
        }

        /// <summary>
        /// Estimates the flash point from three curve temperatures for each run. A run is only used
        /// when its consistency index is at most INDEX_LIMIT. With FlashPointMode.All, one averaged
        /// block and one per-run block are produced for each of the three methods.
        /// </summary>
        public List<ReportSubSection> FlashPoint(DistillationCommonResult distillationCommonResult, IDistillationCalculationConfig calcConfig)
        {
            if (calcConfig.Id != @"Astm2887_22" && calcConfig.Id != @"Astm2887_24" &&
                    calcConfig.Id != @"Astm6352_19" && calcConfig.Id != @"Astm6352_24" &&
                    calcConfig.Id != @"Astm7213_15" && calcConfig.Id != @"Astm7213_23" &&
                    calcConfig.Id != @"Astm7500_15" && calcConfig.Id != @"Astm7500_24")
                return new List<ReportSubSection>();

            if (distillationCommonResult.DistillationBaseResults.Count() < 1)
                return new List<ReportSubSection>();

            #region const

            // Only the 0.5 % point has a named constant; 5 % and 10 % are written inline below.
            const double ASTM_RANGE_IBP_MASS_PERCENT = 0.5;

            // Each list pairs a package Id with one per-run value, filled in run order and
            // searched by Id later with FirstOrDefault. When two runs share a package Id, each
            // lookup returns the first run's value.
            var allT10Values = new List<KeyValuePair<string, double>>();
            var allT50Values = new List<KeyValuePair<string, double>>();
            var allT90Values = new List<KeyValuePair<string, double>>();
            var allIbpValues = new List<KeyValuePair<string, double>>();
            var allIndexes = new List<KeyValuePair<string, bool>>();

            // A run passes when its index is at or below 1.9. For example, 1.9 passes and 1.95
            // fails.
            const double INDEX_LIMIT = 1.9;

            // r = 2.75 + 0.944 IBP + 0.163 T10 - 0.124 T90
            // s = 2.21 + 0.163 IBP + 0.363 T10 + 0.455 T90
            // t = −3.71 − 0.124 IBP + 0.455 T10 + 0.694 T90

            foreach (var packageResult in distillationCommonResult.DistillationBaseResults)
            {
                var linearChange = packageResult.LinearChangeTemperature2Percent;

                // T90 holds the temperature at 0.5 % recovery and goes into allIbpValues. T10
                // holds the 5 % temperature and goes into allT10Values. IBP holds the 10 %
                // temperature and goes into allT50Values.
                var T90 = linearChange.Time2Value(ASTM_RANGE_IBP_MASS_PERCENT);
                allIbpValues.Add(new KeyValuePair<string, double>(packageResult.PackageId, T90));

                var T10 = linearChange.Time2Value(5.0);
                allT10Values.Add(new KeyValuePair<string, double>(packageResult.PackageId, T10));

                var IBP = linearChange.Time2Value(10.0);
                allT50Values.Add(new KeyValuePair<string, double>(packageResult.PackageId, IBP));

                // Compared with the formula comment above, the code puts T90 where IBP stands and
                // IBP where T90 stands. So r is compared with T90, s with T10 and t with IBP in
                // the index below.
                var r = 2.75 + 0.944 * T90 + 0.163 * T10 - 0.124 * IBP;
                var s = 2.21 + 0.163 * T90 + 0.363 * T10 + 0.455 * IBP;
                var t = -3.71 - 0.124 * T90 + 0.455 * T10 + 0.694 * IBP;

                // The index is the Euclidean distance between the measured triple and the fitted
                // triple (r, s, t), divided by 3.
                var flashIndex = (Math.Sqrt(Math.Pow(T90 - r, 2) + Math.Pow(T10 - s, 2) + Math.Pow(IBP - t, 2)) / 3.0);
                // allT90Values receives the index, not a temperature, and the failure message
                // reads it back from there. Example: deviations of 3 on each of the three values
                // give sqrt(27) / 3 ≈ 1.73, which passes the 1.9 limit.
                allT90Values.Add(new KeyValuePair<string, double>(packageResult.PackageId, flashIndex));

                // The pass/fail flag is kept per run, so every flash-point mode below reuses the
                // same decision.
                allIndexes.Add(new KeyValuePair<string, bool>(packageResult.PackageId, flashIndex <= INDEX_LIMIT));
            }

            #endregion

            // The list starts with a named heading that has no table, and each mode adds two
            // unnamed blocks. All therefore gives seven entries, and a single mode gives three.
            var fptDataTables = new List<ReportSubSection> { new ReportSubSection { Name = Resources.DistillationFlashPoint, Id = "AddCalcTBP" } };

            var round = ReportExt.IsNotRound ? "R" : ReportConfig.RoundFormat;

            // Any mode other than All is used on its own, including one the switch below does not
            // handle.
            var fpModes = calcConfig.FlashPointMode != DistillationFlashPoint.All ? new List<DistillationFlashPoint> { calcConfig.FlashPointMode } :
                new List<DistillationFlashPoint> { DistillationFlashPoint.AstmD56, DistillationFlashPoint.AstmD93, DistillationFlashPoint.AstmD3828 };

            foreach (var fpMode in fpModes)
            {
                var addCalcTbpTable = new ReportSubSection
                {
                    Id = "AddCalcTBP",
                    Style = TableStyle.PageWidthWithLeftColumn,
                    SimpleHeaders = new List<string> { string.Empty, string.Empty, string.Empty },
                    Table = new ReportTable()
                };

                var allAverageFlashPoints = new List<double>();
                // Rows follow allIndexes, which is in run order, so every mode's block lists the
                // runs in the same order.
                foreach (var index in allIndexes)
                {
                    var packageId = index.Key;

                    // t90Value is the run's consistency index, looked up by package Id. Only the
                    // failure message uses it.
                    var t90Value = allT90Values.FirstOrDefault(m => m.Key == packageId).Value;

                    // A run that fails the index check gets a message row with its index value
                    // instead of a flash point.
                    if (!index.Value)
                    {
                        // report SI > 1.9
                        addCalcTbpTable.Table.Add(Cells.Get(packageId, "&nbsp;&nbsp;&nbsp;", string.Format(Resources.DistillationFlashPointNotValid, t90Value.ToString(round), INDEX_LIMIT)));
                        continue;
                    }

                    // fbpValue is the 0.5 % temperature, t10Value the 5 % temperature and t50Value
                    // the 10 % temperature, as stored in the first loop.
                    var fbpValue = allIbpValues.FirstOrDefault(t => t.Key == packageId).Value;
                    var t10Value = allT10Values.FirstOrDefault(t => t.Key == packageId).Value;
                    var t50Value = allT50Values.FirstOrDefault(t => t.Key == packageId).Value;

                    var currentFP = double.NaN;
                    // An unknown mode leaves NaN, which shows as "-" and is left out of the
                    // average.
                    switch (fpMode)
                    {
                        // Example for D56: with 0.5, 5 and 10 % temperatures of 150, 170 and 180,
                        // the result is -55.5 + 24.6 + 16.15 + 81.54 = 66.79.
                        case DistillationFlashPoint.AstmD56:
                            currentFP = -55.5 + 0.164 * fbpValue + 0.095 * t10Value + 0.453 * t50Value;
                            break;
                        case DistillationFlashPoint.AstmD93:
                            currentFP = -51.7 + 0.403 * fbpValue + 0.163 * t10Value + 0.214 * t50Value;
                            break;
                        case DistillationFlashPoint.AstmD3828:
                            currentFP = -61.4 + 0.223 * fbpValue - 0.201 * t10Value + 0.721 * t50Value;
                            break;
                    }

                    // The unit text is fixed to °C, the unit of the curve temperatures fed into
                    // the formulas.
                    var currentFPStr = double.IsNaN(currentFP) ? "-" : currentFP.ToString(round) + " °C";

                    addCalcTbpTable.Table.Add(new Cells(new Cell(packageId, "R"), new Cell(@"&nbsp;&nbsp;&nbsp;", "R"), new Cell(currentFPStr, "R") { ValueString = currentFPStr.Replace(" ", "&nbsp;") }));

                    if (!double.IsNaN(currentFP))
                        allAverageFlashPoints.Add(currentFP);
                }

                var addAverageTbpTable = new ReportSubSection
                {
                    Id = "AddCalcTBP",
                    Style = TableStyle.PageWidthWithLeftColumn,
                    SimpleHeaders = new List<string> { string.Empty, string.Empty, string.Empty },
                    Table = new ReportTable()
                };

                string fpType;
                // Any mode that is neither D93 nor D56 gets the D3828 label, including a mode the
                // switch does not handle.
                if (fpMode == DistillationFlashPoint.AstmD93)
                    fpType = Resources.DistillationFlashPointD93;
                else
                    fpType = fpMode == DistillationFlashPoint.AstmD56 ? Resources.DistillationFlashPointD56 : Resources.DistillationFlashPointD3828;

                // Only runs that passed the index check and produced a number enter the average.
                // With none, the summary shows "-".
                var avgFp = allAverageFlashPoints.Count() > 0 ? CombineHelper.AverageBySettings(allAverageFlashPoints, true, v => v, double.NaN) : double.NaN;

                var avgFpStr = double.IsNaN(avgFp)
                    ? "-"
                    : $"{avgFp.ToString(round)} °C";

                addAverageTbpTable.Table.Add(new Cells(new Cell(fpType, "R"), new Cell(@"&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;", "R"), new Cell(avgFpStr, "R") { ValueString = avgFpStr.Replace(" ", "&nbsp;") }));

                // The average block is added before the per-run block for each mode.
                fptDataTables.Add(addAverageTbpTable);
                fptDataTables.Add(addCalcTbpTable);
            }

            return fptDataTables;
        }

        /// <summary>
        /// Converts the simulated-distillation curve of each run to the equivalent curve of the
        /// chosen standard and fits a polynomial. Returns null for unsupported method Ids, for no
        /// runs, for Custom mode without a reference package, or when nothing at all was produced.
        /// </summary>
        public ReportSubSection CorrelationWithD86(DistillationCommonResult distillationCommonResult, IDistillationCalculationConfig calcConfig, ReferencePackage reference)
        {
            if (calcConfig.Id != @"Astm2887_22" && calcConfig.Id != @"Astm2887_24" &&
                 calcConfig.Id != @"Astm6352_19" && calcConfig.Id != @"Astm6352_24" &&
                 calcConfig.Id != @"Astm7213_15" && calcConfig.Id != @"Astm7213_23" &&
                 calcConfig.Id != @"Astm7500_15" && calcConfig.Id != @"Astm7500_24")
                return null;

            if (distillationCommonResult.DistillationBaseResults.Count() < 1)
                return null;

            #region constants

            var mode = calcConfig.CorrelationMode;
            var isCustomMode = mode == DistillationCorrelation.Custom;
            // Custom mode reads its coefficients from the reference package. Returning null here
            // means no section and no message.
            if (isCustomMode && reference == null)
                return null;
            var isAstmD2887 = mode == DistillationCorrelation.AstmD2887;
            var isSTP577 = mode == DistillationCorrelation.STP577;
            var isAstmD1160 = mode == DistillationCorrelation.AstmD1160;
            // Any mode that is not D2887, STP577 or D1160 gets the Custom title, Custom itself
            // included.
            var methodName = isAstmD2887 ? Resources.DistillationCorrelation_AstmD2887 :
                (isSTP577 ? Resources.DistillationCorrelation_STP577 : (isAstmD1160 ? Resources.DistillationCorrelation_AstmD1160 : Resources.DistillationCorrelation_Custom));

            #endregion constants

            // Headers and table start empty. They are replaced at the end only when at least one
            // run produced table rows.
            ReportSubSection add86Cor = new ReportSubSection
            {
                Id = "AddCalcCorD86",
                Name = string.Format(Resources.DistillationCorrelationTitle, methodName),
                Style = TableStyle.PageWidth,
                SimpleHeaders = new List<string>(),
                Table = new ReportTable(),
                Images = new List<ReportImage>()
            };

            var round = ReportExt.IsNotRound ? "R" : ReportConfig.RoundFormat;

            // STP577 and D1160 correlations work in °F. Table values are converted back to °C, but
            // their charts stay in °F.
            var isRateImportant = isSTP577 || isAstmD1160;
            var isLinearMode = calcConfig.InterpolationMode == DistillationInterpolation.Linear;

            // Only runs that get through every check add their Uid here, so a failed run has no
            // column at all.
            var resultsId = new List<string>();
            var tableData = new DistillationTable(string.Empty);

            // The table always starts at 0.5 %, followed by the configured step sequence.
            var allT = new List<double> { 0.5 };
            allT.AddRange(DistillationCommonFunctions.GetSequence(0.0D, 100.0D, calcConfig.CorrelationStep, 1.0, 99.5));

            foreach (var packageResult in distillationCommonResult.DistillationBaseResults)
            {
                // Points are keyed by target recovery percent, so the fit below maps percent to
                // temperature in the chosen standard. Custom mode gets an empty list.
                var pkgPoints = isAstmD2887 ? GetCorrelationPointsByAstm2887(packageResult.LinearChangeTemperature2Percent) :
                    (isSTP577 ? GetCorrelationPointsByStp577(packageResult.LinearChangeTemperature2Percent) :
                    (isAstmD1160 ? GetCorrelationPointsByAstm1160(packageResult.LinearChangeTemperature2Percent) : new List<KeyValuePair<double, double>>()));

                var canMakeCorrelation = pkgPoints.Count() > 0;
                // In Custom mode no correlation points are computed. The polynomial comes from the
                // reference coefficients, so an empty point list is allowed there.
                if (!isCustomMode && !canMakeCorrelation)
                {
                    add86Cor.Messages.AddCellError(packageResult.PackageId + @" " + Resources.DistillationErrorCorrelationDataNotExist);
                    continue;
                }

                double r2 = double.NaN;
                // Linear interpolation fits only degree 1. Otherwise degrees 2, 3 and 4 are tried
                // and the best R² wins. Custom mode leaves r2 as NaN, which hides R² in the chart
                // title.
                var approxCoeffs = isCustomMode ? GetCustomApproximationCoeffs(reference) : GetApproximationCoeffs(pkgPoints, isLinearMode ? new List<int> { 1 } : new List<int> { 2, 3, 4 }, out r2);
                if (approxCoeffs.Count() < 1)
                {
                    var warn = isCustomMode ? Resources.DistillationErrorApproximationFunctionCoeffsNotExist : Resources.DistillationErrorApproximationFunctionCoeffsNotCalc;
                    add86Cor.Messages.AddCellError(packageResult.PackageId + @" " + warn);
                    continue;
                }

                // Columns are keyed by the run Uid, while the headers added later come from
                // PackageIds.
                var columnId = packageResult.Uid;
                resultsId.Add(columnId);
                tableData.AddColumn(new DefValuesByHeader(columnId, 0, "", CellStyle.None));

                // Example: in the °F modes a fitted 212 is written as (212 - 32) / 1.8 = 100 in
                // the table.
                foreach (var partT in allT)
                {
                    var partP = Polynomial.CalcValue(approxCoeffs, partT);
                    tableData.SetValue(partT.ToString(), columnId, isRateImportant ? F2C(partP) : partP, false);
                }

                // In Custom mode basePoints is empty, which is why the y range below uses only the
                // line points in that case.
                var basePoints = pkgPoints.Select(point => new LabeledPoint(point.Key, point.Value)).ToList();
                var linePoints = GetPolyLinePoints(approxCoeffs);
                if (linePoints.Count() < 1)
                {
                    add86Cor.Messages.AddCellError(packageResult.PackageId + @" " + Resources.DistillationDrawChartError);
                    continue;
                }

                var minY = double.NaN;
                var maxY = double.NaN;
                // The y range covers both the measured correlation points and the fitted line,
                // with 1 degree of margin on each side. In Custom mode only the line is used,
                // because there are no base points.
                if (canMakeCorrelation)
                {
                    minY = Math.Min(basePoints.Min(p => p.Y), linePoints.Min(p => p.Y)) - 1;
                    maxY = Math.Max(basePoints.Max(p => p.Y), linePoints.Max(p => p.Y)) + 1;
                }
                else
                {
                    minY = linePoints.Min(p => p.Y) - 1;
                    maxY = linePoints.Max(p => p.Y) + 1;
                }

                // The approximation chart expects exactly two series: the points first, then the
                // line.
                var allPointImage = GenReportChartImage(new List<List<LabeledPoint>> { basePoints, linePoints },
                Resources.DistillationRecoveryVolumePercent, isRateImportant ? Resources.DistillationTemperatureFahrenheit : Resources.CommonTemperature,
                    -0.5, 100, minY, maxY, true);
                if (allPointImage == null)
                {
                    add86Cor.Messages.AddCellError(packageResult.PackageId + @" " + Resources.DistillationDrawChartError);
                    continue;
                }

                // The function text uses the same round format, switched to exponent form inside
                // ApproximationFunction2String.
                var funcStr = ApproximationFunction2String(approxCoeffs, round);
                // The caption is the package Id, then R² when it is known, then the function,
                // separated by non-breaking spaces.
                allPointImage.Name = double.IsNaN(r2) ? packageResult.PackageId + "&nbsp;&nbsp;&nbsp;" + funcStr :
                    (packageResult.PackageId + "&nbsp;&nbsp;&nbsp;R<sup>2</sup> = " + r2.ToString(round) + "&nbsp;&nbsp;&nbsp;" + funcStr);
                add86Cor.Images.Add(allPointImage);
            }

            // When every run failed, the section is still returned if it holds error messages, so
            // the failures are visible.
            var tableDataIsEmpty = tableData.Rows.Count() <= 0;
            if (tableDataIsEmpty && add86Cor.Messages.Count() < 1)
                return null;

            if (!tableDataIsEmpty)
            {
                var cc = distillationCommonResult.PackageIds.Count();
                var averageTitle = Resources.CommonAverage;
                resultsId.Add(averageTitle);
                tableData.AddColumn(new DefValuesByHeader(averageTitle, 0, "", CellStyle.None));

                // The average divides by the number of package Ids rather than the number of
                // fitted columns.
                foreach (var dRow in tableData.Rows)
                    dRow.SetValue(averageTitle, dRow.Average(cc));

                // The volume-percent unit becomes the first column title, and the temperature
                // title becomes each run's second header line, because GetCompositionsHeader takes
                // the title first and the unit last.
                var headers = GetCompositionsHeader(VolumePercentMeasurementUnit, distillationCommonResult, Resources.CommonTemperature);
                headers.Add(Resources.Distillation_Repeatability_Average);

                add86Cor.SimpleHeaders = headers;
                add86Cor.Table = tableData.GetReportTable(ReportExt.IsNotRound ? "R" : ReportConfig.RoundFormat, resultsId, CellStyle.None);
            }

            return add86Cor;
        }

        #region ApproximationFunction

        /// <summary>
        /// Fits every requested degree and keeps the coefficients with the highest R². Degrees
        /// whose fit returns no coefficients are skipped. Returns an empty array when none
        /// succeeds.
        /// </summary>
        private double[] GetApproximationCoeffs(List<KeyValuePair<double, double>> points, List<int> degrees, out double r2)
        {
            // calPoints is lazy, so each degree's fit and each R² computation enumerate the input
            // again. Every point gets its own new DeltaValue.
            var calPoints = points.Select(point => new CalPoint(point.Key, point.Value, new DeltaValue()));
            r2 = double.NaN;
            var coefficients = new List<double>();
            foreach (var degree in degrees)
            {
                // Each degree is fitted on the same points with no peak weighting and no
                // significance check.
                var coeffs = Polynomial.CalcCoeffs(calPoints, PeakWeight.None, degree, false, SignificanceCheck.None);
                if (coeffs.Count() >= 1)
                {
                    var curR2 = Polynomial.Determination(calPoints, coeffs);
                    // Only a strictly larger R² replaces the current fit, and a NaN curR2 never
                    // wins the comparison. Example: R² of 0.998 for both degree 2 and degree 3
                    // keeps degree 2.
                    if (double.IsNaN(r2) || curR2 > r2)
                    {
                        r2 = curR2;
                        coefficients = coeffs.ToList();
                    }
                }
            }
            return coefficients.ToArray();
        }

        /// <summary>
        /// Reads the coefficients from the first row of the "CustomCorrelation" table. Unparsable
        /// cells count as 0. An all-zero row is treated the same as a missing table.
        /// </summary>
        private double[] GetCustomApproximationCoeffs(ReferencePackage reference)
        {
            var cTable = reference?.GetTable("CustomCorrelation") ?? null;
            if (cTable == null)
                return new double[] { };

            if (cTable.Count() < 1)
                return new double[] { };

            // Only the first row is read, and any further rows are ignored. Cells are taken in
            // column order, so column 0 becomes the first coefficient given to
            // Polynomial.CalcValue.
            var cRow = cTable[0];
            var cCount = cRow.Count();

            var dCoeffs = new List<double>();
            for (int index = 0; index < cCount; index++)
                dCoeffs.Add(CombineBase.ToDoubleSafe(cRow[index], 0.0D));

            if (!dCoeffs.Any(c => c != 0.0D))
                return new double[] { };

            return dCoeffs.ToArray();
        }

        /// <summary>
        /// The degree passed to the formatter is the coefficient count, not the polynomial order;
        /// for example, 3 coefficients give Degree = 3.
        /// </summary>
        private string ApproximationFunction2String(double[] coeffs, string round)
        {
            var degree = coeffs.Count();
            if (degree < 1)
                return @"";

            var polynomialCalibrationFunction = new PolynomialCalibrationFunction
            {
                Degree = degree,
                K = new Doubles(coeffs),
                IsLogarithmic = false,
                IsK0Zero = false
            };

            // Switches the F and G round formats to exponent form, so small high-order
            // coefficients stay readable. For example, "F3" becomes "E3".
            var rReplaced = round.Replace("F", "E").Replace("G", "E");
            // A format with neither F nor G, such as "R", reaches FuncToString unchanged, while
            // "G4" becomes "E4".
            return polynomialCalibrationFunction.FuncToString(rReplaced);
        }

        #endregion ApproximationFunction
        #region CorrelationPoints

        /// <summary>
        /// Computes k0 + k1·t1 + k2·t2 + k3·t3. Each correlation point is built from three
        /// neighbouring curve temperatures.
        /// </summary>
        private double CorrelationFunc(double k0, double k1, double k2, double k3, double t1, double t2, double t3)
        {
            return k0 + k1 * t1 + k2 * t2 + k3 * t3;
        }

        /// <summary>
        /// Each key is the target recovery percent. Its value is computed from curve temperatures
        /// around that percent, in °C.
        /// </summary>
        private List<KeyValuePair<double, double>> GetCorrelationPointsByAstm2887(LinearChange linearChange)
        {
            // Eleven curve temperatures are read once and reused. Each output point takes three of
            // them; for example, the 50 % point uses the 30, 50 and 70 % temperatures.
            var temp0_5Percent = linearChange.Time2Value(0.5);
            var temp5Percent = linearChange.Time2Value(5.0);
            var temp10Percent = linearChange.Time2Value(10.0);
            var temp20Percent = linearChange.Time2Value(20.0);
            var temp30Percent = linearChange.Time2Value(30.0);
            var temp50Percent = linearChange.Time2Value(50.0);
            var temp70Percent = linearChange.Time2Value(70.0);
            var temp80Percent = linearChange.Time2Value(80.0);
            var temp90Percent = linearChange.Time2Value(90.0);
            var temp95Percent = linearChange.Time2Value(95.0);
            var temp99_5Percent = linearChange.Time2Value(99.5);
            // Each pair is (target recovery percent, correlated temperature). The 95 and 99.5 %
            // points take the same three inputs with different weights.
            return new List<KeyValuePair<double, double>>
            {
                new KeyValuePair<double, double>(0.5, CorrelationFunc(25.351,0.32216,0.71187,-0.04221,temp0_5Percent,temp5Percent,temp10Percent)),

                new KeyValuePair<double, double>(5, CorrelationFunc(18.822,0.06602,0.15803,0.77898,temp0_5Percent,temp5Percent,temp10Percent)),

                new KeyValuePair<double, double>(10, CorrelationFunc(15.173,0.20149,0.30606,0.48227,temp5Percent,temp10Percent,temp20Percent)),

                new KeyValuePair<double, double>(20, CorrelationFunc(13.141,0.22677,0.29042,0.46023,temp10Percent,temp20Percent,temp30Percent)),

                new KeyValuePair<double, double>(30, CorrelationFunc(5.7766,0.37218,0.30313,0.31118,temp20Percent,temp30Percent,temp50Percent)),

                new KeyValuePair<double, double>(50, CorrelationFunc(6.3753,0.07763,0.68984,0.18302,temp30Percent,temp50Percent,temp70Percent)),

                new KeyValuePair<double, double>(70, CorrelationFunc(-2.8437,0.16366,0.42102,0.38252,temp50Percent,temp70Percent,temp80Percent)),

                new KeyValuePair<double, double>(80, CorrelationFunc(-0.21536,0.25614,0.40925,0.27995,temp70Percent,temp80Percent,temp90Percent)),

                new KeyValuePair<double, double>(90, CorrelationFunc(0.09966,0.24335,0.32051,0.37357,temp80Percent,temp90Percent,temp95Percent)),

                new KeyValuePair<double, double>(95, CorrelationFunc(0.8988,-0.0979,1.03816,-0.00894,temp90Percent,temp95Percent,temp99_5Percent)),

                new KeyValuePair<double, double>(99.5, CorrelationFunc(19.444,-0.38161,1.08571,0.17729,temp90Percent,temp95Percent,temp99_5Percent))
            };
        }

        /// <summary>
        /// Example: 100 °C gives 212 °F. F2C is the inverse, so F2C(C2F(x)) returns x up to
        /// floating-point rounding.
        /// </summary>
        private double C2F(double temperatureC) => temperatureC * 1.8 + 32;
        private double F2C(double temperatureF) => (temperatureF - 32) / 1.8;

        /// <summary>
        /// Curve temperatures are converted to °F before the correlation, so all results here are
        /// in °F. The 5 % point is not part of this set.
        /// </summary>
        private List<KeyValuePair<double, double>> GetCorrelationPointsByStp577(LinearChange linearChange)
        {
            // Example: a 0.5 % temperature of 100 °C enters the formulas as 212.
            var temp0_5Percent = C2F(linearChange.Time2Value(0.5));
            var temp10Percent = C2F(linearChange.Time2Value(10.0));
            var temp20Percent = C2F(linearChange.Time2Value(20.0));
            var temp30Percent = C2F(linearChange.Time2Value(30.0));
            var temp50Percent = C2F(linearChange.Time2Value(50.0));
            var temp70Percent = C2F(linearChange.Time2Value(70.0));
            var temp80Percent = C2F(linearChange.Time2Value(80.0));
            var temp90Percent = C2F(linearChange.Time2Value(90.0));
            var temp95Percent = C2F(linearChange.Time2Value(95.0));
            var temp99_5Percent = C2F(linearChange.Time2Value(99.5));

            // Points use one to three inputs. The 50 % point depends on the 50 % temperature
            // alone, and the 80 % point has a negative weight on the 99.5 % temperature.
            return new List<KeyValuePair<double, double>>
            {
                new KeyValuePair<double, double>(0.5, 46.566 + 0.58289 * temp10Percent + 0.34795 * temp0_5Percent),
                new KeyValuePair<double, double>(10, 33.308 + 0.61562 * temp10Percent + 0.35110 * temp20Percent),
                new KeyValuePair<double, double>(20, 22.411 + 0.48903 * temp30Percent + 0.27528 * temp20Percent + 0.21713 * temp10Percent),
                new KeyValuePair<double, double>(30, 14.431 + 0.47035 * temp30Percent + 0.28369 * temp20Percent + 0.22784 * temp50Percent),
                new KeyValuePair<double, double>(50, 4.876 + 0.97597 * temp50Percent),
                new KeyValuePair<double, double>(70, 0.911 + 0.51975 * temp80Percent + 0.33260 * temp70Percent + 0.10159 * temp30Percent),
                new KeyValuePair<double, double>(80, 0.279 + 0.75936 * temp80Percent + 0.28333 * temp95Percent - 0.09975 * temp99_5Percent),
                new KeyValuePair<double, double>(90, -1.973 + 0.61459 * temp90Percent + 0.31909 * temp95Percent),
                new KeyValuePair<double, double>(99.5, 34.179 + 1.14826 * temp95Percent - 0.59208 * temp90Percent + 0.31542 * temp99_5Percent)
            };
        }

        /// <summary>
        /// Results are in °F. No 90 % point is produced here; the 95 % point is derived from the 90
        /// % temperature.
        /// </summary>
        private List<KeyValuePair<double, double>> GetCorrelationPointsByAstm1160(LinearChange linearChange)
        {
            // Thirteen temperatures are read, including 40 % and 60 %, which the other
            // correlations do not use.
            var temp0_5Percent = C2F(linearChange.Time2Value(0.5));
            var temp5Percent = C2F(linearChange.Time2Value(5.0));
            var temp10Percent = C2F(linearChange.Time2Value(10.0));
            var temp20Percent = C2F(linearChange.Time2Value(20.0));
            var temp30Percent = C2F(linearChange.Time2Value(30.0));
            var temp40Percent = C2F(linearChange.Time2Value(40.0));
            var temp50Percent = C2F(linearChange.Time2Value(50.0));
            var temp60Percent = C2F(linearChange.Time2Value(60.0));
            var temp70Percent = C2F(linearChange.Time2Value(70.0));
            var temp80Percent = C2F(linearChange.Time2Value(80.0));
            var temp90Percent = C2F(linearChange.Time2Value(90.0));
            var temp95Percent = C2F(linearChange.Time2Value(95.0));
            var temp99_5Percent = C2F(linearChange.Time2Value(99.5));

            // Twelve points result. The 0.5 % point has a negative weight on the 90 % temperature,
            // and the 60 % point takes the 50 and 60 % temperatures.
            return new List<KeyValuePair<double, double>>
            {
                new KeyValuePair<double, double>(0.5, 547.551 + 0.36601 * temp0_5Percent + 0.38511 * temp10Percent - 0.59017 * temp90Percent),
                new KeyValuePair<double, double>(5, 86.9017 - 0.38256 * temp5Percent + 1.93106 * temp10Percent - 0.62442 * temp30Percent),
                new KeyValuePair<double, double>(10, 12.636 + 0.11266 * temp0_5Percent - 0.97294 * temp5Percent + 1.86531 * temp10Percent),
                new KeyValuePair<double, double>(20, 32.466 - 0.23976 * temp5Percent + 1.19947 * temp20Percent),
                new KeyValuePair<double, double>(30, 10.3926 - 0.30702 * temp10Percent + 1.28208 * temp30Percent),
                new KeyValuePair<double, double>(40, 7.2486 - 0.14638 * temp5Percent + 1.11675 * temp40Percent),
                new KeyValuePair<double, double>(50, -7.86664 - 0.17023 * temp10Percent + 1.15867 * temp50Percent),
                new KeyValuePair<double, double>(60, -20.78202 - 1.18749 * temp50Percent + 2.17180 * temp60Percent),
                new KeyValuePair<double, double>(70, -28.2788 - 0.039820 * temp70Percent + 0.94972 * temp80Percent),
                new KeyValuePair<double, double>(80, -56.8222 + 1.30606 * temp80Percent - 0.28399 * temp50Percent),
                new KeyValuePair<double, double>(95, -54.743 + 1.0401 * temp90Percent),
                new KeyValuePair<double, double>(99.5, 56.08 - 0.25148 * temp50Percent + 1.42752 * temp95Percent - 0.27243 * temp99_5Percent)
            };
        }

        /// <summary>
        /// Samples the polynomial at -0.5, 0, 0.5, 1, 2 … 99, 99.5 and 100 (104 points) to draw a
        /// smooth line slightly past both ends of the chart axis.
        /// </summary>
        private List<LabeledPoint> GetPolyLinePoints(double[] coeffs)
        {
            var allPercent = new List<double> { -0.5, 0.0, 0.5 };

            double stepVal = 1.0;
            var curVal = stepVal;
            // curVal starts at 1 and the loop stops after 99, so 99.5 is added separately. Adding
            // 1.0 to whole numbers is exact in double, so the loop reaches 99 without drift.
            while (curVal < 99.5)
            {
                allPercent.Add(curVal);
                curVal += stepVal;
            }
            allPercent.Add(99.5);
            allPercent.Add(100.0);

            // The line uses the same coefficients as the table, so it passes through the tabulated
            // values at shared percents.
            return allPercent.Select(percent => new LabeledPoint(percent, Polynomial.CalcValue(coeffs, percent))).ToList();
        }

        #endregion CorrelationPoints
        #endregion Raport make volatility, flash point, temperature from time


        #region Raport make peaks info

        /// <summary>
        /// Peak tables are only built when "DistillationPeaks" (or show-all) is selected.
        /// "DistillationReportSlices" adds every slice row, and show-all does not turn it on.
        /// </summary>
        public IEnumerable<ReportSubSection> PeaksInfo(DistillationCommonResult distillationCommonResult, IDistillationCalculationConfig calcConfig)
        {
            List<ReportSubSection> res = new List<ReportSubSection>();

            if (distillationCommonResult.DistillationBaseResults.Count < 1)
                return res;

            var somesToInclude = ReportConfig.CommonReportSections.Split('\n');
            var isAllInReport = somesToInclude.Contains("CommonReportShowAll");
            var isSlicesInReport = somesToInclude.Contains("DistillationReportSlices");

            // The volume flag selects the concentration header of the peak tables, and the slice
            // flag controls whether every slice row is listed.
            if (isAllInReport || somesToInclude.Contains("DistillationPeaks"))
                res.AddRange(GetTableSectionOfPeaksInfo(distillationCommonResult, calcConfig.IsVolumeOutputUnit, isSlicesInReport));

            return res;
        }
        #region Charts

        /// <summary>
        /// Draws four charts with one series per run: temperature, K1 coefficient and molar mass
        /// against time, and molar mass against temperature.
        /// </summary>
        private ReportSubSection GetChartSectionOfDebug(DistillationCommonResult distillationCommonResult)
        {
            // Returns the curve points, plus interpolated end points at minX and maxX when those
            // lie outside the curve, so every series covers the full axis.
            List<LabeledPoint> GetChartPoints(LinearChange ribbon, double minX, double maxX)
            {
                var res = new List<LabeledPoint>();

                // Enumerable.Min and Max throw on an empty sequence, so each curve passed in needs
                // at least one point.
                var minIndex = ribbon.Min(kvp => kvp.Key);
                if (minX < minIndex)
                {
                    var temperature_min = ribbon.Time2Value(minX);
                    res.Add(new LabeledPoint(minX, temperature_min));
                }

                res.AddRange(ribbon.Select(t2P => new LabeledPoint(t2P.Key, t2P.Value)));

                var maxIndex = ribbon.Max(kvp => kvp.Key);
                if (maxX > maxIndex)
                {
                    var temperature_max = ribbon.Time2Value(maxX);
                    res.Add(new LabeledPoint(maxX, temperature_max));
                }

                return res;
            }

            var chTime2Temperature = new List<List<LabeledPoint>>();
            var chTime2Coefficient = new List<List<LabeledPoint>>();
            var chTime2MolarMass = new List<List<LabeledPoint>>();
            var chTemperature2MolarMass = new List<List<LabeledPoint>>();

            foreach (var pkg in distillationCommonResult.DistillationBaseResults)
            {
                // The x range ends at the latest slice time among peaks that have points. Max
                // throws when there is no such slice.
                var maxSliceTime = pkg.DistillationPeaks.Where(dp => dp.HasPoints).SelectMany(dp => dp.Slices, (dp, ds) => ds.Time).Max();

                #region Время (с) - от температура (°C) 

                var temp2me = DistillationCommonFunctions.Time2Temperature(pkg.DistillationPeaks, out var isOkTemp);
                // A run whose time-to-temperature curve cannot be built is skipped for all four
                // charts, so every chart keeps one series per remaining run.
                if (!isOkTemp)
                    continue;
                // The time charts start at 0, so a curve that starts later gets an extra
                // interpolated point at time zero.
                var ctt = GetChartPoints(temp2me, 0, maxSliceTime);
                chTime2Temperature.Add(ctt);
                #endregion

                #region Время (с) - от коэффициентов K1 (ср.кипения(°R)^(1/3)/уд.вес 15.5/15.5°С)

                var me2k1 = DistillationCommonFunctions.Time2Coefficient(pkg.DistillationPeaks, out var isOkCoeff, Welnovel.Chromatogram.Model.Helpers.Extrapolation.Line);
                var ctk = GetChartPoints(me2k1, 0, maxSliceTime);
                chTime2Coefficient.Add(ctk);
                #endregion

                #region Время (с) - от молярная масса(г/моль)

                var me2M = DistillationCommonFunctions.Time2MolarMass(pkg.DistillationPeaks, out var isOkMolar);
                var ctm = GetChartPoints(me2M, 0, maxSliceTime);
                chTime2MolarMass.Add(ctm);
                #endregion

                #region Температура (°C) - от молярная масса(г/моль)

                // allT is lazy and is enumerated twice, once for Min and once for Max.
                var allT = pkg.DistillationPeaks.Where(dp => dp.HasPoints)
                    .SelectMany(dp => dp.Slices, (dp, ds) => ds.Temperature);
                var minT = allT.Min();
                var maxT = allT.Max();

                var tm = DistillationCommonFunctions.Temperature2MolarMass(pkg.DistillationPeaks, out var isOkTempMolar);
                var ctmnn = GetChartPoints(tm, minT, maxT);
                chTemperature2MolarMass.Add(ctmnn);
                #endregion
            }

            var imgT = GenReportChartImage(chTime2Temperature, Resources.CommonTime, Resources.CommonTemperature, double.NaN, double.NaN, double.NaN, double.NaN, false);
            var imgK = GenReportChartImage(chTime2Coefficient, Resources.CommonTime, Resources.DistillationK1, double.NaN, double.NaN, double.NaN, double.NaN, false);
            var imgMt = GenReportChartImage(chTime2MolarMass, Resources.CommonTime, Resources.CommonReferenceMolarMass, double.NaN, double.NaN, double.NaN, double.NaN, false);
            var imgMTemp = GenReportChartImage(chTemperature2MolarMass, Resources.CommonTemperature, Resources.CommonReferenceMolarMass, double.NaN, double.NaN, double.NaN, double.NaN, false);

            var chartSection = new ReportSubSection
            {
                Name = @Resources.DistillationCharts
            };

            // Only the temperature and coefficient charts are required; when either is missing,
            // the section carries just an error message.
            if (imgT == null || imgK == null)
            {
                chartSection.Style = TableStyle.PageWidth;
                chartSection.Messages = new Cells(new Cell(Resources.DistillationDrawChartError, CellStyle.ErrorCell, "R"));
                return chartSection;
            }

            // Both molar-mass charts get the same title.
            imgT.Name = Resources.DistillationChartTemperatures;
            imgK.Name = Resources.DistillationChartCoefficients;
            imgMt.Name = Resources.DistillationChartMolarMass;
            imgMTemp.Name = Resources.DistillationChartMolarMass;

            chartSection.Images = new List<ReportImage>
            {
                imgT, imgK, imgMt, imgMTemp
            };
            return chartSection;
        }

        /// <summary>
        /// Plots recovery percent against boiling temperature at the non-paraffin peaks.
        /// </summary>
        public ReportSubSection GetDistOff2TemperatureChart(DistillationCommonResult distillationCommonResult, IDistillationCalculationConfig calcConfig)
        {
            // Rounds up to the next multiple of 5, always strictly above the input. For example,
            // 123 becomes 125 and 120 becomes 125. Negative values are mirrored, so -123 becomes
            // -125.
            double Round5(double y) => y >= 0 ? Math.Floor(y / 100) * 100 + (Math.Floor(y % 100 / 5) + 1) * 5 : -Round5(-y);

            // Id and name are set up front, so the section keeps its name even when drawing fails.
            var chartSection = new ReportSubSection
            {
                Id = @"ChartTBP",
                Name = @Resources.DistillationChartDistOffPercent2Temperature,
                Images = new List<ReportImage>(),
                Messages = new Cells()
            };

            // All limits start at zero and only grow outward, so zero lies within the range before
            // rounding.
            var minY = 0.0D;
            var maxY = 0.0D;

            var maxX = 0.0D;
            var minX = 0.0D;

            var charts = new List<List<LabeledPoint>>();

            foreach (var packageResult in distillationCommonResult.DistillationBaseResults)
            {
                // Each run adds one series, possibly empty, so series order follows run order.
                var chart = new List<LabeledPoint>();

                var linearChange = packageResult.LinearChangeTemperature2Percent;

                // The 15-degree spacing starts from the C5 paraffin boiling point, or from 36.09
                // when there is no such peak.
                var minTemperature = packageResult.DistillationPeaks.FirstOrDefault(p => p.IsParaffin && p.FormulaCn == 5)?.BoilingTemperature ?? 36.09;
                var temperatureOffset = 15.0;
                var maxTemperature = minTemperature + temperatureOffset;

                // Paraffin peaks are never labelled; the C5 paraffin only sets where the spacing
                // starts. Ascending boiling order lets the 15-degree thinning below run from left
                // to right.
                foreach (var peak in packageResult.DistillationPeaks.Where(p => !p.IsParaffin && p.HasBoilingTemperature).
                    OrderBy(p => p.BoilingTemperature))
                {
                    var temperatureValue = peak.BoilingTemperature;
                    // A peak's boiling temperature is capped at its last valid slice temperature.
                    // Negative temperatures are dropped.
                    var lastSliceTemperatureValue = peak.Slices.LastOrDefault(s => !double.IsNaN(s.Temperature))?.Temperature ?? double.NaN;
                    // When no slice has a temperature the cap is NaN, and a comparison with NaN is
                    // false, so the temperature stays as it is.
                    if (temperatureValue > lastSliceTemperatureValue)
                        temperatureValue = lastSliceTemperatureValue;
                    if (temperatureValue < 0)
                        continue;

                    // Thins the labels: above the start temperature, a peak is kept only if it
                    // lies more than 15 degrees past the previously kept one. For example, after a
                    // point at 60 the next kept peak must be above 75. Peaks at or below the start
                    // temperature are all kept.
                    if (temperatureValue > minTemperature)
                    {
                        if (temperatureValue <= maxTemperature)
                            continue;
                        maxTemperature = temperatureValue + temperatureOffset;
                    }

                    // The point is (temperature, recovered percent). A NaN recovery drops the
                    // peak, and it does not move the spacing window either, which was already
                    // updated above.
                    var timeValue = linearChange.Value2Time(temperatureValue, double.NaN, true);
                    if (double.IsNaN(timeValue))
                        continue;

                    var chartPoint = new LabeledPoint(temperatureValue, timeValue);
                    minY = Math.Min(chartPoint.Y, minY);
                    maxY = Math.Max(chartPoint.Y, maxY);
                    maxX = Math.Max(chartPoint.X, maxX);
                    minX = Math.Min(chartPoint.X, minX);
                    chart.Add(chartPoint);
                }

                charts.Add(chart);
            }

            // Axis limits always include zero and get 5 % headroom at the top, rounded up with
            // Round5.
            minY = Math.Min(Round5(minY), 0D);
            // Example: a top recovery of 98 becomes 98 × 1.05 = 102.9, which Round5 lifts to 105.
            maxY = Round5(maxY * 1.05);
            maxX = Round5(maxX * 1.05);
            // With all temperatures positive, minX is 0, Round5(0) gives 5, and Min keeps 0.
            minX = Math.Min(Round5(minX), 0D);

            // Temperature is on the x axis and recovered percent on the y axis.
            var image = GenReportChartImage(charts, Resources.CommonTemperature, calcConfig.IsVolumeOutputUnit ? Resources.DistillationVolumePercent : Resources.DistillationMassPercent, minX, maxX, minY, maxY, false);
            if (image == null)
            {
                chartSection.Images = null;
                chartSection.Style = TableStyle.PageWidth;
                chartSection.Messages.AddCellError(Resources.DistillationDrawChartError);
                return chartSection;
            }
            chartSection.Images.Add(image);

            return chartSection;
        }

        public ReportSubSection GetTime2BoilTempChart(DistillationCommonResult distillationCommonResult)
        {
            var chartSection = new ReportSubSection
            {
                Id = @"ChartTBPTime",
                Name = @Resources.DistillationChartTemperatureFromTime,
                Images = new List<ReportImage>(),
                Messages = new Cells()
            };

            // minY, maxY and maxX start at 0, so the axis ranges always include zero.
            var minY = 0.0D;
            var maxY = 0.0D;

            var maxX = 0.0D;

            var charts = new List<List<LabeledPoint>>();

            foreach (var packageResult in distillationCommonResult.DistillationBaseResults)
            {
                var chart = new List<LabeledPoint>();

                foreach (var peak in packageResult.DistillationPeaks)
                {
                    // Only peaks on the normalization channel or the hydrocarbon-composition
                    // channel are plotted, and each also needs a name, points and a monotonic
                    // result.
                    if (peak.OnNormalizationChannel || peak.OnChannelForHydrocarbonComposition)
                    {
                        if (!peak.HasName || !peak.HasPoints || peak.IsNonMonotonic)
                            continue;
                        // x is the retention time at the peak top, y is the boiling temperature,
                        // and the peak name is the point label.
                        var chartPoint = new LabeledPoint(peak.Points.Top.Time, peak.BoilingTemperature, peak.Name);
                        minY = Math.Min(chartPoint.Y, minY);
                        maxY = Math.Max(chartPoint.Y, maxY);
                        maxX = Math.Max(chartPoint.X, maxX);
                        chart.Add(chartPoint);
                    }
                }

                charts.Add(chart);
            }

            // Returns null, rather than an empty section, when no run has a named, monotonic peak
            // on a used channel.
            if (!charts.Any(ch => ch.Count() > 0))
            {
                return null;
            }

            double Round5(double v) => v >= 0 ? Math.Floor(v / 100) * 100 + (Math.Floor(v % 100 / 5) + 1) * 5 : -Round5(-v);

            // The y axis always reaches at least -5, leaving room under the lowest point.
            minY = Math.Min(Round5(minY), -5);
            // Example: a top temperature of 400 gives 420 after the 5 % headroom, and Round5 lifts
            // it to 425.
            maxY = Round5(maxY * 1.05);
            maxX = Round5(maxX * 1.05);

            // Only the lower time bound is passed as NaN; the other three bounds are the computed
            // values.
            var image = GenReportChartImage(charts, Resources.CommonTime, Resources.CommonTemperature, double.NaN, maxX, minY, maxY, false);
            if (image == null)
            {
                chartSection.Images = null;
                chartSection.Style = TableStyle.PageWidth;
                chartSection.Messages.AddCellError(Resources.DistillationDrawChartError);
                return chartSection;
            }
            chartSection.Images.Add(image);

            return chartSection;
        }

        #endregion

        #region Tables

        /// <summary>
        /// Temperature at each recovery percent of the step sequence, for each run, plus a residue
        /// row. The residue row is appended after the rows are checked for emptiness, so it never
        /// counts as data on its own.
        /// </summary>
        public ReportSubSection GetFractionalCompositionByDistillatePercentageTable(DistillationCommonResult distillationCommonResult, IDistillationCalculationConfig calcConfig)
        {
            var tData = new DistillationTable(string.Empty);
            var resultsId = new List<string>();
            var percs = DistillationCommonFunctions.GetSequence(0.0D, 100.0D, calcConfig.DistillationOffPercentStep, 0.5, 99.5);
            // The residue row is filled alongside the loop but added to the table only after the
            // emptiness check. IsTotal flags it as a total row.
            var rowResidue = new DistillationRow(Resources.DistillationResidue, "") { IsTotal = true };

            foreach (var packageResult in distillationCommonResult.DistillationBaseResults)
            {
                var columnId = packageResult.Uid;

                resultsId.Add(columnId);

                tData.AddColumn(new DefValuesByHeader(columnId, 0, "", CellStyle.None));

                var linearChange = packageResult.LinearChangeTemperature2Percent;

                // Each percent becomes a row key through its default ToString text, so that text
                // is also the row label.
                foreach (var percent in percs)
                {
                    var temperature = linearChange.Time2Value(percent);
                    tData.SetValue(percent.ToString(), columnId, temperature, false);
                }

                // The residue row gets one value per run column, from that run's Residue.
                rowResidue.SetValue(columnId, packageResult.Residue);
            }

            if (tData.Rows.Count() < 1)
                return null;

            tData.Rows.Add(rowResidue);

            var countMeasurements = distillationCommonResult.PackageIds.Count();
            var averageTitle = Resources.CommonAverage;
            resultsId.Add(averageTitle);
            tData.AddColumn(new DefValuesByHeader(averageTitle, 0, "", CellStyle.None));
            foreach (var dRow in tData.Rows)
                dRow.SetValue(averageTitle, dRow.Average(countMeasurements));

            var compositionMeasurementUnit = calcConfig.IsVolumeOutputUnit ? VolumePercentMeasurementUnit : MassPercentMeasurementUnit;
            // The composition unit becomes the first column title, and the temperature title
            // becomes each run's second header line, because the title comes first and the unit
            // last.
            var headerCompositionByDistPrec = GetCompositionsHeader(compositionMeasurementUnit, distillationCommonResult, Resources.CommonTemperature);
            headerCompositionByDistPrec.Add(Resources.Distillation_Repeatability_Average);

            return new ReportSubSection
            {
                Id = @"FrDist",
                Name = @Resources.DistillationFractionalCompositionByDistillatePercentage,
                Style = TableStyle.PageWidth,
                SimpleHeaders = headerCompositionByDistPrec,
                Table = tData.GetReportTable(ReportExt.IsNotRound ? "R" : ReportConfig.RoundFormat, resultsId, CellStyle.None)
            };
        }

        /// <summary>
        /// Recovered percent at each temperature step across the combined range of all runs.
        /// Returns null when the range is NaN or inverted.
        /// </summary>
        public ReportSubSection GetFractionalCompositionByDistillationTemperatureTable(DistillationCommonResult distillationCommonResult, IDistillationCalculationConfig calcConfig)
        {
            var tData = new DistillationTable(string.Empty);

            var resultsId = new List<string>();
            var resultsName = new List<string>();

            // This format rounds the temperature labels, and it also rounds the table unless
            // IsNotRound is set.
            var round = ReportConfig.RoundFormat;

            // The shared temperature grid runs from the lowest MinTemperature to the highest
            // MaxTemperature over all runs. Enumerable.Min on doubles returns NaN when any run's
            // minimum is NaN, and the check below then returns null.
            var minTemp = distillationCommonResult.DistillationBaseResults.Min(dr => dr.MinTemperature);
            var maxTemp = distillationCommonResult.DistillationBaseResults.Max(dr => dr.MaxTemperature);
            if (double.IsNaN(minTemp) || double.IsNaN(maxTemp) || minTemp > maxTemp)
                return null;
            var temperatures = DistillationCommonFunctions.GetRoundedSequence(minTemp, maxTemp, calcConfig.DistillationTemperatureStep);

            foreach (var packageResult in distillationCommonResult.DistillationBaseResults)
            {
                var packageMinTemp = packageResult.MinTemperature;
                var packageMaxTemp = packageResult.MaxTemperature;

                // A run with an invalid range gets no column and no header, so resultsName stays
                // aligned with resultsId.
                if (double.IsNaN(packageMinTemp) || double.IsNaN(packageMaxTemp) || packageMinTemp > packageMaxTemp)
                    continue;

                var columnId = packageResult.Uid;

                resultsId.Add(columnId);
                resultsName.Add(packageResult.PackageId);

                tData.AddColumn(new DefValuesByHeader(columnId, 0, "", CellStyle.None));

                var linearChange = packageResult.LinearChangeTemperature2Percent;
                var maxPoint = packageResult.Norm - packageResult.Residue;

                foreach (var temperature in temperatures)
                {
                    // Whole-number temperatures are shown without rounding; others use the report
                    // round format.
                    var temperatureString = Math.Round(temperature) == temperature ? temperature.ToString() : ReportExt.Round(temperature, round);
                    double timeValue;
                    // Below a run's range the recovery is 0, and above it the recovery is Norm -
                    // Residue. For example, Norm 100 and Residue 2 give 98. Only temperatures
                    // inside the range are interpolated.
                    if (temperature < packageMinTemp)
                        timeValue = 0.0;
                    else
                    {
                        if (temperature > packageMaxTemp)
                            timeValue = maxPoint;
                        else
                            timeValue = linearChange.Value2Time(temperature, double.NaN, true);
                    }
                    tData.SetValue(temperatureString, columnId, timeValue, false);
                }
            }

            if (tData.Rows.Count() < 1)
                return null;

            var countMeasurements = distillationCommonResult.PackageIds.Count();
            var averageTitle = Resources.CommonAverage;
            resultsId.Add(averageTitle);
            resultsName.Add(averageTitle);
            tData.AddColumn(new DefValuesByHeader(averageTitle, 0, "", CellStyle.None));
            foreach (var dRow in tData.Rows)
                dRow.SetValue(averageTitle, dRow.Average(countMeasurements));

            // Headers come from resultsName, so only runs that have a column get a header. The
            // temperature title is first, and the composition unit is each run's second line.
            return new ReportSubSection
            {
                Id = @"FrDistTemp",
                Name = @Resources.DistillationFractionalCompositionByDistillationTemperature,
                Style = TableStyle.PageWidth,
                SimpleHeaders = GetCompositionsHeader(Resources.CommonTemperature, resultsName, calcConfig.IsVolumeOutputUnit ? VolumePercentMeasurementUnit : MassPercentMeasurementUnit),
                Table = tData.GetReportTable(!ReportExt.IsNotRound ? round : "R", resultsId, CellStyle.None)
            };
        }

        /// <summary>
        /// Same rules as the stepped temperature table, but at the configured custom temperatures.
        /// Runs with an invalid range are left out as columns.
        /// </summary>
        public ReportSubSection GetCustomFractionalCompositionByDistillationTemperatureTable(DistillationCommonResult distillationCommonResult, IDistillationCalculationConfig calcConfig)
        {
            var tData = new DistillationTable(string.Empty);
            var resultsId = new List<string>();
            var resultsName = new List<string>();

            foreach (var packageResult in distillationCommonResult.DistillationBaseResults)
            {
                var packageMinTemp = packageResult.MinTemperature;
                var packageMaxTemp = packageResult.MaxTemperature;

                if (double.IsNaN(packageMinTemp) || double.IsNaN(packageMaxTemp) || packageMinTemp > packageMaxTemp)
                    continue;

                var columnId = packageResult.Uid;

                resultsId.Add(columnId);
                resultsName.Add(packageResult.PackageId);

                tData.AddColumn(new DefValuesByHeader(columnId, 0, "", CellStyle.None));

                var linearChange = packageResult.LinearChangeTemperature2Percent;
                var maxPoint = packageResult.Norm - packageResult.Residue;

                // Custom temperatures are used in config order. Labels are the plain ToString of
                // each temperature, with none of the round handling of the stepped table.
                foreach (var temperature in calcConfig.CustomTemperaturePoints)
                {
                    double timeValue;
                    if (temperature < packageMinTemp)
                        timeValue = 0.0;
                    else
                    {
                        if (temperature > packageMaxTemp)
                            timeValue = maxPoint;
                        else
                            timeValue = linearChange.Value2Time(temperature, double.NaN, true);
                    }
                    tData.SetValue(temperature.ToString(), columnId, timeValue, false);
                }
            }

            if (tData.Rows.Count() < 1)
                return null;

            var countMeasurements = distillationCommonResult.PackageIds.Count();
            var averageTitle = Resources.CommonAverage;
            resultsId.Add(averageTitle);
            resultsName.Add(averageTitle);
            tData.AddColumn(new DefValuesByHeader(averageTitle, 0, "", CellStyle.None));
            foreach (var dRow in tData.Rows)
                dRow.SetValue(averageTitle, dRow.Average(countMeasurements));

            // This has the same section name as the stepped temperature table; only the Id tells
            // them apart.
            return new ReportSubSection
            {
                Id = @"FrDistTempCustom",
                Name = @Resources.DistillationFractionalCompositionByDistillationTemperature,
                Style = TableStyle.PageWidth,
                SimpleHeaders = GetCompositionsHeader(Resources.CommonTemperature, resultsName, calcConfig.IsVolumeOutputUnit ? VolumePercentMeasurementUnit : MassPercentMeasurementUnit),
                Table = tData.GetReportTable(ReportExt.IsNotRound ? "R" : ReportConfig.RoundFormat, resultsId, CellStyle.None)
            };
        }

        /// <summary>
        /// Builds the temperature-fraction table. Fractions from different runs that overlap are
        /// merged into one row range, so each row sums the matching fractions of every run.
        /// </summary>
        public ReportSubSection GetTemperatureFractionCompositionTable(DistillationCommonResult distillationCommonResult, IDistillationCalculationConfig calcConfig)
        {
            var tData = new DistillationTable(string.Empty);
            var resultsId = new List<string>();
            var rangesT = new List<ReportTempRange>();
            var columnIds = new List<string>();

            // t0 is both the low-boiling threshold and the width of the gap-filling ranges added
            // later.
            var t0 = calcConfig.BoilingTemperatureStep;

            // defaultIds lists the run columns only. columnIds later also gets the average column,
            // for the total row.
            var defaultIds = new List<string>();

            foreach (var packageResult in distillationCommonResult.DistillationBaseResults)
            {
                var columnId = packageResult.Uid;

                defaultIds.Add(columnId);

                resultsId.Add(columnId);
                tData.AddColumn(new DefValuesByHeader(columnId, 0, "", CellStyle.None));
                columnIds.Add(columnId);

                foreach (var tFraction in packageResult.TemperatureFractions)
                {
                    var begFrT = tFraction.BeginTemperature;
                    var endFrT = tFraction.EndTemperature;

                    // A range is matched on strict overlap, so ranges that only touch, for example
                    // 100-150 and 150-200, stay separate.
                    var rangesInT = rangesT.Where(r => begFrT < r.EndTemperature && endFrT > r.BeginTemperature);

                    // rangesInT is lazy over rangesT, which is why the merge branch copies it with
                    // ToList before removing ranges from rangesT.
                    var countRIT = rangesInT.Count();
                    if (countRIT < 1)
                    {
                        // A fraction with no overlap starts a new range that holds just itself,
                        // tagged with its run's column Id.
                        rangesT.Add(new ReportTempRange(begFrT, endFrT) { Fractions = new List<Tuple<string, DistTemperatureFraction>> { new Tuple<string, DistTemperatureFraction>(columnId, tFraction) } });
                    }
                    else
                    {
                        // A single match is widened in place and renamed. A fraction that overlaps
                        // several ranges fuses all of them, plus itself, into one new range.
                        if (countRIT == 1)
                        {
                            var range = rangesInT.FirstOrDefault();
                            var isChange = false;
                            // Example: a range 100-150 and a fraction 90-160 from another run
                            // widen the range to 90-160 and rename it.
                            if (begFrT < range.BeginTemperature)
                            {
                                range.BeginTemperature = begFrT;
                                isChange = true;
                            }

                            if (endFrT > range.EndTemperature)
                            {
                                range.EndTemperature = endFrT;
                                isChange = true;
                            }

                            if (isChange)
                                range.Name = ReportTempRange.GetName(range.BeginTemperature, range.EndTemperature);
                            range.Fractions.Add(new Tuple<string, DistTemperatureFraction>(columnId, tFraction));
                        }
                        else
                        {
                            // Example: ranges 100-150 and 160-200 plus a fraction 140-170 fuse
                            // into 100-200, carrying every fraction of the three.
                            var minTInTs = Math.Min(rangesInT.Min(r => r.BeginTemperature), begFrT);
                            var maxTInTs = Math.Max(rangesInT.Max(r => r.EndTemperature), endFrT);
                            var nR = new ReportTempRange(minTInTs, maxTInTs);

                            foreach (var tr in rangesInT.ToList())
                            {
                                nR.Fractions.AddRange(tr.Fractions);
                                rangesT.Remove(tr);
                            }

                            nR.Fractions.Add(new Tuple<string, DistTemperatureFraction>(columnId, tFraction));
                            // The fused range is appended at the end. Rows are sorted by begin
                            // temperature later, so list order here does not matter.
                            rangesT.Add(nR);
                        }
                    }
                }
            }

            #region Insert boundary ranges

            var allRanges = new List<ReportTempRange>();
            var lowValRanges = new List<ReportTempRange>();
            foreach (var r in rangesT)
            {
                // All ranges that begin below BoilingTemperatureStep are collapsed into one
                // low-boiling row.
                if (r.BeginTemperature >= t0)
                    allRanges.Add(r);
                else
                    lowValRanges.Add(r);
            }
            // Example with t0 = 50: ranges 10-30 and 35-48 both begin below 50 and become one
            // 10-48 row.
            if (lowValRanges.Count() < 2)
                allRanges.AddRange(lowValRanges);
            else
            {
                var minT = lowValRanges.Min(r => r.BeginTemperature);
                var maxT = lowValRanges.Max(r => r.EndTemperature);
                var nR = new ReportTempRange(minT, maxT);

                foreach (var lr in lowValRanges)
                    nR.Fractions.AddRange(lr.Fractions);

                allRanges.Add(nR);
            }

            #endregion

            // With no fraction in any run there is nothing to print, so null is returned before
            // the average and sum columns are added.
            if (allRanges.Count() < 1)
                return null;

            // Fills gaps between existing ranges with empty ranges of one step width, starting at
            // the step value or at the lowest range end, whichever is larger.
            var minLT = Math.Max(allRanges.Min(r => r.EndTemperature), t0);
            // maxLT is the highest range start. Example: t0 = 50 with ranges 20-60 and 200-250
            // gives curT of 60, 110 and 160, adding 60-110, 110-160 and 160-210, because no range
            // begins at those values.
            var maxLT = allRanges.Max(r => r.BeginTemperature);

            var curT = minLT;
            while (curT < maxLT)
            {
                // The exact equality test means a gap only counts as covered when a range begins
                // exactly on the step grid.
                if (!allRanges.Any(r => r.BeginTemperature == curT))
                    allRanges.Add(new ReportTempRange(curT, curT + t0));
                curT += t0;
            }

            var averageTitle = Resources.CommonAverage;
            resultsId.Add(averageTitle);
            tData.AddColumn(new DefValuesByHeader(averageTitle, 0, "", CellStyle.None));
            columnIds.Add(averageTitle);

            var sumTitle = Resources.DistillationSumOut;
            resultsId.Add(sumTitle);
            // The sum column defaults to NaN, while the other columns default to 0.
            tData.AddColumn(new DefValuesByHeader(sumTitle, double.NaN, "", CellStyle.None));

            // isLow stays true until the first range with fractions is reached; ranges are visited
            // by begin temperature.
            var isLow = true;
            var round = ReportConfig.RoundFormat;

            var countMeasurements = distillationCommonResult.PackageIds.Count();
            var sumValue = 0.0D;

            foreach (var range in allRanges.OrderBy(r => r.BeginTemperature))
            {
                var rangeName = range.Name;
                // The first non-empty row is renamed from the lowest real fraction temperature to
                // at least the step value. Empty leading rows are dropped.
                if (isLow)
                {
                    if (range.Fractions.Count() < 1)
                        continue;
                    // The label runs from the lowest MinTemperature among the row's fractions to
                    // the range end, raised to t0 when the end is lower. Example: t0 = 50, a
                    // lowest fraction temperature of 27.3 and a range end of 40 give a label from
                    // 27.3 to 50.
                    var begTemp = range.Fractions.Min(f => f.Item2.MinTemperature);
                    var endTemp = range.EndTemperature < t0 ? t0 : range.EndTemperature;
                    rangeName = Math.Round(begTemp) == begTemp ? $"{begTemp} - {endTemp}" : $"{ReportExt.Round(begTemp, round)} - {endTemp}";
                    isLow = false;
                }

                // The row title keeps ordinary spaces, and the display text swaps them for
                // non-breaking spaces.
                var dRow = tData.CreateRow(rangeName, rangeName.Replace(" ", "&nbsp;"));
                foreach (var guid in defaultIds)
                {
                    var fractions = range.Fractions.Where(f => f.Item1 == guid);
                    // A run can have several fractions in one merged range, and their
                    // concentrations are added. A run with none gets 0.
                    var value = fractions.Count() == 0 ? 0 : fractions.Sum(f => f.Item2.CommonConcentration);
                    dRow.SetValue(guid, value);
                }

                var averageVal = dRow.Average(countMeasurements);
                dRow.SetValue(averageTitle, averageVal);
                // The sum column is cumulative. For example, row averages of 2, 5 and 3 give sums
                // of 2, 7 and 10.
                sumValue += averageVal;
                dRow.SetValue(sumTitle, sumValue);
            }

            // Rows can still be zero here when every range was empty, because leading empty ranges
            // are dropped.
            if (tData.Rows.Count() < 1)
                return null;

            // The total row covers the run columns and the average, but not the cumulative sum
            // column.
            tData.AddTotalRow(Resources.DistillationTotal, columnIds);

            // headerT lists package Ids, then the average and sum titles, the same order as
            // resultsId.
            var headerT = distillationCommonResult.PackageIds.ToList();
            headerT.Add(averageTitle);
            headerT.Add(sumTitle);
            var compositionMeasurementUnit = calcConfig.IsVolumeOutputUnit ? VolumePercentMeasurementUnit : MassPercentMeasurementUnit;
            return new ReportSubSection
            {
                Id = @"Fr",
                Name = @Resources.DistillationCompositionFractions,
                Style = TableStyle.PageWidth,
                SimpleHeaders = GetCompositionsHeader(Resources.CommonFraction, headerT, compositionMeasurementUnit),
                Table = tData.GetReportTable(ReportExt.IsNotRound ? "R" : ReportConfig.RoundFormat, resultsId, CellStyle.None),
                SkipXlsxNumericParse = true
            };
        }

        /// <summary>
        /// Rows follow the configured custom fractions. A run's value is looked up by the
        /// upper-cased custom name and defaults to 0 when missing.
        /// </summary>
        public ReportSubSection GetCustomTemperatureFractionCompositionTable(DistillationCommonResult distillationCommonResult, IDistillationCalculationConfig calcConfig)
        {
            // Configuration errors replace the table: each error becomes a plain message cell, and
            // no data is computed.
            if (calcConfig.Errors.Count() > 0)
            {
                var sub = new ReportSubSection
                {
                    Name = Resources.DistillationCompositionFractions,
                    Id = @"FrCustom",
                    Messages = new Cells()
                };
                foreach (var error in calcConfig.Errors)
                    sub.Messages.AddCell(error, "R");
                return sub;
            }

            var tData = new DistillationTable(string.Empty).SetFirstColumnStyle(CellStyle.Mark);
            var resultsId = new List<string>();

            foreach (var packageResult in distillationCommonResult.DistillationBaseResults)
            {
                var columnId = packageResult.Uid;

                resultsId.Add(columnId);
                tData.AddColumn(new DefValuesByHeader(columnId, 0, "", CellStyle.None));
            }

            var countMeasurements = distillationCommonResult.PackageIds.Count();
            var averageTitle = Resources.CommonAverage;
            resultsId.Add(averageTitle);
            tData.AddColumn(new DefValuesByHeader(averageTitle, 0, "", CellStyle.None));

            foreach (var fraction in calcConfig.CustomTemperatureFractions)
            {
                var dRow = tData.CreateRow(fraction.CustomName, fraction.CustomName.Replace(" ", "&nbsp;"), true);

                // Stored names are compared with == against the upper-cased custom name, so only a
                // stored Name in upper case matches. For example, "Naphtha" in the config matches
                // "NAPHTHA" only.
                var fName = fraction.CustomName.ToUpper();
                foreach (var packageResult in distillationCommonResult.DistillationBaseResults)
                {
                    var columnId = packageResult.Uid;
                    var commonConcentration = packageResult.CustomTemperatureFractions.FirstOrDefault(f => f.Name == fName)?.CommonConcentration ?? 0.0D;
                    dRow.SetValue(columnId, commonConcentration);
                }
                dRow.SetValue(averageTitle, dRow.Average(countMeasurements));
            }

            // Returns null when no custom fractions are configured.
            if (tData.Rows.Count() < 1)
                return null;

            var headerT = distillationCommonResult.PackageIds.ToList();
            headerT.Add(averageTitle);
            var compositionMeasurementUnit = calcConfig.IsVolumeOutputUnit ? VolumePercentMeasurementUnit : MassPercentMeasurementUnit;
            return new ReportSubSection
            {
                Name = Resources.DistillationCompositionFractions,
                Id = @"FrCustom",
                Style = TableStyle.PageWidth,
                SimpleHeaders = GetCompositionsHeader(Resources.CommonFraction, headerT, compositionMeasurementUnit),
                Table = tData.GetReportTable(ReportExt.IsNotRound ? "R" : ReportConfig.RoundFormat, resultsId, CellStyle.None),
                SkipXlsxNumericParse = true
            };
        }

        /// <summary>
        /// One row per component or fraction name over all runs, with a molar-mass column and
        /// per-run concentrations. Rows are sorted by the configured component sort mode.
        /// </summary>
        public ReportSubSection GetComponentFractionCompositionTable(DistillationCommonResult distillationCommonResult, IDistillationCalculationConfig calcConfig)
        {
            var distTable = new DistillationTable(string.Empty);
            var massTitle = Resources.DistillationMolarMass;
            // resultsId starts with the molar-mass title, so that column comes before the run
            // columns and the average.
            var resultsId = new List<string> { massTitle };

            distillationCommonResult.DistillationBaseResults.Select(p => p.Uid).ToList().ForEach(uid =>
                {
                    distTable.AddColumn(new DefValuesByHeader(uid, 0, "", CellStyle.None));
                    resultsId.Add(uid);
                });

            var averageTitle = Resources.CommonAverage;
            resultsId.Add(averageTitle);
            distTable.AddColumn(new DefValuesByHeader(averageTitle, 0, "", CellStyle.None));

            // fractions pairs each run's Uid with its component fractions. It is lazy and is
            // scanned again for every name group.
            var fractions = distillationCommonResult.DistillationBaseResults.SelectMany(dr => dr.ComponentTemperatureFractions, (dr, ctf) => new KeyValuePair<string, DistComponentTemperatureFraction>(dr.Uid, ctf));

            foreach (var nameFraction in fractions.GroupBy(f => f.Value.Name))
            {
                // Holds every run's fraction with this name, the same items as the group just
                // formed by GroupBy.
                var sameNameFractions = fractions.Where(f => f.Value.Name == nameFraction.Key);

                if (sameNameFractions.Count() < 1)
                    continue;

                // Sort data comes from the first occurrence of the name.
                var maxFr = sameNameFractions.FirstOrDefault().Value;

                if (maxFr != null)
                {
                    var dRow = distTable.CreateRow(nameFraction.Key, "");
                    dRow.CTFData = maxFr.IsComponent ?
                        new SortCTFData(maxFr.Name, maxFr.Temperature, maxFr.Cn, maxFr.IsHydrocarbon, maxFr.Sn, maxFr.IsIndividual) :
                        new SortCTFData(maxFr.Name, maxFr.Temperature);

                    if (sameNameFractions.Any(f => f.Value.CommonConcentration > 0)) // Is real fraction information
                    {
                        // With real concentrations, the molar mass is the concentration-weighted
                        // harmonic mean. For example, concentrations 2 and 3 with Mr 100 and 150
                        // give 5 / (0.02 + 0.02) = 125.
                        var molarWeight = sameNameFractions.Sum(f => f.Value.CommonConcentration / f.Value.Mr);
                        var mrTotal = sameNameFractions.Sum(f => f.Value.CommonConcentration) / molarWeight;
                        distTable.SetValue(nameFraction.Key, massTitle, mrTotal, false);
                    }
                    else // Is rough information
                    {
                        // When all concentrations are zero, the plain arithmetic mean of Mr is
                        // used instead.
                        var mrTotal = sameNameFractions.Sum(f => f.Value.Mr);
                        // Example: two runs with Mr 100 and 120 and no concentrations give a molar
                        // mass of 110.
                        distTable.SetValue(nameFraction.Key, massTitle, sameNameFractions.Count() > 0 ? mrTotal / sameNameFractions.Count() : double.NaN, false);
                    }

                    foreach (var packageFraction in sameNameFractions)
                        distTable.SetValue(nameFraction.Key, packageFraction.Key, packageFraction.Value.CommonConcentration, false);
                }
            }

            if (distTable.Rows.Count() < 1)
                return null;

            var countMeasurements = distillationCommonResult.PackageIds.Count();
            foreach (var row in distTable.Rows)
                row.SetValue(averageTitle, row.Average(countMeasurements));

            // Rows are ordered by the CTFData set on each row, using the configured component sort
            // mode.
            var compFractionSorting = new SortCTFComparer(ReportConfig.ComponentFractionSortingMode);
            distTable.Rows = distTable.Rows.OrderBy(r => r.CTFData, compFractionSorting).ToList();

            // The total covers the run and average columns but not the molar-mass column.
            var totalHeader = distillationCommonResult.DistillationBaseResults.Select(p => p.Uid).ToList();
            totalHeader.Add(averageTitle);
            distTable.AddTotalRow(Resources.DistillationTotal, totalHeader);

            var compositionMeasurementUnit = calcConfig.IsVolumeOutputUnit ? VolumePercentMeasurementUnit : MassPercentMeasurementUnit;
            var header = GetCompositionsHeader(Resources.DistillationCompositionComponentOrFraction, distillationCommonResult, compositionMeasurementUnit);
            // The average header also carries the unit on a second line.
            header.Add(GetCompositionsHeader(averageTitle, compositionMeasurementUnit));
            // The molar-mass header goes after the first column, matching resultsId, which starts
            // with the molar-mass title.
            header.Insert(1, massTitle);
            return new ReportSubSection
            {
                Id = @"FrComp",
                Name = @Resources.DistillationCompositionComponentsFractions,
                Style = TableStyle.PageWidth,
                SimpleHeaders = header,
                Table = distTable.GetReportTable(ReportExt.IsNotRound ? "R" : ReportConfig.RoundFormat, resultsId, CellStyle.None),
                SkipXlsxNumericParse = true
            };
        }

        /// <summary>
        /// Sums slice concentrations by final group for non-paraffin peaks. Rows are ordered by
        /// carbon number, and groups that are not Cn names come first.
        /// </summary>
        public ReportSubSection GetGroupCompositionTable(DistillationCommonResult distillationCommonResult, IDistillationCalculationConfig calcConfig)
        {
            var tData = new DistillationTable(string.Empty);
            var resultsId = new List<string>();

            foreach (var packageResult in distillationCommonResult.DistillationBaseResults)
            {
                var columnId = packageResult.Uid;
                resultsId.Add(columnId);
                tData.AddColumn(new DefValuesByHeader(columnId, 0, "", CellStyle.None));

                // Paraffin peaks and peaks without a final group are left out. SlicesConcentration
                // is summed per group name within each run.
                var extGroups = packageResult.DistillationPeaks.Where(dp => !dp.IsParaffin && !string.IsNullOrEmpty(dp.FinalGroup)).GroupBy(p => p.FinalGroup)
                    .Select(g => new { Name = g.Key, IsCn = DistillationCommonFunctions.TryParseCnName(g.Key, out var cn, out var _), Cn = cn, Concentration = g.Sum(p => p.SlicesConcentration) })
                    .OrderBy(d => d.IsCn).ThenBy(d => d.Cn);
                foreach (var extG in extGroups)
                {
                    tData.CreateRow(extG.Name, "").CTFData = SortCTFData.CreateSortCTFDataByCn(extG.Name, extG.Cn);
                    tData.SetValue(extG.Name, columnId, extG.Concentration, false);
                }
            }

            // This counts runs from DistillationBaseResults, while most other tables count
            // PackageIds.
            var countMeasurements = distillationCommonResult.DistillationBaseResults.Select(p => p.Uid).Count();

            var averageTitle = Resources.CommonAverage;
            resultsId.Add(averageTitle);
            tData.AddColumn(new DefValuesByHeader(averageTitle, 0, "", CellStyle.None));

            foreach (var dRow in tData.Rows)
                dRow.SetValue(averageTitle, dRow.Average(countMeasurements));

            // The final sort uses Cn only. OrderBy is stable, so rows with equal Cn keep their
            // insertion order.
            tData.Rows = tData.Rows.OrderBy(r => r.CTFData.Cn).ToList();
            tData.AddTotalRow(Resources.DistillationTotal, resultsId);

            var headerGC = distillationCommonResult.PackageIds.ToList();
            headerGC.Add(averageTitle);
            var compositionMeasurementUnit = calcConfig.IsVolumeOutputUnit ? VolumePercentMeasurementUnit : MassPercentMeasurementUnit;
            return new ReportSubSection
            {
                Id = @"GrComp",
                Name = Resources.DistillationCompositionGroup,
                Style = TableStyle.PageWidth,
                SimpleHeaders = GetCompositionsHeader(Resources.DistillationCarbon, headerGC, compositionMeasurementUnit),
                Table = tData.GetReportTable(ReportExt.IsNotRound ? "R" : ReportConfig.RoundFormat, resultsId, CellStyle.None)
            };
        }

        public ReportSubSection GetComponentCompositionTable(DistillationCommonResult distillationCommonResult, IDistillationCalculationConfig calcConfig)
        {
            var tData = new DistillationTable(string.Empty);
            var resultsId = new List<string>();

            foreach (var packageResult in distillationCommonResult.DistillationBaseResults)
            {
                var columnId = packageResult.Uid;

                resultsId.Add(columnId);
                tData.AddColumn(new DefValuesByHeader(columnId, 0, "", CellStyle.None));

                // Peaks are grouped by ComponentName, and peaks without a name are left out.
                foreach (var byName in packageResult.DistillationPeaks.Where(dp => !string.IsNullOrEmpty(dp.ComponentName)).GroupBy(dp => dp.ComponentName))
                {
                    // Each peak group is keyed by name; the paraffin peak is preferred as the
                    // source for concentration and sort data.
                    var notIndividualOrPlural = byName.Where(dp => dp.ComponentName == byName.Key);
                    if (notIndividualOrPlural.Count() < 1)
                        continue;

                    var maxFr = notIndividualOrPlural.FirstOrDefault(dp => dp.IsParaffin) ?? notIndividualOrPlural.FirstOrDefault();
                    if (maxFr != null)
                    {
                        tData.CreateRow(byName.Key, "").CTFData = new SortCTFData(
                            byName.Key,
                            maxFr.BoilingTemperature,
                            maxFr.FormulaCn,
                            maxFr.IsHydrocarbon,
                            maxFr.FormulaSn,
                            maxFr.IsIndividual);

                        // Only the chosen peak's slices are summed, so other peaks with the same
                        // name add nothing to the concentration.
                        var concentration = maxFr.Slices.Sum(ds => ds.Concentration);
                        tData.SetValue(byName.Key, columnId, concentration, false);
                    }
                }
            }

            if (tData.Rows.Count() < 1)
                return null;

            var countMeasurements = distillationCommonResult.PackageIds.Count();
            var averageTitle = Resources.CommonAverage;
            resultsId.Add(averageTitle);
            tData.AddColumn(new DefValuesByHeader(averageTitle, 0, "", CellStyle.None));

            foreach (var dRow in tData.Rows)
                dRow.SetValue(averageTitle, dRow.Average(countMeasurements));

            var compFractionSorting = new SortCTFComparer(ReportConfig.ComponentFractionSortingMode);
            tData.Rows = tData.Rows.OrderBy(r => r.CTFData, compFractionSorting).ToList();

            tData.AddTotalRow(Resources.DistillationTotal, resultsId);

            var compositionMeasurementUnit = calcConfig.IsVolumeOutputUnit ? VolumePercentMeasurementUnit : MassPercentMeasurementUnit;
            var header = GetCompositionsHeader(Resources.DistillationComponent, distillationCommonResult, compositionMeasurementUnit);
            header.Add(GetCompositionsHeader(averageTitle, compositionMeasurementUnit));
            return new ReportSubSection
            {
                Id = @"IndComp",
                Name = @Resources.DistillationCompositionComponents,
                Style = TableStyle.PageWidth,
                SimpleHeaders = header,
                Table = tData.GetReportTable(ReportExt.IsNotRound ? "R" : ReportConfig.RoundFormat, resultsId, CellStyle.None)
            };
        }

        /// <summary>
        /// Splits each carbon-number group into paraffin, non-paraffin and total per run. With
        /// GroupIntoCPlus, every group from GroupIntoCPlusStartFrom upward is merged into one "C+"
        /// row.
        /// </summary>
        public ReportSubSection GetGroupProfilesTable(DistillationCommonResult distillationCommonResult)
        {
            var tData = new DistillationTable(string.Empty);
            var sParaffin = Resources.DistillationGroupProfileParaffines;
            var sNonParaffin = Resources.DistillationGroupProfileNonParaffines;
            var sCommon = Resources.CommonSum;
            var resultsId = new List<string>();
            var packIds = new List<string>();

            // With C+ grouping on, every Cn at or above the start is mapped to the start value
            // before grouping. Example: a start of 30 maps C30, C35 and C40 onto 30, so they sum
            // into one row.
            var isNeedCPlusGroup = ReportConfig.GroupIntoCPlus;
            var cPlusStart = ReportConfig.GroupIntoCPlusStartFrom;

            var byPackageCount = 0;
            foreach (var packageResult in distillationCommonResult.DistillationBaseResults)
            {
                var packageName = packageResult.PackageId;
                packIds.Add(packageName);

                // The column Ids start with "1", "2" or "3", so ordering resultsId by string puts
                // all paraffin columns first, then non-paraffin, then totals. That matches the
                // header order built below.
                var pfx = byPackageCount.ToString() + packageResult.Uid;
                ++byPackageCount;
                var columnIdParaffin = "1" + sParaffin + pfx;
                resultsId.Add(columnIdParaffin);
                var columnIdNonParaffin = "2" + sNonParaffin + pfx;
                resultsId.Add(columnIdNonParaffin);
                var columnIdCommon = "3" + sCommon + pfx;
                resultsId.Add(columnIdCommon);
                tData.AddColumn(new DefValuesByHeader(columnIdParaffin, 0, "", CellStyle.None));
                tData.AddColumn(new DefValuesByHeader(columnIdNonParaffin, 0, "", CellStyle.None));
                tData.AddColumn(new DefValuesByHeader(columnIdCommon, 0, "", CellStyle.None));

                var extGroups = packageResult.Groups.Select(g =>
                {
                    var isCn = DistillationCommonFunctions.TryParseCnName(g.Name, out var cn, out var _);
                    // Names that do not parse as Cn names are dropped by the Where that follows.
                    return new { isCn, Cn = isNeedCPlusGroup && cn >= cPlusStart ? cPlusStart : cn, G = g };
                }).Where(d => d.isCn);
                foreach (var cnGroup in extGroups.GroupBy(extG => extG.Cn).OrderBy(cnG => cnG.Key))
                {
                    // extGs repeats the grouping by Cn over the lazy extGroups.
                    var extGs = extGroups.Where(extG => extG.Cn == cnGroup.Key);

                    if (extGs.Count() < 1)
                        continue;

                    // Example: a total of 12 and a paraffin share of 5 give a non-paraffin share
                    // of 7.
                    var ccmon = extGs.Sum(g => g.G.CommonConcentration);
                    var paraffin = extGs.Sum(g => g.G.ParaffinConcentration);
                    // The non-paraffin share is derived as total minus paraffin.
                    var nonParaffin = ccmon - paraffin;

                    // Below the C+ start the row takes the first group's own name. At or above it,
                    // a C+ name is made from the start value.
                    var name = (!isNeedCPlusGroup || cnGroup.Key < cPlusStart) ? extGs.FirstOrDefault()?.G?.Name ?? DistillationCommonFunctions.MakeNameByCn(cnGroup.Key, false) : DistillationCommonFunctions.MakeNameByCn(cnGroup.Key, true);

                    tData.CreateRow(name, "").CTFData = SortCTFData.CreateSortCTFDataByCn(name, cnGroup.Key);
                    tData.SetValue(name, columnIdParaffin, paraffin, false);
                    tData.SetValue(name, columnIdNonParaffin, nonParaffin, false);
                    tData.SetValue(name, columnIdCommon, ccmon, false);
                }
            }

            if (tData.Rows.Count() < 1)
                return null;

            tData.Rows = tData.Rows.OrderBy(r => r.CTFData.Cn).ToList();

            // The total row covers every per-run column: paraffin, non-paraffin and total for each
            // run.
            tData.AddTotalRow(Resources.DistillationTotal, resultsId);
            var countMeasurements = packIds.Count();
            // headLevel1 repeats each kind once per run, in paraffin, non-paraffin and total
            // order. headLevel2 repeats the package Ids three times underneath.
            var headLevel1 = new List<string> { Resources.DistillationCarbon };
            headLevel1.AddRange(Enumerable.Repeat(sParaffin, countMeasurements).ToList());
            headLevel1.AddRange(Enumerable.Repeat(sNonParaffin, countMeasurements).ToList());
            headLevel1.AddRange(Enumerable.Repeat(sCommon, countMeasurements).ToList());
            var headLevel2 = new List<string> { Resources.DistillationCarbon };
            for (var index = 0; index < 3; index++)
                headLevel2.AddRange(packIds);

            return new ReportSubSection
            {
                Id = @"GrCompProf",
                Name = @Resources.DistillationGroupProfiles,
                Style = TableStyle.PageWidth,
                AdditionalHeaders = headLevel1,
                SimpleHeaders = headLevel2,
                Table = tData.GetReportTable(ReportExt.IsNotRound ? "R" : ReportConfig.RoundFormat, resultsId.OrderBy(h => h).ToList(), CellStyle.None)
            };
        }

        /// <summary>
        /// One table per run listing the distillate at each component, followed by a total row that
        /// sums the concentrations and names the first and last component.
        /// </summary>
        public List<ReportSubSection> GetDistillationOffByComponentTable(DistillationCommonResult commonResult, IDistillationCalculationConfig calcConfig)
        {
            var round = ReportConfig.RoundFormat;
            // The list starts with a heading sub-section, and the per-run tables follow.
            var subOutByCom = new List<ReportSubSection> { new ReportSubSection { Id = @"Dist", Name = @Resources.DistillationDistillateByComponent, Style = TableStyle.PageWidth } };

            // The four headers match the four cells per row: temperature, recovery, fraction
            // concentration and component name.
            var mHeaders = new List<string>(4)
            {
                Resources.DistillationOffTemperature,
                calcConfig.IsVolumeOutputUnit ? Resources.DistillationRecoveryVolumePercent : Resources.DistillationRecoveryMassPercent,
                $@"{Resources.CommonFraction}, %{(calcConfig.IsVolumeOutputUnit ? Resources.DistillationUnitTypeVolume : Resources.CommonMass)}",
                Resources.CommonComponent
            };

            foreach (var commonResultByComponentInfo in commonResult.DistillationBaseResults)
            {
                // Cells hold raw values with display text rounded by the round format. The
                // component name cell is not rounded.
                var allCellTableData = commonResultByComponentInfo.DistillationByComponentInfos.Select(dci =>
                    new
                    {
                        dci,
                        dciTemper = ReportExt.Round(dci.Temperature, round)
                    }).Select(a => new Cells(new Cell(a.dci.Temperature, "R") { ValueString = a.dciTemper },
                    new Cell(a.dci.Percent, "R") { ValueString = ReportExt.Round(a.dci.Percent, round) },
                        new Cell(a.dci.Concentration, "R") { ValueString = ReportExt.Round(a.dci.Concentration, round) },
                        new Cell(a.dci.Name, "R")));
                // Runs without component data get no table.
                if (allCellTableData.Count() < 1)
                    continue;

                var distTable = new ReportTable();
                var sumConc = 0.0D;
                foreach (var rowData in allCellTableData)
                {
                    // The concentration is read back from the cell value, which holds the raw
                    // double.
                    sumConc += (double)rowData[2].Value;
                    distTable.Add(rowData);
                }

                // The total row's name is the first row's component name followed by the last
                // row's, for example "A - B". It is read before the total row is added.
                var startTemperNameOuter = distTable.ElementAtOrDefault(0)?[3].Value as string ?? string.Empty;
                var endTemperNameOuter = distTable.LastOrDefault()?[3].Value as string ?? string.Empty;
                var rNameOuterStr = startTemperNameOuter + @" - " + endTemperNameOuter;
                var allRowData = new Cells(new Cell(string.Empty, "R"), new Cell(string.Empty, "R"),
                    new Cell(sumConc, "R") { ValueString = ReportExt.Round(sumConc, round) }, new Cell(rNameOuterStr, "R"));

                distTable.Add(allRowData);

                // Each header above the table repeats the run's package Id, once per column.
                subOutByCom.Add(new ReportSubSection
                {
                    Id = @"Dist",
                    Style = TableStyle.PageWidth,
                    AdditionalHeaders = Enumerable.Repeat(commonResultByComponentInfo.PackageId ?? @"", mHeaders.Count()).ToList(),
                    SimpleHeaders = mHeaders,
                    Table = distTable
                });
            }

            // Only the heading sub-section means no run had data, and then an empty list is
            // returned instead.
            return subOutByCom.Count() >= 2 ? subOutByCom : new List<ReportSubSection>();
        }


        /// <summary>
        /// Peak and slice tables per run. Columns 0-3 and 8 are grouped so that repeated values of
        /// one peak merge in the output.
        /// </summary>
        public IEnumerable<ReportSubSection> GetTableSectionOfPeaksInfo(DistillationCommonResult distillationCommonResult, bool isVolumeOutputUnit, bool enableAllSlices = false)
        {
            var round = ReportConfig.RoundFormat;

            var sliceGroupTitle = Resources.CommonGroup + "\n(" + Resources.DistillationParaffins + ")";
            // Capacity is one heading plus one sub-section per run.
            var peaksInfo = new List<ReportSubSection>(distillationCommonResult.DistillationBaseResults.Count + 1)
            {
                new ReportSubSection
                {
                    Id = @"Peak",
                    Name = @Resources.DistillationPeaks,
                }
            };

            var headerNames = new List<string>
            {
                Resources.PeakParamIndex,
                sliceGroupTitle,
                Resources.CommonGroup,
                Resources.CommonComponent,
                Resources.CommonTime,
                Resources.CommonTemperature,
                Resources.DistillationK1,
                Resources.DistillationMolarMass,
                isVolumeOutputUnit ? Resources.DistillationVolumePerc : Resources.Gost33012MassPerc,
                Resources.DistillationSliceArea
            };

            foreach (var packageResult in distillationCommonResult.DistillationBaseResults)
            {
                // The grouped columns are the index, both group columns, the component name and
                // the concentration.
                var packageReportSubSection = new ReportSubSection
                {
                    Id = @"Peak",
                    Style = TableStyle.PageWidth,
                    AdditionalHeaders = Enumerable.Repeat(packageResult.PackageId, headerNames.Count).ToList(),
                    SimpleHeaders = headerNames,
                    GroupForColumns = new List<int> { 0, 1, 2, 3, 8 },
                    Table = new ReportTable()
                };

                #region Peaks and slices
                // Paraffin group first. Within a group, peaks from another composition come first,
                // ordered by retention time; the others are ordered by boiling temperature.
                foreach (var sliceInfo in packageResult.DistillationPeaks.OrderBy(dp => dp.ParaffinGroupCn)
                    .ThenBy(dp => dp.FromOtherComposition ? 0 : 1)
                    .ThenBy(dp => dp.FromOtherComposition ? dp.Points?.Top?.Time ?? double.NaN : dp.BoilingTemperature)
                    .ThenBy(dp => !dp.FromOtherComposition ? dp.Points?.Top?.Time ?? double.NaN : dp.BoilingTemperature)
                    .ThenBy(dp => dp.IsParaffin).SelectMany((peak, i) => PeakSliceInfo.GetPeakInfo(peak, i, enableAllSlices)))
                {
                    // A trailing space is added to the name when PeakIndex is even, so two
                    // neighbouring peaks with the same name give different name texts.
                    var cells = MakeRow(round, sliceInfo.PeakIndex, sliceInfo.ParaffinGroup, sliceInfo.CommonGroup,
                        sliceInfo.Name + (sliceInfo.PeakIndex % 2 == 0 ? " " : string.Empty), sliceInfo.Time, sliceInfo.Temperature,
                        sliceInfo.K1, sliceInfo.MolarMass, sliceInfo.PeakConcentration, sliceInfo.SliceArea);

                    packageReportSubSection.Table.Add(cells);
                }
                #endregion Peaks and slices

                peaksInfo.Add(packageReportSubSection);
            }

            return peaksInfo;
        }

        #endregion
        #endregion

        #region repeatabilities
        /// <summary>
        /// Returns only a named heading, or null when there are no runs.
        /// </summary>
        public ReportSubSection ReportRepeatabilityTitle(DistillationCommonResult distillationCommonResult)
        {
            if (distillationCommonResult.DistillationBaseResults.Count < 1)
                return null;
            return new ReportSubSection
            {
                Id = @"Rep",
                Name = @Resources.CommonRepeatability
            };
        }

        /// <summary>
        /// Repeatability at fixed recoveries: the difference is the spread (max minus min) of the
        /// run temperatures. The allowed value is |K·avg + B|.
        /// </summary>
        public ReportSubSection ReportOffsRepeatability(DistillationCommonResult distillationCommonResult, IDistillationCalculationConfig calcConfig,
            DistRepeatability[] repeatability, bool withoutName = false)
        {
            if (distillationCommonResult.DistillationBaseResults.Count < 1)
                return null;

            // Widths has one entry per header: 70 for the first, 0 for each run, then 70, 90, 90
            // and 0 for the four trailing headers.
            var reportRepeatabilityTables = new ReportSubSection
            {
                Id = @"Rep",
                Name = withoutName ? @"" : @Resources.CommonRepeatability,
                IsGroup = true,
                IsBorderedTablesInGroup = true,
                Style = TableStyle.PageWidth,
                SimpleHeaders = new List<string>(),
                Table = new ReportTable(),
                Widths = new List<int> { 70 }
            };

            reportRepeatabilityTables.SimpleHeaders.Add(calcConfig.IsVolumeOutputUnit ? Resources.DistillationVolumePercentSep : Resources.DistillationMassPercentSep);
            foreach (var packageId in distillationCommonResult.PackageIds)
            {
                reportRepeatabilityTables.SimpleHeaders.Add(packageId);
                reportRepeatabilityTables.Widths.Add(0);
            }
            reportRepeatabilityTables.SimpleHeaders.Add(Resources.Distillation_Repeatability_Average_Shortcut);
            reportRepeatabilityTables.SimpleHeaders.Add(Resources.Distillation_Repeatability_Difference_Shortcut);
            reportRepeatabilityTables.SimpleHeaders.Add(Resources.Distillation_Repeatability_AllowableDifference_Shortcut);
            reportRepeatabilityTables.SimpleHeaders.Add(Resources.CommonAcceptability);
            reportRepeatabilityTables.Widths.AddRange(new List<int> { 70, 90, 90, 0 });

            var round2 = ReportConfig.RoundFormat;

            // changes is lazy and is enumerated again for every repeatability item.
            var changes = distillationCommonResult.DistillationBaseResults.Select(r => r.LinearChangeTemperature2Percent);
            foreach (var repItem in repeatability)
            {
                // Recoveries 0.5 and 99.5 are labelled IBP and FBP.
                var offText = ReportExt.Round(repItem.Off, "F0");
                if (NumericExtension.IsEqual(repItem.Off, 0.5))
                    offText = $"(IBP) {repItem.Off:F1}";
                if (NumericExtension.IsEqual(repItem.Off, 99.5))
                    offText = $"(FBP) {repItem.Off:F1}";
                // The cell value is the numeric Off, while its display text is the label.
                // Recoveries other than 0.5 and 99.5 are labelled with whole numbers (F0).
                var cRow = new Cells(new Cell(repItem.Off, CellStyle.Mark, "R") { ValueString = offText.Replace(" ", "&nbsp;") });

                var tSum = 0D;
                var tCount = 0;
                var tMin = double.PositiveInfinity;
                var tMax = double.NegativeInfinity;
                foreach (var change in changes)
                {
                    // Every run counts here: a NaN temperature makes the sum and the average NaN.
                    var tT = change.Time2Value(repItem.Off);
                    tSum += tT;
                    tCount++;
                    if (tT < tMin)
                        tMin = tT;
                    if (tT > tMax)
                        tMax = tT;

                    cRow.AddCell(tT, round2);
                }

                // A negative average gives NaN for the allowed value, which shows as "-" both as
                // the limit and as acceptability.
                var avg = tSum / tCount;
                // Example: runs at 248, 251 and 250 give an average of 249.67 and a spread of 3.
                // With K = 0.01 and B = 1 the limit is about 3.50, so the row passes.
                var del = Math.Abs(tMax - tMin);
                var def = avg < 0 ? double.NaN : Math.Abs(repItem.K * avg + repItem.B);
                var tIsNaN = double.IsNaN(def);
                var acc = CombineHelper.GetAcceptability(del <= def);
                cRow.AddCell(avg, round2);
                cRow.AddCell(del, round2);
                // A View text replaces the displayed limit, while acceptability is still judged on
                // the computed value.
                cRow.AddCell(!string.IsNullOrEmpty(repItem.View) ? new Cell(repItem.View, CellStyle.Mark, "R") :
                    tIsNaN ? new Cell(@"-", CellStyle.Mark, "R") : new Cell(def, round2));

                cRow.AddCell(tIsNaN ? new Cell(@"-", CellStyle.Acceptability, "R") : new Cell(acc, "R"));

                reportRepeatabilityTables.Table.Add(cRow);
            }

            return reportRepeatabilityTables;
        }

        /// <summary>
        /// Lists each norm range as its lower and upper temperature. A NaN bound keeps NaN as the
        /// cell value but shows "-".
        /// </summary>
        public ReportSubSection ReportOffsRangeRepeatability(DistillationCommonResult distillationCommonResult, IEnumerable<DistRepeatabilityRange> normRanges)
        {
            if (distillationCommonResult.DistillationBaseResults.Count < 1)
                return null;

            var reportRepeatabilityTables = new ReportSubSection
            {
                Id = @"Rep",
                IsGroup = true,
                IsBorderedTablesInGroup = true,
                Style = TableStyle.PageWidth,
                SimpleHeaders = new List<string> { Resources.DistillationLowerLimit_Temperature, Resources.DistillationUpperLimit_Temperature },
                Table = new ReportTable(),
            };

            foreach (var rng in normRanges)
                reportRepeatabilityTables.Table.Add(new Cells(
                    !double.IsNaN(rng.Lower) ? new Cell(rng.Lower, "R") : new Cell(double.NaN, CellStyle.Mark, "R") { ValueString = "-" },
                    !double.IsNaN(rng.Upper) ? new Cell(rng.Upper, "R") : new Cell(double.NaN, CellStyle.Mark, "R") { ValueString = "-" }));

            return reportRepeatabilityTables;
        }

        /// <summary>
        /// Charts each run's component-fraction concentration against temperature, from the same
        /// data as the component-fraction table.
        /// </summary>
        public ReportSubSection ReportOffsDiagram(DistillationCommonResult distillationCommonResult, IDistillationCalculationConfig calcConfig)
        {
            double Round5(double cc) => cc >= 0 ? Math.Floor(cc / 100) * 100 + (Math.Floor(cc % 100 / 5) + 1) * 5 : -Round5(-cc);

            if (distillationCommonResult.DistillationBaseResults.Count < 1)
                return null;

            var repeatabilityDiagramSection = new ReportSubSection
            {
                Id = @"ChartRep",
                Name = @Resources.DistillationChartRepeatability,
                Images = new List<ReportImage>(),
                Messages = new Cells()
            };

            var minY = 0.0D;
            var maxY = 0.0D;

            var maxX = 0.0D;

            var calcTable = new DistillationTable(string.Empty);
            // Fractions are sorted by temperature before grouping. GroupBy keeps the order of
            // first occurrence, so names are visited from the coolest fraction up.
            var fractions = distillationCommonResult.DistillationBaseResults.SelectMany(dr => dr.ComponentTemperatureFractions,
                (dr, ctf) => new KeyValuePair<string, DistComponentTemperatureFraction>(dr.Uid, ctf)).OrderBy(f => f.Value.Temperature);

            foreach (var sameNameFractions in fractions.GroupBy(f => f.Value.Name))
            {
                var sameNameFraction = fractions.Where(f => f.Value.Name == sameNameFractions.Key);

                if (sameNameFraction.Count() < 1)
                    continue;

                foreach (var packageFraction in sameNameFraction)
                {
                    var tmpFraction = packageFraction.Value;
                    var conc = tmpFraction.CommonConcentration;

                    // Each name is a row and each run Uid is a column holding that run's
                    // concentration.
                    calcTable.SetValue(sameNameFractions.Key, packageFraction.Key, conc, false);

                    minY = Math.Min(conc, minY);
                    maxY = Math.Max(conc, maxY);

                    var t = tmpFraction.Temperature;
                    // Each run keeps its own fraction temperature. "DefTemperature" holds the last
                    // one written and serves as the x value for runs that lack that fraction.
                    calcTable.SetValue(sameNameFractions.Key, @"Temperature" + packageFraction.Key, t, false);
                    calcTable.SetValue(sameNameFractions.Key, @"DefTemperature", t, false);
                    maxX = Math.Max(t, maxX);
                }
            }

            // Example: a highest temperature of 500 gives a label spacing of 10 degrees.
            var offsetTempera = maxX * 0.02;
            var chart = new List<List<LabeledPoint>>();

            foreach (var packageResult in distillationCommonResult.DistillationBaseResults)
            {
                var columnId = packageResult.Uid;

                var oneChart = new List<LabeledPoint>();
                foreach (var row in calcTable.Rows)
                {
                    // A run without this fraction reads a concentration of 0 and is placed at the
                    // default temperature.
                    var yVal = row.GetValue(columnId, 0.0D);
                    var xVal = row.GetValue("Temperature" + columnId, double.NaN);
                    if (double.IsNaN(xVal))
                        xVal = row.GetValue("DefTemperature", double.NaN);
                    var prev = oneChart.LastOrDefault(p => !string.IsNullOrEmpty(p.Label))?.X ?? double.NaN;
                    // A label is dropped when it lies within 2 % of the largest temperature from
                    // the previous labelled point, so neighbouring names do not overlap.
                    var lbl = Math.Abs(xVal - prev) < offsetTempera ? @"" : row.Name;

                    var chartVal = new LabeledPoint(xVal, yVal, lbl);
                    oneChart.Add(chartVal);
                }

                chart.Add(oneChart);
            }

            // The y axis always goes below zero, down to at least -0.2.
            minY = Math.Min(Round5(minY), -0.2);
            // Example: a top concentration of 4.3 gives a y limit of 5 × 1.05 = 5.25.
            maxY = Math.Ceiling(maxY) * 1.05;
            maxX = Math.Ceiling(maxX) * 1.05;
            var image = GenReportChartImage(chart, Resources.CommonTemperature, (calcConfig.IsVolumeOutputUnit ? Resources.DistillationUnitTypeVolume : Resources.CommonMass) + @", %", double.NaN, maxX, minY, maxY, false);
            if (image == null)
            {
                repeatabilityDiagramSection.Messages.AddCellError(Resources.DistillationDrawChartError);
                return repeatabilityDiagramSection;
            }

            repeatabilityDiagramSection.Images.Add(image);

            return repeatabilityDiagramSection;
        }

        /// <summary>
        /// Repeatability at fixed temperatures: Off holds a temperature here, and each cell is a
        /// recovered percent using the same below, above and inside range rules as the temperature
        /// table.
        /// </summary>
        public ReportSubSection ReportTemperatureRepeatability(DistillationCommonResult distillationCommonResult,
                                                                DistRepeatability[] repeatability)
        {
            if (distillationCommonResult.DistillationBaseResults.Count < 1)
                return null;

            var reportRepeatabilityTables = new ReportSubSection
            {
                Id = @"Rep",
                IsGroup = true,
                IsBorderedTablesInGroup = true,
                IsFirstInGroup = true,
                Style = TableStyle.PageWidth,
                SimpleHeaders = new List<string> { Resources.Distillation_Repeatability_Temperature },
                Table = new ReportTable(),
                Widths = new List<int> { 70 }
            };

            foreach (var packageId in distillationCommonResult.PackageIds)
            {
                reportRepeatabilityTables.SimpleHeaders.Add(packageId);
                reportRepeatabilityTables.Widths.Add(0);
            }
            reportRepeatabilityTables.SimpleHeaders.Add(Resources.Distillation_Repeatability_Average_Mass);
            reportRepeatabilityTables.SimpleHeaders.Add(Resources.Distillation_Repeatability_Difference_Mass);
            reportRepeatabilityTables.SimpleHeaders.Add(Resources.Distillation_Repeatability_AllowableDifference_Mass);
            reportRepeatabilityTables.SimpleHeaders.Add(Resources.CommonAcceptability);
            reportRepeatabilityTables.Widths.AddRange(new List<int> { 70, 90, 90, 0 });

            var round2 = ReportConfig.RoundFormat;

            foreach (var repItem in repeatability)
            {
                // The row title is the raw temperature from Off.
                var cRow = new Cells(repItem.Off);

                var tSum = 0D;
                var tCount = 0;
                var tMin = double.PositiveInfinity;
                var tMax = double.NegativeInfinity;
                foreach (var packageResult in distillationCommonResult.DistillationBaseResults)
                {
                    var maxValueMonitoring = double.NaN;
                    if (repItem.Off < packageResult.MinTemperature)
                        maxValueMonitoring = 0;
                    else
                    {
                        if (repItem.Off > packageResult.MaxTemperature)
                            maxValueMonitoring = packageResult.Norm - packageResult.Residue;
                        else
                            maxValueMonitoring = packageResult.LinearChangeTemperature2Percent.Value2Time(repItem.Off, double.NaN, true);
                    }

                    cRow.AddCell(maxValueMonitoring, round2);

                    // tMin and tMax start at opposite infinities, so the first run sets both.
                    if (maxValueMonitoring < tMin)
                        tMin = maxValueMonitoring;
                    if (maxValueMonitoring > tMax)
                        tMax = maxValueMonitoring;

                    tSum += maxValueMonitoring;
                    tCount++;
                }

                // Example: recoveries of 40.2 and 41.0 give a spread of 0.8 and an average of
                // 40.6.
                var del = Math.Abs(tMax - tMin);
                var avg = tSum / tCount;
                // The limit has no negative-average guard here; a NaN average from interpolation
                // still shows as "-".
                var def = Math.Abs(repItem.K * avg + repItem.B);
                var tIsNaN = double.IsNaN(def);
                var acc = CombineHelper.GetAcceptability(del <= def);
                cRow.AddCell(avg, round2);
                cRow.AddCell(del, round2);
                cRow.AddCell(!string.IsNullOrEmpty(repItem.View) ? new Cell(repItem.View, CellStyle.Mark, "R") :
                    tIsNaN ? new Cell(@"-", CellStyle.Mark, "R") : new Cell(def, round2));
                cRow.AddCell(tIsNaN ? new Cell(@"-", CellStyle.Acceptability, "R") : new Cell(acc, "R"));

                reportRepeatabilityTables.Table.Add(cRow);
            }

            return reportRepeatabilityTables;
        }

        /// <summary>
        /// Same layout as the temperature range table, but with mass-limit headers.
        /// </summary>
        public ReportSubSection ReportTemperatureRangeRepeatability(DistillationCommonResult distillationCommonResult, IEnumerable<DistRepeatabilityRange> normRanges)
        {
            if (distillationCommonResult.DistillationBaseResults.Count < 1)
                return null;

            var reportRepeatabilityTables = new ReportSubSection
            {
                Id = @"Rep",
                IsGroup = true,
                IsBorderedTablesInGroup = true,
                Style = TableStyle.PageWidth,
                SimpleHeaders = new List<string> { Resources.DistillationLowerLimit_Mass, Resources.DistillationUpperLimit_Mass },
                Table = new ReportTable(),
            };

            foreach (var rng in normRanges)
                reportRepeatabilityTables.Table.Add(new Cells(
                    !double.IsNaN(rng.Lower) ? new Cell(rng.Lower, "R") : new Cell(double.NaN, CellStyle.Mark, "R") { ValueString = "-" },
                    !double.IsNaN(rng.Upper) ? new Cell(rng.Upper, "R") : new Cell(double.NaN, CellStyle.Mark, "R") { ValueString = "-" }));

            return reportRepeatabilityTables;
        }
        #endregion

        #region Common utilities
        public static List<string> GetCompositionsHeader(string firstColumnTitle, DistillationCommonResult distillationCommonResult, string measurementUnits)
        {
            return GetCompositionsHeader(firstColumnTitle, distillationCommonResult.PackageIds, measurementUnits);
        }

        /// <summary>
        /// Each run header gets the unit on a second line when a unit is given.
        /// </summary>
        public static List<string> GetCompositionsHeader(string firstColumnTitle, IEnumerable<string> packageIds, string measurementUnits)
        {
            var hasMeasurementUnit = !string.IsNullOrWhiteSpace(measurementUnits);

            // Example: Ids "A" and "B" with unit "%mass" give the title, then "A\n%mass", then
            // "B\n%mass".
            var compositionHeaders = packageIds.Select(packageId => packageId + (hasMeasurementUnit ? "\n" + measurementUnits : string.Empty)).ToList();
            compositionHeaders.Insert(0, firstColumnTitle);
            return compositionHeaders;
        }

        /// <summary>
        /// Single-header form, used to give the average header the same unit line.
        /// </summary>
        public static string GetCompositionsHeader(string header, string measurementUnits)
        {
            var hasMeasurementUnit = !string.IsNullOrWhiteSpace(measurementUnits);
            return header + (hasMeasurementUnit ? "\n" + measurementUnits : string.Empty);
        }

        /// <summary>
        /// An approximation chart needs exactly the point series and the line series; with fewer
        /// than two series, null is returned.
        /// </summary>
        public ReportImage GenReportChartImage(IEnumerable<IEnumerable<LabeledPoint>> points, string labelX = @""
            , string labelY = @"", double minX = double.NaN, double maxX = double.NaN, double minY = double.NaN, double maxY = double.NaN, bool isApproximation = false)
        {
            if (isApproximation && points.Count() < 2)
                return null;

            // The configured width and height size both the drawn chart and the stored image.
            var settings = new ChartSettings { Width = ReportConfig.PdfPageWidthPx, Height = ReportConfig.ChartHeightPx, LabelX = labelX, LabelY = labelY, MinX = minX, MaxX = maxX, MinY = minY, MaxY = maxY };
            GenBitmapChart(points, settings, isApproximation, out System.Drawing.Bitmap tmpBitmap);
            if (tmpBitmap == null)
                return null;

            var reportImage = new ReportImage
            {
                Base64 = ReportExt.Bitmap2Base64(tmpBitmap),
                Width = (int)ReportConfig.PdfPageWidthPx,
                Height = (int)ReportConfig.ChartHeightPx
            };
            // The bitmap is disposed once it has been encoded to Base64; only the string is kept.
            tmpBitmap.Dispose();
            return reportImage;
        }


        private static void GenBitmapChart(IEnumerable<IEnumerable<LabeledPoint>> points, ChartSettings settings, bool isApproximation, out System.Drawing.Bitmap bitmap)
        {
            GenBitmapChart(ConvertToAA(points), settings, isApproximation, out bitmap);
        }

        private static T[][] ConvertToAA<T>(IEnumerable<IEnumerable<T>> ee)
        {
            // Reuses the input when it is already a jagged array, to avoid copying.
            if (ee is T[][] tt)
                return tt;
            // Each inner sequence that is already an array is reused, and the others are copied.
            return ee.Select(e => e as T[] ?? e.ToArray()).ToArray();
        }

        /// <summary>
        /// Approximation charts use only points[0] and points[1]. GenReportChartImage has already
        /// checked that at least two series exist.
        /// </summary>
        private static void GenBitmapChart(LabeledPoint[][] points, ChartSettings settings, bool isApproximation, out System.Drawing.Bitmap bitmap)
        {
            System.Drawing.Bitmap tmpBitmap = null;
            // When every series is empty, no chart is drawn and the bitmap stays null.
            if (points.All(p => p.Count() < 1))
            {
                bitmap = tmpBitmap;
                return;
            }

            // The chart is drawn on the WPF dispatcher thread. Without a running Application,
            // nothing is drawn and the bitmap stays null, so the caller reports a chart error.
            System.Windows.Application.Current?.Dispatcher?.Invoke(new Action(() => { tmpBitmap = isApproximation ? ReportChart.GetApproximationChart(points[0], points[1], settings) : ReportChart.GetUniversalChart(points, settings); }));
            bitmap = tmpBitmap;
        }
        #endregion
    }
}
