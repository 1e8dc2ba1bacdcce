/*
 * Builds report subsections for the Gost31371_7_2020 calculation from the peaks held by a
 * Gost31371DataProvider. GasCompositionCustom groups the peaks by name and writes one row per name
 * with concentration, uncertainty and method letter. While doing so it gathers names that carry
 * certain extras into lists, which become footnote messages; it may also append C6 group rows and
 * reset the main peak's value to 100 minus the sum of the other displayed values. AccuracyControl
 * compares each peak's measured Conc2 value with its ConcStandard value and rates the absolute
 * difference against the rounded uncertainty, while IsNeedC6Group decides whether the C6 group
 * rows appear. All three read the shared static members _calcName and Id, and the output methods
 * consult ReportExt.IsNotRound to choose raw or rounded strings.
 */
using C = Welnovel.Analytic31.Combine.Properties.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Reference.Helpers;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
	public partial class Gost31371_7_2020
	{
        /// <summary>
        /// Returns null when there are no peaks and a single message-only section when
        /// isMethodBAndC7Higher is set. Otherwise it returns a header section followed by the
        /// composition table; both use the Id "IndCompCustom".
        /// </summary>
        private static IEnumerable<ReportSubSection> GasCompositionCustom(CombineData data, CombineSettings settings,
            Gost31371DataProvider provider31371, bool isMethodBAndC7Higher, List<Gost31371CalibrationMethodV> calibrationsMethodV)
        {
            // An empty peak list yields null rather than an empty sequence. This guard also keeps
            // the Max call below from running on an empty list.
            if (provider31371.AllPeaks.Count < 1)
            {
                return null;
            }
            // In this case no composition table is built at all; only the resource message is
            // reported under the same header.
            if (isMethodBAndC7Higher)
            {
                return new []
                {
                    new ReportSubSection
                    {
                        Id = "IndCompCustom",
                        Name = C.Gost31371CompositionInCustomFormatHeader,
                        Messages = new Cells(C.Gost31371IncorrectCompositionMethodB)
                    }
                };
            }
            
            // The header carries a bold "for information" note only when _result already holds
            // errors; otherwise its message list is empty.
            var header = new ReportSubSection
            {
                Id = "IndCompCustom",
                Name = C.Gost31371CompositionInCustomFormatHeader,
                Messages = _result.Errors.Any()
                    ? new Cells(new Cell(C.Gost31371ResultForInformation, CellStyle.BoldLeftStyle, "R"))
                    : new Cells()
            };
            var table = new ReportSubSection
            {
                Id = "IndCompCustom",
                Style = TableStyle.ListStyle,
                Messages = new Cells(),
                Table = new ReportTable(),
                Widths = new List<int> { 0, 0, 0, 55, 55, 0, 140 }
            };
            // The column keys are added in the same order as the cells of each row added below:
            // name, value, uncertainty, method letter.
            table.AddKeyAndSimpleHeader("Component", C.CommonComponent);
            table.AddKeyAndSimpleHeader("Conc", C.Gost31371Conc);
            table.AddKeyAndSimpleHeader("Uncert", C.Gost31371UncertaintyMolExt);
            table.AddKeyAndSimpleHeader("Method", C.Gost31371Method);
            
            // The C6 rows need the analysis method setting, which defaults to Auto, to differ from
            // MethodB. Because && short-circuits, IsNeedC6Group is not called when MethodB is
            // selected.
            var isShowC6Group = Gost31371AnalysisMethod.MethodB != CombineBase.GetValue(settings.Calculations, _calcName,
                AnalysisMethod, Gost31371AnalysisMethod.Auto) && IsNeedC6Group(settings, provider31371.AllPeaks);

            // Each of these lists gathers component names during the loop, and after the loop each
            // non-empty list becomes one footnote message naming those components.
            var notExecuted = new List<string>();
            var concOutOfRange2 = new List<string>();
            var concOutOfRange = new List<string>();
            var unControlledUncert = new List<string>();
            var ifMethaneCountControlUncert = new List<string>();
            var methodAForced = new List<string>();
            var concOutCalcRange = new List<string>();
            var concErrorCom = new List<string>();
            var notControlled = new List<string>();
            // Starts with the distinct peak names found in PeaksUnacceptable; names flagged
            // AnalysesLess5 are appended in the loop.
            var concUnacceptable = provider31371.AllPeaks.GroupBy(p => p.Name)
                .Select(g => g.Key).Where(n => provider31371.PeaksUnacceptable.Contains(n)).ToList();

            var customFormat = CombineBase.GetValue(settings.Calculations, _calcName,
                Gost31371CompositionInCustomFormatKey, Gost31371CompositionInCustomFormat.Gost31371);
            // F3, F4 and F5 use fixed decimals, and only these formats trigger the rebalancing of
            // the main peak after the loop.
            var has3Digits = customFormat != Gost31371CompositionInCustomFormat.Gost31371;
            
            // The main peak is picked by the largest Conc value, not Conc2. If IsEqual matches no
            // peak, the name falls back to an empty string.
            var mainPeakConc = provider31371.AllPeaks.Max(p => p.Conc.Value);
            var mainPeakName = provider31371.AllPeaks.FirstOrDefault(p => p.Conc.Value.IsEqual(mainPeakConc))?.Name ?? "";
            var refByDifferense = provider31371.IsMethaneByDifference
                ? C.CommonByDifferenсe
                : C.Gost31371ByGraduation;
            
            // Only the F3/F4/F5 branches add to this sum, and only for components that are not the
            // main peak. They add the rounded strings parsed back to numbers, so the rebalanced
            // main value agrees with what is displayed.
            var sum = 0.0;

            // Grouping by name gives one row per distinct component; when a name occurs more than
            // once, only the first peak with that name is used.
            foreach (var group in provider31371.AllPeaks.GroupBy(p => p.Name))
            {
                var peak = provider31371.AllPeaks.FirstOrDefault(p => p.Name == group.Key);
                if (peak == null)
                {
                    continue;
                }

                // Marks whether this name counts as the main peak, according to
                // CombineBase.IsRefSynonim. Such a row is left out of the sum and later receives
                // the rebalanced value.
                var isRef = CombineBase.IsRefSynonim(data, Id, mainPeakName, group.Key);

                // These rounded strings are used only by the Gost31371 format branch.
                var res = new DeltaValueRounded(peak.Conc2.Value, peak.Conc2.Delta, 0);

                if (peak.Extras.IsExtraExist(Id + "ConcOutOfRange"))
                {
                    concOutOfRange.Add(group.Key);
                }
                // The concatenation produces the extra name Id + "ConcOutOfRange2".
                if (peak.Extras.IsExtraExist(Id + "ConcOutOfRange" + 2))
                {
                    concOutOfRange2.Add(group.Key);
                }
                if (peak.Extras.IsExtraExist(Id + "AnalysesLess5"))
                {
                    notExecuted.Add(group.Key);
                    concUnacceptable.Add(group.Key);
                }

                // A Fake-identified peak that is not the main peak is treated as a custom
                // component. It is listed as not controlled and kept out of the
                // uncontrolled-uncertainty list below.
                var isCustomRef = peak.Identification == PeakIdentification.Fake && !isRef;

                if (isCustomRef)
                {
                    notControlled.Add(group.Key);
                }

                if (peak.Extras.IsExtraExist(Id + "ControlledWithoutCalibration"))
                {
                    ifMethaneCountControlUncert.Add(group.Key);
                }

                if (peak.Extras.IsExtraExist(Id + "UncontrolUncert")
                    || peak.Extras.IsExtraExist(Id + "OutOfTable1"))
                {

                    if (!isCustomRef)
                    {
                        unControlledUncert.Add(group.Key);
                    }
                }

                if (peak.Extras.IsExtraExist(Id + "InRangeMethodA"))
                {
                    methodAForced.Add(group.Key);
                }

                // Stays 0 when the peak stores no method and the calculation method is Auto. An
                // explicitly chosen, non-Auto method makes peaks without a stored method default
                // to A.
                Gost31371Method extra = 0;
                if (peak.Extras.IsExtraExist(Id + "Method"))
                {
                    extra = peak.Extras.GetExtraValue(Id + "Method", Gost31371Method.A);
                }
                else if (!provider31371.IsCalcMethodAuto)
                {
                    extra = Gost31371Method.A;
                }
                // The method letter is the first character of the resource named
                // "Gost31371Method_" plus the enum value's name; a missing resource gives null.
                var methodExtra = C.ResourceManager.GetString("Gost31371Method_" + extra)?.Substring(0, 1);
                
                // The methane row also gets the by-difference or by-graduation label, for example
                // "A, " followed by that label, or the label alone when there is no letter.
                if (CombineBase.IsRefSynonim(data, Id, peak.Name, provider31371.MethaneName))
                {
                    methodExtra = string.IsNullOrEmpty(methodExtra) ? refByDifferense : methodExtra + ", " + refByDifferense ;
                }
                
                var isMethodV = extra == Gost31371Method.V;
                
                // Method V components whose calibrated peak carries the CalibrationLevels extra go
                // into the calibration-levels note.
                if (isMethodV  
                    && provider31371.AllCalibratedPeaks.Any(p => p.Name == group.Key && p.Extras.IsExtraExist(Id + "CalibrationLevels"))
                    )
                {
                    concErrorCom.Add(group.Key);
                }
                
                
                // Method V components whose Conc2 value falls outside the working range of
                // calibrationsMethodV go into the out-of-range note.
                if (isMethodV && ! IsConcInWorkingRange(data, peak.Conc2.Value, group.Key, calibrationsMethodV))
                {
                    concOutCalcRange.Add(group.Key);
                }

                var valueString = "";
                var valueStringDelta = "";
                // F3, F4 and F5 round to that many decimals; for example, 1.234567 under F3 shows
                // "1.235" and adds 1.235 to the sum. Gost31371 uses the DeltaValueRounded strings,
                // or the raw values when IsNotRound is set.
                switch (customFormat)
                {
                    case Gost31371CompositionInCustomFormat.F3:
                        valueString = peak.Conc2.Value.Round("F3");
                        valueStringDelta = peak.Conc2.Delta.Round("F3");
                        if (!isRef)
                        {
                            sum += CombineBase.ToDoubleSafe(valueString, 0);
                        }
                        break;
                    case Gost31371CompositionInCustomFormat.F4:
                        valueString = peak.Conc2.Value.Round("F4");
                        valueStringDelta = peak.Conc2.Delta.Round("F4");
                        if (!isRef)
                        {
                            sum += CombineBase.ToDoubleSafe(valueString, 0);
                        }
                        break;
                    case Gost31371CompositionInCustomFormat.F5:
                        valueString = peak.Conc2.Value.Round("F5");
                        valueStringDelta = peak.Conc2.Delta.Round("F5");
                        if (!isRef)
                        {
                            sum += CombineBase.ToDoubleSafe(valueString, 0);
                        }
                        break;
                    case Gost31371CompositionInCustomFormat.Gost31371:
                        valueString = ReportExt.IsNotRound ? res.ValueSource.ToString() : res.ValueString;
                        valueStringDelta = ReportExt.IsNotRound ? res.DeltaSource.ToString() : res.DeltaString;
                        break;
                }

                // Each cell's number is parsed back from its displayed string, so the numeric
                // value and the text stay identical.
                Cell valueCell = new Cell(double.Parse(valueString), CellStyle.ItemTextStyle, "R"){ValueString = valueString};
                Cell deltaCell = new Cell(double.Parse(valueStringDelta), CellStyle.ItemTextStyle, "R"){ValueString = valueStringDelta};
                
                table.Table.Add(new Cells
                {
                    new Cell(group.Key, "R"),
                    valueCell,
                    deltaCell, 
                    new Cell(methodExtra, "R")
                });
            }

            // Adds two bold rows from the provider's precomputed values: C6 and higher, marked
            // with method letter A, and C6, marked with method letter B.
            if (isShowC6Group)
            {
                var c6AndHigherMolarPecent = ReportExt.IsNotRound ? provider31371.ConcUncertC6AndHigher.ValueSource.ToString() : provider31371.ConcUncertC6AndHigher.ValueString;
                var c6ExtVCell = new Cell(double.Parse(c6AndHigherMolarPecent), CellStyle.BoldLeftStyle, "R"){ValueString = c6AndHigherMolarPecent};
                var c6AndHigherMolarPecentDelta = ReportExt.IsNotRound ? provider31371.ConcUncertC6AndHigher.DeltaSource.ToString() : provider31371.ConcUncertC6AndHigher.DeltaString;
                var c6MolExtVCell = new Cell(double.Parse(c6AndHigherMolarPecentDelta), CellStyle.BoldLeftStyle, "R"){ValueString = c6AndHigherMolarPecentDelta};
                table.Table.Add(new Cells
                {
                    new Cell(C.Gost31371С6AndHigher, CellStyle.BoldLeftStyle, "R"),
                    c6ExtVCell,
                    c6MolExtVCell, 
                    new Cell(C.ResourceManager.GetString("Gost31371Method_A")?.Substring(0, 1), 
                        CellStyle.BoldLeftStyle, "R")
                });
                

                var c6View = ReportExt.IsNotRound ? provider31371.ConcUncertC6.ValueSource.ToString() : provider31371.ConcUncertC6.ValueString;
                var c6ViewCell = new Cell(double.Parse(c6View), CellStyle.BoldLeftStyle, "R"){ValueString = c6View};
                var c6Delta = ReportExt.IsNotRound ? provider31371.ConcUncertC6.DeltaSource.ToString() : provider31371.ConcUncertC6.DeltaString;
                var c6MolExtCell = new Cell(double.Parse(c6Delta), CellStyle.BoldLeftStyle, "R"){ValueString = c6Delta};
                table.Table.Add(new Cells
                {
                    new Cell(C.Gost31371С6, CellStyle.BoldLeftStyle, "R"),
                    c6ViewCell,
                    c6MolExtCell,
                    new Cell(C.ResourceManager.GetString("Gost31371Method_B")?.Substring(0, 1), 
                        CellStyle.BoldLeftStyle, "R")
                });

            }


            // Rebalancing applies only to fixed-decimal formats when rounding is on. Each row
            // whose name matches the main peak gets 100 minus sum, formatted with the format's own
            // name; for example, with F3 and other values summing to 7.512, the main row shows
            // "92.488".
            if (has3Digits && !ReportExt.IsNotRound)
            {
                foreach (var cells in table.Table)
                {
                    // The first cell of each row holds the component name, or the C6 label for the
                    // group rows.
                    var groupKey = cells[0].Value as string;
                    if (CombineBase.IsRefSynonim(data, Id, mainPeakName, groupKey))
                    {
                        var samples = 100.0 - sum;
                        var digits = customFormat.ToString();
                        var mol = samples.Round(digits);

                        cells[1].Value = double.Parse(mol);
                        cells[1].ValueString = mol;
                    }
                }
            }

            // The notes are appended in this fixed order, each followed by the list of affected
            // component names.
            if (ifMethaneCountControlUncert.Count() > 0)
            {
                table.Messages.AddCellStringWithList(C.Gost31371WithoutCalibration, ifMethaneCountControlUncert);
            }
            if (concOutOfRange2.Count > 0)
            {
                table.Messages.AddCellStringWithList(C.Gost31371ConcOutOfRange2, concOutOfRange2);
            }
            if (concOutOfRange.Count > 0)
            {
                table.Messages.AddCellStringWithList(C.Gost31371ConcOutOfRange, concOutOfRange);
            }
            if (unControlledUncert.Count > 0)
            {
                table.Messages.AddCellStringWithList(C.Gost31371UncontrolUncert, unControlledUncert);
            }
            if (notExecuted.Count > 0)
            {
                table.Messages.AddCellStringWithList(C.Gost31371AnalysesLess5, notExecuted);
            }
            if (methodAForced.Count > 0)
            {
                table.Messages.AddCellStringWithList(C.Gost31371CalcMethodAForce, methodAForced);
            }
            if (concOutCalcRange.Count > 0)
            {
                table.Messages.AddCellStringWithList(C.Gost31371MeasuredConcOutOfRange, concOutCalcRange);
            }
            if (concErrorCom.Count > 0)
            {
                table.Messages.AddCellStringWithList(C.Gost31371CalibrationLevels, concErrorCom);
            }

            // The header section always comes before the table in the returned array.
            return new ReportSubSection[]{header, table};
        }

        /// <summary>
        /// Returns null when no peak qualifies. A peak qualifies when it has a positive standard
        /// concentration, is not Fake-identified and lacks the CommonFakeConcStandard extra; each
        /// qualifying name gets one row rating the measured value against the standard.
        /// </summary>
        private static ReportSubSection AccuracyControl(CombineData data, 
            Gost31371DataProvider provider31371, List<Gost31371CalibrationMethodV> calibrationsMethodV)
        {
            var peaks40 = provider31371.AllPeaks.Where(p => p.ConcStandard.Value > 0 &&
                                                            p.Identification != PeakIdentification.Fake &&
                                                            !p.Extras.IsExtraExist("CommonFakeConcStandard")).ToArray();
            if (peaks40.Length < 1)
            {
                return null;
            }
            
            var result = new ReportSubSection
            {
                Id = "CtrlAcc",
                Name = C.Gost31371AccuracyControl,
                Style = TableStyle.ListStyle,
                Messages = new Cells(),
                Table = new ReportTable(),
                Widths = new List<int> { 0, 0, 0, 0, 0, 140 }
            };
            result.AddKeyAndSimpleHeader("Component", C.CommonComponent);
            result.AddKeyAndSimpleHeader("MeasuredMolarPercent", C.Gost31371MeasuredMolarPercent);
            result.AddKeyAndSimpleHeader("StandardMolarPercent", C.Gost31371StandardMolarPercent);
            result.AddKeyAndSimpleHeader("RangeMol", C.Gost57975RangeMol);
            result.AddKeyAndSimpleHeader("RangeMolNorm", C.Gost57975RangeMolNorm);
            result.AddKeyAndSimpleHeader("Acceptability", C.CommonAcceptability);

            var isUnNormedVisible = false;
            var isOutOfTableIkhAA = false;
            var concOutCalcRange = new List<string>();
            
            // One row per distinct name, using the first peak with that name; peaks whose Conc2
            // value is NaN produce no row.
            foreach (var group in peaks40.GroupBy(p => p.Name))
            {
                var peak = peaks40.FirstOrDefault(p => p.Name == group.Key);
                if (peak != null && !double.IsNaN(peak.Conc2.Value))
                {
                    var conc1 = peak.Conc2.Value;
                    if (!IsConcInWorkingRange(data, conc1, group.Key, calibrationsMethodV))
                    {
                        concOutCalcRange.Add(group.Key);
                    }
                    var concStandard = peak.ConcStandard.Value;
                    // The acceptance limit is the measured value's own uncertainty, Conc2.Delta,
                    // not the uncertainty of the standard.
                    var concStandardDelta = peak.Conc2.Delta;
                    var res = new DeltaValueRounded(conc1, concStandardDelta, 0);
                    // The range is the absolute difference between the rounded measured value and
                    // the standard, and it is acceptable when it is at most res.Delta. For
                    // example, measured 2.50, standard 2.47 and delta 0.05 give a range of 0.03,
                    // which is acceptable.
                    var range = Math.Abs(res.Value - concStandard);
                    var acceptString = CombineHelper.GetAcceptability(range, ConditionType.FirstLessOrEqual, res.Delta, "G2");

                    // Values at or below 0.01 are shown as unnormed: the NaN delta blanks the
                    // limit column and switches on the matching footnote.
                    if (res.Value <= 0.01) // doesn't calc unnormed
                    {
                        isUnNormedVisible = true;
                        res.Delta = double.NaN;
                        acceptString = C.CommonUnnormed;
                    }

                    // This check runs after the low-value check, so when both hold, the asterisked
                    // unnormed mark wins and the out-of-table footnote is shown.
                    if (peak.Extras.IsExtraExist(Id + "OutOfTable1"))
                    {
                        isOutOfTableIkhAA = true;
                        res.Delta = double.NaN;
                        acceptString = C.CommonUnnormed + "*";
                    }

                    // The standard cell keeps the raw number but displays the string produced by
                    // Gost31371GSOValueRounded.
                    var concStandardRounded = new Gost31371GSOValueRounded(concStandard, peak.ConcStandard.Delta);
                    var concStandardCell = new Cell(concStandard, "R"){ValueString = concStandardRounded.ConcString};
                    result.Table.Add(new Cells
                    {
                        new Cell(group.Key, "R"),
                        new Cell(res, true),
                        concStandardCell,
                        new Cell(range, "G2"),
                        double.IsNaN(res.Delta) ? new Cell("", "R") : new Cell(res),
                        new Cell(acceptString, "R")
                    });
                }
            }

            if (isOutOfTableIkhAA)
            {
                result.Messages.AddCell(C.Gost31371NameOutOfTable1RangeNormNotCalc, "R");
            }
            if (isUnNormedVisible)
            {
                result.Messages.AddCell(C.Gost31371NotExecureAccuracyControl, "R");
            }
            if (concOutCalcRange.Count > 0)
            {
                result.Messages.AddCellStringWithList(C.Gost31371MeasuredConcOutOfRange, concOutCalcRange, 0);
            }
            return result;
        }

        
        /// <summary>
        /// Returns false when the C6 group setting is off. When it is on, the result is true if no
        /// peak is named "C6+". If a "C6+" peak exists, the result is true only when another peak's
        /// formula has at least six carbon atoms; a lone "C6+" with only C1 to C5 peaks gives
        /// false.
        /// </summary>
        private static bool IsNeedC6Group(CombineSettings settings, List<PeakWrapper> allPeaks)
        {
            var c6Value = CombineBase.GetValue(settings.Calculations, _calcName, Gost31371C6Group, false);

            if (c6Value)
            {
                var hasC6Plus = allPeaks.FirstOrDefault(p => p.Name == "C6+") != null;
                // Carbon atoms are counted in each peak's chemical formula; the "C6+" peak itself
                // is excluded from this check.
                var hasC6 = allPeaks.Any(p => p.Name != "C6+" && p.ChemFormula.AtomCount("C") >= 6);
                if (hasC6Plus)
                {
                    if (!hasC6)
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }

            return c6Value;
        }
    }
}
