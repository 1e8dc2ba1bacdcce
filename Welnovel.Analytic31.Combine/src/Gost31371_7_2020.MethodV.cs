/*
 * Builds two report subsections for components whose peaks carry the extra
 * "Gost31371_7_2020Method" set to method V; peaks without that extra count as method A and are
 * left out. CalcFunctionsMethodV writes one row per calibration range with the calibration
 * equation, or a fallback function for some components, and then adds notes naming flagged
 * components. CalibrationFactorsAcceptabilityMethodV checks each standard concentration level
 * against two normatives, builds a table or only conclusion notes, and adds unacceptable
 * components to provider31371.PeaksUnacceptable, which is shared with other code. Both methods
 * return null when no method V peak exists.
 */
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Reference.Helpers;
using Welnovel.ReportHelper;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Welnovel.Analytic31.Combine.Calculations
{
    public partial class Gost31371_7_2020
    {
        /// <summary>
        /// Returns a three-column section (component, working range, equation) or null. A component
        /// gets rows from its usable entries in calibrationsMethodV; if it has no entries, it gets
        /// one row from an out-of-table-1 or tabular fallback, and otherwise it gets no row.
        /// </summary>
        private static ReportSubSection CalcFunctionsMethodV(CombineData data, Gost31371DataProvider provider31371, CombineSettings settings,
            List<Gost31371CalibrationMethodV> calibrationsMethodV)
        {
            var peaksV = provider31371.AllCalibratedPeaks
                .Where(p => ModelExtension.GetExtraValue(p.Extras, "Gost31371_7_2020Method", Gost31371Method.A) == Gost31371Method.V);
            // peaksV is a deferred query, so Count() and each later Where over it enumerate
            // AllCalibratedPeaks again.
            if (peaksV.Count() < 1)
                return null;

            ReportSubSection csection = new ReportSubSection
            {
                Id = "GradEqV",
                Name = Resources.Gost31371CalibrationFunctions,
                Style = TableStyle.GrayMultiColumn2,
                Messages = new Cells(Resources.Gost31371CalibrationFunctionsNote),
                Table = new ReportTable(),
                Widths = new List<int> { 0, 0, 0 }
            };
            csection.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            csection.AddKeyAndSimpleHeader("WorkingRange", Resources.Gost31371WorkingRange);
            csection.AddKeyAndSimpleHeader("CalibrationFunction", Resources.Gost31371CalibrationFunction);
            List<string> resulInSeria_L5 = new List<string>();
            List<string> resulInSeria_LN = new List<string>();
            List<string> resulInSeria_table1 = new List<string>();

            List<string> listNotBetweenLod = new List<string>();
            string currentChromId = data.Package.Chromatogram.Id;
            bool isSumByGroups = DataPreparation.IsSumByGroups;
            var format = CombineBase.GetValue<string>(settings.Calculations, _calcName,
                "CommonRounding",
                "F3");
            // Only the first peak of each name group is checked for extras and identification, so
            // flags set on the other peaks of the same component are ignored.
            foreach (var group in peaksV.GroupBy(p => p.Name))
            {
                var peaks = peaksV.Where(p => p.Name == group.Key).ToArray();
                var peak = peaks.FirstOrDefault();
                if (peak == null)
                    continue;

                // The two flag notes are filled before the Unverified check, so an unverified
                // component can still appear in them.
                if (CombineHelper.IsExtraExist(peak.Extras, "Gost31371_7_2020LevelsLess5"))
                {
                    resulInSeria_L5.Add(group.Key);
                }
                if (CombineHelper.IsExtraExist(peak.Extras, "Gost31371_7_2020CalibrationLevels"))
                {
                    resulInSeria_LN.Add(group.Key);
                }
                // An unverified component gets no table row at all and is listed in the
                // undetected-in-calibration note instead.
                if (peak.Identification == PeakIdentification.Unverified)
                {
                    listNotBetweenLod.Add(peak.Name);
                    continue;
                }

                var calibrations = calibrationsMethodV.Where(c => c.Name == group.Key).ToArray();
                if (calibrations.Length > 0)
                {
                    for (int i = 0; i < calibrations.Length; i++)
                    {
                        // A range with a NaN bound is skipped. If every range is skipped, the
                        // component gets no row, because the else branches run only when there are
                        // no calibrations at all.
                        if (double.IsNaN(calibrations[i].Max) || double.IsNaN(calibrations[i].Min))
                            continue;

                        double p1 = calibrations[i].Factorb;
                        double p2 = calibrations[i].FactorB;
                        // The sign of the intercept is moved into the text. For example, Factorb
                        // 0.5 and FactorB -2 give "A = (0.5…) * X * q - (2…)", not "+ (-2…)", and
                        // a zero intercept drops the term.
                        string func = p2.IsZero() ? "A = (" + p1.Round("E3") + ") * X * q" :
                            p2 > 0.0 ? "A = (" + p1.Round("E3") + ") * X * q + (" + p2.Round("E3") + ")" :
                            "A = (" + p1.Round("E3") + ") * X * q - (" + Math.Abs(p2).Round("E3") + ")";
                        // The shown text has every point replaced by a comma, while ValueString
                        // keeps the point form of the same equation.
                        Cell cell = new Cell(func.Replace('.', ','), "R")
                        {
                            ValueString = func
                        };
                        csection.Table.Add(new Cells(
                            new Cell(group.Key, "R"),
                            new Cell(calibrations[i].Range, CellStyle.GrayMultiColumnBrocketFullColumn, "R"),
                            cell));
                    }
                }
                else if (CombineHelper.IsExtraExist(peak.Extras, "Gost31371_7_2020OutOfTable1"))
                {
                    // The function comes from the matching peak of the current chromatogram. In
                    // sum-by-groups mode the match uses NameOriginal instead of Name, and if
                    // nothing matches the function cell is left empty.
                    PeakWrapper peakCopy = provider31371.AllPeaks.FirstOrDefault(p =>
                    isSumByGroups ? p.ChromId == currentChromId && p.NameOriginal == group.Key :
                            p.ChromId == currentChromId && p.Name == group.Key);
                    var s1 = peakCopy == null ? "" : peakCopy.Function.FuncToString("E3");
                    Cell cell = new Cell(s1.Replace('.', ','), "R")
                    {
                        ValueString = s1
                    };
                    csection.Table.Add(new Cells(
                        new Cell(group.Key, "R"),
                        new Cell("", "R"),
                        cell));
                    resulInSeria_table1.Add(group.Key);
                }
                else if (!string.IsNullOrEmpty(peak.Standard) && peak.Function is TabularCalibrationFunction)
                {
                    // Tabular functions are printed with the "CommonRounding" setting, or "F3"
                    // when it is not set, together with the peak's standard name.
                    string s = string.Format(Resources.Gost31371TabularCalibrationFunctionAndStandard, peak.Function.FuncToString(format), peak.Standard);
                    Cell cell = new Cell(s.Replace('.', ','), "R")
                    {
                        ValueString = s
                    };
                    csection.Table.Add(new Cells(
                        new Cell(group.Key, "R"),
                        new Cell("", "R"),
                        cell));
                }
            }
            // Notes are appended in a fixed order: undetected, fewer than five levels, calibration
            // levels, equation not calculated.
            if (listNotBetweenLod.Count > 0)
            {
                csection.Messages.AddCellStringWithList(Resources.Gost31371_7_2020UndetectedInCalibration,
                listNotBetweenLod);

            }
            if (resulInSeria_L5.Count > 0)
            {
                csection.Messages.AddCellStringWithList(Resources.Gost31371LevelsLess5, resulInSeria_L5);
            }
            if (resulInSeria_LN.Count > 0)
            {
                csection.Messages.AddCellStringWithList(Resources.Gost31371CalibrationLevels, resulInSeria_LN);
            }
            if (resulInSeria_table1.Count > 0)
            {
                csection.Messages.AddCellStringWithList(Resources.Gost31371EquationNotCalculated, resulInSeria_table1);
            }
            return csection;
        }
        /// <summary>
        /// With conclusionOnly, returns a section that holds only the acceptable, unacceptable and
        /// unnormed notes. Otherwise it returns an eight-column table with one row per component
        /// and standard level. It returns null when there are no method V peaks. In both modes it
        /// updates provider31371.PeaksUnacceptable.
        /// </summary>
        private static ReportSubSection CalibrationFactorsAcceptabilityMethodV(Gost31371DataProvider provider31371,
           CombineSettings settings, bool conclusionOnly)
        {
            var peaksV = provider31371.AllCalibratedPeaks
                .Where(p => ModelExtension.GetExtraValue(p.Extras, "Gost31371_7_2020Method", Gost31371Method.A) == Gost31371Method.V);
            if (peaksV.Count() < 1)
                return null;

            ReportSubSection csection = new ReportSubSection
            {
                Id = "GradCoefV",
                Name = Resources.Gost31371CalibrationDependenciesAcceptability
            };

            List<string> resultAcceptable = new List<string>();
            List<string> resultUnnormed = new List<string>();
            List<string> resulUnacceptable = new List<string>();
            List<string> resulUnacceptable_table1 = new List<string>();
            List<string> resulInSeria_L5 = new List<string>();

            ReportTable toAdd = new ReportTable();
            // The configured rounding format is turned into fixed-point, so "E3" or "G3" becomes
            // "F3" for the measured-concentration column.
            string format = CombineBase.GetRoundFormat(settings.Calculations, _calcName).
                Replace("E", "F").Replace("G", "F");
            var g1 = peaksV.GroupBy(p => p.Name);
            bool isDeltaEqZero = false;
            foreach (var group in g1)
            {
                // Only real standards with a positive concentration are kept, sorted in ascending
                // order, so peak is the lowest-concentration one.
                var peaks = peaksV.Where(p => p.Name == group.Key && p.ConcStandard.Value > 0.0 && !CombineHelper.IsExtraExist(p.Extras, "CommonFakeConcStandard"))
                    .OrderBy(p => p.ConcStandard.Value).ToArray();
                var peak = peaks.FirstOrDefault();
                if (peaks.Length < 1 || peak == null)
                    continue;
                // A component outside table 1 gets no rows. It is reported as both uncontrolled
                // and unnormed.
                if (CombineHelper.IsExtraExist(peak.Extras, "Gost31371_7_2020OutOfTable1"))
                {
                    resulUnacceptable_table1.Add(group.Key);
                    resultUnnormed.Add(group.Key);
                    continue;
                }

                var peaksWidthArea = peaks.Where(p => p.Area > 0.0);
                if (peaksWidthArea.Count() < 1)
                    continue;

                // Each distinct standard concentration among peaks with a positive area becomes
                // one level and one table row.
                double[] gso = peaksWidthArea.Select(p => p.ConcStandard.Value).Distinct().OrderBy(p => p).ToArray();
                for (int i = 0; i < gso.Length; i++)
                {
                    double cons = gso[i];
                    bool isNormativZero = false;
                    var peaksN = peaksWidthArea.Where(p => !(p.ConcStandard.Value.IsZero()) && p.ConcStandard.Value.IsEqual(cons)).ToArray();
                    var peak0 = peaksN.FirstOrDefault();
                    if (peaksN.Count() < 1 || peak0 == null)
                        continue;

                    // The volume of the first peak at this level is the reference volume that all
                    // other peaks' areas are scaled to.
                    var p1 = peak0.Volume;
                    var m1 = peaksN.Average(p => p.Conc.Value);
                    // This is the relative deviation in percent of the mean measured concentration
                    // from the standard. For example, standard 2.0 and mean 2.05 give 100·0.05/2.0
                    // = 2.5.
                    double deltaValue = 100.0 * Math.Abs(m1 - cons) / cons;
                    var normativ0 = Gost31371_7_2020ex.CalcSigma(cons);
                    // The deviation limit is twice the value from CalcSigma, and the spread limit
                    // is that value itself.
                    var normativ = 2.0 * normativ0;
                    var deltaRel = new DeltaValueRounded(deltaValue, normativ, 2);
                    // A zero normative makes the check pass automatically. The limits are then
                    // shown as "-" and the result is marked with "*".
                    bool deltaResult = normativ0.IsZero() || normativ.IsZero() || deltaRel.Value <= deltaRel.Delta;
                    CellStyle style1 = deltaResult ? CellStyle.Float : CellStyle.GrayMultiColumn2BrocketLastRowLastColumn;
                    var calibrationFactorB = ModelExtension.GetExtraValue(peak0.Extras, "Gost31371_7_2020CalibrationFactorB", 0.0);
                    // This is the mean volume-corrected response: Area·p1/V + B·(1 − p1/V). For
                    // example, Area 100, p1 1, V 2 and B 10 give 50 + 10·0.5 = 55. When V equals
                    // p1 the response is just Area.
                    var sqrt02 = peaksN.Average(p => p.Area * p1 / p.Volume + calibrationFactorB * (1.0 - p1 / p.Volume));
                    var sqrt01 = peaksN.Sum(p => Math.Pow(p.Area * p1 / p.Volume + calibrationFactorB * (1.0 - p1 / p.Volume) - sqrt02, 2.0));
                    int count = peaksN.Count() - 1;
                    // This is the relative sample standard deviation in percent, divided by n − 1.
                    // A single peak at a level gives NaN.
                    double sqrt100 = count == 0 ? double.NaN : 100.0 * Math.Sqrt(sqrt01 / count) / sqrt02;
                    var deltaRel0 = new DeltaValueRounded(sqrt100, normativ0, 2);
                    bool deltaResult0 = normativ0.IsZero() || deltaRel0.Value <= deltaRel0.Delta;
                    CellStyle style0 = deltaResult0 ? CellStyle.Float : CellStyle.GrayMultiColumn2BrocketLastRowLastColumn;
                    if (normativ0.IsZero())
                    {
                        deltaRel.Delta = double.NaN;
                        deltaRel.DeltaString = "-";
                        deltaRel0.Delta = double.NaN;
                        deltaRel0.DeltaString = "-";
                        isNormativZero = true;
                    }

                    var acceptability = CombineHelper.GetAcceptability(deltaResult && deltaResult0);
                    // A level without a normative gets "*". It sets the footnote flag, and if the
                    // level passed, the component is counted as unnormed.
                    if (isNormativZero)
                    {
                        acceptability += "*";
                        isDeltaEqZero = true;
                        if (deltaResult && deltaResult0 && !resultUnnormed.Contains(group.Key))
                        {
                            resultUnnormed.Add(group.Key);
                        }
                    }
                    // Fewer than five peaks at a level make that level unacceptable whatever the
                    // numbers are, while keeping any "*" mark.
                    if (peaksN.Count() < 5)
                    {
                        acceptability = acceptability.Contains("*") ? Resources.CommonUnacceptable + "*" : Resources.CommonUnacceptable;
                        resulInSeria_L5.Add(group.Key);
                    }
                    // These lists work per component. One acceptable level is enough to list it as
                    // acceptable, and one unacceptable level lists it as unacceptable, so a
                    // component can appear in both.
                    if (acceptability == Resources.CommonAcceptable && !resultAcceptable.Contains(group.Key))
                    {
                        resultAcceptable.Add(group.Key);
                    }
                    if (acceptability.Contains(Resources.CommonUnacceptable) && !resulUnacceptable.Contains(group.Key))
                    {
                        resulUnacceptable.Add(group.Key);
                    }

                    var gso1 = new Gost31371GSOValueRounded(peak0.ConcStandard.Value, peak0.ConcStandard.Delta);
                    Cell c0 = new Cell(peak0.ConcStandard.Value, "R")
                    {
                        ValueString = gso1.ConcString
                    };
                    Cell c4 = normativ.IsZero() ? new Cell("", "R") : new Cell(normativ, "R");
                    Cell c6 = normativ0.IsZero() ? new Cell("", "R") : new Cell(normativ0, "R");
                    // Rounded limit strings replace the raw normatives only when report rounding
                    // is on and provider31371.Round is not "R".
                    if (!ReportExt.IsNotRound)
                    {
                        if (provider31371.Round != "R")
                        {
                            c4.ValueString = deltaRel.DeltaString;
                            c4.Style = CellStyle.GrayMultiColumnBrocketFullColumn;
                            c6.ValueString = deltaRel0.DeltaString;
                            c6.Style = CellStyle.GrayMultiColumnBrocketFullColumn;
                        }
                    }
                    CellStyle style2 = acceptability.Contains(Resources.CommonUnacceptable) ? CellStyle.GrayMultiColumn2BrocketLastRowLastColumn : CellStyle.Float;

                    // The cell order must match the eight headers added below: component,
                    // standard, measured, deviation, its limit, spread, its limit, acceptability.
                    toAdd.Add(new Cells(
                        new Cell(group.Key, "R"),
                        c0,
                        new Cell(m1, format),
                        new Cell(deltaValue, style1, "G2"),
                        c4,
                        new Cell(sqrt100, style0, "G2"),
                        c6,
                        new Cell(acceptability, style2, "R")
                        ));
                }


            }
            // Unacceptable components are added to the shared provider list without duplicates, in
            // both modes.
            foreach (var un in resulUnacceptable)
            {
                if (!provider31371.PeaksUnacceptable.Contains(un))
                    provider31371.PeaksUnacceptable.Add(un);
            }

            // The conclusion form drops the table and the footnote, the uncontrolled-range note
            // and the fewer-than-five-levels note.
            if (conclusionOnly)
            {
                csection.Messages = new Cells();
                csection.IsNumerableMessages = false;
                if (resultAcceptable.Any())
                {
                    csection.Messages.AddCellStringWithList(Resources.Gost31371Acceptable, resultAcceptable);
                }
                if (resulUnacceptable.Any())
                {
                    csection.Messages.AddCellStringWithList(Resources.Gost31371Unacceptable, resulUnacceptable);
                }
                if (resultUnnormed.Any())
                {
                    csection.Messages.AddCellStringWithList(Resources.Gost31371Unnormed, resultUnnormed);
                }
                return csection;
            }

            csection.Style = TableStyle.GrayMultiColumn2;
            // Grouping by column 0 merges the repeated component name across that component's
            // level rows.
            csection.GroupForColumns = new List<int> { 0 };
            csection.Table = toAdd;
            csection.Widths = new List<int> { 0, 0, 0, 0, 0, 0, 0, 0 };
            csection.IsNumerableMessages = true;

            csection.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            csection.AddKeyAndSimpleHeader("StandardMolarPercent", Resources.Gost31371StandardMolarPercent);
            csection.AddKeyAndSimpleHeader("MeasuredMolarPercent", Resources.Gost31371MeasuredMolarPercent);
            csection.AddKeyAndSimpleHeader("MolarRelRange", Resources.Gost31371MolarRelRange);
            csection.AddKeyAndSimpleHeader("RangeMolNorm", Resources.Gost31371RangeRelNorm);
            csection.AddKeyAndSimpleHeader("RelResponseRange", Resources.Gost31371RelResponceRange);
            csection.AddKeyAndSimpleHeader("RangeNormRel", Resources.Gost31371ResponceRangeNorm);
            csection.AddKeyAndSimpleHeader("Acceptability", Resources.CommonAcceptability);
            // The footnote explains the "*" marks and is added only when at least one level had a
            // zero normative.
            if (isDeltaEqZero)
                csection.Messages.AddCell(Resources.Gost31371ImpossibleCalculateNormativ, "R");
            if (resulUnacceptable_table1.Count > 0)
            {
                csection.Messages.AddCellStringWithList(Resources.Gost31371UncontrolRange, resulUnacceptable_table1);
            }
            if (resulInSeria_L5.Count > 0)
            {
                csection.Messages.AddCellStringWithList(Resources.Gost31371CalibrationControlLevelsLess5, resulInSeria_L5);
            }
            return csection;
        }
    }
}
