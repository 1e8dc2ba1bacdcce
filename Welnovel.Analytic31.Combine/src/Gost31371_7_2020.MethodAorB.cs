/*
 * Builds two report subsections for calibration by methods A or B, skipping peaks whose method
 * extra is V; a peak with no method extra counts as method A. The first subsection writes one
 * calibration equation per component. The second tabulates each component's calibration factors
 * per chromatogram, their average, their relative range and the normative, then judges
 * acceptability. Both group the calibrated peaks by name and read all values from peak extras. The
 * second also writes shared state: unacceptable names go into the provider, warnings and the error
 * type go onto the main chromatogram, and history entries go into _result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Quantitation.Process;
using Welnovel.Reference.Dialog;
using Welnovel.Reference.Helpers;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public partial class Gost31371_7_2020
    {
        /// <summary>
        /// Returns null when no peak passes the filter or when every component is skipped;
        /// otherwise returns a two-column table of component and equation, followed by notes
        /// listing unverified components and components whose equation was not calculated.
        /// </summary>
        private static ReportSubSection CalcFunctionsMethodAorB(CombineData data, Gost31371DataProvider provider31371, CombineSettings settings)
        {
            var filteredPeaks = provider31371.AllCalibratedPeaks.Where(p => p.Extras.GetExtraValue(Id + "Method", Gost31371Method.A) != Gost31371Method.V);
            // Count() runs the lazy query; a null result means no subsection is added.
            if (filteredPeaks.Count() < 1)
                return null;

            var subSection = new ReportSubSection
            {
                Id = "GradEqAB",
                Name = Properties.Resources.Gost31371CalibrationFunctions,
                Style = TableStyle.LongSideTitle,
                Messages = new Cells(Properties.Resources.Gost31371CalibrationFunctionsNote),
                Table = new ReportTable(),
                Widths = new List<int> { 0, 0 },
            };
            subSection.AddKeyAndSimpleHeader("Component", Properties.Resources.CommonComponent);
            subSection.AddKeyAndSimpleHeader("CalibrationFunction", Properties.Resources.Gost31371CalibrationFunction);

            // Forces an exponential format for the coefficient, so "F3" or "G3" becomes "E3".
            // roundingOthers below reads the same setting unchanged, with "F3" as its default.
            var roundingAcceptability = CombineBase.GetValue<string>(settings.Calculations, _calcName, "CommonRounding", "E3").Replace("F", "E").Replace("G", "E");
            var roundingOthers = CombineBase.GetValue<string>(settings.Calculations, _calcName, "CommonRounding", "F3");
            var unVerCompNames = new List<string>();
            var outOfTable1Components = new List<string>();

            var currentChromId = data.Package.Chromatogram.Id;
            var isSumByGroups = DataPreparation.IsSumByGroups;
            // Only the first peak of each name group is used, so one row is written per component.
            foreach (var group in filteredPeaks.GroupBy(p => p.Name))
            {
                var peak = filteredPeaks.FirstOrDefault(p => p.Name == group.Key);
                if (peak == null)
                    continue;

                // Unverified components get no row and are named in a note at the end.
                if (peak.Identification == PeakIdentification.Unverified)
                {
                    unVerCompNames.Add(peak.Name);
                    continue;
                }

                // Reads the extra whose key ends in "CalibrationFactor2", which the second method
                // also uses as the per-component average. The default equation uses it as X =
                // (coef) * A / q.
                var coef = peak.Extras.GetExtraValue($"{Id}CalibrationFactor" + 2, 0.0d);
                var equation = "X = (" + coef.Round(roundingAcceptability) + ") * A / q";
                // A standard concentration that is not positive, NaN included because !(NaN > 0)
                // is true, or a fake-standard marker switches to the tabular form with the
                // standard name. A stored original K is preferred. Without one, the component is
                // dropped unless it has both a standard name and a tabular function.
                if (!(peak.ConcStandard.Value > 0) || CombineHelper.IsExtraExist(peak.Extras, "CommonFakeConcStandard"))
                {
                    if (CombineHelper.IsExtraExist(peak.Extras, "CommonOriginalK"))
                    {
                        var originalCoef = peak.Extras.GetExtraValue("CommonOriginalK", Double.NaN);
                        equation = string.Format(Properties.Resources.Gost31371TabularCalibrationFunctionAndStandard, originalCoef.Round(roundingOthers), peak.Standard);
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(peak.Standard) || !(peak.Function is TabularCalibrationFunction))
                            continue;
                        equation = string.Format(Properties.Resources.Gost31371TabularCalibrationFunctionAndStandard, peak.Function.FuncToString(roundingOthers), peak.Standard);
                    }
                }
                // A coefficient within 1e-15 of zero that is also flagged out of table 1 takes its
                // equation from the matching peak of the current chromatogram. Under sum-by-groups
                // the match uses NameOriginal instead of Name. If no peak matches, the equation is
                // empty, and the component is still listed in the note.
                if (coef.IsZero(1e-15) && CombineHelper.IsExtraExist(peak.Extras, Id + "OutOfTable1"))
                {
                    var k0Peak = provider31371.AllPeaks.FirstOrDefault(p => isSumByGroups ? p.ChromId == currentChromId && p.NameOriginal == group.Key : (p.ChromId == currentChromId && p.Name == group.Key));
                    equation = k0Peak == null ? "" : k0Peak.Function.FuncToString(roundingAcceptability);
                    outOfTable1Components.Add(group.Key);
                }

                // The displayed text uses comma decimals, while ValueString keeps the dot form,
                // e.g. "X = (1.2E-003) * A / q" is shown as "X = (1,2E-003) * A / q".
                var eqCell = new Cell(equation.Replace('.', ','), CellType.Txt) { ValueString = equation };
                subSection.Table.Add(new Cells(new Cell(peak.Name, CellType.Txt), eqCell));
            }

            if (subSection.Table.Count < 1)
                return null;

            if (unVerCompNames.Count > 0)
                subSection.Messages.AddCellStringWithList(Properties.Resources.Gost31371_7_2020UndetectedInCalibration, unVerCompNames, CellStyle.Empty);
            if (outOfTable1Components.Count > 0)
                subSection.Messages.AddCellStringWithList(Properties.Resources.Gost31371EquationNotCalculated, outOfTable1Components, CellStyle.Empty);

            return subSection;
        }

        /// <summary>
        /// With conclusionOnly, returns only the acceptable, unacceptable and unnormed lists, but
        /// the provider, _result and main-chromatogram side effects still happen first. Otherwise
        /// returns the full factor table with numbered warnings.
        /// </summary>
        private static ReportSubSection CalibrationFactorsAcceptabilityMethodAorB(CombineSettings settings,
            List<Welnovel.Chromatogram.Model.Chromatogram> calibrationChromatograms,
            Gost31371DataProvider provider31371, bool conclusionOnly)
        {
            var filteredPeaks = provider31371.AllCalibratedPeaks.Where(p => p.Extras.GetExtraValue(Id + "Method", Gost31371Method.A) != Gost31371Method.V);
            if (filteredPeaks.Count() < 1)
                return null;

            var subSection = new ReportSubSection
            {
                Id = "GradCoefAB",
                Name = Properties.Resources.Gost31371CalibrationFactorsAcceptability,
                Messages = new Cells(),
                IsNumerableMessages = false
            };
            var table = new ReportTable();

            // Unlike the first method, this variable here holds the exponential form used for all
            // factor cells.
            var roundingOthers = CombineBase.GetValue<string>(settings.Calculations, _calcName, "CommonRounding", "E3").Replace("F", "E").Replace("G", "E");

            var isConcOutOfRangeExist = false;
            var accComps = new List<string>();
            var unaccComps = new List<string>();
            var unnormComps = new List<string>();
            var unnormConcRangeComps = new List<string>();
            var warningLevsComps = new List<string>();
            var outOfRangeComps = new List<string>();
            var inRangeMethodAComps = new List<string>();
            var isErrorExist = false;

            foreach (var group in filteredPeaks.GroupBy(p => p.Name))
            {
                var groupedPeaks = filteredPeaks.Where(p => p.Name == group.Key);
                var groupFirstPeak = groupedPeaks.FirstOrDefault();
                if (!groupedPeaks.Any() || groupFirstPeak == null)
                    continue;

                // Components flagged out of table 1 get no row and are reported both as
                // uncontrolled-range and as unnormed.
                if (CombineHelper.IsExtraExist(groupFirstPeak.Extras, "Gost31371_7_2020OutOfTable1"))
                {
                    outOfRangeComps.Add(group.Key);
                    unnormComps.Add(group.Key);
                    continue;
                }
                
                //получаем калибровочные факторы для гр хр
                var notFilteredPeaks = groupedPeaks.Where(p => p.Extras.GetExtraValue($"{Id}CalibrationFactor" + 2, 0.0d) > 0).ToArray();
                if (notFilteredPeaks.Length < 1)
                    continue;
                // Fewer than three levels still yields a row, plus a warning.
                if (notFilteredPeaks.Length<3)
                    warningLevsComps.Add(group.Key);

                var firstKPeak = notFilteredPeaks.FirstOrDefault();
                if (firstKPeak == null)
                    continue;

                if (CombineHelper.IsExtraExist(firstKPeak.Extras, "Gost31371_7_2020InRangeMethodA"))
                    inRangeMethodAComps.Add(group.Key);

                // The average is taken from the first qualifying peak only.
                var kAvg = firstKPeak.Extras.GetExtraValue($"{Id}CalibrationFactor" + 2, 0.0d);//Среднее для каждого компонента

                // Range uses the per-level factors: kMax 1.05, kMin 0.95 and kAvg 1.0 give 100 *
                // 0.10 / 1.0 = 10 percent. A kAvg of zero cannot reach here because of the
                // positive filter above.
                var kMax = notFilteredPeaks.Max(p => p.Extras.GetExtraValue($"{Id}CalibrationFactor", 0.0d));
                var kMin = notFilteredPeaks.Min(p => p.Extras.GetExtraValue($"{Id}CalibrationFactor", 0.0d));
                var getAbsSubtraction = 100 * Math.Abs(kMax - kMin) / kAvg;//Абсолютное значение разности результатов

                // Two norms are read. The displayed one drives the acceptability verdict and the
                // normative column; the stored one drives the error flag and the history entry. A
                // NaN stored norm never sets the error, because comparisons with NaN are false.
                var maximalDivergenceValueDisplayed = firstKPeak.Extras.GetExtraValue($"{Id}RangeNorm", double.NaN);//Предельное значение
                var maximalDivergenceValueStored = firstKPeak.Extras.GetExtraValue(RangeNormRef, double.NaN);//Предельное значение

                if (getAbsSubtraction > maximalDivergenceValueStored)
                    isErrorExist = true;

                // Acceptable when the range is less than or equal to the displayed norm, using G2
                // formatting.
                var accRes = CombineHelper.GetAcceptability(getAbsSubtraction, ConditionType.FirstLessOrEqual, maximalDivergenceValueDisplayed, "G2");

                // A missing norm overrides the verdict with the unnormed text marked "*", which
                // refers to the out-of-range footnote added later.
                if (double.IsNaN(maximalDivergenceValueDisplayed))
                {
                    accRes = Properties.Resources.CommonUnnormed + '*';
                    isConcOutOfRangeExist = true;
                    unnormComps.Add(group.Key);
                    unnormConcRangeComps.Add(group.Key);
                }

                // Only exact matches with these two resource strings are counted, so unnormed rows
                // fall into neither list.
                if (accRes == Properties.Resources.CommonAcceptable)
                    accComps.Add(group.Key);
                if (accRes == Properties.Resources.CommonUnacceptable)
                    unaccComps.Add(group.Key);

                var gr = new Gost31371ComponentForNatGasHistory { Name = group.Key, KAvg = kAvg, Divergence = getAbsSubtraction, MaxDivergence = firstKPeak.Extras.GetExtraValue(RangeNormRef, double.NaN) };

                var row = new Cells(group.Key);

                // Adds one cell per calibration chromatogram. The cell is NaN when the component
                // has no peak in that chromatogram, and 0 when the peak lacks the literal-key
                // factor extra.
                foreach (var chrom in calibrationChromatograms)
                {
                    var k = Double.NaN;
                    var calibratedPeak = filteredPeaks.FirstOrDefault(p => p.Name == group.Key && p.ChromId == chrom.Id);
                    if (calibratedPeak != null)
                    {
                        k = calibratedPeak.Extras.GetExtraValue("Gost31371_7_2020CalibrationFactor", 0.0d);
                    }
                    row.AddCell(k, roundingOthers);
                    gr.K.Add(k);
                }

                if (accRes == Properties.Resources.CommonUnacceptable)
                {
                    // Keeps the provider list free of duplicates across repeated calls.
                    if (!provider31371.PeaksUnacceptable.Contains(group.Key))
                        provider31371.PeaksUnacceptable.Add(group.Key);
                }

                // Only the range cell is highlighted in red.
                var style = accRes == Properties.Resources.CommonUnacceptable ? CellStyle.RedWarning : CellStyle.Empty;

                row.AddCell(kAvg, roundingOthers);
                row.AddCell(getAbsSubtraction, style, "G2");
                row.AddCell(double.IsNaN(maximalDivergenceValueDisplayed)
                    ? new Cell("-", CellType.Txt)
                    : new Cell(maximalDivergenceValueDisplayed, "G2"));
                row.AddCell(accRes, CellType.Txt);

                table.Add(row);

                // History entries are collected only for a graduation result.
                if (_result.IsGraduation)
                    _result.Components.Add(gr);
            }

            // Returns null when every component was skipped.
            if (table.Count < 1)
                return null;

            // Warnings and the error type reach the main chromatogram only for a graduation with a
            // main chromatogram present; the report warnings are built regardless.
            var mainChrom = _result.MainChromatogram;
            var isChromValid = _result.IsGraduation && mainChrom != null;

            var warnings = new Cells();
            if (isConcOutOfRangeExist)
            {
                warnings.AddCell(Properties.Resources.Gost31371SettedConcOutOfRange, CellType.Txt);
                if (isChromValid)
                {
                    var warnMessage = string.Format(Properties.Resources.Gost31371SettedConcOutOfRangeForComponents, string.Join(", ", unnormConcRangeComps.Distinct()));
                    mainChrom.Warnings.AppendLine(warnMessage);
                }
            }
            if (warningLevsComps.Count > 0)
            {
                var warnMessage = string.Format(Properties.Resources.Gost31371CalibrationControlLevelsLess3, string.Join(", ",warningLevsComps.Distinct()));
                warnings.AddCell(warnMessage, CellType.Txt);
                // Only the too-few-levels warning sets the provider's warning flag.
                provider31371.IsWarnExist = true;
                if (isChromValid)
                    mainChrom.Warnings.AppendLine(warnMessage);
            }
            if (inRangeMethodAComps.Count > 0)
            {
                var warnMessage = string.Format(Properties.Resources.Gost31371CalcMethodAForce, string.Join(", ", inRangeMethodAComps.Distinct()));
                warnings.AddCell(warnMessage, CellType.Txt);
                if (isChromValid)
                    mainChrom.Warnings.AppendLine(warnMessage);
            }
            if (outOfRangeComps.Count > 0)
            {
                var warnMessage = string.Format(Properties.Resources.Gost31371UncontrolRange, string.Join(", ",outOfRangeComps.Distinct()));
                warnings.AddCell(warnMessage, CellType.Txt);
                if (isChromValid)
                    mainChrom.Warnings.AppendLine(warnMessage);
            }
            // The error type comes from the stored norm, not from the displayed verdict.
            if (isErrorExist)
            {
                if (isChromValid)
                    mainChrom.ErrorType = ErrorType.Calibration;
            }

            if (conclusionOnly)
            {
                if (accComps.Any())
                    subSection.Messages.AddCellStringWithList(Properties.Resources.Gost31371Acceptable, accComps, CellStyle.Empty);
                if (unaccComps.Any())
                    subSection.Messages.AddCellStringWithList(Properties.Resources.Gost31371Unacceptable, unaccComps, CellStyle.Empty);
                if (unnormComps.Any())
                    subSection.Messages.AddCellStringWithList(Properties.Resources.Gost31371Unnormed, unnormComps, CellStyle.Empty);

                return subSection;
            }
            subSection.Style = TableStyle.LongSideTitle;
            subSection.Table = table;
            subSection.AdditionalHeaders = new List<string>();
            subSection.Messages = warnings;
            subSection.Widths = new List<int> { 0 };
            subSection.IsNumerableMessages = true;
            subSection.AdditionalHeaders.Add(Properties.Resources.CommonComponent);
            // The factor header spans the per-chromatogram columns plus the average column, N + 1
            // in total. The header row then matches each data row of N + 5 cells: name, N factors,
            // average, range, normative and verdict.
            subSection.AdditionalHeaders.AddRange(Enumerable.Repeat(Properties.Resources.Gost57975CalibrationFactor, calibrationChromatograms.Count + 1));
            subSection.AdditionalHeaders.Add(Properties.Resources.Gost57975CalibrationFactorRange);
            subSection.AdditionalHeaders.Add(Properties.Resources.Gost31371Normative);
            subSection.AdditionalHeaders.Add(Properties.Resources.CommonAcceptability);

            // Column labels are the chromatogram numbers prefixed with "#", e.g. "#3". Keys
            // prepend "K", e.g. "K#3".
            var headers = calibrationChromatograms.Select(c => $"#{c.Number}").ToArray();
            subSection.AddKeyAndSimpleHeader("Component", Properties.Resources.CommonComponent);
            for (int i = 0; i < headers.Length; i++)
            {
                var header = headers[i];
                subSection.AddKeyAndSimpleHeader("K" + header, header);
                subSection.Widths.Add(0);
            }
            subSection.AddKeyAndSimpleHeader("Kavg", Properties.Resources.CommonAverage2);
            subSection.AddKeyAndSimpleHeader("CalibrationFactorRangeValue", Properties.Resources.Gost57975CalibrationFactorRange);
            subSection.AddKeyAndSimpleHeader("CalibrationFactorRangeNormative", Properties.Resources.Gost31371Normative);
            subSection.AddKeyAndSimpleHeader("Acceptability", Properties.Resources.CommonAcceptability);
            // Widths follow the same order: the initial 0 for the component, one per chromatogram,
            // then average, range, normative and acceptability.
            subSection.Widths.AddRange(new[] { 0, 80, 50, 0 });

            return subSection;
        }

    }

}
