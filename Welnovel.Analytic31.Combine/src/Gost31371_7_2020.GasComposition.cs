/*
 * Builds the report subsection for the individual gas composition. Peak concentrations are
 * averaged per name and split into auto-identified peaks, which keep their values, and the rest.
 * The rest are rescaled to fill 100 together with the auto peaks, or, when the main component is
 * taken by difference, the main component gets what remains. Three passes run over the same name
 * groups and share the running sums concSum and peaksSum. The second pass needs both sums to be
 * complete, and the by-difference result needs the squared uncertainties gathered in that pass.
 * The last pass reads extras set on the peaks to choose which uncertainties to blank and which
 * notes and errors to record in _result, and it fills the C6 summary stored on the provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public partial class Gost31371_7_2020
    {
        #region Private methods

        #region Gas Composition
        /// <summary>
        /// Returns null when there are no peaks, a section holding only a message when
        /// isMethodBAndC7Higher is set, and otherwise the filled table. As a side effect it
        /// overwrites the Conc2 value and delta of the provider's peaks, and it passes every row's
        /// final values to AddPeakToResult.
        /// </summary>
        private static ReportSubSection GasComposition(Base.CombineData data, CombineSettings settings, Gost31371DataProvider provider31371, bool isMethodBAndC7Higher, List<Gost31371CalibrationMethodV> calibrationsMethodV)
        {
            if (provider31371.AllPeaks.Count < 1)
                return null;

            // No table is built in this case; the section keeps the same Id and carries only the
            // incorrect-composition message.
            if (isMethodBAndC7Higher)
            {
                return new ReportSubSection()
                {
                    Id = "IndComp",
                    Name = Resources.Gost31371Composition,
                    Messages = new Cells(new[]
                        {
                            Resources.Gost31371IncorrectCompositionMethodB
                        }),
                }; ;
            }
            var section = new ReportSubSection
            {
                Id = "IndComp",
                Name = Resources.Gost31371Composition,
                Style = TableStyle.WidthPropto,
                Messages = new Cells(),
                Table = new ReportTable(),
                Widths = new List<int> { 0, 0, 0, 55, 55, 0, 140 }
            };
            // These four header keys fix the row layout used below: cell 0 is the name, 1 the
            // concentration, 2 the uncertainty and 3 the method. Later code addresses cells by
            // these indexes.
            section.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            section.AddKeyAndSimpleHeader("Conc", Resources.Gost31371Conc);
            section.AddKeyAndSimpleHeader("Uncert", Resources.Gost31371UncertaintyMolExt);
            section.AddKeyAndSimpleHeader("Method", Resources.Gost31371Method);

            // The check-and-correction step runs only when the main component is not taken by
            // difference.
            if (!provider31371.IsMethaneByDifference)
                Gost31371_7_2020ex.ConcCheckAndCorrection(data, _calcName, provider31371.AllPeaks, false);

            double peaksSum = 0;
            double concSum = 0;

            // GroupBy is deferred, so each loop below re-enumerates AllPeaks. Peaks sharing a name
            // are treated as one component.
            var peakNames = provider31371.AllPeaks.GroupBy(p => p.Name);

            foreach (var group in peakNames)
            {
                // When the main component is taken by difference, its synonyms are left out of
                // both sums and get their value only after the second pass.
                if (provider31371.IsMethaneByDifference && CombineBase.IsRefSynonim(data, Id, group.Key, provider31371.MainPeakName)) // using calibration for methane in blend instead of by difference
                    continue;

                // With IsAverageWithoutZero set, non-positive Conc values are left out of the
                // average, and a group whose peaks are all non-positive is skipped entirely.
                var peaks = provider31371.AllPeaks.Where(p => p.Name == group.Key && (!DataPreparation.IsAverageWithoutZero || p.Conc.Value > 0));
                if (!peaks.Any())
                    continue;

                double avrg = peaks.Average(p => p.Conc.Value);

                // An auto-identified group adds a fixed amount to concSum: its first positive
                // Conc2, or else the average Conc, and its Conc2 is left unchanged. Any other
                // group has the average written to Conc2 and adds it to peaksSum, which the next
                // pass rescales.
                if (peaks.Any(p => p.Identification == PeakIdentification.Auto))
                {
                    PeakWrapper peak = peaks.FirstOrDefault(p => p.Conc2.Value > 0);
                    concSum += peak != null ? peak.Conc2.Value : avrg;
                }
                else
                {
                    foreach (var p in peaks)
                        p.Conc2.Value = avrg;

                    peaksSum += avrg;
                }
            }

            double sumConc = 0;
            bool isSumByGroups = DataPreparation.IsSumByGroups;

            // Calculate concentration for main and neighboring components
            foreach (var group in peakNames)
            {
                if (provider31371.IsMethaneByDifference && CombineBase.IsRefSynonim(data, Id, group.Key, provider31371.MainPeakName))
                    continue;

                var peaks = provider31371.AllPeaks.Where(p => p.Name == group.Key).ToArray();
                if (!peaks.Any())
                    continue;

                var peak = peaks.FirstOrDefault(p => !DataPreparation.IsAverageWithoutZero || p.Conc.Value > 0) ?? peaks.FirstOrDefault();
                if (peak == null)
                    continue;

                // Auto-identified peaks keep the value and delta they already carry; only the
                // other peaks are rescaled and given a new uncertainty.
                if (peak.Identification != PeakIdentification.Auto)
                {
                    if (!provider31371.IsMethaneByDifference)
                    {
                        // Rescales the manual peaks so they fill what the auto peaks leave of 100.
                        // With concSum 10 and peaksSum 80, a peak at 40 becomes 40 * 90 / 80 = 45,
                        // and the manual peaks then sum to 90.
                        peak.Conc2.Value = peak.Conc2.Value * (100 - concSum) / peaksSum;

                        // The group's other peaks receive the same value, so every peak of one
                        // name agrees.
                        foreach (var p in peaks)
                            p.Conc2.Value = peak.Conc2.Value;
                    }

                    // When both extras exist, the uncertainty is the Uk extra times Conc2 plus the
                    // Ub extra. When either is missing, it falls back to the Annex A calculation
                    // for this name over all peaks.
                    double ub = ModelExtension.GetExtraValue(peak.Extras, Uk, double.NaN);   // Uncertainty=Ub+Uk*Сm
                    double ubv = ModelExtension.GetExtraValue(peak.Extras, Ub, double.NaN);

                    double delta = !double.IsNaN(ub) && !double.IsNaN(ubv) ? ub * peak.Conc2.Value + ubv :
                        Gost31371_7_2020ex.CalcPeakUncertaintyByAppA(provider31371.AllPeaks, provider31371.AnalysedPeakIndividualParameters.IndividualParametersInGroups, isSumByGroups, group.Key);

                    foreach (var p in peaks)
                        p.Conc2.Delta = delta;
                }

                // By difference, the squared deltas of every other component, auto ones included,
                // are summed toward the main component's uncertainty. A NaN delta makes that sum
                // NaN.
                if (provider31371.IsMethaneByDifference)
                {
                    sumConc += Math.Pow(peak.Conc2.Delta, 2);
                }
            }

            // Example: concSum 2 and peaksSum 5 give 93, and deltas 0.03 and 0.04 give sqrt(0.0009
            // + 0.0016) = 0.05.
            double conc = 100 - concSum - peaksSum;  // Methane by difference
            double uncert = Math.Sqrt(sumConc);      // Methane by difference (NaN if AppA + Correction)    

            // Copy methane concentration result to blend
            foreach (var p in provider31371.AllPeaks.Where(p => provider31371.IsMethaneByDifference && CombineBase.IsRefSynonim(data, Id, p.Name, provider31371.MainPeakName)))
            {
                // The filter tests IsMethaneByDifference for each peak, so nothing is written when
                // it is off. When it is on, every synonym of the main peak name gets the same
                // value and delta.
                p.Conc2.Value = conc;
                p.Conc2.Delta = uncert;
            }

            // This label is appended to the methane row's method cell.
            var method = provider31371.IsMethaneByDifference ? Resources.CommonByDifferenсe : Resources.Gost31371ByGraduation;

            // Holds the group names found in the provider's unacceptable list, kept in group
            // order.
            var unacceptables = peakNames.Select(g => g.Key).Where(n => provider31371.PeaksUnacceptable.Contains(n)).ToList();
            var outOfTable = new List<string>();
            var measuredOutOfRange = new List<string>();
            var calibrationLevels = new List<string>();
            var synonims = new List<string>();
            var calcUncertByAppA = new List<string>();
            var withoutCalibration = new List<string>();

            // True when the out-of-range uncertainty setting equals the Annex A enum name. It
            // decides whether names handled by Annex A still raise the uncertainty error.
            bool uncertOutOfRange = Gost31371_7_2020ex.UncertOutOfRange == Gost31371UncertOutOfRange.AnnexA.ToString();
            bool isMethodB = CombineBase.GetValue(settings.Calculations, _calcName, AnalysisMethod, Gost31371AnalysisMethod.Auto) == Gost31371AnalysisMethod.MethodB;
            var chromatogram = data.Package.Chromatogram;
            // Under method B the C6 summary rows are never built, whatever IsNeedC6Group returns.
            bool isNeedC6Group = !isMethodB && IsNeedC6Group(settings, provider31371.AllPeaks);
            double concC6AndHigher = 0.0;
            double delta2C6AndHigher = 0.0;
            double maxConcOutOfRange = 0;

            // A row is emitted for every name group, including the main component taken by
            // difference. The first peak with that name stands for the group.
            foreach (var group in peakNames)
            {
                var peak = provider31371.AllPeaks.FirstOrDefault(p => p.Name == group.Key);
                if (peak == null)
                    continue;

                if (CombineHelper.IsExtraExist(peak.Extras, "Gost31371_7_2020ControlledWithoutCalibration"))
                    withoutCalibration.Add(group.Key);

                Gost31371Method method31371 = ModelExtension.GetExtraValue(peak.Extras, "Gost31371_7_2020Method", Gost31371Method.A);
                // Only method V components are checked for calibration levels and for the working
                // range from calibrationsMethodV.
                bool lookAtTable = method31371 == Gost31371Method.V;

                if (lookAtTable && provider31371.AllCalibratedPeaks.Any(p => p.Name == group.Key && CombineHelper.IsExtraExist(p.Extras, "Gost31371_7_2020CalibrationLevels")))
                    calibrationLevels.Add(group.Key);

                if (lookAtTable)
                {
                    if (!IsConcInWorkingRange(data, peak.Conc2.Value, group.Key, calibrationsMethodV))
                        measuredOutOfRange.Add(group.Key);
                }

                if (CombineHelper.IsExtraExist(peak.Extras, "Gost31371_7_2020InRangeMethodA"))
                    synonims.Add(group.Key);

                var uncertRounded = new DeltaValueRounded(peak.Conc2.Value, peak.Conc2.Delta);

                bool outOfTable1   = CombineHelper.IsExtraExist(peak.Extras, "Gost31371_7_2020OutOfTable1");
                bool concOutOfRange   = CombineHelper.IsExtraExist(peak.Extras, "Gost31371_7_2020ConcOutOfRange");
                string uncertOutOfRangeStr = ModelExtension.GetExtraValue(peak.Extras, "Gost31371_7_2020RangeInfo", "");
                bool uncertOutOfRangeB = !string.IsNullOrEmpty(uncertOutOfRangeStr);

                // Any of the three range flags blanks the shown uncertainty and lists the name for
                // the uncertainty-impossible message; the value itself still appears.
                if (uncertOutOfRangeB || concOutOfRange || outOfTable1)
                {
                    outOfTable.Add(group.Key);
                    uncertRounded.Delta = double.NaN;
                    uncertRounded.DeltaSource = double.NaN;
                    uncertRounded.DeltaString = "";
                }

                // In Annex A mode, a range-info text without the AnalysesLess5 extra marks the
                // name as handled by Annex A. Such a name on its own does not raise
                // MsgUncertNotCalc below.
                if (uncertOutOfRange && uncertOutOfRangeB && !CombineHelper.IsExtraExist(peak.Extras, "Gost31371_7_2020AnalysesLess5"))
                {
                    // For correction method
                    if (!calcUncertByAppA.Contains(group.Key))
                        calcUncertByAppA.Add(group.Key);
                }

                if (unacceptables.Contains(group.Key))
                {
                    uncertRounded.Delta = double.NaN;
                    uncertRounded.DeltaSource = double.NaN;
                    uncertRounded.DeltaString = "";
                }

                // Concentrations and squared deltas of components with six or more carbon atoms
                // are summed. NaN deltas count as zero, so the combined uncertainty covers only
                // the known ones.
                if (isNeedC6Group
                    && peak.ChemFormula.AtomCount("C") >= 6
                    && !double.IsNaN(peak.Conc2.Value)
                   )
                {
                    concC6AndHigher += peak.Conc2.Value;
                    delta2C6AndHigher += !double.IsNaN(peak.Conc2.Delta) ? Math.Pow(peak.Conc2.Delta, 2) : 0;
                }


                Cell valueCell, uncertCell;

                // A range-info text takes the place of the number. The HTML entities for < and >
                // are unescaped and dots become commas for display, while ValueString keeps the
                // raw text; the uncertainty cell stays empty.
                if (uncertOutOfRangeB)
                {
                    valueCell = new Cell(uncertOutOfRangeStr.Replace("&lt;", "<").Replace("&gt;", ">").Replace('.', ','), CellStyle.Italic, "R") {ValueString = uncertOutOfRangeStr};
                    uncertCell = new Cell("", "R");
                }
                else if (string.IsNullOrEmpty(uncertRounded.DeltaString))
                {
                    // Without an uncertainty string, the value is shown unrounded when IsNotRound
                    // is set and rounded otherwise.
                    valueCell = ReportExt.IsNotRound ? new Cell(uncertRounded.ValueSource, "R") : new Cell(uncertRounded, true);
                    uncertCell = new Cell("", "R");
                }
                else
                {
                    valueCell = new Cell(uncertRounded, true);
                    uncertCell = new Cell(uncertRounded, false); // RESULT
                }

                bool isMethane = CombineBase.IsRefSynonim(data, Id, peak.Name, provider31371.MethaneName);
                if (provider31371.IsMethaneByDifference && !isMethane)
                {
                    // For the by-difference check, the largest positive value among the other
                    // components is kept, rounded or not to match the display. Non-positive values
                    // count as 0.
                    double valueMax = uncertRounded.ValueSource > 0 ? (ReportExt.IsNotRound ? uncertRounded.ValueSource : uncertRounded.Value) : 0;
                    if (valueMax > maxConcOutOfRange)
                        maxConcOutOfRange = valueMax;
                }

                // The method uses the peak's own method extra when present, else A in auto
                // calculation mode and B otherwise. It is shown as the first character of the
                // resource text.
                Gost31371Method methodEnum = CombineHelper.IsExtraExist(peak.Extras, "Gost31371_7_2020Method")
                    ? ModelExtension.GetExtraValue(peak.Extras, "Gost31371_7_2020Method", Gost31371Method.A)
                    : provider31371.IsCalcMethodAuto ? Gost31371Method.A : Gost31371Method.B;
                string methodUsed = Resources.ResourceManager.GetString("Gost31371Method_" + methodEnum)?.Substring(0, 1);
                if (isMethane)
                    methodUsed = string.IsNullOrEmpty(methodUsed) ? method
                        : methodUsed + ", " + method;

                section.Table.Add(new Cells(new[] { new Cell(group.Key, "R"), valueCell, uncertCell, new Cell(methodUsed, "R") }));
                // The result receives Conc2 and its delta as computed, even when the shown
                // uncertainty was blanked above.
                AddPeakToResult(provider31371, peak, chromatogram, peak.Conc2.Value, peak.Conc2.Delta);
            }

            if (isNeedC6Group)
            {
                // The C6-and-higher row uses the sum and the root of the summed squares; for
                // example, deltas 0.006 and 0.008 give 0.01.
                provider31371.ConcUncertC6AndHigher = new DeltaValueRounded(concC6AndHigher, Math.Sqrt(delta2C6AndHigher));
                provider31371.ConcUncertC6 = CalcC6(data, provider31371);

                // Each number is first turned into text, unrounded or rounded according to
                // IsNotRound, and then parsed back into the cell value, while ValueString keeps
                // the text.
                string valueString = ReportExt.IsNotRound ? provider31371.ConcUncertC6AndHigher.ValueSource.ToString() : provider31371.ConcUncertC6AndHigher.ValueString;
                Cell valueCell = new Cell(double.Parse(valueString), CellStyle.BackColorGray, "R") { ValueString = valueString };
                string deltaString = ReportExt.IsNotRound ? provider31371.ConcUncertC6AndHigher.DeltaSource.ToString() : provider31371.ConcUncertC6AndHigher.DeltaString;
                Cell uncertCell = new Cell(double.Parse(deltaString), CellStyle.BackColorGray, "R") { ValueString = deltaString };
                section.Table.Add(new Cells(new[] {
                        new Cell(Resources.Gost31371С6AndHigher, CellStyle.BackColorGray, "R"),
                        valueCell,
                        uncertCell,
                        new Cell(Resources.ResourceManager.GetString("Gost31371Method_A")?.Substring(0, 1), CellStyle.BackColorGray, "R")
                    }));

                // The C6 row follows the same string-then-parse pattern and is labelled with
                // method B, while the row above is labelled with method A.
                string valueString2 = ReportExt.IsNotRound ? provider31371.ConcUncertC6.ValueSource.ToString() : provider31371.ConcUncertC6.ValueString;
                Cell valueCell2 = new Cell(double.Parse(valueString2), CellStyle.BackColorGray, "R") { ValueString = valueString2 };
                string deltaString2 = ReportExt.IsNotRound ? provider31371.ConcUncertC6.DeltaSource.ToString() : provider31371.ConcUncertC6.DeltaString;
                Cell uncertCell2 = new Cell(double.Parse(deltaString2), CellStyle.BackColorGray, "R") { ValueString = deltaString2 };
                section.Table.Add(new Cells(new[] {
                        new Cell(Resources.Gost31371С6, CellStyle.BackColorGray, "R"),
                        valueCell2,
                        uncertCell2,
                        new Cell(Resources.ResourceManager.GetString("Gost31371Method_B")?.Substring(0, 1), CellStyle.BackColorGray, "R")
                    }));
            }

            // A main component by difference that comes out smaller than some other component is
            // recorded as a note, not an error.
            if (provider31371.IsMethaneByDifference && conc < maxConcOutOfRange)
            {
                string text = string.Format(Resources.Gost31371MainConcentrationError, provider31371.MethaneName);
                section.Messages.AddCell(text, "R");
                CombineHelper.AddOrSet(_result.Notes, MsgMainConcentrationError, text, "");
            }

            // IsWarnExist may already be set on entry. Either way the unacceptable-peaks error is
            // recorded and the flag is forced on, which later blanks uncertainty cells.
            if (unacceptables.Count > 0 || provider31371.IsWarnExist)
            {
                string text = Resources.Gost31371PeaksUnacceptable;
                section.Messages.AddCell(text, "R");
                provider31371.IsWarnExist = true;
                CombineHelper.AddOrSet(_result.Errors, MsgExistUnacceptable, text, "");
            }

            // A sum-out-of-range extra on the data, keyed by the calculation name, raises the
            // normalization error, sets the warning and marks every concentration cell clickable.
            if (CombineHelper.IsExtraExist(data.Extras, _calcName + SumConcOutOfRange))
            {
                provider31371.IsWarnExist = true;
                string text = Resources.Gost31371NormalizationIncorrect;
                section.Messages.AddCell(text, "R");
                foreach (var row in section.Table)
                {
                    row[1].Style |= CellStyle.ClickOption;
                }
                CombineHelper.AddOrSet(_result.Errors, MsgIncorrectNormalization, text, "");
            }

            bool isUncertNotCalc = false;
            // The message is always shown. The error is skipped only in Annex A mode, when every
            // out-of-table name is in calcUncertByAppA.
            if (outOfTable.Count > 0)
            {
                isUncertNotCalc = true;
                string text = string.Format(Resources.Gost31371UncertCalcImpossible, string.Join(", ", outOfTable.Distinct()));
                section.Messages.AddCell(text, "R");

                // Assign this error only to special method (not for correction)
                if (!uncertOutOfRange || outOfTable.Count(p => !calcUncertByAppA.Contains(p)) > 0)
                    CombineHelper.AddOrSet(_result.Errors, MsgUncertNotCalc, text, "");
            }

            if (withoutCalibration.Count() > 0)
                section.Messages.AddCellStringWithList(Resources.Gost31371WithoutCalibration, withoutCalibration);

            // By difference, any warning or missing uncertainty leaves the main component's
            // uncertainty undefined, so the uncertainty cell of each row for a main-peak synonym
            // is blanked.
            if ((provider31371.IsWarnExist || isUncertNotCalc) && provider31371.IsMethaneByDifference)
            {
                string text = string.Format(Resources.Gost31371CH4UncertCalcImpossible, provider31371.MethaneName);
                section.Messages.AddCell(text, "R");

                foreach (var row in section.Table.Where(r => CombineBase.IsRefSynonim(data, Id, (string)r[0].Value, provider31371.MainPeakName)))
                {
                    row[2].Value = "";
                    row[2].ValueString = "";
                }

                // The error is recorded only for a warning or when MsgUncertNotCalc was actually
                // added, not when all out-of-table names were left to Annex A.
                if (provider31371.IsWarnExist || CombineHelper.IsExtraExist(_result.Errors, MsgUncertNotCalc))
                    CombineHelper.AddOrSet(_result.Errors, MsgMainPeakUncertNotCalc, text, "");
            }

            // Without by-difference, a warning blanks every uncertainty cell, the C6 rows
            // included. It then returns early, so the method-A, measured-range and
            // calibration-level messages are not added.
            if (provider31371.IsWarnExist && !provider31371.IsMethaneByDifference)
            {
                foreach (var row in section.Table)
                {
                    var cell = row[2];
                    cell.Value = double.NaN;
                    cell.ValueString = "";
                }

                return section;
            }

            // Lists the names whose InRangeMethodA extra made them use method A, each name once.
            if (synonims.Count > 0)
            {
                string text = string.Format(Resources.Gost31371CalcMethodAForce, string.Join(", ", synonims.Distinct()));
                section.Messages.AddCell(text, "R");
                CombineHelper.AddOrSet(_result.Notes, MsgCalcMethodAForce, text, "");
            }

            // Method V components whose concentration lies outside the working range of their
            // calibration are reported as an error.
            if (measuredOutOfRange.Count > 0)
            {
                string text = string.Format(Resources.Gost31371MeasuredConcOutOfRange, string.Join(", ", measuredOutOfRange.Distinct()));
                section.Messages.AddCell(text, "R");
                CombineHelper.AddOrSet(_result.Errors, MsgMeasuredConcOutOfRange, text, "");
            }

            // Method V components whose calibrated peaks carry the CalibrationLevels extra are
            // reported as an error about too few calibration levels.
            if (calibrationLevels.Count > 0)
            {
                string text = string.Format(Resources.Gost31371CalibrationLevels, string.Join(", ", calibrationLevels.Distinct()));
                section.Messages.AddCell(text, "R");
                CombineHelper.AddOrSet(_result.Errors, MsgNotEnoughCalibrationLevels, text, "");
            }

            return section;
        }
        #endregion
        #endregion
    }
}
