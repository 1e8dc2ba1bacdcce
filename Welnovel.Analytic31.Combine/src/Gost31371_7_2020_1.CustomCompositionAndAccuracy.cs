/*
 * Builds two report subsections for a gas composition analysis, plus a helper that computes a
 * lumped C6 value with its uncertainty. GasCompositionCustom turns each distinct peak name into a
 * row with concentration, uncertainty and method letter, and gathers peak names from flags stored
 * in peak extras into footnote messages. In a fixed-decimal format it recomputes the main peak so
 * the displayed values sum to 100. AccuracyControl compares measured against standard
 * concentrations for peaks that have a standard. IsNeedC6Group decides whether the composition
 * table gets C6 rows, and CalcC6 computes the C6 concentration from the hexane calibration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Chromatogram.Model;
using Welnovel.ReportHelper;
using Welnovel.Reference.Helpers;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public partial class Gost31371_7_2020_1
    {
        /// <summary>
        /// Returns null when there are no peaks. Returns only an error subsection when
        /// isMethodBAndC7Higher is true. Otherwise returns a header subsection followed by the
        /// table subsection, and the caller receives both in that order.
        /// </summary>
        private static IEnumerable<ReportSubSection> GasCompositionCustom(CombineData data, CombineSettings settings, Gost31371DataProvider provider31371, bool isMethodBAndC7Higher, List<Gost31371CalibrationMethodV> calibrationsMethodV)
        {
            if (provider31371.AllPeaks.Count < 1)
            {
                return null;
            }

            // In this case the table is not built, so none of the per-peak flags below are
            // collected or reported.
            if (isMethodBAndC7Higher)
            {
                return new[]
                {
                    new ReportSubSection
                    {
                        Id = "IndCompCustom",
                        Name = Properties.Resources.Gost31371CompositionInCustomFormatHeader,
                        Messages = new Cells(Properties.Resources.Gost31371E1IncorrectCompositionMethodB)
                    }
                };
            }

            // The header carries the "for information" warning only when _result already holds
            // errors; otherwise its message list is empty.
            var subSectionMessage = new ReportSubSection
            {
                Id = "IndCompCustom",
                Name = Properties.Resources.Gost31371CompositionInCustomFormatHeader,
                Messages = _result.Errors.Any() ? new Cells(new Cell(Properties.Resources.Gost31371ResultForInformation, CellStyle.Failed)) : new Cells()
            };

            // Only four header columns are added below, and each row below has exactly four cells.
            var subSection1 = new ReportSubSection
            {
                Id = "IndCompCustom",
                Style = TableStyle.NoBorders,
                Messages = new Cells(),
                Table = new ReportTable(),
                Widths = new List<int> { 00, 00, 00, 055, 055, 00, 140 }
            };
            subSection1.AddKeyAndSimpleHeader("Component", Properties.Resources.CommonComponent);
            subSection1.AddKeyAndSimpleHeader("Conc", Properties.Resources.Gost31371Conc);
            subSection1.AddKeyAndSimpleHeader("Uncert", Properties.Resources.Gost31371UncertaintyMolExt);
            subSection1.AddKeyAndSimpleHeader("Method", Properties.Resources.Gost31371Method);

            // The C6 rows are added only when the configured analysis method is not MethodB, with
            // MethodAOrV used when the setting is absent, and IsNeedC6Group also agrees.
            var isNeedC6Group = CombineBase.GetValue(settings.Calculations, _calcName, AnalysisMethod, Gost31371Amend1AnalysisMethod.MethodAOrV) != Gost31371Amend1AnalysisMethod.MethodB && IsNeedC6Group(settings, provider31371.AllPeaks);

            // Each list gathers peak names for one footnote. A name is added at most once per
            // list, because the loop below visits each distinct name only once.
            var analysesLess5Peaks = new List<string>();
            var outOfRangeOfIntermediate2Peaks = new List<string>();
            var outOfRangePeaks = new List<string>();
            var ConcUncertMethodAForce = new List<string>();
            var outOfTable1Peaks = new List<string>();
            var concInWorkingRangeFalsePeaks = new List<string>();
            var controlledWithoutCalibrationPeaks = new List<string>();

            // Gost31371 is the default format. Any other value selects fixed decimals and marks
            // the result as shown for information.
            var gost31371CompositionInCustomFormat = CombineBase.GetValue(settings.Calculations, _calcName, Gost31371CompositionInCustomFormatKey, Gost31371CompositionInCustomFormat.Gost31371);
            var isViewResultForInformation = gost31371CompositionInCustomFormat != Gost31371CompositionInCustomFormat.Gost31371;
            // The main peak is the first peak whose Conc equals the largest Conc. Conc is used
            // here, while Conc2 is what gets displayed. If no peak matches, the name falls back to
            // an empty string.
            var mainPeakConc = provider31371.AllPeaks.Max(p => p.Conc.Value);
            var mainPeakName = provider31371.AllPeaks.FirstOrDefault(p => p.Conc.Value.IsEqual(mainPeakConc))?.Name ?? "";

            var methaneText = provider31371.IsMethaneByDifference ? Properties.Resources.CommonByDifferenсe : Properties.Resources.Gost31371ByGraduation;

            double totalConc = 0;

            // Duplicate peaks with the same name share one row; only the first peak of each group
            // supplies values and flags.
            foreach (var group in provider31371.AllPeaks.GroupBy(p => p.Name))
            {
                var p1 = group.FirstOrDefault();
                if (p1 == null)
                {
                    continue;
                }

                // True only for the main peak's name or its reference synonyms. That row is left
                // out of totalConc so it can be recomputed as the remainder later.
                var isUnormed = CombineBase.IsRefSynonim(data, Id, mainPeakName, group.Key);
                var concStr = new DeltaValueRounded(p1.Conc2.Value, p1.Conc2.Delta);

                // Range and analysis-count flags are reported only for peaks that are not in the
                // provider's below-Table-1 list; that case gets a single general message instead.
                if (!provider31371.PeaksLessRangeOfTable1.Contains(group.Key))
                {
                    if (p1.Extras.GetExtraValue("Gost31371_7_2020_1ConcOutOfRange", false))
                    {
                        outOfRangePeaks.Add(group.Key);
                    }

                    if (p1.Extras.GetExtraValue("Gost31371_7_2020_1ConcOutOfRange2", false))
                    {
                        outOfRangeOfIntermediate2Peaks.Add(group.Key);
                    }

                    if (CombineHelper.IsExtraExist(p1.Extras, "Gost31371_7_2020_1AnalysesLess5"))
                    {
                        analysesLess5Peaks.Add(group.Key);
                    }
                }

                // An Unnormed peak that is not the main peak is kept out of the out-of-Table-1
                // footnote, even when the flag is set.
                var isOutOfTable1AndUnorm = p1.Identification == PeakIdentification.Unnormed && !isUnormed;

                if (CombineHelper.IsExtraExist(p1.Extras, "Gost31371_7_2020_1OutOfTable1") && !isOutOfTable1AndUnorm)
                {
                    outOfTable1Peaks.Add(group.Key);
                }

                if (CombineHelper.IsExtraExist(p1.Extras, "Gost31371_7_2020_1ControlledWithoutCalibration"))
                {
                    controlledWithoutCalibrationPeaks.Add(group.Key);
                }

                // A method stored in the peak's extras wins. Otherwise the method is A when the
                // provider calculates the method automatically, and B when it does not.
                var method = CombineHelper.IsExtraExist(p1.Extras, "Gost31371_7_2020_1Method") ? p1.Extras.GetExtraValue<Gost31371Method>("Gost31371_7_2020_1Method", Gost31371Method.A) : (provider31371.IsCalcMethodAuto ? Gost31371Method.A : Gost31371Method.B);
                // Only the first character of the localized method name is shown. The result is
                // null when the resource is missing.
                var methodString = Properties.Resources.ResourceManager.GetString($"Gost31371Method_{method}")?.Substring(0, 1);
                // For the methane peak, the methane source text is appended after the letter, or
                // used alone when there is no letter. Only other peaks get the "*" marker for
                // forced method-A uncertainty.
                if (CombineBase.IsRefSynonim(data, Id, p1.Name, provider31371.MethaneName))
                {
                    methodString = string.IsNullOrEmpty(methodString) ? methaneText : $"{methodString}, {methaneText}";
                }
                else if (provider31371.PeaksUncertMethodAForce.Contains(group.Key))
                {
                    methodString += "*";
                }

                // Only method V peaks are checked against calibration levels and the method V
                // working range.
                if (method == Gost31371Method.V)
                {
                    if (provider31371.AllCalibratedPeaks.Any(p => p.Name == group.Key && CombineHelper.IsExtraExist(p.Extras, "Gost31371_7_2020_1CalibrationLevels")))
                    {
                        ConcUncertMethodAForce.Add(group.Key);
                    }

                    if (!IsConcInWorkingRange(data, p1.Conc2.Value, group.Key, calibrationsMethodV))
                    {
                        concInWorkingRangeFalsePeaks.Add(group.Key);
                    }
                }

                string concString = "";
                string deltaString = "";

                // In the fixed-decimal formats, the rounded text itself is parsed back into
                // totalConc, so the later remainder matches what is displayed. For example, rows
                // of 3.210 and 1.005 in F3 give a total of 4.215.
                switch (gost31371CompositionInCustomFormat)
                {
                    case Gost31371CompositionInCustomFormat.F3:
                        concString = p1.Conc2.Value.Round("F3");
                        deltaString = p1.Conc2.Delta.Round("F3");
                        if (!isUnormed)
                        {
                            totalConc += CombineBase.ToDoubleSafe(concString);
                        }
                        break;
                    case Gost31371CompositionInCustomFormat.F4:
                        concString = p1.Conc2.Value.Round("F4");
                        deltaString = p1.Conc2.Delta.Round("F4");
                        if (!isUnormed)
                        {
                            totalConc += CombineBase.ToDoubleSafe(concString);
                        }
                        break;
                    case Gost31371CompositionInCustomFormat.F5:
                        concString = p1.Conc2.Value.Round("F5");
                        deltaString = p1.Conc2.Delta.Round("F5");
                        if (!isUnormed)
                        {
                            totalConc += CombineBase.ToDoubleSafe(concString);
                        }
                        break;
                    // In this format totalConc is not accumulated, so the main-peak recalculation
                    // below never runs for it.
                    case Gost31371CompositionInCustomFormat.Gost31371:
                        concString = ReportExt.IsNotRound ? concStr.ValueSource.ToString() : concStr.ValueString;
                        deltaString = ReportExt.IsNotRound ? concStr.DeltaSource.ToString() : concStr.DeltaString;
                        break;
                }

                // Each cell keeps both a parsed number and the exact text, so the rounded text is
                // what appears in the report.
                var concCell = new Cell(double.Parse(concString), CellStyle.Sub, "R") { ValueString = concString };
                var deltaCell = new Cell(double.Parse(deltaString), CellStyle.Sub, "R") { ValueString = deltaString };
                subSection1.Table.Add
                (
                    new Cells
                    {
                        new Cell(group.Key, "R"),
                        concCell,
                        deltaCell,
                        new Cell(methodString, "R")
                    }
                );

            }

            // Two extra rows are added, both styled as Failed. The C6-and-higher row takes the
            // provider's value with the method A letter, and the C6 row takes its value with the
            // method B letter.
            if (isNeedC6Group)
            {
                string concStringC6A = ReportExt.IsNotRound ? provider31371.ConcUncertC6AndHigher.ValueSource.ToString() : provider31371.ConcUncertC6AndHigher.ValueString;
                var concCellC6A = new Cell(double.Parse(concStringC6A), CellStyle.Failed, "R") { ValueString = concStringC6A };
                string deltaStringC6A = ReportExt.IsNotRound ? provider31371.ConcUncertC6AndHigher.DeltaSource.ToString() : provider31371.ConcUncertC6AndHigher.DeltaString;
                var deltaCellC6A = new Cell(double.Parse(deltaStringC6A), CellStyle.Failed, "R") { ValueString = deltaStringC6A };

                subSection1.Table.Add
                (
                new Cells
                {
                    new Cell(Properties.Resources.Gost31371С6AndHigher, CellStyle.Failed, "R"),
                    concCellC6A,
                    deltaCellC6A,
                    new Cell(Properties.Resources.ResourceManager.GetString("Gost31371Method_A")?.Substring(0, 1), CellStyle.Failed, "R")
                }
                );

                string concStringC6B = ReportExt.IsNotRound ? provider31371.ConcUncertC6.ValueSource.ToString() : provider31371.ConcUncertC6.ValueString;
                var concCellC6B = new Cell(double.Parse(concStringC6B), CellStyle.Failed, "R") { ValueString = concStringC6B };
                string deltaStringC6B = ReportExt.IsNotRound ? provider31371.ConcUncertC6.DeltaSource.ToString() : provider31371.ConcUncertC6.DeltaString;
                var deltaCellC6B = new Cell(double.Parse(deltaStringC6B), CellStyle.Failed, "R") { ValueString = deltaStringC6B };
                subSection1.Table.Add
                (
                    new Cells
                    {
                        new Cell(Properties.Resources.Gost31371С6, CellStyle.Failed, "R"),
                        concCellC6B,
                        deltaCellC6B,
                        new Cell(Properties.Resources.ResourceManager.GetString("Gost31371Method_B")?.Substring(0, 1), CellStyle.Failed, "R")
                    }
                );
            }

            // Rewrites only the main peak's concentration as 100 minus the sum of all other
            // displayed rows, rounded with the format name as the format string. For example, with
            // F3 and other rows summing to 4.215, it becomes 95.785. Its uncertainty cell is left
            // unchanged.
            if (isViewResultForInformation && !ReportExt.IsNotRound)
            {
                // The C6 group rows are not in totalConc, so they do not reduce this remainder.
                var primaryComp = 100.0 - totalConc;

                foreach (var row in subSection1.Table)
                {
                    // The component cell is read as a string; any row whose name is not a synonym
                    // of the main peak is skipped.
                    var name = ((Cells)row)[0].Value as string;
                    if (!CombineBase.IsRefSynonim(data, Id, mainPeakName, name))
                    {
                        continue;
                    }

                    var accuracy = gost31371CompositionInCustomFormat.ToString();
                    var compValue = primaryComp.Round(accuracy);

                    ((Cells)row)[1].Value = double.Parse(compValue);
                    ((Cells)row)[1].ValueString = compValue;
                }
            }

            // Footnotes are appended in a fixed order, and each appears only when its list or
            // provider set is non-empty.
            if (controlledWithoutCalibrationPeaks.Count() > 0)
            {
                subSection1.Messages.AddCellStringWithList(Properties.Resources.Gost31371WithoutCalibration, controlledWithoutCalibrationPeaks);
            }

            if (provider31371.PeaksUncertMethodAForce.Count > 0)
            {
                subSection1.Messages.AddCell(Properties.Resources.Gost31371E1CalcUncertMethodAForce);
            }
            if (provider31371.PeaksLessRangeOfTable1.Count > 0)
            {
                subSection1.Messages.AddCell(Properties.Resources.Gost31371E1ConcOutOfRangeToZero);
            }
            if (outOfRangeOfIntermediate2Peaks.Count > 0)
            {
                subSection1.Messages.AddCellStringWithList(Properties.Resources.Gost31371E1ConcOutOfRange2, outOfRangeOfIntermediate2Peaks);
            }

            if (outOfRangePeaks.Count > 0)
            {
                subSection1.Messages.AddCellStringWithList(Properties.Resources.Gost31371E1ConcOutOfRange, outOfRangePeaks);
            }

            if (outOfTable1Peaks.Count > 0)
            {
                subSection1.Messages.AddCellStringWithList(Properties.Resources.Gost31371E1UncontrolUncert, outOfTable1Peaks);
            }

            if (analysesLess5Peaks.Count > 0)
            {
                subSection1.Messages.AddCellStringWithList(Properties.Resources.Gost31371E1AnalysesLess5, analysesLess5Peaks);
            }

            if (concInWorkingRangeFalsePeaks.Count > 0)
            {
                subSection1.Messages.AddCellStringWithList(Properties.Resources.Gost31371E1MeasuredConcOutOfRange, concInWorkingRangeFalsePeaks);
            }

            if (ConcUncertMethodAForce.Count > 0)
            {
                subSection1.Messages.AddCellStringWithList(Properties.Resources.Gost31371E1CalibrationLevelsLess2ForSubRanges, ConcUncertMethodAForce);
            }

            return new[] { subSectionMessage, subSection1 };
        }

        /// <summary>
        /// Builds the accuracy-control table, or returns null when no peak qualifies. It shares the
        /// working-range check with GasCompositionCustom.
        /// </summary>
        private static ReportSubSection AccuracyControl(CombineData data, Gost31371DataProvider provider31371, List<Gost31371CalibrationMethodV> calibrationsMethodV)
        {
            // Only peaks that have a positive standard concentration, are not Unnormed, and have
            // no fake-standard marker take part.
            var peaks = provider31371.AllPeaks.Where(p => p.ConcStandard.Value > 0 && p.Identification != PeakIdentification.Unnormed && !CombineHelper.IsExtraExist(p.Extras, "CommonFakeConcStandard")).ToArray();
            if (peaks.Length < 1)
            {
                return null;
            }

            var subSection1 = new ReportSubSection
            {
                Id = "CtrlAcc",
                Name = Properties.Resources.Gost31371AccuracyControl,
                Style = TableStyle.NoBorders,
                Messages = new Cells(),
                Table = new ReportTable(),
                Widths = new List<int> { 00, 00, 00, 00, 00, 140 }
            };
            subSection1.AddKeyAndSimpleHeader("Component", Properties.Resources.CommonComponent);
            subSection1.AddKeyAndSimpleHeader("MeasuredMolarPercent", Properties.Resources.Gost31371MeasuredMolarPercent);
            subSection1.AddKeyAndSimpleHeader("StandardMolarPercent", Properties.Resources.Gost31371StandardMolarPercent);
            subSection1.AddKeyAndSimpleHeader("RangeMol", Properties.Resources.Gost57975RangeMol);
            subSection1.AddKeyAndSimpleHeader("RangeMolNorm", Properties.Resources.Gost57975RangeMolNorm);
            subSection1.AddKeyAndSimpleHeader("Acceptability", Properties.Resources.CommonAcceptability);
            // These flags only decide whether their footnotes are added after the loop.
            var isLess001 = false;
            var normalizationNotCalc = false;
            var concInWorkingRangeFalsePeaks = new List<string>();

            foreach (var group in peaks.GroupBy(p => p.Name))
            {
                // A name whose first peak has no measured value gets no row at all.
                var p = group.FirstOrDefault();
                if (p == null || double.IsNaN(p.Conc2.Value))
                {
                    continue;
                }

                var conc = p.Conc2.Value;
                if (!IsConcInWorkingRange(data, conc, group.Key, calibrationsMethodV))
                {
                    concInWorkingRangeFalsePeaks.Add(group.Key);
                }
                var concStd = p.ConcStandard.Value;
                var concDeviation = p.Conc2.Delta;
                var concStr = new DeltaValueRounded(conc, concDeviation);
                // The difference uses the rounded measured value. For example, 2.50 against a
                // standard of 2.45 gives 0.05, which is acceptable when the rounded delta is 0.06,
                // because the condition is difference ≤ delta.
                var absolutDiffValue = Math.Abs(concStr.Value - concStd);
                var absolutDiffValueAccuracy = CombineHelper.GetAcceptability(absolutDiffValue, ConditionType.FirstLessOrEqual, concStr.Delta, "G2");
                // At or below 0.01 mol% the check is not normed: the delta is cleared and the
                // acceptability text is replaced.
                if (concStr.Value <= 0.01)
                {
                    isLess001 = true;
                    concStr.Delta = double.NaN;
                    absolutDiffValueAccuracy = Properties.Resources.CommonUnnormed;
                }
                // This runs after the low-concentration check, so for an out-of-Table-1 peak the
                // "*" variant overrides the earlier text.
                if (CombineHelper.IsExtraExist(p.Extras, "Gost31371_7_2020_1OutOfTable1"))
                {
                    normalizationNotCalc = true;
                    concStr.Delta = double.NaN;
                    absolutDiffValueAccuracy = Properties.Resources.CommonUnnormed + "*";
                }
                // The standard value is shown with its own rounding derived from its certified
                // uncertainty.
                var concStrStd = new Gost31371GSOValueRounded(concStd, p.ConcStandard.Delta);
                var concStdCell = new Cell(concStd, "R") { ValueString = concStrStd.ConcString };

                subSection1.Table.Add
                (
                    new Cells
                    {
                        new Cell(group.Key, "R"),
                        new Cell(concStr, isNeedDelta: true),
                        concStdCell,
                        new Cell(absolutDiffValue, "G2"),
                        double.IsNaN(concStr.Delta) ? new Cell("", "R") : new Cell(concStr, isNeedDelta: false),
                        new Cell(absolutDiffValueAccuracy, "R")
                    }
                );
            }

            // The low-concentration note follows the out-of-Table-1 note, and the working-range
            // list comes last.
            if (normalizationNotCalc)
            {
                subSection1.Messages.AddCell(Properties.Resources.Gost31371E1NameOutOfTable1RangeNormNotCalc);
            }

            if (isLess001)
            {
                subSection1.Messages.AddCell(Properties.Resources.Gost31371E1NotExecureAccuracyControl);
            }

            if (concInWorkingRangeFalsePeaks.Count > 0)
            {
                subSection1.Messages.AddCellStringWithList(Properties.Resources.Gost31371E1MeasuredConcOutOfRange, concInWorkingRangeFalsePeaks);
            }

            return subSection1;
        }

        /// <summary>
        /// Returns false when the setting is off. When it is on, the result is true if there is no
        /// "C6+" peak, true if "C6+" coexists with another peak of at least six carbons, and false
        /// if "C6+" has no such companion.
        /// </summary>
        private static bool IsNeedC6Group(CombineSettings settings, List<PeakWrapper> allPeaks)
        {
            bool isNeedC6Group = CombineBase.GetValue(settings.Calculations, _calcName, Gost31371C6Group, false);
            if (isNeedC6Group)
            {
                // A peak counts as "C6+" only by its exact name.
                bool isC6Exist = allPeaks.FirstOrDefault(p => p.Name == "C6+") != null;
                bool isC6CompExist = allPeaks.Any(p => p.Name != "C6+" && p.ChemFormula.AtomCount("C") >= 6);

                if (isC6Exist)
                {
                    if (!isC6CompExist)
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
            // This is reached either with the setting off (false) or with "C6+" plus an individual
            // C6+ compound (true).
            return isNeedC6Group;
        }

        /// <summary>
        /// The result is the hexane-based C6 value with a method B uncertainty. The uncertainty is
        /// NaN when there is no calibrated hexane peak or the value itself is NaN.
        /// </summary>
        private static DeltaValueRounded CalcC6(CombineData data, Gost31371DataProvider provider31371)
        {
            // The hexane peak is the first calibrated peak that is a synonym of the reference name
            // "гексан". Without one, the factor falls back to 0.
            var hexanePeak = provider31371.AllCalibratedPeaks.FirstOrDefault(p => CombineBase.IsRefSynonim(data, Id, p.Name, "гексан"));
            var calibrationFactor2 = hexanePeak?.Extras.GetExtraValue("Gost31371_7_2020_1CalibrationFactor2", 0d) ?? 0;
            var calcValue = CalcC6SumAverage(provider31371.AllPeaks, calibrationFactor2);

            // When methane is measured rather than taken by difference, the value is rescaled.
            // Peaks with fewer than six carbons and the C6 value are summed into two totals,
            // Unnormed and normed. The result is then value × (100 − Unnormed sum) / normed sum.
            if (!provider31371.IsMethaneByDifference && !double.IsNaN(calcValue))
            {
                double totalPeakOfCExclOther = 0;
                double totalPeakOfCFormulaExclOther = 0;
                // Each name counts once, using its first peak that has a measured value; names
                // whose peaks are all NaN are skipped.
                foreach (var group in provider31371.AllPeaks.GroupBy(p => p.Name))
                {
                    var p = group.FirstOrDefault(p1 => !double.IsNaN(p1.Conc2.Value));
                    if (p == null)
                    {
                        continue;
                    }

                    // For hexane, the computed C6 value is counted instead of its own measured
                    // concentration.
                    if (CombineBase.IsRefSynonim(data, Id, p.Name, "гексан"))
                    {
                        totalPeakOfCExclOther += calcValue;
                    }
                    else
                    {
                        // Peaks with six or more carbons, other than hexane, are left out of both
                        // totals.
                        if (p.ChemFormula.AtomCount("C") < 6)
                        {
                            if (p.Identification == PeakIdentification.Unnormed)
                            {
                                totalPeakOfCFormulaExclOther += p.Conc2.Value;
                            }
                            else
                            {
                                totalPeakOfCExclOther += p.Conc2.Value;
                            }
                        }
                    }
                }

                // For example, a C6 value of 0.2, an Unnormed sum of 1.0 and a normed sum of 99.5
                // give 0.2 × 99 / 99.5 ≈ 0.199.
                calcValue = calcValue * (100 - totalPeakOfCFormulaExclOther) / totalPeakOfCExclOther;
            }

            var concUncert = double.NaN;
            // The uncertainty is linear in the value, Uk × value + Ub, using the method B entry
            // named "C6+". For example, Uk 0.1 and Ub 0.01 with a value of 0.2 give 0.03. It is
            // NaN when no such entry exists.
            if (hexanePeak != null && !double.IsNaN(calcValue))
            {
                var concUncert1 = Gost31371_7_2020_1ex.UncertaintyMethodB.FirstOrDefault(u => "C6+" == u.Name);
                concUncert = concUncert1 != null ? concUncert1.Uk * calcValue + concUncert1.Ub : double.NaN;
            }

            return new DeltaValueRounded(calcValue, concUncert);
        }
    }
}
