/*
 * Prepares a package of chromatogram results for combining. It can replace the package's
 * chromatograms with ones built from a spreadsheet, then copies ambient pressure and temperature,
 * normalises peak names and groups, and fills undetected peaks from weighted group means. It then
 * collects the permanent peaks into a sorted list of wrappers. PreparationProcess runs these steps
 * in a fixed order and stores that list in data.AllPeaks. ReCalcConc2 averages concentrations over
 * wrappers sharing a name into the second set of concentration fields, and GetAllGruppedPeaks can
 * first fold each group into one summed wrapper per chromatogram. The static flags set by
 * PreparationProcess are shared state that GetAllGruppedPeaks reads later.
 */
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Welnovel.Analytic31.Combine.Calculations
{
    using Chromatogram = Welnovel.Chromatogram.Model.Chromatogram;

    public class DataPreparation
    {
        /// <summary>
        /// Calculation id under which CombineBase.GetValue looks up this class's parameters in the
        /// settings.
        /// </summary>
        public const string Id = "DataPreparation";
        public const string DataPreparationAverageWithoutZero = "DataPreparationAverageWithoutZero";
        public static readonly string VolumeConverted = "VolumeConverted";

        private const string DataPreparationSumComponents = "DataPreparationSumComponents";
        private const string DataPreparationOutputNullComponents = "DataPreparationOutputNullComponents";

        /// <summary>
        /// Each parameter default here matches the fallback later passed to CombineBase.GetValue,
        /// so with a missing parameter summing by groups is on and the other two options are off;
        /// the calculation starts active but not enabled.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            return new CalculationSettings
            {
                Id = Id,
                Version = 5,
                IsActive = true,
                IsEnabled = false,
                Parameters = new System.Collections.ObjectModel.ObservableCollection<Parameter>
                {
                    new Parameter{Name=DataPreparationSumComponents, Value = true},
                    new Parameter{Name=DataPreparationAverageWithoutZero, Value = false},
                    new Parameter{Name=DataPreparationOutputNullComponents, Value = false},
                    new Parameter{Name="DataPreparationXlsxFile", Action=ActionId.File, Value = string.Empty}
                }
            };
        }

        /// <summary>
        /// Overwritten on every PreparationProcess call and shared by all callers;
        /// GetAllGruppedPeaks reads it, so it reflects the settings of the most recent preparation,
        /// not any settings of its own.
        /// </summary>
        public static bool IsSumByGroups { get; set; }

        public static bool IsAverageWithoutZero { get; set; }

        public static bool IsOutputNullComponents { get; set; }

        /// <summary>
        /// Mutates the given data in place and returns the same object; the order of the steps
        /// below matters.
        /// </summary>
        public static CombineData PreparationProcess(CombineData data, CombineSettings settings)
        {
            // получаем результаты из хроматограмм ввода данных
            var chromatoramViaXlsx = CombineBase.CreateDataFromXlsx(settings.Calculations, data, false);

            // An empty spreadsheet result leaves the existing chromatograms untouched; otherwise
            // all of them are discarded, the first imported one becomes the package's main
            // Chromatogram and the rest are added after it.
            if (chromatoramViaXlsx.Count > 0)
            {
                var isFirst = true;
                data.Package.Chromatograms.Clear();
                foreach (var chrom in chromatoramViaXlsx)
                {
                    if (isFirst)
                    {
                        data.Package.Chromatogram = chrom;
                        isFirst = false;
                    }
                    else
                    {
                        data.Package.AddChromatogram(chrom);
                    }
                }
            }
            
            // Runs after the replacement, so pressure and temperature come from the main
            // chromatogram of the final set.
            GetPressureAndTemperature(data);

            // Подготовить компоненты: заменить символы кириллицы, заполнить группы компонентов
            PreparationNamesAndGroups(data.Package);

            // Must follow name preparation, because undetected peaks are matched to others by
            // Group, which is only then filled in for peaks without a group.
            CalcUndetected(data);

            // These flags are stored statically for later steps; GetAllPeaks below reads its own
            // options straight from the settings instead.
            IsSumByGroups = CombineBase.GetValue<bool>(settings.Calculations, Id, DataPreparationSumComponents, true);
            IsOutputNullComponents = CombineBase.GetValue<bool>(settings.Calculations, Id, DataPreparationOutputNullComponents, false);
            IsAverageWithoutZero = CombineBase.GetValue<bool>(settings.Calculations, Id, DataPreparationAverageWithoutZero, false);

            // Проинициализировать копию всех пиков хроматограммы для дальнейшего поиска их копий в других
            data.AllPeaks = GetAllPeaks(data, settings, ChromFilter.All);
            
            return data;
        }

        /// <summary>
        /// Works only on peaks of integrable channels in every chromatogram of the package.
        /// </summary>
        private static void PreparationNamesAndGroups(ChromatogramPackage package)
        {
            foreach (var chromatogram in package.AllChromatograms)
            {
                foreach (var channel in chromatogram.Channels.Where(c => c.IsIntegrable))
                {
                    foreach (var peak in channel.Peaks)
                    {
                        // A name made only of the Cyrillic letters С, О, Н and digits, such as a
                        // Cyrillic "СН4", is rewritten with the Latin look-alikes to "CH4"; names
                        // with any other character are left as they are.
                        if (!string.IsNullOrEmpty(peak.Name) && Regex.IsMatch(peak.Name, @"^[СОН0-9]+$"))
                        {
                            peak.Name = peak.Name.Replace("С", "C").Replace("О", "O").Replace("Н", "H");
                        }

                        // The incoming group is saved first (null becomes empty), then a peak
                        // without a group becomes its own group named after the peak, so every
                        // named peak can be grouped later.
                        peak.OriginalGroup = peak.Group ?? string.Empty;
                        if (string.IsNullOrEmpty(peak.Group))
                        {
                            peak.Group = peak.Name;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives an undetected peak with a positive concentration the inverse-variance weighted
        /// mean of the peaks in its group and channel that have positive, non-NaN value and delta.
        /// </summary>
        private static void CalcUndetected(CombineData data)
        {
            foreach (var chromatogram in data.Package.AllChromatograms)
            {
                foreach (var channel in chromatogram.Channels.Where(c => c.IsIntegrable))
                {
                    var undetecteds = channel.Peaks.Where(p => p.Calculation.Concentration.Value > 0 && p.Identification == PeakIdentification.Undetected).ToList();
                    // Groups are formed per channel, so peaks are never averaged across channels
                    // or chromatograms.
                    foreach (var group in undetecteds.GroupBy(p => p.Group))
                    {
                        if (group != null && !string.IsNullOrEmpty(group.Key))
                        {
                            // The undetected peaks themselves also qualify here when their own
                            // delta is positive.
                            var othersInGroup = channel.Peaks.Where(p => !double.IsNaN(p.Calculation.Concentration.Value) && !double.IsNaN(p.Calculation.Concentration.Delta) && p.Calculation.Concentration.Value > 0 && p.Calculation.Concentration.Delta > 0 && p.Group == group.Key)
                                .ToList();
                            // For values 2 and 4 with deltas 1 and 1, numerator is 2 + 4 = 6 and
                            // denominator 1 + 1 = 2, giving a value of 3.
                            var avgNumerator = othersInGroup.Sum(p => p.Calculation.Concentration.Value / Math.Pow(p.Calculation.Concentration.Delta, 2));
                            var avgDenominator = othersInGroup.Sum(p => 1 / Math.Pow(p.Calculation.Concentration.Delta, 2));
                            var undetected = undetecteds.FirstOrDefault(p => p.Group == group.Key);

                            // With no qualifying peaks the denominator is 0 and the undetected
                            // peak keeps its values; only the first undetected peak found in the
                            // group is written.
                            if (undetected != null && Math.Abs(avgDenominator) > 1e-9)
                            {
                                undetected.Calculation.Concentration.Value = avgNumerator / avgDenominator;
                                // Delta is sqrt(count / sum of 1/delta²); for the example above
                                // sqrt(2 / 2) = 1.
                                undetected.Calculation.Concentration.Delta = Math.Sqrt(othersInGroup.Count / avgDenominator);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Selects chromatograms by purpose and collects their peaks with the overload below.
        /// </summary>
        public static List<PeakWrapper> GetAllPeaks(CombineData data, CombineSettings settings, ChromFilter filter = ChromFilter.All)
        {
            return GetAllPeaks(GetChromatograms(data.Package, filter), settings);
        }

        /// <summary>
        /// Wraps every permanent peak of integrable channels, skipping unnamed peaks always and
        /// zero-concentration peaks unless the output-null option is set.
        /// </summary>
        public static List<PeakWrapper> GetAllPeaks(IEnumerable<Chromatogram> chromatograms, CombineSettings settings)
        {
            var allPeaks = new List<PeakWrapper>();
            var isOutputNullComponents = CombineBase.GetValue<bool>(settings.Calculations, Id, DataPreparationOutputNullComponents, false);

            foreach (var chromatogram in chromatograms)
            {
                foreach (var channel in chromatogram.Channels.Where(c => c.IsIntegrable))
                {
                    foreach (var peak in channel.Peaks.Where(p => p.IsPermanent))
                    {
                        // A peak counts as null only when both its calculated and its own
                        // concentration are zero or NaN; one usable value keeps it.
                        var isNullConc = peak.Calculation.Concentration.Value.IsZeroOrNan() && peak.Concentration.Value.IsZeroOrNan();
                        if (!isOutputNullComponents && isNullConc)
                        {
                            continue;
                        }

                        if (!string.IsNullOrEmpty(peak.Name))
                        {
                            // Names and groups are rewritten on the underlying peaks, so the
                            // change persists beyond the returned list.
                            peak.Name = CombineHelper.ConvertCyrName(peak.Name);
                            peak.Group = CombineHelper.ConvertCyrName(peak.Group);

                            var peakWrapper = new PeakWrapper(chromatogram, channel, peak);
                            allPeaks.Add(peakWrapper);
                        }
                    }
                }
            }

            var isAverageWithoutZero = CombineBase.GetValue<bool>(settings.Calculations, Id, DataPreparationAverageWithoutZero, false);

            // Runs on the unsorted list; the wrappers are mutated in place, so the sorted copy
            // returned below carries the averaged second concentrations.
            ReCalcConc2(allPeaks, isAverageWithoutZero);
            
            // Ordered by ordinal number, with retention time breaking ties.
            return allPeaks.OrderBy(p => p.OrdinalNumber).ThenBy(p => p.Time).ToList();
        }

        /// <summary>
        /// For each peak name across all chromatograms, averages the concentration values and
        /// deltas and stores the means in the Conc2, ConcMolar2, ConcMass2 and ConcVolume2 fields
        /// of every averaged peak.
        /// </summary>
        public static void ReCalcConc2(IEnumerable<PeakWrapper> allPeaks, bool isAverageWithoutZero)
        {
            foreach (var group in allPeaks.GroupBy(p => p.Name))
            {
                // With isAverageWithoutZero only peaks whose Conc value is positive are averaged
                // and updated; the others keep their previous second concentrations.
                var groupPeaks = isAverageWithoutZero ? allPeaks.Where(p => p.Name == @group.Key && p.Conc.Value > 0).ToList()
                    : allPeaks.Where(p => p.Name == @group.Key).ToList();
                if (groupPeaks.Any())
                {
                    foreach (var peak in groupPeaks)
                    {
                        // A missing primary delta (zero, negative or NaN, since the test is
                        // negated) is first taken from the second field so it is not averaged in
                        // as zero or NaN.
                        if (peak.Conc2.Delta > 0 && !(peak.Conc.Delta > 0))
                        {
                            peak.Conc.Delta = peak.Conc2.Delta;
                        }

                        if (peak.ConcMolar2.Delta > 0 && !(peak.ConcMolar.Delta > 0))
                        {
                            peak.ConcMolar.Delta = peak.ConcMolar2.Delta;
                        }

                        if (peak.ConcMass2.Delta > 0 && !(peak.ConcMass.Delta > 0))
                        {
                            peak.ConcMass.Delta = peak.ConcMass2.Delta;
                        }

                        if (peak.ConcVolume2.Delta > 0 && !(peak.ConcVolume.Delta > 0))
                        {
                            peak.ConcVolume.Delta = peak.ConcVolume2.Delta;
                        }
                    }

                    // Values 2 and 4 with deltas 0.2 and 0.4 give 3 ± 0.3 for every peak of that
                    // name; any NaN value makes the mean NaN.
                    var newConc = new DeltaValue { Value = groupPeaks.Average(p => p.Conc.Value), Delta = groupPeaks.Average(p => p.Conc.Delta) };
                    var gpm = groupPeaks.Where(p => p.ConcMolar != null);
                    // When no peak has a molar concentration, value and delta become NaN instead
                    // of throwing on an empty average; the mass and volume means below follow the
                    // same rule.
                    var newConcM = new DeltaValue { Value = gpm.Any() ? gpm.Average(p => p.ConcMolar.Value) : double.NaN, Delta = gpm.Any() ? gpm.Average(p => p.ConcMolar.Delta) : double.NaN };
                    var gpma = groupPeaks.Where(p => p.ConcMass != null);
                    var newConcMa = new DeltaValue { Value = gpma.Any() ? gpma.Average(p => p.ConcMass.Value) : double.NaN, Delta = gpma.Any() ? gpma.Average(p => p.ConcMass.Delta) : double.NaN };
                    var gpv = groupPeaks.Where(p => p.ConcVolume != null);
                    var newConcV = new DeltaValue { Value = gpv.Any() ? gpv.Average(p => p.ConcVolume.Value) : double.NaN, Delta = gpv.Any() ? gpv.Average(p => p.ConcVolume.Delta) : double.NaN };

                    // Fresh DeltaValue objects per peak, so later edits to one peak's second
                    // concentration do not touch the others.
                    foreach (var pk in groupPeaks)
                    {
                        pk.Conc2 = new DeltaValue { Value = newConc.Value, Delta = newConc.Delta };
                        pk.ConcMass2 = new DeltaValue { Value = newConcMa.Value, Delta = newConcMa.Delta };
                        pk.ConcMolar2 = new DeltaValue { Value = newConcM.Value, Delta = newConcM.Delta };
                        pk.ConcVolume2 = new DeltaValue { Value = newConcV.Value, Delta = newConcV.Delta };
                    }
                }
            }
        }

        /// <summary>
        /// Depends on IsSumByGroups from the latest PreparationProcess call; when it is off the
        /// peaks pass through unchanged apart from the averaging.
        /// </summary>
        public static List<PeakWrapper> GetAllGruppedPeaks(List<PeakWrapper> allPeaks, bool isAverageWithoutZero)
        {
            if (IsSumByGroups)
            {
                var groupPeaks = new List<PeakWrapper>();
                // Every group key is tried against every chromatogram id, and the combinations
                // with no peaks are skipped below.
                var groupsCi = allPeaks.GroupBy(p => p.ChromId);
                var gruops = allPeaks.GroupBy(p => p.Group);
                foreach (var groupChromId in groupsCi)
                {
                    var peaksCi = allPeaks.Where(p => p.ChromId == groupChromId.Key);
                    if (peaksCi.Any())
                    {
                        foreach (var group in gruops)
                        {
                            // All peaks of one group within one chromatogram; their first member
                            // becomes the single representative.
                            var groupP = peaksCi.Where(p => p.Group == @group.Key).ToArray();
                            if (groupP.Length >= 1)
                            {
                                var newp = groupP[0];
                                // Such a first member, usually a peak that got its group from its
                                // own name, is passed through unchanged and the group's other
                                // members are neither summed nor returned.
                                if (newp.Name == newp.Group)
                                {
                                    groupPeaks.Add(newp);
                                    continue;
                                }

                                // The first wrapper is renamed and overwritten in place, so the
                                // same objects in allPeaks change too, and the other members are
                                // left out of the result.
                                newp.Name = @group.Key;
                                // Only positive areas are summed; for areas 10, 0 and 5 the group
                                // area is 15.
                                newp.Area = groupP.Where(p => p.Area > 0).Sum(p => p.Area);
                                // Only positive values count here; for 1.5, 0 and 2.5 the summed
                                // Conc value is 4.
                                var s1 = groupP.Where(p => p.Conc?.Value > 0).Sum(p => p.Conc?.Value ?? 0);
                                // Each Delta here is the root-sum-square of the positive deltas.
                                // For deltas 3 and 4, Conc.Delta and ConcStandard.Delta are both 5.
                                var s2 = groupP.Where(p => p.Conc?.Delta > 0).Sum(p => Math.Pow(p.Conc?.Delta ?? 0, 2));
                                newp.Conc = new DeltaValue { Value = s1, Delta = Math.Sqrt(s2) };
                                var s3 = groupP.Where(p => p.ConcMass?.Value > 0).Sum(p => p.ConcMass?.Value ?? 0);
                                var s4 = groupP.Where(p => p.ConcMass?.Delta > 0).Sum(p => Math.Pow(p.ConcMass?.Delta ?? 0, 2));
                                newp.ConcMass = new DeltaValue { Value = s3, Delta = Math.Sqrt(s4) };
                                var s5 = groupP.Where(p => p.ConcMolar?.Value > 0).Sum(p => p.ConcMolar?.Value ?? 0);
                                var s6 = groupP.Where(p => p.ConcMolar?.Delta > 0).Sum(p => Math.Pow(p.ConcMolar?.Delta ?? 0, 2));
                                newp.ConcMolar = new DeltaValue { Value = s5, Delta = Math.Sqrt(s6) };
                                var s7 = groupP.Where(p => p.ConcVolume?.Value > 0).Sum(p => p.ConcVolume?.Value ?? 0);
                                var s8 = groupP.Where(p => p.ConcVolume?.Delta > 0).Sum(p => Math.Pow(p.ConcVolume?.Delta ?? 0, 2));
                                newp.ConcVolume = new DeltaValue { Value = s7, Delta = Math.Sqrt(s8) };
                                var s9 = groupP.Where(p => p.ConcStandard?.Value > 0).Sum(p => p.ConcStandard?.Value ?? 0);
                                var s10 = groupP.Where(p => p.ConcStandard?.Delta > 0).Sum(p => Math.Pow(p.ConcStandard?.Delta ?? 0, 2));
                                newp.ConcStandard = new DeltaValue { Value = s9, Delta = Math.Sqrt(s10) };
                                groupPeaks.Add(newp);
                            }
                        }
                    }
                }

                // Averages the summed group peaks by name, now the group key, across
                // chromatograms.
                ReCalcConc2(groupPeaks, isAverageWithoutZero);
                return groupPeaks;
            }

            // Averages the ungrouped peaks by name and returns the same list instance.
            ReCalcConc2(allPeaks, isAverageWithoutZero);
            return allPeaks;
        }

        /// <summary>
        /// Each branch returns a materialised list, so later changes to the package do not alter
        /// the selection.
        /// </summary>
        private static IEnumerable<Chromatogram> GetChromatograms(ChromatogramPackage package, ChromFilter filter)
        {
            switch (filter)
            {
                case ChromFilter.All:
                    return package.AllChromatograms.ToList();

                // Despite its name, this filter takes calibration and control chromatograms.
                case ChromFilter.CalibrationAndAnalytic:
                    return package.AllChromatograms.Where(c => c.Purpose == ChromatogramPurpose.Calibration || c.Purpose == ChromatogramPurpose.Control).ToList();

                case ChromFilter.Calibration:
                    return package.AllChromatograms.Where(c => c.Purpose == ChromatogramPurpose.Calibration).ToList();

                // Same purposes as above, further limited to chromatograms for which
                // CombineHelper.IsConcStandardExist returns true.
                case ChromFilter.CalibrationConc:
                    return package.AllChromatograms.Where(c => c.Purpose == ChromatogramPurpose.Calibration || c.Purpose == ChromatogramPurpose.Control)
                        .Where(chromatogram => CombineHelper.IsConcStandardExist(chromatogram)).ToList();

                case ChromFilter.Sampling:
                    return package.AllChromatograms.Where(c => c.Purpose == ChromatogramPurpose.Sampling).ToList();

                case ChromFilter.Verification:
                    return package.AllChromatograms.Where(c => c.Purpose == ChromatogramPurpose.Verification).ToList();

                // Unknown filter values fall back to every chromatogram.
                default:
                    return package.AllChromatograms.ToList();
            }
        }

        /// <summary>
        /// Reads only the package's main chromatogram, so the other chromatograms' ambient
        /// conditions are not used.
        /// </summary>
        private static void GetPressureAndTemperature(CombineData data)
        {
            data.Pressure = data.Package.Chromatogram.AmbientPressure;
            data.Temperature = data.Package.Chromatogram.AmbientTemperature;
        }
    }
}
