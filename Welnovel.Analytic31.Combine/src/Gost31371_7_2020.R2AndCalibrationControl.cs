/*
 * Builds two report subsections for the GOST 31371 calculation. The first is a linearity table,
 * built from the check-linearity peaks. The second is a calibration control table, built from
 * control peaks measured by method V. R2Acceptability groups peaks by component name and asks
 * GetR2AcceptabilityData for per-calibration results, then turns each value/normative pair into
 * one table row and collects component names for the notes under the table. CalibrationControl
 * checks two things against limits derived from the standard's concentration: the spread of peak
 * areas, and the deviation of the mean measured concentration. It writes the overall verdict to
 * the shared _result and may set provider31371.IsWarnExist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.TemperatureFractions.Processor;
using Welnovel.ReportHelper;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.Combine;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.Calculation;
using Welnovel.Reference.Helpers;
using Welnovel.Chromatogram.Checkup.Process;
using Welnovel.Chromatogram.Quantitation.Process;
using Welnovel.Reference;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public partial class Gost31371_7_2020
    {
        /// <summary>
        /// Returns a table with one row per value/normative pair of every calibration of every
        /// component, followed by notes on short level counts and unnormed limits.
        /// </summary>
        private static ReportSubSection R2Acceptability(CombineData data, Gost31371DataProvider provider31371)
        {
            //R2
            ReportSubSection section = new ReportSubSection();
            {
                section.Id = "R2";
                section.Style = TableStyle.Style2;
                // The eleven additional headers match the eleven simple headers by position; a
                // repeated title sits above each Standard/Measured or Value/Normative pair.
                section.AdditionalHeaders = new List<string>();
                section.AdditionalHeaders.Add(Welnovel.Analytic31.Combine.Properties.Resources.CommonComponent);
                section.AdditionalHeaders.Add(Welnovel.Analytic31.Combine.Properties.Resources.Gost31371Molar);
                section.AdditionalHeaders.Add(Welnovel.Analytic31.Combine.Properties.Resources.Gost31371Molar);
                section.AdditionalHeaders.Add(Welnovel.Analytic31.Combine.Properties.Resources.Gost31371RelResponceRange);
                section.AdditionalHeaders.Add(Welnovel.Analytic31.Combine.Properties.Resources.Gost31371RelResponceRange);
                section.AdditionalHeaders.Add(Welnovel.Analytic31.Combine.Properties.Resources.Gost31371Accuracy);
                section.AdditionalHeaders.Add(Welnovel.Analytic31.Combine.Properties.Resources.Gost31371Accuracy);
                section.AdditionalHeaders.Add("R2");
                section.AdditionalHeaders.Add("R2");
                section.AdditionalHeaders.Add(Welnovel.Analytic31.Combine.Properties.Resources.Gost31371Function);
                section.AdditionalHeaders.Add(Welnovel.Analytic31.Combine.Properties.Resources.CommonAcceptability);

                section.SimpleHeaders = new List<string>();
                section.SimpleHeaders.Add(Welnovel.Analytic31.Combine.Properties.Resources.CommonComponent);
                section.SimpleHeaders.Add(Welnovel.Analytic31.Combine.Properties.Resources.Gost31371Standard);
                section.SimpleHeaders.Add(Welnovel.Analytic31.Combine.Properties.Resources.Gost31371Measured);
                section.SimpleHeaders.Add(Welnovel.Analytic31.Combine.Properties.Resources.CommonValue);
                section.SimpleHeaders.Add(Welnovel.Analytic31.Combine.Properties.Resources.CommonNormative);
                section.SimpleHeaders.Add(Welnovel.Analytic31.Combine.Properties.Resources.CommonValue);
                section.SimpleHeaders.Add(Welnovel.Analytic31.Combine.Properties.Resources.CommonNormative);
                section.SimpleHeaders.Add(Welnovel.Analytic31.Combine.Properties.Resources.CommonValue);
                section.SimpleHeaders.Add(Welnovel.Analytic31.Combine.Properties.Resources.CommonNormative);
                section.SimpleHeaders.Add(Welnovel.Analytic31.Combine.Properties.Resources.Gost31371Function);
                section.SimpleHeaders.Add(Welnovel.Analytic31.Combine.Properties.Resources.CommonAcceptability);
                section.Messages = new Welnovel.ReportHelper.Cells();

                section.Table = new ReportTable();
                // Columns 0, 7, 8, 9 and 10 hold the component, R, the 0.999 normative, the
                // function and the total acceptability. Their text is the same on every row of one
                // calibration, while the other columns change per level.
                section.GroupForColumns = new List<int>();
                section.GroupForColumns.Add(0);
                section.GroupForColumns.Add(7);
                section.GroupForColumns.Add(8);
                section.GroupForColumns.Add(9);
                section.GroupForColumns.Add(10);
                section.Widths = new List<int>();
                section.Widths.Add(0);
                section.Widths.Add(0);
                section.Widths.Add(0);
                section.Widths.Add(0);
                section.Widths.Add(0);
                section.Widths.Add(0);
                section.Widths.Add(0);
                section.Widths.Add(0);
                section.Widths.Add(0);
            }

            // Only the group keys are used; the peaks of each component are re-filtered from the
            // full list at the start of each pass.
            var groups = provider31371.AllCheckLinearityPeaks.GroupBy(p => p.Name);
            // Three name lists feed three notes: components with a level flagged isLess5,
            // calibrations with fewer than five levels, and calibrations without enough levels for
            // separate ranges. Contains checks keep each name once per list.
            List<String> levelsLess5 = new List<string>();
            List<String> lessSeparate = new List<string>();
            List<String> lessLevels = new List<string>();
            // Each flag turns on at the first row with an unnormed OSKO or a missing accuracy
            // normative, and it yields a single note however many rows match.
            Boolean isOSKOZero = false;
            Boolean isAccuracyZero = false;
            // Counts calibrations across all components, not per component, so the alternation
            // below continues from one component to the next.
            Int32 num = 1;
            foreach (var group in groups)
            {
                var peaks = provider31371.AllCheckLinearityPeaks.Where(p => p.Name == group.Key).ToArray();
                // The full linearity peak list is passed along with this component's peaks. Each
                // returned item is one calibration, with its R, function form, acceptability and
                // per-level values.
                var acceps = GetR2AcceptabilityData(data, provider31371.AllCheckLinearityPeaks, peaks, false, false);
                foreach (var accept in acceps)
                {
                    if (accept.IsLevelsLess5 && !lessLevels.Contains(group.Key))
                    {
                        lessLevels.Add(group.Key);
                    }

                    if (accept.IsLevelsNotEnoughForSeparate && !lessSeparate.Contains(group.Key))
                    {
                        lessSeparate.Add(group.Key);
                    }

                    // R is shown in round-trip form when rounding is switched off, otherwise with
                    // three decimals.
                    var roundR = ReportExt.IsNotRound ? accept.R.ToString("R") : ReportExt.Round(accept.R, "F3");
                    CellStyle r2Style = accept.R2Acceptability ? CellStyle.Default : CellStyle.PointUnacceptable;
                    // The total verdict is compared as a resource string, so only the exact
                    // CommonAcceptable text gives the default style.
                    CellStyle upsilonStyle = accept.TotalAcceptability == Properties.Resources.CommonAcceptable ? CellStyle.Default : CellStyle.PointUnacceptable;
                    // The label shows whether the fitted function has an intercept B or passes
                    // through the origin.
                    var abPath = accept.IsFunctionWithB ? "A=b*x+B" : "A=b*x";
                    // Odd counts (1, 3, 5...) append a space to the grouped column texts, and even
                    // counts append nothing. This makes the texts of two consecutive calibrations
                    // differ even when the component, R and function are the same.
                    String minus = num % 2 == 0 ? "" : " ";
                    foreach (var avn in accept.ValuesAndNormativ)
                    {
                        CellStyle oskoStyle = avn.OskoAcceptability ? CellStyle.Default : CellStyle.PointUnacceptable;
                        CellStyle accuracyStyle = avn.AccuracyAcceptability ? CellStyle.Default : CellStyle.PointUnacceptable;
                        // The standard concentration is formatted together with its uncertainty,
                        // not by a fixed format.
                        Gost31371GSOValueRounded gsor = new Gost31371GSOValueRounded(avn.ConcStandard, avn.UncertStandard);
                        Cell concStandard = new Cell(avn.ConcStandard) { ValueString = gsor.ConcString };
                        Cell oskoValue = new Cell(avn.OskoValue, oskoStyle) { ValueString = ReportExt.Round(avn.OskoValue, "G2") };
                        // A NaN normative means no limit applies, and the cell shows "-" instead
                        // of a number. The same holds for the accuracy normative below.
                        Cell oskoNormativ = double.IsNaN(avn.OskoNormativ) ? new Cell("-") : new Cell(avn.OskoNormativ) { ValueString = ReportExt.Round(avn.OskoNormativ, "G2") };
                        Cell accuracyValue = new Cell(avn.AccuracyValue, accuracyStyle) { ValueString = ReportExt.Round(avn.AccuracyValue, "G2") };
                        Cell accuracyNormative = double.IsNaN(avn.AccuracyNormativ) ? new Cell("-") : new Cell(avn.AccuracyNormativ) { ValueString = ReportExt.Round(avn.AccuracyNormativ, "G2") };
                        Cell r = new Cell(accept.R, r2Style) { ValueString = minus + roundR };
                        // The R normative is the fixed 0.999 on every row, with the same suffix so
                        // it groups with R.
                        Cell r2Normative = new Cell(0.999, CellStyle.SimpleBorder) { ValueString = minus + "0.999" };
                        section.Table.Add(new Cells(new Cell(group.Key + minus), concStandard, new Cell(avn.ConcMeasured, provider31371.Round),
                            oskoValue, oskoNormativ, accuracyValue, accuracyNormative,
                            r, r2Normative, new Cell(abPath + minus), new Cell(accept.TotalAcceptability + minus, upsilonStyle)));

                        // These checks run per row, but the lists and flags only change the first
                        // time each case appears.
                        if (avn.isLess5 && !levelsLess5.Contains(group.Key))
                        {
                            levelsLess5.Add(group.Key);
                        }

                        if (!isOSKOZero && avn.isUnnormed)
                        {
                            isOSKOZero = true;
                        }

                        if (!isAccuracyZero && double.IsNaN(avn.AccuracyNormativ))
                        {
                            isAccuracyZero = true;
                        }
                    }
                    num++;
                }
            }

            // Notes are added in a fixed order: levels under five, unnormed OSKO, unnormed
            // accuracy, calibration levels under five, separate ranges.
            if (levelsLess5.Count > 0)
            {
                section.Messages.AddCellStringWithList(Welnovel.Analytic31.Combine.Properties.Resources.Gost31371LevelsLess5ForLinearity,
                    levelsLess5, CellStyle.Default);
            }

            if (isOSKOZero)
            {
                section.Messages.AddCell(Welnovel.Analytic31.Combine.Properties.Resources.Gost31371OSKOUnnormed);
            }

            if (isAccuracyZero)
            {
                section.Messages.AddCell(Welnovel.Analytic31.Combine.Properties.Resources.Gost31371AccuracyUnnormed);
            }

            if (lessLevels.Count > 0)
            {
                section.Messages.AddCellStringWithList(Welnovel.Analytic31.Combine.Properties.Resources.Gost31371CalibrationLevelsLess5,
                    lessLevels, CellStyle.Default);
            }

            if (lessSeparate.Count > 0)
            {
                section.Messages.AddCellStringWithList(Welnovel.Analytic31.Combine.Properties.Resources.Gost31371SeparateRanges,
                    lessSeparate, CellStyle.Default);
            }

            return section;
        }

        /// <summary>
        /// Returns null when there is nothing to check. Otherwise it returns either a notes-only
        /// summary (conclusionOnly) or a full table with eight columns. In both modes it updates
        /// _result.IsCalibrationAcceptable.
        /// </summary>
        private static ReportSubSection CalibrationControl(CombineData data, Gost31371DataProvider provider31371,
           Boolean conclusionOnly, List<Gost31371CalibrationMethodV> calibrationsMethodV)
        {
            // A peak without the method extra counts as method A, so it is left out.
            var peaks = provider31371.AllControlPeaks.Where(p => p.Extras.GetExtraValue<Gost31371Method>("Gost31371_7_2020Method", Gost31371Method.A) == Gost31371Method.V);
            if (peaks.Count() < 1)
            {
                return null;
            }

            // Only peaks with a positive standard concentration, no fake-standard marker and an
            // identification other than EstimatedTime are checked. Because the standard is
            // positive, the deviation below never divides by zero.
            var cp = peaks.Where(p => p.ConcStandard.Value > 0 && !p.Extras.IsExtraExist("CommonFakeConcStandard")
                                                && p.Identification != PeakIdentification.EstimatedTime);
            if (cp.Count() < 1)
            {
                return null;
            }

            ReportSubSection section = new ReportSubSection();
            section.Id = "Ctrl";
            section.Messages = new Cells();
            section.IsNumerableMessages = false;

            ReportTable table = new ReportTable();
            Boolean isExist = true;
            List<String> acceptableNames = new List<string>();
            List<String> unacceptableNames = new List<string>();
            List<String> notInWorkingRangeNames = new List<string>();
            List<String> lessThen3RepeatabilitiesCon = new List<string>();
            // Names come from all peaks, so the rows follow that list's order. A component without
            // a qualifying control peak produces no row.
            var groups = provider31371.AllPeaks.GroupBy(p => p.Name);
            foreach (var group in groups)
            {
                // The first matching control peak supplies the reference standard concentration
                // and its uncertainty for the component.
                var peak = cp.FirstOrDefault(p => p.Name == group.Key && p.ConcStandard.Value > 0);
                if (peak != null)
                {
                    // Only peaks with a positive area and a positive measured concentration enter
                    // the statistics.
                    var peaks4Calc = cp.Where(p => p.Name == group.Key && p.Area > 0 && p.Conc.Value > 0).ToArray();
                    // Fewer than three usable peaks only adds a note; if there is at least one,
                    // the row is still computed.
                    if (peaks4Calc.Length < 3)
                    {
                        lessThen3RepeatabilitiesCon.Add(group.Key);
                    }
                    if (peaks4Calc.Length >= 1)
                    {
                        var minArea = peaks4Calc.Min(p => p.Area);
                        var maxArea = peaks4Calc.Max(p => p.Area);
                        var avgArea = peaks4Calc.Average(p => p.Area);
                        // Relative area range in percent. For example, areas 98, 100 and 102 give
                        // (102 - 98) / 100 * 100 = 4. A single peak gives 0.
                        var eArea = 100 * (maxArea - minArea) / avgArea;
                        var aValue = peak.ConcStandard.Value;
                        var bValue = peaks4Calc.Average(p => p.Conc.Value);
                        // Being out of the working range only adds a note and does not change
                        // acceptability.
                        if (!IsConcInWorkingRange(data, bValue, group.Key, calibrationsMethodV))
                        {
                            notInWorkingRangeNames.Add(group.Key);
                        }

                        var sr = Gost31371_7_2020ex.CalcSigma(aValue);
                        // If sigma is zero, both limits become NaN and both checks pass
                        // automatically. Otherwise, with sigma 0.5, the range limit is 1.65, so a
                        // 4% range fails.
                        var er = sr.IsZero() ? double.NaN : 3.3 * sr;
                        var err = sr.IsZero() || eArea <= er;

                        // Relative deviation in percent of the mean measured concentration from
                        // the standard. For example, standard 10 and mean 10.2 give 2. With sigma
                        // 0.5 the limit is 1.4, so this check fails.
                        var dValue = 100 * Math.Abs(aValue - bValue) / aValue;
                        var da = sr.IsZero() ? double.NaN : 2.8 * sr;
                        var dd = sr.IsZero() || dValue <= da;

                        // The component is acceptable only when both the range check and the
                        // deviation check pass.
                        var acceptability = CombineHelper.GetAcceptability(err && dd);
                        var errStyle = err ? CellStyle.Default : CellStyle.PointUnacceptable;
                        var ddStyle = dd ? CellStyle.Default : CellStyle.PointUnacceptable;
                        if (acceptability == Properties.Resources.CommonAcceptable && !acceptableNames.Contains(group.Key))
                        {
                            acceptableNames.Add(group.Key);
                        }

                        if (acceptability == Properties.Resources.CommonUnacceptable)
                        {
                            // Any unacceptable component raises the provider's warning flag,
                            // whichever output mode was requested.
                            provider31371.IsWarnExist = true;
                            if (!unacceptableNames.Contains(group.Key))
                            {
                                unacceptableNames.Add(group.Key);
                            }
                        }
                        // Since peak comes from cp, its method is always V here. So the overall
                        // flag drops as soon as any component is unacceptable.
                        if (peak.Extras.GetExtraValue<Gost31371Method>("Gost31371_7_2020Method",Gost31371Method.A) == Gost31371Method.V
                            && acceptability == Properties.Resources.CommonUnacceptable)
                        {
                            isExist = false;
                        }
                        Gost31371GSOValueRounded gsor = new Gost31371GSOValueRounded(aValue, peak.ConcStandard.Delta);
                        Cell cell = new Cell(aValue) {ValueString = gsor.ConcString};
                        table.Add(new Cells(new Cell(group.Key),
                            new Cell(bValue, provider31371.Round),
                            cell,
                            new Cell(eArea, errStyle, "G2"),
                            new Cell(er, "G2"),
                            new Cell(dValue, ddStyle, "G2"),
                            new Cell(da, "G2"),
                            new Cell(acceptability)));
                    }
                }
            }

            // Stays true when no row was unacceptable, including when no component had usable
            // peaks.
            _result.IsCalibrationAcceptable = isExist;
            // In conclusion mode the section has no table or headers and unnumbered notes, and the
            // range and repeatability notes are left out.
            if (conclusionOnly)
            {

                if (acceptableNames.Any())
                {
                    section.Messages.AddCellStringWithList(
                        Properties.Resources.Gost31371Acceptable,
                        acceptableNames, CellStyle.Default);
                }

                if (unacceptableNames.Any())
                {
                    section.Messages.AddCellStringWithList(
                        Properties.Resources.Gost31371Unacceptable,
                        unacceptableNames, CellStyle.Default);
                }

                return section;
            }

            // The eight keys and headers match, by position, the eight cells added to each row
            // above.
            section.Style = TableStyle.Style2;
            section.Table = table;
            section.IsNumerableMessages = true;
            section.AddKeyAndSimpleHeader("Component", Properties.Resources.CommonComponent);
            section.AddKeyAndSimpleHeader("Conc", Properties.Resources.Gost31371MeasuredMolarPercent);
            section.AddKeyAndSimpleHeader("ConcStandard", Properties.Resources.Gost31371StandardMolarPercent);
            section.AddKeyAndSimpleHeader("ResponseRange", Properties.Resources.Gost31371ResponceRange);
            section.AddKeyAndSimpleHeader("ResponseRangeNorm", Properties.Resources.Gost31371RangeRelNorm);
            section.AddKeyAndSimpleHeader("Accuracy", Properties.Resources.Gost31371Accuracy);
            section.AddKeyAndSimpleHeader("AccuracyNorm", Properties.Resources.Gost31371AccuracyNorm);
            section.AddKeyAndSimpleHeader("Acceptability", Properties.Resources.CommonAcceptability);

            if(notInWorkingRangeNames.Count > 0)
            {
                section.Messages.AddCellStringWithList(
                    Properties.Resources.Gost31371MeasuredConcOutOfRange,
                    notInWorkingRangeNames, CellStyle.Default);
            }

            if (lessThen3RepeatabilitiesCon.Count > 0)
            {
                section.Messages.AddCellStringWithList(
                    Properties.Resources.Gost31371CalibrationControlIncorrect,
                    lessThen3RepeatabilitiesCon, CellStyle.Default);
            }

            return section;
        }
    }
}
