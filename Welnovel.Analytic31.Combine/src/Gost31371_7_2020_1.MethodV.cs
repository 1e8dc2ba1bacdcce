/*
 * Builds two report subsections for components whose calibrated peaks carry method V in the
 * "Gost31371_7_2020_1Method" extra, with method A assumed when the extra is absent: a table of
 * calibration functions and a table judging calibration acceptability at each standard level. Both
 * methods filter the provider's calibrated peaks the same way, group them by component name, and
 * skip the main component when methane is computed by difference. The function table reads
 * calibration records supplied by the caller, while the acceptability table computes its
 * statistics itself. The acceptability table also records failing components in provider lists
 * that outlive the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Quantitation.Process;
using Welnovel.Reference.Helpers;
using Welnovel.ReportHelper;
using PeakIdentification = Welnovel.Chromatogram.Model.PeakIdentification;
using ReportExt = Welnovel.ReportHelper.ReportExt;
using TabularCalibrationFunction = Welnovel.Chromatogram.Model.TabularCalibrationFunction;
using Welnovel.Chromatogram.Checkup.Process;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public partial class Gost31371_7_2020_1
    {
        /// <summary>
        /// Returns null when no peak uses method V, so the caller gets no empty section; otherwise
        /// returns a three-column table (component, working range, function) followed by message
        /// lines naming the components in each problem category.
        /// </summary>
        private static ReportSubSection CalcFunctionsMethodV(CombineData data, Gost31371DataProvider provider31371, CombineSettings settings, List<Gost31371CalibrationMethodV> calibrationsMethodV)
        {
            var resultsCalibrated = provider31371.AllCalibratedPeaks
                .Where(p => p.Extras.GetExtraValue("Gost31371_7_2020_1Method", Gost31371Method.A) == Gost31371Method.V);

            if (resultsCalibrated.Count() < 1)
            {
                return null;
            }

            var calcFunctions = new ReportSubSection
            {
                Id = "GradEqV",
                Name = Resources.Gost31371CalibrationFunctions,
                Style = TableStyle.Calculation,
                Messages = new Cells(new[] { Resources.Gost31371CalibrationFunctionsNote }),
                Table = new ReportTable(),
                Widths = new List<int> { 0, 0, 0 }
            };
            calcFunctions.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            calcFunctions.AddKeyAndSimpleHeader("WorkingRange", Resources.Gost31371WorkingRange);
            calcFunctions.AddKeyAndSimpleHeader("CalibrationFunction", Resources.Gost31371CalibrationFunction);

            // These lists collect component names for the messages appended after the loop. The
            // messages come out in the order undetected, fewer levels, calibration levels, and no
            // equation.
            var lessLevels = new List<string>();
            var excessCalibrationLevels = new List<string>();
            var noEquation = new List<string>();
            var undetectedPeaks = new List<string>();

            var currentChromId = data.Package.Chromatogram.Id;
            // Chooses how the out-of-table lookup below matches peaks: by NameOriginal when
            // summing by groups, otherwise by Name.
            bool Is_sumByGroups = DataPreparation.IsSumByGroups;
            var roundDefault = CombineBase.GetValue(settings.Calculations, _calcName, "CommonRounding", "F3");
            foreach (var group in resultsCalibrated.GroupBy(p => p.Name))
            {
                if (provider31371.IsMethaneByDifference)
                {
                    if (CombineBase.IsRefSynonim(data, Id, group.Key, provider31371.MainPeakName))
                    {
                        continue;
                    }
                }
                // The flags are read only from the first peak of each group, so a flag set on any
                // other peak of the same component is not noticed here.
                var peak = group.FirstOrDefault();
                if (peak == null)
                {
                    continue;
                }
                if (CombineHelper.IsExtraExist(peak.Extras, "Gost31371_7_2020_1LevelsLess5"))//прохождение по объёмам на 5 уровней - указано в расчёте
                {
                    lessLevels.Add(group.Key);
                }
                if (CombineHelper.IsExtraExist(peak.Extras, "Gost31371_7_2020_1CalibrationLevels"))//прохождение по в ычислению коэффициента
                {
                    excessCalibrationLevels.Add(group.Key);
                }
                // An undetected component is still listed in the level messages above it, but it
                // gets no table row.
                if (peak.Identification == PeakIdentification.Undetected)
                {
                    undetectedPeaks.Add(peak.Name);
                    continue;
                }
                // A component can have several method V records, one per sub-range. Each record
                // with both Min and Max set gets its own row.
                var calibrationsV = calibrationsMethodV.Where(c => c.Name == group.Key).ToArray();
                if (calibrationsV.Length != 0)
                {
                    for (int i = 0; i < calibrationsV.Length; i++)
                    {
                        // A record whose range bounds are NaN is skipped entirely, leaving no row
                        // for that sub-range.
                        if (!double.IsNaN(calibrationsV[i].Max) && !double.IsNaN(calibrationsV[i].Min))
                        {
                            // The multiplier of X * q is taken from Factorb and the free term from
                            // FactorB.
                            var calcFuncA = calibrationsV[i].Factorb;
                            var calcFuncb = calibrationsV[i].FactorB;
                            // The free term's sign chooses the text. For example, FactorB = -5
                            // gives "... * X * q - (" followed by 5 rounded to E3 and ")". A zero
                            // term drops the addend, and NotEnoughData shows just "-".
                            var calcFunc = calibrationsV[i].NotEnoughData
                                ? "-"
                                : calcFuncb.IsZero() ? "A = (" + ReportExt.Round(calcFuncA, "E3") + ") * X * q"
                                    : calcFuncb > 0
                                    ? "A = (" + ReportExt.Round(calcFuncA, "E3") + ") * X * q + (" +
                                        ReportExt.Round(calcFuncb, "E3") + ")"
                                    : "A = (" + ReportExt.Round(calcFuncA, "E3") + ") * X * q - (" +
                                        ReportExt.Round(Math.Abs(calcFuncb), "E3") + ")";

                            // The displayed text uses a decimal comma, while ValueString keeps the
                            // point form for machine-readable output.
                            var calcFuncCell =
                                new Cell(calcFunc.Replace('.', ','), CellStyle.Unknown, "R")
                                {
                                    ValueString = calcFunc
                                };


                            calcFunctions.Table.Add(new Cells
                            {
                                new Cell(group.Key, "R"),
                                new Cell(calibrationsV[i].Range, CellStyle.Unknown, "R"),
                                calcFuncCell
                            });
                        }

                    }
                }
                else
                {
                    // A component with no method V record but flagged as out of table 1 shows the
                    // function of its peak in the current chromatogram. The range cell is left
                    // empty and the component is listed under "equation not calculated".
                    if (CombineHelper.IsExtraExist(peak.Extras, "Gost31371_7_2020_1OutOfTable1"))//прохождение по таблице 1 - указано в расчёте
                    {

                        // Only peaks of the chromatogram being reported are matched, so functions
                        // from other chromatograms in the provider are ignored.
                        var calib = provider31371.AllPeaks.FirstOrDefault(p => Is_sumByGroups? p.ChromId == currentChromId && p.NameOriginal == group.Key: p.ChromId == currentChromId && p.Name == group.Key);
                        // When no matching peak exists, the function cell is left empty rather
                        // than failing.
                        var calcFunc = (calib == null) ? "" : ReportExt.FuncToString(calib.Function, "E3");
                        var calcFuncCell =
                            new Cell(calcFunc.Replace('.', ','), "R")
                            {
                                ValueString = calcFunc
                            };


                        calcFunctions.Table.Add(new Cells
                        {
                            new Cell(group.Key, "R"),
                            new Cell("", "R"),
                            calcFuncCell
                        });

                        noEquation.Add(group.Key);
                    }
                    else
                    {
                        // Otherwise a row appears only for a peak that has a standard and a
                        // tabular function. Any other peak gets no row and no message.
                        if (!string.IsNullOrEmpty(peak.Standard))
                        {
                            if (peak.Function is TabularCalibrationFunction)
                            {
                                string text = string.Format(Resources.Gost31371TabularCalibrationFunctionAndStandard, ReportExt.FuncToString(peak.Function, roundDefault), peak.Standard);
                                var cell = new Cell(text.Replace('.', ','), "R") { ValueString = text };
                                calcFunctions.Table.Add(new Cells
                                {
                                    new Cell(group.Key, "R"),
                                    new Cell("", "R"),
                                    cell
                                });
                            }
                        }
                    }
                }
            }

            if (undetectedPeaks.Count > 0)
            {
                calcFunctions.Messages.AddCellStringWithList(Resources.Gost31371_7_2020UndetectedInCalibration, undetectedPeaks);
            }

            if (lessLevels.Count > 0)
            {
                calcFunctions.Messages.AddCellStringWithList(Resources.Gost31371E1LevelsLess5, lessLevels);
            }
            if (excessCalibrationLevels.Count > 0)
            {
                calcFunctions.Messages.AddCellStringWithList(Resources.Gost31371E1CalibrationLevelsLess2ForSubRanges, excessCalibrationLevels);
            }
            if (noEquation.Count > 0)
            {
                calcFunctions.Messages.AddCellStringWithList(Resources.Gost31371E1EquationNotCalculated, noEquation);
            }
            return calcFunctions;
        }

        /// <summary>
        /// Judges each standard level of each method V component on two counts: the relative
        /// deviation of measured from certified concentration, and the relative spread of
        /// volume-corrected areas. When conclusionOnly is set, it returns only the verdict lists
        /// without the table.
        /// </summary>
        private static ReportSubSection CalibrationFactorsAcceptabilityMethodV(CombineData data, Gost31371DataProvider provider31371, CombineSettings settings, bool conclusionOnly)
        {
            // The same method V filter as the function table. Returns null when nothing matches.
            var calibrationsMethodV = provider31371.AllCalibratedPeaks
                .Where(p => p.Extras.GetExtraValue("Gost31371_7_2020_1Method", Gost31371Method.A) == Gost31371Method.V);
            if (calibrationsMethodV.Count() < 1)
            {
                return null;
            }
            var gradSection = new ReportSubSection { Id = "GradCoefV", Name = Resources.Gost31371CalibrationDependenciesAcceptability };
            var acceptable = new List<string>();
            var unnormed = new List<string>();
            var outOfTable = new List<string>();
            var unacceptable = new List<string>();

            var table = new ReportTable();
            // E and G formats are turned into F so that measured concentrations appear in
            // fixed-point notation.
            var round = CombineBase.GetRoundFormat(settings.Calculations, _calcName).Replace("E", "F").Replace("G", "F");
            // Set when any level has a zero norm, which adds the "impossible to calculate
            // normative" note under the table.
            bool printNorm = false;

            foreach (var group in calibrationsMethodV.GroupBy(p => p.Name))
            {
                if (provider31371.IsMethaneByDifference)
                {
                    if (CombineBase.IsRefSynonim(data, Id, group.Key, provider31371.MainPeakName))
                    {
                        continue;
                    }
                }
                // Keeps only peaks with a positive certified concentration that are not marked as
                // fake standards, sorted ascending by that concentration.
                var sortedPeaks =
                    group
                        .Where(p => p.ConcStandard.Value > 0 && !CombineHelper.IsExtraExist(p.Extras, "CommonFakeConcStandard")).OrderBy(p => p.ConcStandard.Value)
                        .ToArray();
                var firstPeak = sortedPeaks.FirstOrDefault();
                if (sortedPeaks.Length < 1 || firstPeak == null)
                {
                    continue;
                }
                // An out-of-table component gets no rows. It is reported both as uncontrolled and
                // as unnormed.
                if (CombineHelper.IsExtraExist(firstPeak.Extras, "Gost31371_7_2020_1OutOfTable1"))//если нужно посчитать по таблице (класс эквивалентности Нмин, то будем считать, что нет повтора => нет приемлемости и проверки вне таблицы
                {
                    outOfTable.Add(group.Key);
                    unnormed.Add(group.Key);
                }
                else
                {
                    // Peaks with zero or negative area are excluded from the statistics. A
                    // component with none left is silently skipped.
                    var sortedWithArea = sortedPeaks.Where(p => p.Area > 0);
                    if (sortedWithArea.Count() < 1)
                    {
                        continue;
                    }
                    // Each distinct certified concentration is one level, processed from lowest to
                    // highest, and each level becomes one table row.
                    var distinct = sortedWithArea.Select(p => p.ConcStandard.Value).Distinct()
                        .OrderBy(p => p).ToArray();
                    for (int i = 0; i < distinct.Length; i++)
                    {
                        var GSO = distinct[i];
                        // Peaks are grouped to a level by near-exact equality of concentration, so
                        // all repeated injections of one standard fall together.
                        var components = sortedWithArea.Where(p => p.ConcStandard.Value.IsEqual(GSO, 1e-15))
                            .ToArray();
                        var peak = components.FirstOrDefault();
                        if (!(components.Count() >= 1 && peak != null))
                        {
                            continue;
                        }
                        // The first peak's volume is the reference to which every other
                        // injection's area is scaled.
                        var volume1 = peak.Volume;
                        var mean = components.Average(p => p.Conc.Value);
                        // Relative error in percent. For example, a standard of 2 measured at a
                        // mean of 2.02 gives 100 * 0.02 / 2 = 1.
                        var errorConc = 100 * Math.Abs(mean - GSO) / GSO;
                        double multiplierGOST = 2d;
                        // The same delta serves as the area spread limit. Twice delta is the
                        // concentration deviation limit.
                        var delta = Gost31371_7_2020_1ex.CalcSigma(GSO);
                        var deltaConc = multiplierGOST * delta;
                        double deltaIsZeroNotNormalized = 1e-15;
                        // Both values are rounded to two significant places before comparison, so
                        // the verdict follows the numbers as printed. A delta of 0.8 gives a limit
                        // of 1.6, so an error of 1 passes.
                        var deltaConcValue = new DeltaValueRounded(errorConc, deltaConc, 2);
                        var isZeroNotNormalized = delta.IsZero(deltaIsZeroNotNormalized);
                        // A zero delta counts as passing here. That case is relabelled as unnormed
                        // below.
                        var acceptabilityConc = isZeroNotNormalized || deltaConcValue.Value <= deltaConcValue.Delta;
                        var compareWith = acceptabilityConc ? CellStyle.None : CellStyle.Highlight;

                        double meanArea;
                        double humpsSquareError;
                        double sigma1;
                        // Free term of the calibration, defaulting to 0 when the extra is missing,
                        // used in the volume correction.
                        var calibrationFactorB = peak.Extras.GetExtraValue("Gost31371_7_2020_1CalibrationFactorB", 0d);

                        // Each area is rescaled to the reference volume, with the free term
                        // correcting for the intercept. For example, Area 100, V1 = 1, V = 2 and B
                        // = 4 gives 100 * 0.5 + 4 * 0.5 = 52.
                        meanArea =
                         components.Average(p => (p.Area * volume1 / p.Volume + calibrationFactorB * (1 - volume1 / p.Volume)));
                        humpsSquareError = components.Sum(p => Math.Pow(p.Area * volume1 / p.Volume + calibrationFactorB * (1 - volume1 / p.Volume) - meanArea, 2));
                        var cn = components.Count() - 1;
                        // Relative sample standard deviation in percent, using n - 1. A single
                        // injection gives NaN, since no spread can be estimated.
                        sigma1 = cn == 0
                        ? double.NaN
                        : (100 * Math.Sqrt(humpsSquareError / cn) / meanArea);

                        var deltaSigma = delta;
                        var deltaAreaValue = new DeltaValueRounded(sigma1, deltaSigma, 2);
                        var isZeroSigma = deltaSigma.IsZero(deltaIsZeroNotNormalized);
                        var acceptabilityArea = isZeroSigma || deltaAreaValue.Value <= deltaAreaValue.Delta;

                        var compareWithArea = isZeroSigma || acceptabilityArea ? CellStyle.None : CellStyle.Highlight;
                        var acceptability = CombineHelper.GetAcceptability(acceptabilityConc && acceptabilityArea);
                        // A zero norm overrides the verdict with "unnormed*". Both limits become
                        // NaN and print as "-".
                        if (isZeroNotNormalized)
                        {
                            acceptability = Resources.CommonUnnormed + "*";
                            printNorm = true;
                            if (!unnormed.Contains(group.Key))
                                unnormed.Add(group.Key);

                            deltaConcValue.Delta = double.NaN;
                            deltaConcValue.DeltaString = "-";

                            deltaAreaValue.Delta = double.NaN;
                            deltaAreaValue.DeltaString = "-";
                        }
                        // Fewer than five injections at a level always makes it unacceptable,
                        // whatever the statistics. The asterisk of an unnormed verdict is kept.
                        if (components.Count() < 5)
                        {
                            acceptability = acceptability.Contains("*") ? Resources.CommonUnacceptable + "*" : Resources.CommonUnacceptable;
                            unacceptable.Add(group.Key);
                        }

                        // Only an exact acceptable verdict lists the component. Different levels
                        // of one component can therefore place it in both the acceptable and the
                        // unacceptable lists.
                        if (acceptability == Resources.CommonAcceptable)
                        {
                            if (!acceptable.Contains(group.Key))
                                acceptable.Add(group.Key);
                        }
                        // This list lives on the provider, so it also holds names added before
                        // this call and feeds the merge below.
                        if (acceptability.Contains(Resources.CommonUnacceptable))
                        {
                            if (!provider31371.UnacceptableCalibrationFactorsV.Contains(group.Key))
                                provider31371.UnacceptableCalibrationFactorsV.Add(group.Key);
                        }

                        var concStandDisplay = new Gost31371GSOValueRounded(peak.ConcStandard.Value, peak.ConcStandard.Delta);
                        var pc1 = new Cell(peak.ConcStandard.Value, "R") { ValueString = concStandDisplay.ConcString };
                        var pc2 = isZeroNotNormalized ? new Cell("", "R") : new Cell(deltaConc, "R");
                        var pc5 = isZeroNotNormalized ? new Cell("", "R") : new Cell(delta, "R");
                        // When rounding is active and the provider's rounding mode is not "R", the
                        // limit cells show the rounded strings greyed out. That is "-" for
                        // unnormed levels.
                        if (!ReportExt.IsNotRound && provider31371.Round != "R")
                        {
                            pc2.ValueString = deltaConcValue.DeltaString;
                            pc2.Style = CellStyle.GreyedOut;
                            pc5.ValueString = deltaAreaValue.DeltaString;
                            pc5.Style = CellStyle.GreyedOut;
                        }

                        var currAcceptabilityStyle = acceptability.Contains(Resources.CommonUnacceptable) ? CellStyle.Highlight : CellStyle.None;
                        table.Add(new Cells
                        {
                            new Cell(group.Key, "R"),
                            pc1,
                            new Cell (mean, round),
                            new Cell (errorConc, compareWith, "G2"),
                            pc2,
                            new Cell(sigma1, compareWithArea, "G2"),
                            pc5,
                            new Cell(acceptability, currAcceptabilityStyle, "R")
                        });
                    }
                }
            }
            // Copies every unacceptable method V component into the provider's general
            // unacceptable list, without duplicates.
            foreach (var peakName in provider31371.UnacceptableCalibrationFactorsV)
            {
                if (!provider31371.PeaksUnacceptable.Contains(peakName))
                    provider31371.PeaksUnacceptable.Add(peakName);
            }
            // Conclusion mode replaces the messages with unnumbered verdict lists and returns
            // before the table and headers are attached.
            if (conclusionOnly)
            {
                gradSection.Messages = new Cells();
                gradSection.IsNumerableMessages = false;
                if (acceptable.Any())
                {
                    gradSection.Messages.AddCellStringWithList(Resources.Gost31371Acceptable, acceptable);
                }
                if (provider31371.UnacceptableCalibrationFactorsV.Any())
                {
                    gradSection.Messages.AddCellStringWithList(Resources.Gost31371Unacceptable, provider31371.UnacceptableCalibrationFactorsV);
                }
                if (unnormed.Any())
                {
                    gradSection.Messages.AddCellStringWithList(Resources.Gost31371Unnormed, unnormed);
                }
                return gradSection;
            }
            // Full mode attaches the eight-column table grouped on the component column, then
            // appends numbered notes for unnormed levels, uncontrolled ranges and too few
            // injections.
            gradSection.Style = TableStyle.Calculation;
            gradSection.GroupForColumns = new List<int> { 0 };
            gradSection.Table = table;
            gradSection.Widths = new List<int> { 0, 0, 0, 0, 0, 0, 0, 0 };
            gradSection.IsNumerableMessages = true;
            gradSection.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            gradSection.AddKeyAndSimpleHeader("StandardMolarPercent", Resources.Gost31371StandardMolarPercent);
            gradSection.AddKeyAndSimpleHeader("MeasuredMolarPercent", Resources.Gost31371MeasuredMolarPercent);
            gradSection.AddKeyAndSimpleHeader("MolarRelRange", Resources.Gost31371MolarRelRange);
            gradSection.AddKeyAndSimpleHeader("RangeMolNorm", Resources.Gost31371RangeRelNorm);
            gradSection.AddKeyAndSimpleHeader("RelResponseRange", Resources.Gost31371RelResponceRange);
            gradSection.AddKeyAndSimpleHeader("RangeNormRel", Resources.Gost31371ResponceRangeNorm);
            gradSection.AddKeyAndSimpleHeader("Acceptability", Resources.CommonAcceptability);
            if (printNorm)
            {
                gradSection.Messages.AddCell(Resources.Gost31371E1ImpossibleCalculateNormativ, "R");
            }
            if (outOfTable.Count > 0)
            {
                gradSection.Messages.AddCellStringWithList(Resources.Gost31371E1UncontrolRange, outOfTable);
            }
            if (unacceptable.Count > 0)
            {
                gradSection.Messages.AddCellStringWithList(Resources.Gost31371E1CalibrationControlLevelsLess5, unacceptable);
            }
            return gradSection;
        }
    }
}
