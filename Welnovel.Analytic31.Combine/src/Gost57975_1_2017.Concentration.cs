/*
 * Gathers peaks from the analysis chromatograms into wrapper lists, turns peak areas into
 * concentrations and then averages those concentrations across chromatograms. GetAllAnalysisPeaks
 * builds the lists: named permanent peaks get their own wrappers, and unnamed peaks are summed
 * into a named or unnamed wrapper in the same chromatogram. CalcConcentration rewrites each
 * wrapper's Conc from its area, the sample volume and a calibration factor stored on a matching
 * calibrated peak. CalcConc2 reads those Conc values and writes per-name averages into Conc2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Chromatogram.Model;
using Welnovel.Reference.Helpers;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// ГОСТ 57975-2017
    /// </summary>
    public partial class Gost57975_1_2017
    {
        /// <summary>
        /// Always fills allIndividualPeaks, but fills allPeaks only when isCalcComposition is true.
        /// isExistUnknownPeaks becomes true if any integrable channel has a peak with positive area
        /// and no name, group or standard.
        /// </summary>
        private static void GetAllAnalysisPeaks(CombineData data, bool isCalcComposition, out List<PeakWrapper> allPeaks, out List<PeakWrapper> allIndividualPeaks, out bool isExistUnknownPeaks)
        {
            var chroms = data.Package.AllChromatograms.Where(c => c.Purpose == ChromatogramPurpose.Analysis);
            isExistUnknownPeaks = false;
            allPeaks = new List<PeakWrapper>();
            allIndividualPeaks = new List<PeakWrapper>();
            foreach (var c in chroms)
            {
                foreach (var ch in c.Channels.Where(ch => ch.IsIntegrable))
                {
                    if (ch.Peaks.Any(p => string.IsNullOrEmpty(p.Name) && string.IsNullOrEmpty(p.Group) && string.IsNullOrEmpty(p.Standard) && p.Calculation.Area > 0))
                    {
                        isExistUnknownPeaks = true;
                    }

                    foreach (var p in ch.Peaks.Where(p => p.IsPermanent && !string.IsNullOrEmpty(p.Name)))
                    {
                        // Renames the underlying chromatogram peaks in place, so the converted
                        // names remain after this method returns.
                        p.Name = p.Name.ConvertCyrName();
                        p.Group = p.Group.ConvertCyrName();
                        if (isCalcComposition)
                        {
                            // Two wrappers are built, so each list holds its own object and sums
                            // added to one are not added to the other.
                            var peak = new PeakWrapper(c, ch, p);
                            allPeaks.Add(peak);
                        }
                        var individualPeak = new PeakWrapper(c, ch, p);
                        allIndividualPeaks.Add(individualPeak);
                    }

                    // For an unnamed peak, the target name comes from its Standard. Failing that,
                    // it comes from a named individual peak that is a synonym of its Group. That
                    // lookup searches every wrapper collected so far, including those from earlier
                    // chromatograms.
                    foreach (var p in ch.Peaks.Where(p => string.IsNullOrEmpty(p.Name) && p.Calculation.Area > 0))
                    {
                        string standardName = p.Standard?.ConvertCyrName() ?? "";
                        if (string.IsNullOrEmpty(standardName))
                        {
                            if (!string.IsNullOrEmpty(p.Group))
                            {
                                var synonimPeak = allIndividualPeaks.FirstOrDefault(pk => CombineBase.IsRefSynonim(data, Id, pk.Name, p.Group));
                                if (synonimPeak != null)
                                {
                                    standardName = synonimPeak.Name;
                                }
                            }
                        }

                        if (isCalcComposition)
                        {
                            // The first unresolved unnamed peak of a chromatogram becomes that
                            // chromatogram's single unnamed wrapper, and later ones are added into
                            // it. If a standard name is found but no wrapper with that name exists
                            // for this chromatogram, the peak is left out of allPeaks.
                            if (string.IsNullOrEmpty(standardName) && !allPeaks.Any(pk => pk.ChromId == c.Id && string.IsNullOrEmpty(pk.Name)))
                            {
                                var peak = new PeakWrapper(c, ch, p);
                                allPeaks.Add(peak);
                            }
                            else
                            {
                                var sumPeak = allPeaks.FirstOrDefault(pk => pk.ChromId == c.Id && (string.IsNullOrEmpty(standardName) ? string.IsNullOrEmpty(pk.Name) : pk.Name == standardName));
                                if (sumPeak != null)
                                {
                                    sumPeak.Area += p.Calculation.Area;
                                    sumPeak.Conc.Value += p.Calculation.Concentration.Value;
                                    // The delta is combined in quadrature with the added
                                    // concentration value. For example, a delta of 3 plus a value
                                    // of 4 gives 5.
                                    sumPeak.Conc.Delta = Math.Sqrt(Math.Pow(sumPeak.Conc.Delta, 2) + Math.Pow(p.Calculation.Concentration.Value, 2));
                                }
                            }
                        }

                        if (string.IsNullOrEmpty(standardName))
                        {
                            if (!allIndividualPeaks.Any(pk => pk.ChromId == c.Id && string.IsNullOrEmpty(pk.Name)))
                            {
                                var peak = new PeakWrapper(c, ch, p);
                                allIndividualPeaks.Add(peak);
                                // The continue stops the new wrapper from being summed into itself
                                // by the code below.
                                continue;
                            }
                        }
                        var individualPeak = allIndividualPeaks.FirstOrDefault(pk => pk.ChromId == c.Id && (string.IsNullOrEmpty(standardName) ? string.IsNullOrEmpty(pk.Name) : pk.Name == standardName));
                        if (individualPeak != null)
                        {
                            individualPeak.Area += p.Calculation.Area;
                            individualPeak.Conc.Value += p.Calculation.Concentration.Value;
                            individualPeak.Conc.Delta = Math.Sqrt(Math.Pow(individualPeak.Conc.Delta, 2) + Math.Pow(p.Calculation.Concentration.Value, 2));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works per chromatogram ID. The main component is skipped at first and gets its value
        /// only after every other peak of that sample is done.
        /// </summary>
        private static void CalcConcentration(CombineData data, List<PeakWrapper> allCalibratedPeaks, List<PeakWrapper> allPeaks)
        {
            foreach (var group in allPeaks.GroupBy(p => p.ChromId)) //Для каждой пробы
            {
                var samplePeaks = allPeaks.Where(p => p.ChromId == group.Key);
                if (samplePeaks.Any())
                {
                    string mainComponent = null;
                    var chrom =
                        data.Package.AllChromatograms.FirstOrDefault(c => c.Id == group.Key);
                    if (chrom != null)
                    {
                        mainComponent = chrom.ProcessQuantitation.Basic;
                        bool isMainUsing = !string.IsNullOrEmpty(mainComponent);
                        var volume_ul = chrom.Sample.Volume.Value;
                        foreach (var p in samplePeaks)
                        {
                            if (isMainUsing && p.Name == mainComponent)
                            {
                                continue;
                            }
                            // A wrapper with no positive area takes its standard concentration
                            // when that is positive and gets no factor.
                            if (p.Area <= 0)
                            {
                                if (p.ConcStandard.Value > 0)
                                {
                                    p.Conc = p.ConcStandard;
                                }
                                continue;
                            }

                            double factor = double.NaN;

                            // This area-per-volume value stays as the result when no calibration
                            // factor is found.
                            p.Conc.Value = p.Area / volume_ul;
                            bool isNeedUseMain = false;
                            // Name is tried first, then Standard, then Group. A wrapper with none
                            // of these keeps the plain area-per-volume value.
                            string standardName = string.IsNullOrEmpty(p.Name) ? (string.IsNullOrEmpty(p.Standard) ? "" : p.Standard) : p.Name;
                            if (string.IsNullOrEmpty(standardName))
                            {
                                if (string.IsNullOrEmpty(p.Group))
                                {
                                    continue;
                                }
                                isNeedUseMain = true;
                                standardName = p.Group;
                            }

                            // Names from Name or Standard must match exactly, while a Group name
                            // is matched through the synonym check. The calibrated peak must also
                            // have a positive standard concentration.
                            var standardPeak = allCalibratedPeaks.FirstOrDefault(pk => (isNeedUseMain ? CombineBase.IsRefSynonim(data, Id, pk.Name, standardName) : pk.Name == standardName) && pk.ConcStandard.Value > 0);
                            if (standardPeak != null)
                            {
                                factor = standardPeak.Extras.GetExtraValue("Gost57975_1_2017CalibrationFactorAverage", double.NaN);
                            }

                            if (!double.IsNaN(factor))
                            {
                                // For example, an area of 200, a factor of 0.5 and a volume of 2
                                // µl give 50.
                                p.Conc.Value = p.Area * factor / volume_ul;
                            }
                        }

                        if (isMainUsing)
                        {
                            // The main component takes the remainder to 100. If the others total
                            // 12.5 and 7.5, it gets 80.
                            double sumConc = samplePeaks.Where(p => p.Name != mainComponent).Sum(p => p.Conc.Value);
                            var mainPeak = samplePeaks.FirstOrDefault(p => p.Name == mainComponent);
                            if (mainPeak != null)
                            {
                                mainPeak.Conc.Value = 100 - sumConc;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Null and empty names count as one component. The divisor is the number of distinct
        /// chromatograms across all wrappers, so a component missing from a chromatogram counts
        /// there as zero.
        /// </summary>
        public static void CalcConc2(List<PeakWrapper> allPeaks, bool isByFraction = false)
        {
            var peakGroups = allPeaks.GroupBy(p => p.Name);
            int chromCount = allPeaks.Select(p => p.ChromId).Distinct().Count();
            foreach (var group in peakGroups)
            {
                var list = allPeaks.Where(p => string.IsNullOrEmpty(group.Key) ? string.IsNullOrEmpty(p.Name) : p.Name == group.Key);
                if (list.Count() < 1)
                {
                    continue;
                }
                if (isByFraction)
                {
                    // With isByFraction, each component is split further by Doubles.Value2. NaN
                    // keys are grouped together, and other keys are compared with IsEqual.
                    var fractionGroups = list.GroupBy(p => p.Doubles.Value2);
                    foreach (var fraction in fractionGroups)
                    {
                        CalcConc2OfListPeaks(list.Where(p => double.IsNaN(fraction.Key) ? double.IsNaN(p.Doubles.Value2) : p.Doubles.Value2.IsEqual(fraction.Key)), chromCount);
                    }
                }
                else
                {
                    CalcConc2OfListPeaks(list, chromCount);
                }
            }
        }

        private static void CalcConc2OfListPeaks(IEnumerable<PeakWrapper> allPeaks, int count)
        {
            // If no wrapper has a non-negative concentration, Conc2 is left unchanged.
            if (allPeaks.Count() < 1)
            {
                return;
            }
            var peaksWithConc = allPeaks.Where(p => p.Conc.Value >= 0);
            if (!peaksWithConc.Any())
            {
                return;
            }
            // Negative concentrations are left out of the sum but still receive the average. For
            // example, values 4 and 6 over 4 chromatograms give 2.5.
            var average = peaksWithConc.Sum(p => p.Conc.Value) / count;

            foreach (var p in allPeaks)
            {
                p.Conc2.Value = average;
            }
        }
    }
}
