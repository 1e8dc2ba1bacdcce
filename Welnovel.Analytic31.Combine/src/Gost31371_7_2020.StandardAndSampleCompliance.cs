/*
 * Builds a report table that checks, for each component group, whether the standard's
 * concentration lies inside an interval derived from the measured concentration. Calibrated peaks
 * are filtered and grouped. Each group's concentration comes from all peaks, either as one group
 * average or as a sum of per-individual averages. Min and max come from IntervalCoeff, and the
 * standard value is tested against the rounded bounds. As side effects, the provider's
 * PeaksUnacceptable list and IsWarnExist flag are updated, so later code reading them depends on
 * this method having run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public partial class Gost31371_7_2020
    {
        /// <summary>
        /// Returns null when no peak qualifies or when every group is skipped, so callers must
        /// handle a missing subsection.
        /// </summary>
        private static ReportSubSection StandardAndSampleСompliance(CombineData data, CombineSettings settings,
            Gost31371DataProvider provider31371)
        {
            // Keeps peaks whose method extra is not V (a missing extra counts as A) and drops
            // peaks flagged with a fake standard concentration.
            var peaks =
                provider31371.AllCalibratedPeaks.Where(
                    p =>
                        p.Extras.GetExtraValue("Gost31371_7_2020Method", Gost31371Method.A) !=
                        Gost31371Method.V &&
                        !p.Extras.IsExtraExist("CommonFakeConcStandard"));
            if (peaks.Count() < 1)
            {
                return null;
            }
            var reportSubSection = new ReportSubSection
            {
                Id = "AddCalc",
                Name = Resources.Gost31371StandardAndSampleСompliance,
                Style = TableStyle.Aligned,
                AdditionalHeaders = new List<string>(),
                Table = new ReportTable(),
                Widths = new List<int> { 0, 0, 0, 0, 0, 140 },
                Messages = new Cells()
            };
            // Header texts follow the same order as the six keyed columns below, so the
            // calibration range text is added twice, once for Min and once for Max.
            reportSubSection.AdditionalHeaders.Add(Resources.CommonComponent);
            reportSubSection.AdditionalHeaders.Add(Resources.Gost31371ConcNotNormalized);
            reportSubSection.AdditionalHeaders.Add(Resources.Gost31371CalibrationRange);
            reportSubSection.AdditionalHeaders.Add(Resources.Gost31371CalibrationRange);
            reportSubSection.AdditionalHeaders.Add(Resources.Gost31371StandardConc);
            reportSubSection.AdditionalHeaders.Add(Resources.CommonAcceptability);
            reportSubSection.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            reportSubSection.AddKeyAndSimpleHeader("Conc", Resources.Gost31371ConcNotNormalized);
            reportSubSection.AddKeyAndSimpleHeader("Min", Resources.CommonMin);
            reportSubSection.AddKeyAndSimpleHeader("Max", Resources.CommonMax);
            reportSubSection.AddKeyAndSimpleHeader("StandardConc", Resources.Gost31371StandardConc);
            reportSubSection.AddKeyAndSimpleHeader("Acceptability", Resources.CommonAcceptability);
            var format = CombineBase.GetRoundFormat(settings.Calculations, _calcName);
            var outOfTable1 = new List<string>();
            var needMessage = false;
            foreach (var group in peaks.GroupBy(p => p.Group))
            {
                // Groups that are synonyms of the main peak get no row.
                if (CombineBase.IsRefSynonim(data, Gost31371_7_2020.Id, provider31371.MainPeakName, group.Key))
                {
                    continue;
                }
                // Concentrations are taken from AllPeaks, not only the filtered calibrated peaks,
                // while the filtered set is used just for the out-of-table lookup.
                var peaksByGroup = provider31371.AllPeaks.Where(p => p.Group == group.Key);
                if (!peaksByGroup.Any())
                {
                    continue;
                }

                // A group without an entry in the individual parameters is skipped entirely.
                var individualParametersInGroup = provider31371.AnalysedPeakIndividualParameters.IndividualParametersInGroups
                    .FirstOrDefault(g => g.GroupName == group.Key);
                if (individualParametersInGroup == null)
                {
                    continue;
                }
                {
                    var individualParameters = individualParametersInGroup.IndividualParameters;
                    var concentrations = new List<double>();
                    // In sum mode the group contributes one average over all its peaks. Otherwise
                    // each individual adds its own average, and a null Conc counts as 0 in both
                    // cases.
                    var needSum = DataPreparation.IsSumByGroups;
                    if (needSum)
                    {
                        concentrations.Add(peaksByGroup.AverageBySettings(settings, p => p.Conc != null ? p.Conc.Value : 0));
                    }
                    var isOut = false;
                    foreach (var individualParameter in individualParameters)
                    {
                        // Null-concentration individuals add nothing and are not checked for the
                        // out-of-table flag.
                        if (individualParameter.IsNullConcentration)
                        {
                            continue;
                        }
                        if (!needSum)
                        {
                            var individualParameterPeaks = peaksByGroup.Where(p => p.Name == individualParameter.IndividualName);
                            // An individual with no matching peaks contributes 0 rather than being
                            // omitted.
                            var currentConc = individualParameterPeaks.Count() > 0
                                ? individualParameterPeaks
                                    .AverageBySettings(settings,
                                        p => p.Conc != null ? p.Conc.Value : 0)
                                : 0;
                            concentrations.Add(currentConc);
                        }
                        string calibrationName;
                        // Analysed names are mapped to calibration names when a mapping exists;
                        // otherwise the name itself is used for the synonym lookup.
                        if (!provider31371.AnalysedPeakIndividualParameters.AnalysedToCalibration.TryGetValue(individualParameter.IndividualName,
                                out calibrationName))
                        {
                            calibrationName = individualParameter.IndividualName;
                        }

                        var peak = peaks.FirstOrDefault(p => CombineBase.IsRefSynonim(data, Gost31371_7_2020.Id, p.Name, calibrationName) && p.ConcStandard.Value > 0);
                        // outOfTable1 is shared across all groups, so an individual name marks
                        // isOut only in the first group where it is met.
                        if (peak != null && peak.Extras.IsExtraExist("Gost31371_7_2020OutOfTable1") && !outOfTable1.Contains(individualParameter.IndividualName))
                        {
                            isOut = true;
                            outOfTable1.Add(individualParameter.IndividualName);
                        }
                    }
                    var sum = concentrations.Sum();
                    // A NaN sum skips the group, so no row or unacceptable entry is produced for
                    // it.
                    var roundedConcSum = CombineBase.ToDoubleSafe(sum.Round(format), double.NaN);
                    if (double.IsNaN(sum))
                    {
                        continue;
                    }
                    bool standardInString;
                    // The standard lookup is told whether the measured sum is exactly zero.
                    var standard = individualParametersInGroup
                        .GetGroupStandard(sum == 0, out standardInString);
                    var standardValue = standard.Value;
                    var acceptability = Resources.CommonUnnormed;
                    // An out-of-table individual makes both bounds NaN, which leaves acceptability
                    // unnormed, prints empty Min and Max cells and triggers the footnote. For
                    // instance, if the coefficients were 0.9 and 1.1, a sum of 2.0 gives 1.8 to
                    // 2.2, and a standard of 2.05 would be acceptable.
                    var min = isOut ? double.NaN : sum * Gost31371_7_2020.IntervalCoeff(roundedConcSum, true);
                    var max = isOut ? double.NaN : sum * Gost31371_7_2020.IntervalCoeff(roundedConcSum, false);
                    var isWarn = false;
                    if (!double.IsNaN(min) && !double.IsNaN(max))
                    {
                        // Max is capped at 100 before rounding; min is not adjusted.
                        if (max > 100)
                        {
                            max = 100;
                        }
                        var roundedMin = CombineBase.ToDoubleSafe(min.Round(format), double.NaN);
                        var roundedMax = CombineBase.ToDoubleSafe(max.Round(format), double.NaN);
                        // Bounds are rounded to the report format, but the standard value is
                        // compared unrounded.
                        acceptability = CombineHelper.GetAcceptability(standardValue >= roundedMin && standardValue <= roundedMax);
                        isWarn = acceptability == Resources.CommonUnacceptable;
                    }
                    // When not summing, every individual of the group is marked unacceptable,
                    // including null-concentration ones. In sum mode only the group name is
                    // marked. Both paths avoid adding duplicates.
                    if (acceptability == Resources.CommonUnacceptable)
                    {
                        if (!needSum)
                        {
                            foreach (var individualParameter in individualParameters)
                            {
                                if (!provider31371.PeaksUnacceptable.Contains(individualParameter.IndividualName))
                                {
                                    provider31371.PeaksUnacceptable.Add(individualParameter.IndividualName);
                                }
                            }
                        }
                        else
                        {
                            if (!provider31371.PeaksUnacceptable.Contains(group.Key))
                            {
                                provider31371.PeaksUnacceptable.Add(group.Key);
                            }
                        }
                    }
                    var style = isWarn ? CellStyle.Warn : CellStyle.Default;
                    // Unnormed rows get an asterisk, and a single footnote message is added after
                    // the loop.
                    if (acceptability == Resources.CommonUnnormed)
                    {
                        acceptability += "*";
                        needMessage = true;
                    }
                    // The standard is shown either with DigitsConc decimal places or with the
                    // rounding that uses its delta.
                    var standardString = standardInString
                        ? standardValue.ToString(
                            string.Format("F{0}", individualParametersInGroup.DigitsConc))
                        : new Gost31371GSOValueRounded(standardValue,
                            standard.Delta).ConcString;
                    var standardCell = new Cell(standardValue, "R") { ValueString = standardString };
                    // Row cells are: group name, sum, min, max, standard and acceptability; only
                    // the acceptability cell carries the warning style.
                    reportSubSection.Table.Add(new Cells(new Cell(group.Key, "R"), new Cell(sum, format),
                        double.IsNaN(min) ? new Cell("", "R") : new Cell(min, format),
                        double.IsNaN(max) ? new Cell("", "R") : new Cell(max, format),
                        standardCell, new Cell(acceptability, style, "R")
                        ));
                    // IsWarnExist is only ever set to true here, never cleared.
                    if (isWarn)
                    {
                        provider31371.IsWarnExist = true;
                    }
                }
            }
            // Every group may have been skipped even though peaks existed, so an empty table also
            // yields null.
            if (reportSubSection.Table.Count < 1)
            {
                return null;
            }
            if (needMessage)
            {
                reportSubSection.Messages.AddCell(Resources.Gost31371NoPeakInTable1, "R");
            }
            return reportSubSection;
        }
    }
}
