/*
 * Computes repeatability results for a composite distillation package. After an optional
 * normalization-channel check, CalcDistillation gets the peaks and concentrations for each
 * chromatogram. GetAvgTables then arranges those results into per-composition average tables, and
 * the injected calculator fills in the repeatability limit and acceptability of each fraction.
 * Everything is gathered into a RepeatabilityResult. DistillationException raised during the
 * calculation is recorded in the result's messages instead of being thrown. The normalization
 * checks run before that and throw to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.Combine.Calculations;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class RepeatabilityDistillationCalculator : DistillationBaseCalculator
    {
        private readonly IRepeatabilityLimitCalculator _repeatabilityCalculator;

        public RepeatabilityDistillationCalculator(ICollection<DistComponent> components,
            IRepeatabilityLimitCalculator repeatabilityCalculator,
            IRepeatabilityDistillationConfig config)
            : base(components, config)
        {
            _repeatabilityCalculator = repeatabilityCalculator;
        }
        
        /// <summary>
        /// Re-exposes the base configuration as the repeatability config that the constructor
        /// passed in.
        /// </summary>
        private IRepeatabilityDistillationConfig Conf => (IRepeatabilityDistillationConfig) base.Conf;

        public RepeatabilityResult CalculateRepeatabilityDistillation(RepeatabilityCompositionDistillationPackage package, bool isDg, bool checkNormChannel = true, double ugcVolume = 0)
        {
            if (checkNormChannel)
            {
                // When no package has a normalization channel, the exception depends on whether a
                // channel at least carries the normalization name: if one does, SimDis is reported
                // missing; otherwise the normalization detector is.
                if (!package.Packages.Any(subDistPkg => subDistPkg.NormalizationChannel != null))
                {
                    if (package.Packages.Any(subDistPkg => subDistPkg.Channels.Any(ch => ch.HasNormalizationChannelName)))
                    {
                        throw new DistillationSimDisNotFoundException();
                    }

                    throw new DistillationNormDetectorNotFoundException();
                }
            }

            var res = new RepeatabilityResult { PackageId = package.PackageId, NormalizationChannelId = package.NormalizationChannelId };

            try
            {
                var distResults = CalcDistillation(package);
                var isByGroups = Conf.CalculationType == CompositionCalculationType.ByGroups;
                var tables = GetAvgTables(distResults, package.ChannelCompositions, isByGroups);
                // For DG with component-level tables, a second set grouped by groups is built;
                // otherwise groupTables is the very same list as tables.
                var groupTables = isDg && !isByGroups ? GetAvgTables(distResults, package.ChannelCompositions, true) : tables;

                // Sum of the average concentrations over all fractions of the primary tables,
                // before any normalization.
                var sumUnnormConc = tables.SelectMany(tbl => tbl).Sum(f => f.AvgConcentration);

                res.Helium = double.NaN;
                if (isDg && ugcVolume > 0)
                {
                    // Helium share in percent. For example, ugcVolume 20 and Tedlar volume 180
                    // give 100·20/200 = 10, which is also added to the sum.
                    res.Helium = (100 * ugcVolume) / (ugcVolume + package.TedlarPackageVolume);
                    sumUnnormConc += res.Helium;
                }

                res.SumUnnormConcentrations = sumUnnormConc;

                // ReferenceEquals prevents the same fractions from being processed twice when both
                // table lists are one list.
                foreach (var table in ReferenceEquals(groupTables, tables) ? tables : tables.Concat(groupTables))
                {
                    foreach (var fraction in table)
                    {
                        fraction.RepeatabilityLimit = _repeatabilityCalculator.CalcRepeatabilityLimit(fraction);
                        fraction.Acceptability = _repeatabilityCalculator.CalcAcceptability(fraction);

                        FractionExtensions.DefineSortData(this, fraction);
                    }
                }

                res.AverageTables = tables;
                res.GroupAverageTables = groupTables;

                var packageResults = new List<DistillationPackageResult>();
                foreach (var curDistResult in distResults)
                {
                    packageResults.Add(curDistResult.DistillationPackageResult);
                }

                res.DistillationCommonResult = new DistillationCommonResult(packageResults);
            }
            catch (DistillationException ex)
            {
                res.ExceptionMessages.Add(ex.Message);
            }

            return res;
        }

        /// <summary>
        /// Packages whose GetPeaks yields no peaks are dropped and get no result or table column.
        /// With a Relative response factor, sumAbsNormConc is the sum over components of each
        /// component's mean concentration, taken over absolute or undetected non-paraffin peaks. It
        /// is computed per channel composition, for packages without a normalization detector only.
        /// Each package's concentrations are then calculated with that shared sum, which stays 0
        /// otherwise.
        /// </summary>
        private List<DistillationTempResult> CalcDistillation(RepeatabilityCompositionDistillationPackage package)
        {
            var respFactor = Conf.ResponseFactor;

            var exTempPackages = new List<ExtendedDistillationPackage>();
            double sumAbsNormConc = 0;
            foreach (var pkg in package.Packages)
            {
                List<string> errMessages;
                Chromatogram.Model.Helpers.LinearChange ribbonMolarMassesByTemp;
                var resPeaks = GetPeaks(pkg, true, out errMessages, out ribbonMolarMassesByTemp);

                if (resPeaks.Count() >= 1)
                {
                    var absPeaks = resPeaks.Where(p => (p.IsAbsolute || !p.IsDetected) && !p.IsParaffin).ToList();
                    var tempPkg = new ExtendedDistillationPackage
                    {
                        Uid = pkg.Uid,
                        PackageId = pkg.PackageId,
                        ChannelCompositionId = pkg.ChannelCompositionId,
                        ChannelsName = pkg.Channels.Select(ch => ch.Channel.Name).ToList(),
                        Peaks = resPeaks,
                        AbsPeaks = absPeaks,
                        NormalizationChannelId = pkg.NormalizationChannelId,
                        RibbonMolarMassesByTemp = ribbonMolarMassesByTemp,
                        ChromatogramNumber = pkg.ChromatogramNumber,
                        ChromatogramVolume = pkg.ChromatogramVolume,
                        IsExistNormDetector = pkg.IsExistNormDetector
                    };

                    exTempPackages.Add(tempPkg);
                }
            }

            if (respFactor == DistillationResponseFactor.Relative)
            {
                foreach (var pkgs in exTempPackages.Where(p => !p.IsExistNormDetector).GroupBy(ch => ch.ChannelCompositionId))
                {
                    // The divisor is the number of chromatograms in the composition. For example,
                    // component X at 4 and 6 in two chromatograms adds 5. X present in only one of
                    // them at 4 adds 2.
                    var chromatogramsCount = pkgs.Count();
                    foreach (var absdps in pkgs.SelectMany(p => p.AbsPeaks).GroupBy(absdp => absdp.ComponentName))
                    {
                        var curConc = absdps.Sum(peak => peak.Concentration) / chromatogramsCount;
                        sumAbsNormConc += curConc;
                    }
                }
            }

            var tempResults = new List<DistillationTempResult>();
            foreach (var extDistPkg in exTempPackages)
            {
                var res = CalculateConcentrations(
                    extDistPkg.Peaks,
                    extDistPkg.Uid,
                    extDistPkg.PackageId,
                    extDistPkg.RibbonMolarMassesByTemp,
                    false,
                    Conf.NormPercent,
                    0,
                    sumAbsNormConc,
                    extDistPkg.ChromatogramVolume);

                var tempRes = new DistillationTempResult
                {
                    ChannelsName = extDistPkg.ChannelsName,
                    ChromatogramUid = extDistPkg.Uid,
                    ChromatogramNumber = extDistPkg.ChromatogramNumber,
                    DistillationPackageResult = res,
                    NormalizationChannelId = extDistPkg.NormalizationChannelId,
                    IsExistNormDetector = extDistPkg.IsExistNormDetector
                };

                tempResults.Add(tempRes);
            }

            return tempResults;
        }

        /// <summary>
        /// Makes two passes, first over results with a normalization detector and then over those
        /// without, so tables with a detector come first. In each pass, one table is built per
        /// channel composition that has results. All tables of a pass share one name made from the
        /// distinct channel names, with the normalization channel first. Each table gets a row per
        /// fraction name, with one value slot per chromatogram.
        /// </summary>
        private List<AverageTable<DistCommonFraction>> GetAvgTables(IEnumerable<DistillationTempResult> distResults,
            System.Collections.ObjectModel.ReadOnlyCollection<RepeatabilityCompositionDistillationPackage.RepeatabilityChannelComposition> channelCompositions,
            bool isByGroups)
        {
            var tables = new List<AverageTable<DistCommonFraction>>();
            foreach (bool state in new List<bool> { true, false })
            {
                var tmpResults = distResults.Where(r => r.IsExistNormDetector == state);

                if (tmpResults.Any())
                {
                    // The normalization channel id for the table name is taken from the first
                    // result of the pass.
                    var curExample = tmpResults.FirstOrDefault();
                    var normalizationChannelId = curExample.NormalizationChannelId;

                    var channels = tmpResults.SelectMany(r => r.ChannelsName).Distinct();
                    // The name comparison ignores case, so the normalization channel is moved to
                    // the front whatever its capitalization.
                    var tableName = string.Join(" / ", channels.OrderByDescending(chnName => chnName.Equals(normalizationChannelId, StringComparison.InvariantCultureIgnoreCase)).ThenBy(DistillationCommonFunctions.IdentityFunction));

                    foreach (var channelComposition in channelCompositions)
                    {
                        var curCompositionResults = tmpResults.Where(d => channelComposition.ChromatogramUids.Contains(d.ChromatogramUid));

                        if (curCompositionResults.Any())
                        {
                            var chromatogramUids = curCompositionResults.Select(t => t.ChromatogramUid);
                            var chromatogramNumbers = curCompositionResults.Select(t => t.ChromatogramNumber);
                            var table = new AverageTable<DistCommonFraction>(tableName,
                            channelComposition.Id,
                                chromatogramUids,
                                chromatogramNumbers);

                            // The slot count equals the number of chromatograms in this
                            // composition and pass, matching the table's uid array.
                            var countOfValues = chromatogramNumbers.Count();
                            foreach (var res in curCompositionResults)
                            {
                                var chromatogramId = res.ChromatogramUid;

                                // Group fractions or component temperature fractions, depending on
                                // isByGroups; both are read as DistCommonFraction.
                                var fractions = isByGroups ? res.DistillationPackageResult.Groups : (IEnumerable)res.DistillationPackageResult.ComponentTemperatureFractions;
                                foreach (DistCommonFraction groupFraction in fractions.Cast<DistCommonFraction>().ToList())
                                {
                                    var fractionName = groupFraction.Name;
                                    // The first chromatogram that reports a fraction creates its
                                    // row. A chromatogram without that fraction leaves its slot
                                    // unset.
                                    if (!table.ContainsFraction(fractionName))
                                    {
                                        table.AddFraction(fractionName, countOfValues);
                                    }

                                    var key = new AverageTable<DistCommonFraction>.ChromatogramFractionKey(groupFraction.Name, chromatogramId);
                                    table.SetValue(key, groupFraction);
                                }
                            }

                            tables.Add(table);
                        }
                    }
                }
            }

            return tables;
        }

        /// <summary>
        /// Per-chromatogram data carried from peak extraction to concentration calculation;
        /// AbsPeaks feeds only the Relative-factor sum.
        /// </summary>
        private class ExtendedDistillationPackage
        {
            public string Uid;
            public string PackageId;
            public string ChannelCompositionId;
            public List<string> ChannelsName;
            public List<DistPeak> Peaks;
            public List<DistPeak> AbsPeaks;
            public string NormalizationChannelId;
            public int ChromatogramNumber;
            public double ChromatogramVolume;
            public bool IsExistNormDetector;
            public Chromatogram.Model.Helpers.LinearChange RibbonMolarMassesByTemp;
        }
        
        /// <summary>
        /// Per-chromatogram calculation output, which GetAvgTables filters by detector state and
        /// composition uid.
        /// </summary>
        private class DistillationTempResult
        {
            public List<string> ChannelsName;
            public string ChromatogramUid;
            public int ChromatogramNumber;
            public DistillationPackageResult DistillationPackageResult;
            public string NormalizationChannelId;
            public bool IsExistNormDetector;
        }
    }
}
