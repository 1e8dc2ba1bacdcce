/*
 * Builds three report subsections for linearity and calibration checks. The internal R2 table
 * turns per-component linearity data from the provider into rows, one per concentration level. The
 * external variant only writes notes from four linearity flags in the settings. The calibration
 * control compares measured concentrations of method-V control peaks with their standard values,
 * using a response-spread limit and an accuracy limit. Besides returning its subsection,
 * CalibrationControl writes _result.IsCalibrationAcceptable and can set provider31371.IsWarnExist,
 * which other code may read later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Reference.Helpers;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public partial class Gost31371_7_2020_1
    {
        /// <summary>
        /// Groups the linearity-check peaks by component name and looks up that component's R2
        /// data. Each entry of ValuesAndNormativ becomes one table row. The per-component cells
        /// (name, correlation, its normative, function and acceptability) are built once and placed
        /// on every row of that component. Warnings are gathered in the loop and added as messages
        /// after it.
        /// </summary>
        private static ReportSubSection R2AcceptabilityInternal(Gost31371DataProvider provider31371)
        {
            // GroupForColumns lists the columns whose cells repeat on every level row of one
            // component: name, correlation, correlation normative, function and acceptability.
            var result = new ReportSubSection
                         {
                             Id = "R2",
                             Style = TableStyle.WithoutBorder,
                             AdditionalHeaders = new List<string>(),
                             SimpleHeaders = new List<string>(),
                             Messages = new Cells(),
                             Table = new ReportTable(),
                             GroupForColumns = new List<int> {0, 7, 8, 9, 10},
                             Widths = new List<int> {0, 0, 0, 0, 0, 0, 0, 0, 0}
                         };

            // The upper header row repeats each group label once for every column beneath it, so
            // its 11 entries line up with the 11 simple headers and the 11 cells of each row.
            result.AdditionalHeaders.Add(Resources.CommonComponent);
            result.AdditionalHeaders.Add(Resources.Gost31371Molar);
            result.AdditionalHeaders.Add(Resources.Gost31371Molar);
            result.AdditionalHeaders.Add(Resources.Gost31371RelResponceRange);
            result.AdditionalHeaders.Add(Resources.Gost31371RelResponceRange);
            result.AdditionalHeaders.Add(Resources.Gost31371Accuracy);
            result.AdditionalHeaders.Add(Resources.Gost31371Accuracy);
            result.AdditionalHeaders.Add("R2");
            result.AdditionalHeaders.Add("R2");
            result.AdditionalHeaders.Add(Resources.Gost31371Function);
            result.AdditionalHeaders.Add(Resources.CommonAcceptability);

            result.SimpleHeaders.Add(Resources.CommonComponent);
            result.SimpleHeaders.Add(Resources.Gost31371Standard);
            result.SimpleHeaders.Add(Resources.Gost31371Measured);
            result.SimpleHeaders.Add(Resources.CommonValue);
            result.SimpleHeaders.Add(Resources.CommonNormative);
            result.SimpleHeaders.Add(Resources.CommonValue);
            result.SimpleHeaders.Add(Resources.CommonNormative);
            result.SimpleHeaders.Add(Resources.CommonValue);
            result.SimpleHeaders.Add(Resources.CommonNormative);
            result.SimpleHeaders.Add(Resources.Gost31371Function);
            result.SimpleHeaders.Add(Resources.CommonAcceptability);
            // Both name lists stay free of duplicates through Contains checks. The two bool flags
            // only ever change from false to true, so each message appears at most once whatever
            // the number of rows.
            var less5Levels = new List<string>();
            var less5CallibrationLevels = new List<string>();
            var isUnnormedCorellation = false;
            var isUnnormedAccuracy = false;
            var rowNumber = 1;
            foreach (var grp in provider31371.AllCheckLinearityPeaks.GroupBy(p => p.Name))
            {
                // A component without R2 data is skipped before rowNumber is incremented, so the
                // odd/even alternation counts only the components that are shown.
                var data = provider31371.R2AcceptabilityData.FirstOrDefault(d => d.Name == grp.Key);
                if (data == null)
                {
                    continue;
                }
                if (data.IsLevelsLess5 && !less5CallibrationLevels.Contains(grp.Key))
                {
                    less5CallibrationLevels.Add(grp.Key);
                }
                // Odd components get a single space added to their texts and even ones get
                // nothing: component 1 gives "CH4 " and component 2 gives "CH4". Two adjacent
                // components therefore never produce identical text in the repeated cells, even
                // when their values or functions are the same.
                var tableRowNumberString = rowNumber % 2 == 0 ? "" : " ";
                var componentNameCell = new Cell(grp.Key + tableRowNumberString);
                // If IsNotRound is set, the correlation is printed in round-trip "R" format with
                // every digit. Otherwise it is rounded to three decimals, so 0.99948 is shown as
                // "0.999".
                var correlationString = ReportExt.IsNotRound ? data.R.ToString("R") : ReportExt.Round(data.R, "F3");
                var correlationStyle = data.R2Acceptability ? CellStyle.None : CellStyle.Red;
                var correlationCell = new Cell(data.R, correlationStyle) { ValueString = tableRowNumberString + correlationString };
                // The correlation normative is always the fixed value 0.999. Only
                // data.R2Acceptability decides the red style, not a comparison made here.
                var normativRCell = new Cell(0.999, CellStyle.Normative) { ValueString = tableRowNumberString + "0.999" };
                var totalAcceptabilityText = data.IsFunctionWithB ? "A=b*x+B" : "A=b*x";
                var function = new Cell(totalAcceptabilityText + tableRowNumberString);
                // Acceptability is detected by comparing against the localized resource text. Any
                // other text, such as an unnormed result, is styled red.
                var totalAcceptabilityStyle = data.TotalAcceptability == Resources.CommonAcceptable ? CellStyle.None : CellStyle.Red;
                var totalAcceptability = new Cell(data.TotalAcceptability + tableRowNumberString, totalAcceptabilityStyle);
                foreach (var item in data.ValuesAndNormativ)
                {
                    // The standard concentration is displayed rounded according to its
                    // uncertainty, while the cell still holds the unrounded number.
                    var concStandardRounded = new Gost31371GSOValueRounded(item.ConcStandard, item.UncertStandard);
                    var concStandartCell = new Cell(item.ConcStandard) { ValueString = concStandardRounded.ConcString };
                    var oskoStyle = item.OskoAcceptability ? CellStyle.None : CellStyle.Red;
                    var oskoValue = new Cell(item.OskoValue, oskoStyle) { ValueString = ReportExt.Round(item.OskoValue, "G2") };
                    // A NaN normative means there is no limit, so the cell shows "-" instead of a
                    // number.
                    var oskoNormativ = !double.IsNaN(item.OskoNormativ)
                                           ? new Cell(item.OskoNormativ) { ValueString = ReportExt.Round(item.OskoNormativ, "G2") }
                                           : new Cell("-");
                    var accuracyStyle = item.AccuracyAcceptability ? CellStyle.None : CellStyle.Red;
                    var accuracyValue = new Cell(item.AccuracyValue, accuracyStyle) { ValueString = ReportExt.Round(item.AccuracyValue, "G2") };
                    var accuracyNormativ = !double.IsNaN(item.AccuracyNormativ)
                                               ? new Cell(item.AccuracyNormativ) { ValueString = ReportExt.Round(item.AccuracyNormativ, "G2") }
                                               : new Cell("-");

                    // The cell order must match the SimpleHeaders order above: name, standard,
                    // measured, OSKO value and normative, accuracy value and normative, R and its
                    // normative, function, acceptability.
                    result.Table.Add(new Cells(
                                         componentNameCell,
                                         concStandartCell,
                                         new Cell(item.ConcMeasured, provider31371.Round),
                                         oskoValue,
                                         oskoNormativ,
                                         accuracyValue,
                                         accuracyNormativ,
                                         correlationCell,
                                         normativRCell,
                                         function,
                                         totalAcceptability));
                    if (item.isLess5 && !less5Levels.Contains(grp.Key))
                    {
                        less5Levels.Add(grp.Key);
                    }
                    // One unnormed item anywhere in the table is enough to add the unnormed OSKO
                    // message.
                    if (!isUnnormedCorellation && item.isUnnormed)
                    {
                        isUnnormedCorellation = true;
                    }
                    if (!isUnnormedAccuracy && double.IsNaN(item.AccuracyNormativ))
                    {
                        isUnnormedAccuracy = true;
                    }
                }
                rowNumber++;
            }
            // Messages are added in a fixed order: levels below five for linearity, unnormed OSKO,
            // unnormed accuracy, then calibration levels below five.
            if (less5Levels.Count > 0)
            {
                result.Messages.AddCellStringWithList(Resources.Gost31371E1LevelsLess5ForLinearity, less5Levels);
            }
            if (isUnnormedCorellation)
            {
                result.Messages.AddCell(Resources.Gost31371E1OSKOUnnormed);
            }
            if (isUnnormedAccuracy)
            {
                result.Messages.AddCell(Resources.Gost31371E1AccuracyUnnormed);
            }
            if (less5CallibrationLevels.Count > 0)
            {
                result.Messages.AddCellStringWithList(Resources.Gost31371E1CalibrationLevelsLess5, less5CallibrationLevels);
            }
            return result;
        }

        /// <summary>
        /// Creates a subsection that has no table. Each of the four linearity flags is read from
        /// the settings and counts as false when it is missing. Each flag is turned into its "is /
        /// is not linear" text and inserted into a single formatted note.
        /// </summary>
        private static ReportSubSection R2AcceptabilityExternal(CombineSettings settings)
        {
            var result = new ReportSubSection
                         {
                             Name = Resources.Gost31371R2Acceptability,
                             Id = "R2",
                             Messages = new Cells(),
                             IsNumerableMessages = false
                         };
            var linear = CombineBase.GetValue<bool>(settings.Calculations, _calcName, Gost31371O2Linearity, false);
            var linearN = CombineBase.GetValue<bool>(settings.Calculations, _calcName, Gost31371N2Linearity, false);
            var linearC = CombineBase.GetValue<bool>(settings.Calculations, _calcName, Gost31371CO2Linearity, false);
            var linearOther = CombineBase.GetValue<bool>(settings.Calculations, _calcName, Gost31371OtherLinearity, false);

            result.Messages.AddCell(string.Format(Resources.Gost31371E1ExternalLinearityNote,
                                                 linear ? Resources.Gost31371SingleIsLinearity : Resources.Gost31371SingleIsNotLinearity,
                                                 linearN ? Resources.Gost31371SingleIsLinearity : Resources.Gost31371SingleIsNotLinearity,
                                                 linearC ? Resources.Gost31371SingleIsLinearity : Resources.Gost31371SingleIsNotLinearity, 
                                                 linearOther ? Resources.Gost31371IsLinearity : Resources.Gost31371IsNotLinearity));
            // Only the first three flags trigger the extra non-linearity message. A false
            // linearOther changes the wording of the note and nothing else.
            if (!linear || !linearN || !linearC)
            {
                result.Messages.AddCell(Resources.Gost31371E1NonlinearityFrom2RangeComponent);
            }
            return result;
        }

        /// <summary>
        /// Returns null when there are no method-V control peaks or none of them can act as a
        /// standard, so callers must handle a missing subsection. When conclusionOnly is true, only
        /// the acceptable, unacceptable and unnormed name lists are returned as messages.
        /// </summary>
        private static ReportSubSection CalibrationControl(CombineData data, Gost31371DataProvider provider31371, bool conclusionOnly, List<Gost31371CalibrationMethodV> calibrationsMethodV)
        {
            // A peak that lacks the method extra counts as method A, so it is left out.
            var peaks = provider31371.AllControlPeaks.Where(
                p => p.Extras.GetExtraValue("Gost31371_7_2020_1Method", Gost31371Method.A) == Gost31371Method.V);

            if (peaks.Count() < 1) 
                return null;
            // A usable standard has a positive standard concentration, is not marked with the
            // fake-standard extra and is identified. Both peaks and standarts are lazy queries and
            // are evaluated again each time Count or a later query uses them.
            IEnumerable<PeakWrapper> standarts = peaks.Where(p => p.ConcStandard.Value > 0 && !CombineHelper.IsExtraExist(p.Extras, "CommonFakeConcStandard") && p.Identification != PeakIdentification.Unidentified);
            if (standarts.Count() < 1)
                return null;
            var result = new ReportSubSection
                         {
                             Id = "Ctrl",
                             Messages = new Cells(),
                             IsNumerableMessages = false,
                         };
            var table = new ReportTable();
            var acceptableRun = true;
            var correct = new List<string>();
            var unAcceptable = new List<string>();
            var unNormedControled = new List<string>();
            var levelsOutOfRange = new List<string>();
            var less3Parallels = new List<string>();
            // The loop walks over all peak names, but a name is processed only if it has a usable
            // standard. Other names produce no row and no message.
            foreach (var grp in provider31371.AllPeaks.GroupBy(p => p.Name))
            {
                var stand = standarts.FirstOrDefault(p => p.Name == grp.Key && p.ConcStandard.Value > 0);
                if (stand == null)
                {
                    continue;
                }
                var peaksWithConcStandart =
                    standarts.Where(p => p.Name == grp.Key && p.Area > 0 && p.Conc.Value > 0).ToArray();

                // A name with fewer than three usable parallels is reported. It still gets a row
                // as long as at least one parallel has a positive area and concentration.
                if (peaksWithConcStandart.Length < 3)
                {
                    less3Parallels.Add(grp.Key);
                }
                if (peaksWithConcStandart.Length < 1)
                {
                    continue;
                }
                var min = peaksWithConcStandart.Min(p => p.Area);
                var max = peaksWithConcStandart.Max(p => p.Area);
                var avg = peaksWithConcStandart.Average(p => p.Area);
                // The response spread is the area range as a percent of the mean area. Areas 98,
                // 100 and 102 give 100 * 4 / 100 = 4.
                var output = 100 * (max - min) / avg;
                // The reference value comes from the first matching standard peak. Parallels are
                // assumed to share the same standard concentration.
                var standoutput = stand.ConcStandard.Value;
                var average = peaksWithConcStandart.Average(p => p.Conc.Value);
                if (!IsConcInWorkingRange(data, average, grp.Key, calibrationsMethodV))
                {
                    levelsOutOfRange.Add(grp.Key);
                }
                // Sigma is derived from the standard concentration. A zero sigma means no
                // normative exists, so both limits become NaN and both checks count as passed.
                var sigma = Gost31371_7_2020_1ex.CalcSigma(standoutput);
                var isSigmaZero = sigma.IsZero();
                // The spread limit is 3.3 * sigma. With sigma = 1.5 the limit is 4.95, so a spread
                // of 4 passes.
                var gost31371SigmaCompare = isSigmaZero ? double.NaN : 3.3 * sigma;
                var reliability = isSigmaZero || output <= gost31371SigmaCompare;
                var reliabilityStyle = reliability ? CellStyle.None : CellStyle.Red;
                // The relative error is in percent of the standard value. A standard of 10 with a
                // mean of 10.2 gives 2, which is checked against 2.8 * sigma (4.2 when sigma =
                // 1.5).
                var relativeError = 100 * Math.Abs(standoutput - average) / standoutput;
                var parce = isSigmaZero ? double.NaN : 2.8*sigma;
                var acceptabile = isSigmaZero || relativeError <= parce;
                var acceptabileStyle = acceptabile ? CellStyle.None : CellStyle.Red;
                var acceptability = CombineHelper.GetAcceptability(reliability & acceptabile);
                // Unnormed replaces the acceptable result that a zero sigma would otherwise give.
                // Such components go to the unnormed list and never to the correct list.
                if (isSigmaZero)
                {
                    acceptability = Resources.CommonUnnormed;
                    if (!unNormedControled.Contains(grp.Key))
                    {
                        unNormedControled.Add(grp.Key);
                    }
                }
                if (acceptability == Resources.CommonAcceptable && !correct.Contains(grp.Key))
                {
                    correct.Add(grp.Key);
                }
                // An unacceptable component sets the provider's warning flag. The flag is only
                // ever set here, never cleared.
                if (acceptability == Resources.CommonUnacceptable)
                {
                    provider31371.IsWarnExist = true;
                    if (!unAcceptable.Contains(grp.Key))
                    {
                        unAcceptable.Add(grp.Key);
                    }
                }
                // Every standard comes from the method-V peaks, so a single unacceptable component
                // marks the whole run as not acceptable.
                if (stand.Extras.GetExtraValue("Gost31371_7_2020_1Method", Gost31371Method.A) == Gost31371Method.V && acceptability == Resources.CommonUnacceptable)
                {
                    acceptableRun = false;
                }
                var concStandartNorm = new Gost31371GSOValueRounded(standoutput, stand.ConcStandard.Delta);
                var standcell = new Cell(standoutput) { ValueString = concStandartNorm.ConcString };
                table.Add(new Cells(
                      new Cell(grp.Key),
                      new Cell(average, provider31371.Round),
                      standcell,
                      new Cell(output, reliabilityStyle, "G2"),
                      isSigmaZero ? new Cell("-", CellStyle.Normative) : new Cell(gost31371SigmaCompare, "G2"),
                      new Cell(relativeError, acceptabileStyle, "G2"),
                      isSigmaZero ? new Cell("-", CellStyle.Normative) : new Cell(parce, "G2"),
                      new Cell(acceptability)));
            }
            // This result is written in both modes, before the conclusionOnly branch returns.
            _result.IsCalibrationAcceptable = acceptableRun;
            // Conclusion mode skips the table and headers, and leaves out the out-of-range and
            // fewer-than-three-parallels messages.
            if (conclusionOnly)
            {
                if (correct.Any())
                {
                    result.Messages.AddCellStringWithList(Resources.Gost31371Acceptable, correct);
                }
                if (unAcceptable.Any())
                {
                    result.Messages.AddCellStringWithList(Resources.Gost31371Unacceptable, unAcceptable);
                }
                if (unNormedControled.Any())
                {
                    result.Messages.AddCellStringWithList(Resources.Gost31371Unnormed, unNormedControled);
                }
                return result;
            }
            // The eight header keys follow the order of the eight cells added per row in the loop.
            // Messages are numbered only in this full mode.
            result.Style = TableStyle.WithoutBorder;
            result.Table = table;
            result.IsNumerableMessages = true;
            result.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            result.AddKeyAndSimpleHeader("Conc", Resources.Gost31371MeasuredMolarPercent);
            result.AddKeyAndSimpleHeader("ConcStandard", Resources.Gost31371StandardMolarPercent);
            result.AddKeyAndSimpleHeader("ResponseRange", Resources.Gost31371ResponceRange);
            result.AddKeyAndSimpleHeader("ResponseRangeNorm", Resources.Gost31371RangeRelNorm);
            result.AddKeyAndSimpleHeader("Accuracy", Resources.Gost31371Accuracy);
            result.AddKeyAndSimpleHeader("AccuracyNorm", Resources.Gost31371AccuracyNorm);
            result.AddKeyAndSimpleHeader("Acceptability", Resources.CommonAcceptability);
            if (levelsOutOfRange.Count > 0)
            {
                result.Messages.AddCellStringWithList(Resources.Gost31371E1MeasuredConcOutOfRange, levelsOutOfRange);
            }
            if (less3Parallels.Count > 0)
            {
                result.Messages.AddCellStringWithList(Resources.Gost31371E1CalibrationControlIncorrect, less3Parallels);
            }
            return result;
        }
    }
}
