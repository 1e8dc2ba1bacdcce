/*
 * Turns the peaks of a distillation chromatogram package into slices that carry boiling
 * temperature, K1, molar mass (Mr), mass and concentration. It then groups them into paraffin
 * groups, common groups, temperature fractions and component temperature fractions, and adds a
 * cumulative percent-versus-temperature curve and per-Cn totals. GetPeaks reads and checks the
 * channel peaks, builds the time-to-temperature, time-to-K1 and temperature-to-Mr curves, cuts
 * detected peaks into slices and assigns groups. CalculateConcentrations (or
 * CalculateConcentrationsWithoutNorm) then normalizes slice masses, buckets the slices, spreads K1
 * and Mr back onto slices as configured and assembles the result. Peaks and slices are changed in
 * place, so GetPeaks or CombineCompositions must run before the concentration methods.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Holds the component lookup tables built once in the constructor and the configuration that
    /// selects every calculation mode; the paraffin lookups are built lazily on first use.
    /// </summary>
    public class DistillationBaseCalculator
    {
        private const int Scale = 1;
        /// <summary>
        /// Factor applied to slice responses whose time falls outside the configured Qf window; at
        /// 1 those masses stay as integrated.
        /// </summary>
        private double QfCoefOutOfRange
        {
            get { return 1;}
        }

        /// <summary>
        /// Builds one dictionary keyed by each component's main name and one keyed by every
        /// synonym, both normalized with ToSynonym so lookups ignore the spelling differences that
        /// ToSynonym removes.
        /// </summary>
        public DistillationBaseCalculator(ICollection<DistComponent> components, IDistillationCalculationConfig config)
        {
            // Sorting by Name gives Components an alphabetical order; AsReadOnly yields the
            // ReadOnlyCollection that the cast further down depends on.
            components = components.OrderBy(c => c.Name).ToList().AsReadOnly();
            var componentsBySynonyms = new Dictionary<string, DistComponent>();
            var componentsByNames = new Dictionary<string, DistComponent>();
            foreach (var component in components)
            {
                // A component without Name is keyed by its first entry in Names; First throws if
                // Names is also empty.
                var name = component.Name ?? component.Names.First();
                // Both dictionaries use Add, so two components that normalize to the same name or
                // share a synonym make the constructor throw ArgumentException.
                componentsByNames.Add(name.ToSynonym(),component);
                foreach (string synonym in component.Names)
                    componentsBySynonyms.Add(synonym.ToSynonym(),component);
            }
            Components = (ReadOnlyCollection < DistComponent > ) components;
            ComponentsBySynonyms = componentsBySynonyms;
            ComponentsByNames = componentsByNames;
            Conf = config;
        }

        protected IDistillationCalculationConfig Conf { get; }
        public ReadOnlyCollection<DistComponent> Components { get; }
        public Dictionary<string, DistComponent> ComponentsBySynonyms { get; }
        public Dictionary<string, DistComponent> ComponentsByNames { get; }

        /// <summary>
        /// Re-evaluated on every access, since it is a lazy Where over Components.
        /// </summary>
        public IEnumerable<DistComponent> ParaffinComponents
        {
            get { return Components.Where(component => component.IsParaffin); }
        }

        /// <summary>
        /// Cached after the first call; the set holds the paraffin names exactly as stored on the
        /// components, not passed through ToSynonym.
        /// </summary>
        public HashSet<string> ParaffinSynonyms
        {
            get
            {
                if (_paraffinSynonyms != null)
                    return _paraffinSynonyms;
                _paraffinSynonyms = new HashSet<string>(ParaffinComponentBySynonyms.Keys);
                return _paraffinSynonyms;
            }
        }

        /// <summary>
        /// Maps every name of every paraffin component to that component; ToDictionary throws if
        /// two paraffin components share a name. Keys are raw names, so callers such as
        /// RecalculateMr must look up with the same spelling.
        /// </summary>
        private Dictionary<string, DistComponent> ParaffinComponentBySynonyms
        {
            get
            {
                if (_paraffinSynonyms != null)
                    return _paraffinComponentBySynonyms;
                _paraffinComponentBySynonyms =
                    ParaffinComponents
                    .SelectMany(component => component.Names, (component, name) => new KeyValuePair<string, DistComponent>(name, component))
                    .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                return _paraffinComponentBySynonyms;
            }
        }

        private HashSet<string> _paraffinSynonyms;
        private Dictionary<string, DistComponent> _paraffinComponentBySynonyms;
        
        /// <summary>
        /// Runs GetPeaks and, when any peak survives, CalculateConcentrations with the package's
        /// residue, undetected share and NormChannelMass; the latter only matters under the
        /// Absolute response factor.
        /// </summary>
        public DistillationPackageResult CalculateDistillation(DistillationPackage package, bool calcCustomFractions, double norm, bool throwException, out List<string> checkResults)
        {
            List<DistPeak> peaks = GetPeaks(package, throwException, out checkResults, out var ribbonMolarMassesByTemp);
            // Null covers both failed checks (listed in checkResults) and a package with no usable
            // peaks.
            if(peaks.Count() < 1)
                return null;
            return CalculateConcentrations(peaks, package.Uid, package.PackageId, ribbonMolarMassesByTemp, calcCustomFractions, norm, package.Residue, package.Undetected, package.NormChannelMass);
        }

        public List<DistPeak> GetPeaks(DistillationPackage package, bool throwException, out List<string> checkResults, out LinearChange ribbonMolarMassesByTemp)
        {
            // An empty curve is assigned first so the out parameter is valid on every early return
            // below.
            ribbonMolarMassesByTemp = new LinearChange(new List<KeyValuePair<double, double>>(), Extrapolation.Line);
            var peaks = GetDistillationPeaks(package, throwException, out checkResults);
            // Any check message or an empty peak list stops processing; the messages stay in
            // checkResults for the caller.
            if(checkResults.Count() > 0 || peaks.Count() < 1)
                return new List<DistPeak>();

            // The three ribbon curves are only required when some peak is not absolute, because
            // only such peaks get their temperature, K1 and Mr from the curves.
            bool isIdentifiedNeed = peaks.Any(p => !p.IsAbsolute);
            // Builds the retention-time-to-boiling-temperature curve from the peaks, including
            // those flagged only for ribbon temperatures; isOk reports whether enough data
            // existed.
            var ribbonTemperatures = peaks.Time2Temperature(out var isOk);
            if(isIdentifiedNeed && !isOk)
            {
                checkResults.Add(string.Format(Properties.Resources.DistillationErrorNoDataForBoilingTempByTime, package.PackageId));
                return new List<DistPeak>();
            }

            // Ribbon-only peaks are dropped after the temperature curve is built, so they shape
            // that curve but never feed the K1 or Mr curves and get no slices.
            peaks = peaks.Where(p => !p.IsOnlyForRibbonTemperatures).ToList();
            // K1 outside the calibrated time range is held constant, except in molar calibration
            // units, where it is extrapolated along a line.
            var extrapolation = Extrapolation.Const;
            if (Conf.CalibrationUnits == DistillationCalibrationUnits.Molar)
                extrapolation = Extrapolation.Line;
            // isOk is reused, so each of the three curve checks reports its own message.
            var ribbonCoefficients = peaks.Time2Coefficient(out isOk, extrapolation);
            if (isIdentifiedNeed && !isOk)
            {
                checkResults.Add(string.Format(Properties.Resources.DistillationErrorNoDataForK1ByTime, package.PackageId));
                return new List<DistPeak>();
            }

            ribbonMolarMassesByTemp = peaks.Temperature2MolarMass(out isOk);
            if (isIdentifiedNeed && !isOk)
            {
                checkResults.Add(string.Format(Properties.Resources.DistillationErrorNoDataForMrByTemperature, package.PackageId));
                return new List<DistPeak>();
            }
            foreach (var peak in peaks)
            {
                // Two cases need a temperature read from the curve at the peak top: unnamed peaks
                // that have points, and absolute detected peaks on the normalization or
                // hydrocarbon channel that have no boiling temperature of their own.
                bool isInGroupsNeed = peak.HasPoints && !peak.HasName;
                bool isInFractionsNeed = peak.IsAbsolute && peak.IsDetected && !peak.HasBoilingTemperature;
                if((!isInGroupsNeed) && (!((peak.OnNormalizationChannel || peak.OnChannelForHydrocarbonComposition) && isInFractionsNeed)))
                    continue;
                // Overwrites BoilingTemperature with the curve value at the apex time; all other
                // peaks keep the temperature they already had.
                peak.BoilingTemperature = ribbonTemperatures.Time2Value(peak.Points.Top.Time);
            }
            
            // Orders by apex time; peaks without points get NaN, which the default double comparer
            // sorts before every number. Ties fall to boiling temperature, name, then non-paraffin
            // before paraffin. DefineGroups depends on this order.
            peaks = peaks.OrderBy(dp => dp.Points?.Top?.Time ?? double.NaN).ThenBy(dp => dp.BoilingTemperature).ThenBy(dp => dp.Name).ThenBy(dp => dp.IsParaffin).ToList();
            // Peaks that receive no slices (for example undetected ones, or those without a
            // normalization channel) are removed on the next line.
            FillPeaksWithSlices(peaks, package, ribbonTemperatures, ribbonCoefficients, ribbonMolarMassesByTemp);
            peaks = peaks.Where(dp => dp.Slices.Count > 0).ToList();
            // Group assignment walks the sorted list, so it must run after sorting and slicing.
            DefineGroups(peaks, package.StandardName.ToSynonym(),package.StandardIsParaffin);
            return peaks;
        }


        /// <summary>
        /// Merges new peaks with the hotter part of an earlier result. Old peaks whose last slice
        /// is at or below temperatureBySettings are dropped. Those that straddle it lose their
        /// slices at or below it; for example, with a threshold of 200 and slices at 190, 205 and
        /// 220, the slices at 205 and 220 remain. The old peaks are changed in place.
        /// </summary>
        public List<DistPeak> CombineCompositions(DistillationPackageResult package, List<DistPeak> peaks7900, double temperatureBySettings, bool isNeedRenormOldSlices, double newNorm)
        {
            var peaks = new List<DistPeak>();
            peaks.AddRange(peaks7900);
            
            var oldPeaks = new List<DistPeak>();
            foreach (var distPeak in package.DistillationPeaks)
            {
                // A peak without slices is judged by its own boiling temperature instead.
                double boilingTemperature = distPeak.Slices.LastOrDefault()?.Temperature ?? distPeak.BoilingTemperature;
                if (boilingTemperature <= temperatureBySettings)
                    continue;
                double boilingTemperatureBegin = distPeak.Slices.FirstOrDefault()?.Temperature ?? distPeak.BoilingTemperature;
                if (boilingTemperatureBegin <= temperatureBySettings)
                    distPeak.Slices = distPeak.Slices.Where(s => s.Temperature > temperatureBySettings).ToList();
                
                peaks.Add(distPeak);
                
                if(isNeedRenormOldSlices)
                    oldPeaks.Add(distPeak);
            }

            // Only the kept old slices are renormalized, with residue, undetected share and
            // chromatogram volume all passed as 0, and newNorm as the target total.
            if (isNeedRenormOldSlices)
            {
                var slices = oldPeaks.Where(p => (p.OnNormalizationChannel || p.OnChannelForHydrocarbonComposition) && p.IsDetected && !p.IsAbsolute).SelectMany(p => p.Slices);
                double fullNorm = FullNorm(oldPeaks, newNorm, 0, 0);
                double normChannelMass = NormChannelMass(slices, 0);
                double coeff = normChannelMass.IsZero() ? 0 : fullNorm / normChannelMass;
                CalculateSliceConcentrations(slices, coeff);
            }

            return peaks;
        }
        
        /// <summary>
        /// Normalizes the detected, non-absolute slices on the normalization or hydrocarbon
        /// channel. It then buckets all slices, recomputes K1 (and renormalizes when K1 is
        /// recalculated), then recomputes Mr, and finally builds the distillation curve and per-Cn
        /// table. Mr comes last because its weighted averages use the final slice concentrations.
        /// </summary>
        public DistillationPackageResult CalculateConcentrations(List<DistPeak> peaks, string guid, string distillationPackageId, LinearChange ribbonMolarMassesByTemp, bool calcCustomFraction, double norm, double residue = 0, double undetected = 0, double chromatogramVolume = 0)
        {
            var slices = peaks.Where(p => (p.OnNormalizationChannel || p.OnChannelForHydrocarbonComposition) && p.IsDetected && !p.IsAbsolute).SelectMany(p => p.Slices);
            double fullNorm = FullNorm(peaks, norm, residue, undetected);
            double normChannelMass = NormChannelMass(slices, chromatogramVolume);
            // Relative mode example: norm 100, absolute or undetected non-paraffin peaks totalling
            // 10, residue 5 and undetected 2 give fullNorm 83. A non-paraffin slice mass of 166
            // then gives coeff 0.5, so a slice of mass 4 gets concentration 2. A zero mass sum
            // yields coeff 0, which avoids dividing by zero.
            double coeff = normChannelMass.IsZero() ? 0 : fullNorm / normChannelMass;
            CalculateSliceConcentrations(slices, coeff);
            
            GetAllCommonFractions(
                peaks, guid, calcCustomFraction, residue,
                out var paraffinGroups,
                out var groups,
                out var temperatureFractions,
                out var customTemperatureFractions,
                out var componentTemperatureFractions,
                out var minT,
                out var maxT);

            // Group, fraction and paraffin-group K1 values are computed from the concentrations
            // just set, then copied onto slices according to Conf.CalculateK1.
            ReCalculateK1IfNeed(Conf.CalculateK1, paraffinGroups, groups, temperatureFractions, componentTemperatureFractions);

            // When K1 was redistributed, the slices are normalized again with Conf.NormPercent
            // instead of the norm argument; the FullNorm stored in the result is this second
            // value.
            if (Conf.CalculateK1 != DistillationCalculationType.Standard)
            {
                fullNorm = FullNorm(peaks, Conf.NormPercent, residue, undetected);
                normChannelMass = NormChannelMass(slices, chromatogramVolume);
                coeff = normChannelMass.IsZero() ? 0 : fullNorm / normChannelMass;
                CalculateSliceConcentrations(slices, coeff);
            }
            
            RecalculateMr(groups, paraffinGroups, temperatureFractions, componentTemperatureFractions, ribbonMolarMassesByTemp);

            var temperature2Percent = CalculateDistillationOffPercentFromTemperature(peaks);
            
            ICollection<DistillationByComponentInfo> distillationByComponentInfos = GetDistillationByComponent(peaks);

            // Each fraction collection goes through UpdateConcentrations before it is copied into
            // an array, so their totals reflect the final slice concentrations.
            return new DistillationPackageResult(guid, distillationPackageId)
            {
                DistillationPeaks = peaks.ToArray(),
                FullNorm = fullNorm,
                Residue = residue,
                ComponentTemperatureFractions = componentTemperatureFractions.UpdateConcentrations().ToArray(),
                CustomTemperatureFractions = customTemperatureFractions.UpdateConcentrations().ToArray(),
                Groups = groups.UpdateConcentrations().ToArray(),
                LinearChangeTemperature2Percent = new LinearChange(temperature2Percent.Select(t2p => t2p.P2T), Extrapolation.Const),
                TemperatureFractions = temperatureFractions.UpdateConcentrations().ToArray(),
                Temperature2Percent = temperature2Percent.ToArray(),
                DistillationByComponentInfos = distillationByComponentInfos.ToArray(),
                MinTemperature = minT,
                MaxTemperature = maxT
            };
        }

        /// <summary>
        /// Variant for slices whose concentrations are already set: no normalization is done, and
        /// the result leaves FullNorm and Residue unset. The two flags let callers refresh group
        /// values without overwriting slice K1 or Mr.
        /// </summary>
        public DistillationPackageResult CalculateConcentrationsWithoutNorm(List<DistPeak> peaks, string guid, string distillationPackageId, LinearChange ribbonMolarMassesByTemp, bool calcCustomFractions, bool isRecalcSlicesK1, bool isRecalcSlicesMr, double coeffMass = 1, double residue = 0)
        {
            // With coeffMass 1 the existing concentrations are kept. Any other value overwrites
            // every slice's concentration with mass times coeffMass, including absolute and
            // paraffin slices.
            if (coeffMass != 1)
            {
                CalculateSliceConcentrations(
                    peaks.SelectMany(p => p.Slices), coeffMass);
            }
            
            GetAllCommonFractions(
                peaks, guid, calcCustomFractions, residue,
                out var paraffinGroups,
                out var groups,
                out var temperatureFractions,
                out var customTemperatureFractions,
                out var componentTemperatureFractions,
                out var minT,
                out var maxT);
            
            ReCalculateK1IfNeed(Conf.CalculateK1, paraffinGroups, groups, temperatureFractions, componentTemperatureFractions, isRecalcSlicesK1);
            
            RecalculateMr(groups, paraffinGroups, temperatureFractions, componentTemperatureFractions, ribbonMolarMassesByTemp, isRecalcSlicesMr);

            var temperature2Percent = CalculateDistillationOffPercentFromTemperature(peaks);
            
            ICollection<DistillationByComponentInfo> distillationByComponentInfos = GetDistillationByComponent(peaks);

            return new DistillationPackageResult(guid, distillationPackageId)
            {
                DistillationPeaks = peaks.ToArray(),
                ComponentTemperatureFractions = componentTemperatureFractions.UpdateConcentrations().ToArray(),
                CustomTemperatureFractions = customTemperatureFractions.UpdateConcentrations().ToArray(),
                Groups = groups.UpdateConcentrations().ToArray(),
                LinearChangeTemperature2Percent = new LinearChange(temperature2Percent.Select(t2p => t2p.P2T), Extrapolation.Const),
                TemperatureFractions = temperatureFractions.UpdateConcentrations().ToArray(),
                Temperature2Percent = temperature2Percent.ToArray(),
                DistillationByComponentInfos = distillationByComponentInfos.ToArray(),
                MinTemperature = minT,
                MaxTemperature = maxT
            };
        }
        
        /// <summary>
        /// Gives the denominator for normalization. In Absolute mode it is the chromatogram volume
        /// passed by the caller. In Relative mode it is the summed mass of the non-paraffin slices,
        /// so the paraffin copies of peaks are not counted.
        /// </summary>
        private double NormChannelMass(IEnumerable<DistSlice> detectedNotAbsFromNormalChannelSlices, double chromatogramVolume)
        {
            switch (Conf.ResponseFactor)
            {
                case DistillationResponseFactor.Absolute:
                    return chromatogramVolume;
                case DistillationResponseFactor.Relative:
                    return detectedNotAbsFromNormalChannelSlices.Where(s => !s.IsParaffin).Sum(s => s.Mass);
                default:
                    // Any response factor other than the two handled ones stops the calculation.
                    throw new ArgumentOutOfRangeException("ResponseFactor");
            }
        }
        
        /// <summary>
        /// Gives the total the slice concentrations must add up to. In Absolute mode it is 1, so
        /// concentration is simply mass divided by volume. In Relative mode it is the configured
        /// norm less whatever is already accounted for: the concentration of non-paraffin peaks
        /// that are absolute or undetected, the residue and the undetected share.
        /// </summary>
        private double FullNorm(IEnumerable<DistPeak> peaks, double normBySettings, double residue, double undetected)
        {
            if (Conf.ResponseFactor == DistillationResponseFactor.Absolute)
                return 1;

            double notParaffinIdentifiedConcentration = peaks.Where(dp => !dp.IsParaffin && (dp.IsAbsolute || !dp.IsDetected)).Sum(dp => dp.Concentration);
            return normBySettings - notParaffinIdentifiedConcentration - residue - undetected;
        }
        
        /// <summary>
        /// Sets Mr on paraffin groups, groups, temperature fractions and component temperature
        /// fractions, then optionally writes those values back onto slices according to
        /// Conf.CalculateMr.
        /// </summary>
        private void RecalculateMr(List<DistGroup> groups, List<DistParaffinGroup> paraffinGroups, List<DistTemperatureFraction> temperatureFractions, List<DistComponentTemperatureFraction> distComponentTemperatureFractions, LinearChange ribbonMolarMassesByTemp, bool isRecalcSlicesMr = true)
        {
            foreach (var paraffinGroup in paraffinGroups)
            {
                // A paraffin group whose name matches a paraffin component takes that component's
                // tabulated Mr; otherwise it takes the weighted average of its slices.
                ParaffinComponentBySynonyms.TryGetValue(paraffinGroup.Name, out var currentParaffin);
                if(currentParaffin != null)
                    paraffinGroup.Mr = currentParaffin.Mr;
                else 
                    paraffinGroup.Mr = CalculateWeightedAverageMr(paraffinGroup.Slices);
            }

            foreach (var group in groups)
            {
                group.Mr = CalculateWeightedAverageMr(group.Slices);
            }

            foreach (var fraction in temperatureFractions)
            {
                fraction.Mr = CalculateWeightedAverageMr(fraction.Slices);
            }

            foreach (var distComponentTemperatureFraction in distComponentTemperatureFractions)
            {
                if (distComponentTemperatureFraction.IsComponent)
                {
                    // A component fraction keeps the Mr copied from its first peak when that value
                    // is a number; only NaN falls back to the component table and then to the
                    // slice average.
                    if (!double.IsNaN(distComponentTemperatureFraction.Mr))
                        continue;
                    var component = GetComponentByName(distComponentTemperatureFraction.Name);
                    if(component != null)
                        distComponentTemperatureFraction.Mr = component.Mr;
                    else
                        distComponentTemperatureFraction.Mr = CalculateWeightedAverageMr(distComponentTemperatureFraction.Slices);
                }
                else
                {
                    // Temperature windows with no slices (added to fill gaps) read Mr from the
                    // temperature-to-Mr curve at the window's midpoint temperature.
                    if(distComponentTemperatureFraction.HasSlices)
                        distComponentTemperatureFraction.Mr = CalculateWeightedAverageMr(distComponentTemperatureFraction.Slices);
                    else
                        distComponentTemperatureFraction.Mr = ribbonMolarMassesByTemp.Time2Value(distComponentTemperatureFraction.Temperature);
                }
            }

            // Callers that only need group-level values stop here, so slice Mr is left untouched.
            if (!isRecalcSlicesMr)
                return;
            
            // Modes not listed here change no slice, unlike ReCalculateK1IfNeed, which throws for
            // an unknown mode.
            switch (Conf.CalculateMr)
            {
                case DistillationCalculationType.ByGroupsByParaffin:
                    foreach (var paraffinGroup in paraffinGroups)
                    {
                        foreach (var slice in paraffinGroup.Slices)
                        {
                            // Absolute slices and slices of peaks marked FixedMr keep their own
                            // Mr; Owner is cast to DistPeak, so every slice here must belong to a
                            // DistPeak.
                            if(slice.IsAbsolute || ((DistPeak)slice.Owner).FixedMr)
                                continue;
                            slice.Mr = paraffinGroup.Mr;
                        }
                    }
                    break;
                case DistillationCalculationType.ByGroups:
                    foreach (var group in groups)
                    {
                        foreach (var slice in group.Slices)
                        {
                            if(slice.IsAbsolute || ((DistPeak)slice.Owner).FixedMr)
                                continue;
                            slice.Mr = group.Mr;
                        }
                    }
                    break;
                case DistillationCalculationType.ByFractions:
                    foreach (var distComponentTemperatureFraction in distComponentTemperatureFractions)
                    {
                        foreach (var slice in distComponentTemperatureFraction.Slices)
                        {
                            if (slice.IsAbsolute || ((DistPeak) slice.Owner).FixedMr)
                                continue;
                            slice.Mr = distComponentTemperatureFraction.Mr;
                        }
                    }
                    break;
                case DistillationCalculationType.Standard:
                    break;
            }
        }

        /// <summary>
        /// Walks the peaks in order and collects those on the normalization or hydrocarbon channel
        /// into a pending list. Each paraffin (or the standard, when it is a paraffin) closes the
        /// list into a group named after its Cn. Example: unknown A, unknown B, paraffin Cn 7,
        /// unknown D, paraffin Cn 8, unknown E gives A, B and Cn 7 in group 7, D and Cn 8 in group
        /// 8, and E in group 9, marked as tail.
        /// </summary>
        public void DefineGroups(IEnumerable<DistPeak> peaks, string standardName = "", bool standardIsParaffin = false)
        {
            string cPlusGroupName = DistillationCommonFunctions.MakeNameByCn(Conf.GroupIntoCPlusStartFrom, true);
            var paraffinGroupPeaks = new List<DistPeak>();
            int currentBestGroupCn = 0;
            foreach (var peak in peaks)
            {
                // Default Cn used when a paraffin is not on a normalization or hydrocarbon
                // channel: one past the highest paraffin Cn seen so far.
                int peakCn = currentBestGroupCn + 1;
                bool isThisStandard = standardIsParaffin && string.Equals(peak.Name.ToSynonym(), standardName, StringComparison.OrdinalIgnoreCase);
                if (peak.OnNormalizationChannel || peak.OnChannelForHydrocarbonComposition)
                {
                    paraffinGroupPeaks.Add(peak);
                    // The paraffin's own FormulaCn names the group, even when it is below an
                    // earlier Cn; currentBestGroupCn only ever rises.
                    if (peak.IsParaffin || isThisStandard)
                    {
                        peakCn = peak.FormulaCn;
                        if (peakCn > currentBestGroupCn)
                            currentBestGroupCn = peakCn;
                    }
                }
                else if (!string.IsNullOrEmpty(peak.CommonGroup))
                {
                    // Peaks on other channels keep their CommonGroup, except that a Cn-style group
                    // at or above GroupIntoCPlusStartFrom is folded into the combined C-plus group
                    // when GroupIntoCPlus is on.
                    if (DistillationCommonFunctions.TryParseCnName(peak.CommonGroup, out int cnOfPeak, out bool _))
                        peak.FinalGroup = Conf.GroupIntoCPlus && cnOfPeak >= Conf.GroupIntoCPlusStartFrom ? cPlusGroupName : peak.CommonGroup;
                    else
                        peak.FinalGroup = peak.CommonGroup;
                }
                else
                {
                    peak.FinalGroup = string.Empty;
                }

                // Runs for paraffins on any channel; for an off-channel paraffin it closes the
                // pending list without adding the paraffin itself.
                if(peak.IsParaffin || isThisStandard)
                    CloseGroup(paraffinGroupPeaks, peakCn, cPlusGroupName, false);
            }
            // Whatever follows the last paraffin becomes the group one above the highest Cn seen
            // and is marked as tail.
            CloseGroup(paraffinGroupPeaks, currentBestGroupCn + 1, cPlusGroupName, true);
        }

        /// <summary>
        /// Stamps every pending peak with the group name and Cn, then empties the shared list so
        /// the next group starts fresh.
        /// </summary>
        private void CloseGroup(List<DistPeak> paraffinGroupPeaks, int cn, string cPlusGroupName, bool isFinalGroup = false)
        {
            string groupName = DistillationCommonFunctions.MakeNameByCn(cn);
            foreach (var peakInSameGroup in paraffinGroupPeaks)
            {
                peakInSameGroup.ParaffinGroup = groupName;
                peakInSameGroup.ParaffinGroupCn = cn;
                // An existing CommonGroup takes priority; only peaks without one are given the
                // paraffin group name.
                if(string.IsNullOrEmpty(peakInSameGroup.CommonGroup))
                    peakInSameGroup.CommonGroup = groupName;
                // The C-plus rule goes by the group's Cn, so an existing CommonGroup is overridden
                // for FinalGroup whenever cn reaches the configured start.
                if (Conf.GroupIntoCPlus && cn >= Conf.GroupIntoCPlusStartFrom)
                    peakInSameGroup.FinalGroup = cPlusGroupName;
                else
                    peakInSameGroup.FinalGroup = peakInSameGroup.CommonGroup;
            }

            if (isFinalGroup)
            {
                paraffinGroupPeaks.ForEach(p => p.IsTail = true);
            }
                
            paraffinGroupPeaks.Clear();
        }

        /// <summary>
        /// Single pass over all slices that fills four bucketings at once and records the lowest
        /// and highest slice temperatures. The buckets are: paraffin groups keyed by ParaffinGroup,
        /// groups keyed by CommonGroup, fixed-width temperature fractions keyed by index, and
        /// component temperature fractions keyed by component name or window name.
        /// </summary>
        private void GetAllCommonFractions(
            IEnumerable<DistPeak> peaks, string chromUid, bool calcCustomFractions, double residue,
            out List<DistParaffinGroup> paraffinGroups,
            out List<DistGroup> groups,
            out List<DistTemperatureFraction> temperatureFractions,
            out List<DistTemperatureFraction> customTemperatureFractions,
            out List<DistComponentTemperatureFraction> componentTemperatureFractions,
            out double minT,
            out double maxT)
        {
            double tStep = Conf.BoilingTemperatureStep;
            int tCtfBegin = Conf.CtfFirstFractionBeginTemperature;
            int tCtfEnd = Conf.CtfFirstFractionEndTemperature;
            var paraffinGroupsDictionary = new Dictionary<string, DistParaffinGroup>();
            var groupsDictionary = new Dictionary<string, DistGroup>();
            var temperatureFractionsDictionary = new Dictionary<int, DistTemperatureFraction>();
            var componentTemperatureFractionsDictionary = new Dictionary<string, DistComponentTemperatureFraction>();
            // The start values make any real temperature replace them; with no slices, minT stays
            // double.MaxValue and maxT stays double.MinValue.
            minT = double.MaxValue;
            maxT = double.MinValue;
            foreach (var peak in peaks)
            {
                string peakParaffinGroup = peak.ParaffinGroup;
                bool isPeakInParaffinGroup = !string.IsNullOrEmpty(peakParaffinGroup);
                DistParaffinGroup paraffinGroup = null;
                if (isPeakInParaffinGroup)
                {
                    if (!paraffinGroupsDictionary.TryGetValue(peakParaffinGroup, out paraffinGroup))
                    {
                        paraffinGroup = new DistParaffinGroup(DistillationCommonFunctions.ParseCnName(peakParaffinGroup), peak.IsTail, chromUid);
                        paraffinGroupsDictionary.Add(peakParaffinGroup, paraffinGroup);
                    }
                }

                // A group's K1 is taken from its own paraffin, the peak whose FormulaCn equals the
                // group Cn. A NaN K1 can be filled by any such peak, and a paraffin with a
                // positive K1 overrides an earlier value.
                if (isPeakInParaffinGroup && ((double.IsNaN(paraffinGroup.K1)) || (peak.IsParaffin && peak.K1 > 0)))
                {
                    if (paraffinGroup.Cn == peak.FormulaCn)
                        paraffinGroup.K1 = peak.K1;
                }

                string peakCommonGroup = peak.CommonGroup;
                if (!groupsDictionary.TryGetValue(peakCommonGroup, out DistGroup group))
                {
                    group = new DistGroup(peakCommonGroup, chromUid);
                    groupsDictionary.Add(peakCommonGroup, group);
                }

                // Named components boiling below the first component-fraction temperature, plus
                // every absolute or individual peak, get their own fraction keyed by
                // ComponentName. All other slices are sorted into temperature windows further
                // down.
                bool isPeakMadeByComponent = (peak.ComponentName != null && peak.BoilingTemperature < tCtfBegin) || peak.IsAbsolute || peak.IsIndividual;
                if (isPeakMadeByComponent)
                {
                    // Only the first peak of a component sets the fraction's boiling temperature,
                    // K1 and Mr; later peaks of that component only add slices.
                    if (!componentTemperatureFractionsDictionary.TryGetValue(peak.ComponentName, out DistComponentTemperatureFraction ctfForComponent))
                    {
                        ctfForComponent = new DistComponentTemperatureFraction(peak.ComponentName, chromUid, peak.BoilingTemperature, peak.FormulaCn, peak.IsHydrocarbon, peak.FormulaSn, peak.IsIndividual);
                        componentTemperatureFractionsDictionary.Add(peak.ComponentName, ctfForComponent);
                        ctfForComponent.K1 = peak.K1;
                        ctfForComponent.Mr = peak.Mr;
                    }
                    foreach (var slice in peak.Slices)
                        ctfForComponent.Slices.Add(slice);
                }

                foreach (var slice in peak.Slices)
                {
                    if(slice.Temperature < minT)
                        minT = slice.Temperature;
                    if(slice.Temperature > maxT)
                        maxT = slice.Temperature;
                    
                    if (isPeakInParaffinGroup)
                        paraffinGroup.Slices.Add(slice);
                    
                    group.Slices.Add(slice);

                    // The index is T divided by tStep, truncated toward zero. A temperature
                    // exactly on a boundary, or a negative one, moves one index lower, so each
                    // fraction covers (begin, end]. With step 10: T 25 gives index 2 (20 to 30), T
                    // 30 also gives index 2, and T -5 gives index -1 (-10 to 0).
                    int fractionKey = (int)(slice.Temperature / tStep);
                    if ((fractionKey - slice.Temperature / tStep).IsZero() || slice.Temperature < 0)
                        fractionKey--;

                    if (!temperatureFractionsDictionary.TryGetValue(fractionKey, out var temperatureFraction))
                    {
                        double beginT = fractionKey * tStep;
                        double endT = beginT + tStep;
                        temperatureFraction = new DistTemperatureFraction(chromUid, beginT, endT);
                        temperatureFractionsDictionary.Add(fractionKey, temperatureFraction);
                    }
                    temperatureFraction.AddSlice(slice);

                    if (!isPeakMadeByComponent)
                    {
                        double T = slice.Temperature;
                        // Slices below the first component-fraction temperature are left out of
                        // component fractions only; they were already added to the groups and
                        // temperature fractions above.
                        if(T < tCtfBegin)
                            continue;
                        
                        double ctfBegin;
                        double ctfEnd; 
                        // The first window spans the configured begin to end temperatures; above
                        // it, windows are tStep wide and start at tCtfEnd.
                        if (tCtfBegin <= T && T <= tCtfEnd)
                        {
                            ctfBegin = tCtfBegin;
                            ctfEnd = tCtfEnd;
                        }
                        else
                        {
                            // Example with end 70 and step 10: T 75 gives floor(0.5) = 0, so the
                            // window is 70 to 80; T 80 lands on 80, equals T, and drops back to 70
                            // to 80, so a boundary belongs to the lower window.
                            ctfBegin = Math.Floor((T - tCtfEnd) / tStep) * tStep + tCtfEnd;
                            if ((ctfBegin - T).IsZero())
                                ctfBegin -= tStep;
                            ctfEnd = ctfBegin + tStep;
                        }
                        // Windows are keyed by their generated name, so a window and a component
                        // with the same name would share one entry.
                        string ctfName = DistTemperatureFraction.MakeName(ctfBegin, ctfEnd);
                        double ctfTemperature = (ctfBegin + ctfEnd) / 2;
                        if (!componentTemperatureFractionsDictionary.TryGetValue(
                            ctfName,
                            out DistComponentTemperatureFraction ctfForSlice))
                        {
                            ctfForSlice = new DistComponentTemperatureFraction(ctfName, chromUid, ctfTemperature);
                            componentTemperatureFractionsDictionary.Add(ctfName, ctfForSlice);
                        }
                        ctfForSlice.Slices.Add(slice);
                    }
                }
            }
            
            paraffinGroups = paraffinGroupsDictionary.Values.ToList();
            // The tail group has no closing paraffin of its own, so it borrows the K1 of the last
            // non-tail group, in dictionary enumeration order.
            var headParaffinGroup = paraffinGroups.LastOrDefault(pg => pg.IsTail);
            var finalParaffinGroup = paraffinGroups.LastOrDefault(pg => !pg.IsTail);
            if(headParaffinGroup != null && finalParaffinGroup != null)
                headParaffinGroup.K1 = finalParaffinGroup.K1;
            
            groups = groupsDictionary.Values.ToList();
            
            // Empty fractions are inserted between the lowest and highest indexes first, so the
            // returned list has no temperature gaps.
            TemperatureFractionsDictEnrichment(temperatureFractionsDictionary, tStep, chromUid);
            temperatureFractions = GetDistTemperatureFractions(temperatureFractionsDictionary, chromUid);
            // Custom fractions are built only on request; otherwise an empty list is returned.
            customTemperatureFractions = calcCustomFractions ? CreateCustomTemperatureFractions(
                peaks, chromUid,
                Conf.CustomTemperatureFractions,
                minT,
                maxT,
                residue) : new List<DistTemperatureFraction>();

            // Adds empty windows so the component-fraction list covers every step from the first
            // window up to the highest temperature present.
            ComponentTemperatureFractionsDictEnrichment(
                componentTemperatureFractionsDictionary, tCtfBegin, tCtfEnd,
                tStep, chromUid);
            componentTemperatureFractions = componentTemperatureFractionsDictionary.Values.ToList();
        }
        
        /// <summary>
        /// Fills each missing index strictly between the smallest and largest existing ones with an
        /// empty fraction whose min and max temperatures are its own bounds. Keys 2 and 5 gain
        /// fractions 3 and 4.
        /// </summary>
        private static void TemperatureFractionsDictEnrichment(Dictionary<int, DistTemperatureFraction> temperatureFractionsDict, double tStep, string chromUid)
        {
            int Min(Func<KeyValuePair<int, DistTemperatureFraction>, int> keySelector) => temperatureFractionsDict.Min(keySelector);
            int Max(Func<KeyValuePair<int, DistTemperatureFraction>, int> keySelector) => temperatureFractionsDict.Max(keySelector);

            if (!temperatureFractionsDict.Any())
                return;
            int minKey = Min(r => r.Key);
            int maxKey = Max(r => r.Key);
            for (int id = minKey+1; id < maxKey; id++)
            {
                if (!temperatureFractionsDict.TryGetValue(id, out _))
                {
                    double beginT = id * tStep;
                    double endT = beginT + tStep;
                    var newFraction = new DistTemperatureFraction(chromUid, beginT, endT);
                    newFraction.MinTemperature = beginT;
                    newFraction.MaxTemperature = endT;
                    temperatureFractionsDict.Add(id, newFraction);
                }
            }
        }

        /// <summary>
        /// Orders fractions by begin temperature and merges every fraction up to and including the
        /// first with a non-negative begin into one first fraction flagged IsFirst. With step 10
        /// and fractions -20, -10, 0 and 10, the first three become one fraction from -20 to 10.
        /// </summary>
        private static List<DistTemperatureFraction> GetDistTemperatureFractions(Dictionary<int, DistTemperatureFraction> temperatureFractionsDict, string chromUid)
        {
            var res = new List<DistTemperatureFraction>();
            
            var allTemperatureFractions = temperatureFractionsDict.Values.ToList().OrderBy(f=> f.BeginTemperature);
            if (allTemperatureFractions.Count() < 1)
                return res;
            var intoFirstBatch = new List<DistTemperatureFraction>();
            bool firstBatchChecked = false;
            foreach (var fraction in allTemperatureFractions)
            {
                if (firstBatchChecked)
                    res.Add(fraction);
                else
                {
                    intoFirstBatch.Add(fraction);
                    // If no fraction starts at or above zero, every fraction ends up in the first
                    // batch and is merged.
                    if (fraction.BeginTemperature >= 0)
                        firstBatchChecked = true;
                }
            }

            if (intoFirstBatch.Count() < 1)
                return res;
            // A single fraction in the batch is flagged and reused as it is instead of being
            // copied.
            if (intoFirstBatch.Count() == 1)
            {
                var firstBatchFraction = intoFirstBatch[0];
                firstBatchFraction.IsFirst = true;
                res.Insert(0, firstBatchFraction);
                return res;
            }
            var first = intoFirstBatch.FirstOrDefault();
            var last = intoFirstBatch.LastOrDefault();
            // The merged fraction takes its bounds from the first and last batched fractions and
            // the union of their slices.
            var firstFraction = new DistTemperatureFraction(chromUid, first.BeginTemperature, last.EndTemperature) { IsFirst = true };
            firstFraction.MinTemperature = first.MinTemperature;
            firstFraction.MaxTemperature = last.MaxTemperature;
            intoFirstBatch.ForEach(f=> firstFraction.Slices.AddRange(f.Slices));
            res.Insert(0, firstFraction);
            return res;
        }

        /// <summary>
        /// Does nothing unless at least one window-type fraction exists. Otherwise it ensures the
        /// first configured window and every tStep window above tCtfEnd up to the highest fraction
        /// temperature, using each window's midpoint as its temperature.
        /// </summary>
        private static void ComponentTemperatureFractionsDictEnrichment(Dictionary<string, DistComponentTemperatureFraction> ctfDict, double tCtfBegin, double tCtfEnd, double tStep, string chromUid)
        {
            bool isExists = ctfDict.Where(ctf => ctf.Value.IsFraction).Any();
            if(!isExists)
                return;
            
            string firstFractionName = DistTemperatureFraction.MakeName(tCtfBegin, tCtfEnd);
            if (!ctfDict.TryGetValue(firstFractionName, out _))
            {
                double ctfTemperature = (tCtfEnd + tCtfBegin)/2;
                var newCtf = new DistComponentTemperatureFraction(firstFractionName, chromUid, ctfTemperature);
                ctfDict.Add(firstFractionName, newCtf);
            }
            
            // The maximum includes component fractions, whose temperature is a boiling
            // temperature, so a high-boiling component can extend the range of empty windows.
            double maxT = ctfDict.Max(r => r.Value.Temperature);

            double step = tStep / 2;
            // T walks window midpoints. With end 70, step 10 and maxT 95, it visits 75 and 85 and
            // adds 70 to 80 and 80 to 90 if they are missing.
            for (double T = tCtfEnd + step; T < maxT; T += tStep)
            {
                string name = DistTemperatureFraction.MakeName(T - step, T - step + tStep);
                if (!ctfDict.TryGetValue(name, out _))
                {
                    var newCtf = new DistComponentTemperatureFraction(name, chromUid, T);
                    ctfDict.Add(name, newCtf);
                }
            }
        }

        /// <summary>
        /// Builds each configured custom fraction once (the first definition per name wins) and
        /// assigns peak slices whose temperature lies in (begin, end]. It returns an empty list
        /// when there are no definitions or no peaks.
        /// </summary>
        private static List<DistTemperatureFraction> CreateCustomTemperatureFractions(IEnumerable<DistPeak> peaks, string chromUid, List<DistCustomTemperatureFraction> customList,
            double minT, double maxT, double residue)
        {
            List<DistTemperatureFraction> res = new List<DistTemperatureFraction>();
            if(customList.Count() < 1)
                return res;
            if(peaks.Count() < 1)
                return res;
            
            foreach (var customDef in customList)
            {
                var fraction = customDef.GetTemperatureFraction(chromUid, minT, maxT, residue);
                if(res.Any(f=> f.Name == fraction.Name))
                    continue;
                res.Add(fraction);
            }
            
            foreach (var peak in peaks)
            {
                if(peak.Slices.Count() < 1)
                    continue;

                List<DistSlice> slices = peak.Slices.ToList();
                // The first and last slices are taken as the peak's temperature range, which
                // assumes slices are stored in rising temperature order.
                double sliceBegin = slices.FirstOrDefault()?.Temperature ?? double.NaN;
                double sliceEnd = slices.LastOrDefault()?.Temperature ?? double.NaN;
                foreach (var fraction in res)
                {
                    // Peaks wholly outside the fraction are skipped without looking at individual
                    // slices.
                    if(sliceEnd <= fraction.BeginTemperature || sliceBegin > fraction.EndTemperature)
                        continue;
                    // A peak wholly inside adds all its slices at once; a peak that overlaps an
                    // edge is tested slice by slice.
                    if(sliceBegin > fraction.BeginTemperature && sliceEnd <= fraction.EndTemperature)
                        slices.ForEach(s=> fraction.AddSlice(s));
                    else
                        slices.ForEach(s =>
                        {
                            if(s.Temperature > fraction.BeginTemperature && s.Temperature <= fraction.EndTemperature)
                                fraction.AddSlice(s);
                        });
                }
            }
            return res;
        }

        /// <summary>
        /// Collects the peaks to use from the package channels, removes the internal standard,
        /// inserts paraffin copies of qualifying paraffin peaks, and runs the value checks. If any
        /// check fails, it returns an empty list and the messages in checkResults.
        /// </summary>
        private List<DistPeak> GetDistillationPeaks(DistillationPackage package, bool throwException, out List<string> checkResults)
        {
            checkResults = new List<string>();
            List<DistPeak> peaks = new List<DistPeak>();
            bool isHydroCompositionString = !string.IsNullOrEmpty(package.ChannelsNameForHydrocarbonComposition);
            // When hydrocarbon channel names are given, only channels whose names occur in that
            // string are used. For sulfur composition the selection is inverted, so those channels
            // are excluded instead.
            var channels = !isHydroCompositionString ? package.Channels : package.Channels.Where(ch => package.IsSulfurComposition ?
                !package.ChannelsNameForHydrocarbonComposition.Contains(ch.Channel.Name) :
                package.ChannelsNameForHydrocarbonComposition.Contains(ch.Channel.Name));
            bool isHydroComposition = isHydroCompositionString && !package.IsSulfurComposition;
            string standardName = package.StandardName;
            string standardSynonym = standardName.ToSynonym();
            bool standardIsParaffin = package.StandardIsParaffin;
            bool isUseStandard = !string.IsNullOrEmpty(standardName);
            foreach (var dChannel in channels)
            {
                Channel channel = dChannel.Channel;
                // Channels that cannot be integrated or that have no peaks add nothing.
                if (!channel.IsIntegrable)
                    continue;
                if(!(channel.Peaks?.Count > 0))
                    continue;
                
                foreach (var distPeak in GetDistillPeaksFromChannel(dChannel))
                {
                    // The internal standard is never a result peak; when the standard is a
                    // paraffin, only its paraffin-flagged copy is skipped.
                    if(isUseStandard && string.Equals(distPeak.Name.ToSynonym(), standardSynonym, StringComparison.OrdinalIgnoreCase) &&
                        (!standardIsParaffin || distPeak.IsParaffin))
                        continue;
                    
                    // Keeps peaks on a normalization or hydrocarbon channel that have points or
                    // that exist only for ribbon temperatures, plus absolute peaks with a positive
                    // concentration; everything else is discarded.
                    if(!(
                        ((dChannel.IsNormalization || isHydroComposition) && 
                         (distPeak.HasPoints || distPeak.IsOnlyForRibbonTemperatures)) || 
                        (distPeak.IsAbsolute && distPeak.Concentration > 0)))
                        continue;

                    peaks.Add(distPeak);
                }
            }

            if (peaks.Count() < 1)
                return peaks;
            // Apex time of the first paraffin in list order on a normalization or hydrocarbon
            // channel; with none, it is positive infinity, so no peak is excluded by time below.
            var p7934Time = peaks
                .FirstOrDefault(dp => dp.IsParaffin && 
                                      (dp.OnNormalizationChannel || dp.OnChannelForHydrocarbonComposition))
                ?.Points?.Top.Time ?? double.PositiveInfinity;
            int indexToInsert = 0;
            var indexes = new List<KeyValuePair<int, DistPeak>>();
            foreach (var peak in peaks)
            {
                // Incremented before the checks, so the stored index is the position just after
                // the current peak.
                indexToInsert++;
                if(peak.IsOnlyForRibbonTemperatures || !peak.IsIdentified)
                    continue;
                // Only identified, non-standard peaks whose names are paraffin synonyms get a
                // copy, and only if they are on a normalization or hydrocarbon channel or are
                // absolute.
                if((!peak.OnNormalizationChannel && !peak.OnChannelForHydrocarbonComposition && !peak.IsAbsolute) ||
                   !IsParaffinSynonym(peak.Name) || 
                   ((isUseStandard && string.Equals(peak.Name.ToSynonym(), standardSynonym, StringComparison.OrdinalIgnoreCase))))
                    continue;
                // Peaks eluting at or after that first paraffin get no copy.
                if(peak.Points.Top.Time >= p7934Time)
                    continue;
                indexes.Add(new KeyValuePair<int, DistPeak>(indexToInsert,peak.CloneAsParaffin()));
            }

            // Inserting from the highest index down keeps the remaining indexes valid. For A, B, C
            // with copies after A (index 1) and C (index 3), the list becomes A, A', B, C, C'.
            foreach (var kvp in Enumerable.Reverse(indexes.ToArray()))
            {
                peaks.Insert(kvp.Key, kvp.Value);
            }

            // With throwException set, a failed check throws inside CheckPeakValues instead of
            // returning messages.
            checkResults = CheckPeakValues(package.PackageId, peaks, throwException);
            if (checkResults.Count() <= 0) 
                return peaks;
            
            return new List<DistPeak>();
        }

        private IEnumerable<DistPeak> GetDistillPeaksFromChannel(DistillationChannel dChannel)
        {
            var channel = dChannel.Channel;
            string channelName = channel.Name;
            // Each chromatogram peak is wrapped with the component its name resolves to (null if
            // unknown), its channel's flags and two config switches; ToList evaluates all of them
            // at once.
            return channel.Peaks.Select(peak => new DistPeak(GetComponentBySynonym(peak.Name), peak, channelName, dChannel.IsNormalization, dChannel.IsForHydrocarbonComposition, Conf.IsNeedCorrectionConcentration, Conf.IsUseNameAsGroup)).ToList();
        }

        /// <summary>
        /// First collects three kinds of data gaps: a named peak without a boiling temperature, a
        /// K1-chart peak with NaN K1, and a paraffin whose group fails the name test. Only when
        /// none are found does it check that boiling temperature never falls as apex time rises.
        /// </summary>
        private static List<string> CheckPeakValues(string packageId, ICollection<DistPeak> peaks, bool throwException)
        {
            var res = new List<string>();
            var checkBoilingTemperatureNames = new HashSet<string>();
            var paraffinIdentifiedPeakNamesWithoutK1 = new HashSet<string>();
            var paraffinPeakWithRussianCNames = new HashSet<string>();
            foreach (var peak in peaks)
            {
                // The component name is reported when present, otherwise the peak name; a HashSet
                // lists each name once.
                if(peak.HasName && !peak.HasBoilingTemperature)
                    checkBoilingTemperatureNames.Add(string.IsNullOrEmpty(peak.ComponentName) ? peak.Name : peak.ComponentName);
                if(DistillationCommonFunctions.IsPeakForK1Chart(peak) && double.IsNaN(peak.K1))
                    paraffinIdentifiedPeakNamesWithoutK1.Add(peak.Name);
                if(peak.IsParaffin && DistillationCommonFunctions.IsCnName(peak.CommonGroup) && string.IsNullOrEmpty(peak.CommonGroup))
                    paraffinPeakWithRussianCNames.Add(peak.Name);
            }

            if (checkBoilingTemperatureNames.Count() > 0)
            {
                string peakNames = string.Join(", ", checkBoilingTemperatureNames);
                string message = string.Format(Properties.Resources.DistillationErrorComponentBoilingTemperatureNotSet, peakNames);
                res.Add($"{packageId} {message}");
            }

            if (paraffinIdentifiedPeakNamesWithoutK1.Count() > 0)
            {
                string peakNames = string.Join(", ", paraffinIdentifiedPeakNamesWithoutK1);
                string message = string.Format(Properties.Resources.DistillationErrorNoK1, peakNames);
                res.Add($"{packageId} {message}");
            }

            if (paraffinPeakWithRussianCNames.Count() > 0)
            {
                string peakNames = string.Join(", ", paraffinPeakWithRussianCNames);
                string message = string.Format("Follow peaks doesn't have correct group: {0}", peakNames);
                res.Add($"{packageId} {message}");
            }

            // Gap messages either throw as one DistillationSetException or are returned, so the
            // monotonic check is skipped until they are resolved.
            if (res.Count() > 0)
            {
                if(throwException)
                    throw new DistillationSetException(res);
                else
                    return res;
            }

            // Equal boiling temperatures pass; only a strict drop counts as an error.
            var timeIsStrictlyMonotonic = peaks
                .Where(p => DistillationCommonFunctions.IsPeakForTemperatureChart(p))
                .OrderBy(p => p.Points.Top.Time).ToList();

            bool hasErrorWithBoilingTemperature = false;
            DistPeak prevPeak = null;
            DistPeak errorPeak = null;
            DistPeak nextPeak = null;
            double prevPeakBoilingTemperature = double.NegativeInfinity;
            foreach (var peak in timeIsStrictlyMonotonic)
            {
                var currentBoilingTemperature = peak.BoilingTemperature;
                // Example with temperatures 100, 120, 110, 130 in time order: prevPeak is the 120
                // peak, errorPeak the 110 peak, and nextPeak the 130 peak. Consecutive drops move
                // errorPeak to the last of them.
                if(currentBoilingTemperature < prevPeakBoilingTemperature)
                {
                    hasErrorWithBoilingTemperature = true;
                    errorPeak = peak;
                    prevPeakBoilingTemperature = currentBoilingTemperature;
                    continue;
                }

                if (hasErrorWithBoilingTemperature)
                {
                    nextPeak = peak;
                    break;
                }
                
                prevPeakBoilingTemperature = currentBoilingTemperature;
                prevPeak = peak;
            }

            // Only the first non-monotonic stretch is reported, as a thrown exception or as one
            // message.
            if (hasErrorWithBoilingTemperature)
            {
                var e = new DistillationNonMonotonicTemperatureException(prevPeak, errorPeak, nextPeak);
                if (throwException)
                    throw e;
                res.Add($"{packageId} {e.Message}");
                return res;
            }
            return res;
        }

        /// <summary>
        /// Gives absolute peaks one absolute slice. Each detected, non-absolute peak on a
        /// normalization or hydrocarbon channel gets one slice per time response, with temperature,
        /// K1 and Mr taken either from the peak itself or from the ribbon curves.
        /// </summary>
        private void FillPeaksWithSlices(IEnumerable<DistPeak> peaks, DistillationPackage package, LinearChange ribbonTemperatures, LinearChange ribbonCoefficients, LinearChange ribbonMolarMassesByTemperature)
        {
            foreach (var dp in peaks)
            {
                // Absolute peaks need no normalization channel, so they are handled before that
                // lookup.
                if (dp.IsAbsolute)
                {
                    DistSlice slice = DistSlice.Absolute(dp);
                    dp.Slices.Add(slice);
                    continue;
                }

                // Without a package normalization channel, hydrocarbon packages use the channel
                // named like the peak's own; other peaks are skipped and get no slices.
                DistillationChannel normalizationChannel = package.NormalizationChannel;
                if (normalizationChannel == null && package.IsHydrocarbonComposition)
                    normalizationChannel = package.Channels.FirstOrDefault(ch => ch.Channel.Name == dp.ChannelName);
                if(normalizationChannel == null)
                    continue;
                var Xshort = 1;
                var Fsample = normalizationChannel.Channel?.Samples.Frequency;
                // Each response covers one sample interval, 1 divided by the sampling frequency; a
                // missing frequency gives NaN and therefore NaN masses.
                double integrationStep = Fsample == null ? Double.NaN : Xshort / (double) Fsample;
                if (dp.IsDetected && ((dp.OnNormalizationChannel || dp.OnChannelForHydrocarbonComposition)))
                {
                    var timeResponseses = DistillationCommonFunctions.CalcTimeResponses(normalizationChannel.Channel, dp.Points, package.StandardName.ToSynonym(), double.NegativeInfinity, double.PositiveInfinity);
                    foreach (var timeResponse in timeResponseses)
                    {
                        // Example: at 10 Hz the step is 0.1, so a response of 50 inside the Qf
                        // window with coefficient 1.2 gives mass 6; outside the window the factor
                        // is QfCoefOutOfRange.
                        double normCoefficient = Conf.QfWindowBegin <= timeResponse.Time && timeResponse.Time <= Conf.QfWindowEnd ? (double) Conf.QfCoefficient : QfCoefOutOfRange;
                        double mass = timeResponse.Response * integrationStep * normCoefficient;
                        double boilingTemperature;
                        double k1;
                        double mr;
                        // IsOnce peaks give every slice the peak's own boiling temperature, K1 and
                        // Mr; all other peaks read them from the curves, with Mr looked up from
                        // the slice's temperature rather than its time.
                        if (dp.IsOnce)
                        {
                            boilingTemperature = dp.BoilingTemperature;
                            k1 = dp.K1;
                            mr = dp.Mr;
                        }
                        else
                        {
                            boilingTemperature = ribbonTemperatures.Time2Value(timeResponse.Time);
                            k1 = ribbonCoefficients.Time2Value(timeResponse.Time);
                            mr = ribbonMolarMassesByTemperature.Time2Value(boilingTemperature);
                        }
                        var slice = DistSlice.Common(dp, timeResponse.Time, boilingTemperature, k1, mr, mass);
                        dp.Slices.Add(slice);
                    }
                }
            }
        }

        /// <summary>
        /// Sets K1 on groups, temperature fractions and window fractions from
        /// concentration-weighted slice averages; paraffin groups and component fractions keep the
        /// K1 set in GetAllCommonFractions. The selected mode then copies group-level K1 onto
        /// non-absolute slices.
        /// </summary>
        private static void ReCalculateK1IfNeed(DistillationCalculationType calculationType, ICollection<DistParaffinGroup> paraffinGroups, ICollection<DistGroup> groups, ICollection<DistTemperatureFraction> temperatureFractions, ICollection<DistComponentTemperatureFraction> componentTemperatureFractions, bool isRecalcSlicesK1 = true)
        {
            foreach (var group in groups)
            {
                group.K1 = CalculateWeightedAverageK1(group.Slices);
            }
            foreach (var fraction in temperatureFractions)
            {
                fraction.K1 = CalculateWeightedAverageK1(fraction.Slices);
            }
            // Component fractions keep their peak's K1, and empty windows keep whatever K1 they
            // were created with.
            foreach (var fraction in componentTemperatureFractions)
            {
                if(fraction.IsComponent)
                    continue;
                if(fraction.HasSlices)
                    fraction.K1 = CalculateWeightedAverageK1(fraction.Slices);
            }

            // Callers that pass false get only the group-level values; slice K1 stays unchanged.
            if (!isRecalcSlicesK1)
                return;
            
            switch (calculationType)
            {
                case DistillationCalculationType.ByGroupsByParaffin:
                    foreach (var paraffinGroup in paraffinGroups)
                    {
                        foreach (var peak in paraffinGroup.Slices.Where(p => !p.IsAbsolute))
                            peak.K1 = paraffinGroup.K1;
                    }
                    break;
                case DistillationCalculationType.ByGroups:
                    foreach (var group in groups)
                    {
                        foreach (var peak in group.Slices.Where(p => !p.IsAbsolute))
                            peak.K1 = group.K1;
                    }
                    break;
                case DistillationCalculationType.ByFractions:
                    foreach (var fraction in componentTemperatureFractions)
                    {
                        foreach (var peak in fraction.Slices.Where(p => !p.IsAbsolute))
                            peak.K1 = fraction.K1;
                    }
                    break;
                case DistillationCalculationType.Standard:
                    break;
                // Unlike the Mr pass, an unknown mode throws here.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        /// <summary>
        /// Concentration-weighted mean K1 of non-absolute, non-paraffin slices. Example:
        /// concentrations 2 and 3 with K1 1.0 and 1.5 give (2 + 4.5) / 5 = 1.3.
        /// </summary>
        private static double CalculateWeightedAverageK1(IEnumerable<DistSlice> slices)
        {
            var slicesWithoutAbsolute = slices.Where(s => !s.IsAbsolute).ToList();
            // Only when there is no non-absolute slice at all does it fall back to absolute
            // non-paraffin slices, and it returns NaN when there are none of those either.
            if (slicesWithoutAbsolute.Count() < 1)
            {
                var absolutePeaks = slices.Where(s => s.IsAbsolute && !s.IsParaffin).ToList();
                if (absolutePeaks.Count() < 1)
                    return double.NaN;
                double sum = absolutePeaks.Sum(s => s.Concentration);
                return absolutePeaks.Sum(s => s.Concentration * s.K1) / sum;
            }
            var slicesWithoutParaffin = slicesWithoutAbsolute.Where(s => !s.IsParaffin).ToList();
            double concentrationWithoutParaffinSum = slicesWithoutParaffin.Sum(s => s.Concentration);
            double concentrationK1WithoutParaffinSum = slicesWithoutParaffin.Sum(s => s.Concentration * s.K1);

            // Sum over an empty list is 0, not NaN, so when every non-absolute slice is a paraffin
            // the result is 0 / 0, which is NaN in double arithmetic.
            if (!double.IsNaN(concentrationWithoutParaffinSum))
                return concentrationK1WithoutParaffinSum / concentrationWithoutParaffinSum;
            return double.NaN;
        }

        /// <summary>
        /// Mr average over non-paraffin slices, weighted by concentration, with the averaging rule
        /// chosen by the calibration units.
        /// </summary>
        protected double CalculateWeightedAverageMr(IEnumerable<DistSlice> fractionSlices)
        {
            switch (Conf.CalibrationUnits)
            {
                case DistillationCalibrationUnits.Mass:
                    return WeightedAverageByChannels(fractionSlices, WeightedAverageMassUnits);
                case DistillationCalibrationUnits.Molar:
                    return WeightedAverageByChannels(fractionSlices, WeightedAverageMolarUnits);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private static double WeightedAverageByChannels(IEnumerable<DistSlice> fractionSlices, Func<IEnumerable<Tuple<double, double>>, Tuple<double, double>> weightedAverageFunc)
        {
            var slicesWithoutParaffins = fractionSlices.Where(s => !s.IsParaffin);
            // Averages each channel's slices separately, then combines the per-channel (value,
            // weight) pairs with the same function and returns only the value part, so each
            // channel enters through its own combined weight.
            var channelsMr = slicesWithoutParaffins.GroupBy(
                s => s.ChannelId, s => s,
                (channelName, slices) =>
                {
                    var sliceData = slices.Select(s => Tuple.Create(s.Mr, s.Concentration)).ToList();
                    return weightedAverageFunc(sliceData);
                });
            return weightedAverageFunc(channelsMr).Item1;
        }

        /// <summary>
        /// Same unit-based choice as CalculateWeightedAverageMr, for arbitrary (value, weight)
        /// pairs.
        /// </summary>
        protected Tuple<double, double> WeightedAverage(IEnumerable<Tuple<double, double>> data)
        {
            switch (Conf.CalibrationUnits)
            {
                case DistillationCalibrationUnits.Mass:
                    return WeightedAverageMassUnits(data);
                case DistillationCalibrationUnits.Molar:
                    return WeightedAverageMolarUnits(data);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected static Tuple<double, double> WeightedAverageMolarUnits(IEnumerable<Tuple<double, double>> valueWeightPairs)
        {
            return DistillationCommonFunctions.WeightedAverageByProduct(valueWeightPairs);
        }
        
        protected static Tuple<double, double> WeightedAverageMassUnits(IEnumerable<Tuple<double, double>> valueWeightPairs)
        {
            return DistillationCommonFunctions.WeightedAverageByDivision(valueWeightPairs);
        }

        /// <summary>
        /// Relative norm from Conf.NormPercent less the non-paraffin absolute or undetected
        /// concentration, like FullNorm but without residue or undetected share.
        /// </summary>
        private double CalcRelativeNorm(IEnumerable<DistPeak> peaks)
        {
            double notParaffinIdentifiedConcentration = peaks
                .Where(dp => !dp.IsParaffin).Where(dp => dp.IsAbsolute || !dp.IsDetected)
                .Sum(dp => dp.Concentration);
            return Conf.NormPercent - notParaffinIdentifiedConcentration;
        }

        /// <summary>
        /// Overwrites each slice's concentration with mass times coeff, so a coeff of 0 zeroes them
        /// all.
        /// </summary>
        private static void CalculateSliceConcentrations(IEnumerable<DistSlice> slices, double coeff)
        {
            foreach (var slice in slices)
            {
                double concentration = slice.Mass * coeff;
                slice.Concentration = concentration;
            }
        }

        /// <summary>
        /// Builds cumulative (percent, temperature) points from non-paraffin peaks that have a
        /// boiling temperature, taken in order of that temperature and then slice by slice within
        /// each peak.
        /// </summary>
        private static List<TempPercentPair> CalculateDistillationOffPercentFromTemperature(IEnumerable<DistPeak> peaks)
        {
            var offPercent = new List<TempPercentPair>();
            double percent = 0;
            double epsilon = 1e-10;

            foreach (var peak in peaks.Where(p=> !p.IsParaffin && p.HasBoilingTemperature).OrderBy(p => p.BoilingTemperature))
            {
                var orderedSlices = peak.Slices.OrderBy(s => s.Temperature);
                // IsOnce and absolute peaks add two points: start and end of the peak's full
                // concentration. Example: at 10 percent, a peak of concentration 5 at 80 adds (10
                // + 1e-10, 80) and (15, 80).
                if(peak.IsOnce || peak.IsAbsolute)
                {
                    var firstSlice = orderedSlices.FirstOrDefault();
                    var lastSlice = orderedSlices.LastOrDefault();
                    if (orderedSlices.Count() < 1 || firstSlice == null || lastSlice == null)
                        continue;
                    // The epsilon keeps the start point's percent just above the previous point's,
                    // so no two points share a percent.
                    offPercent.Add(new TempPercentPair(percent + epsilon, firstSlice.Temperature));
                    percent += orderedSlices.Sum(s=> s.Concentration);
                    offPercent.Add(new TempPercentPair(percent, lastSlice.Temperature));
                    continue;
                }
                // Other peaks add one point per slice after adding that slice's concentration.
                foreach (DistSlice slice in orderedSlices)
                {
                    percent += slice.Concentration;
                    offPercent.Add(new TempPercentPair(percent, slice.Temperature));
                }
            }

            return offPercent;
        }

        private ICollection<DistillationByComponentInfo> GetDistillationByComponent(ICollection<DistPeak> peaks)
        {
            return GetDistillationByComponent2(peaks);
        }

        /// <summary>
        /// For each Cn in the configured range it reports the component boiling temperature, the
        /// cumulative concentration of all non-paraffin slices at or below it, and the non-paraffin
        /// concentration of the common group with that Cn name.
        /// </summary>
        private ICollection<DistillationByComponentInfo> GetDistillationByComponent2(ICollection<DistPeak> peaks)
        {
            var commonGroups = peaks.GroupBy(p => p.CommonGroup).ToList();
            var commonGroupConcentrations = commonGroups.Where(g => DistillationCommonFunctions.IsCnName(g.Key))
                .ToDictionary(g => g.Key,
                    group => group.Sum(p => !p.IsParaffin ? p.SlicesConcentration : 0));

            // One enumerator over every non-paraffin slice, sorted by temperature and then peak
            // boiling temperature, is shared across the loop, so each slice is added to the
            // running total exactly once.
            IEnumerator<DistSlice> slicesEnumerator = commonGroups.SelectMany(g => g, (g, p) => new {g, p}).Where(a => !a.p.IsParaffin).SelectMany(a => a.p.Slices, (a, s) => new { a, s }).OrderBy(a=> a.s.Temperature).ThenBy(a => a.a.p.BoilingTemperature).Select(a => a.s).GetEnumerator();
            bool isMove = slicesEnumerator.MoveNext();
            double concentrationK = 0;
            var result = new List<DistillationByComponentInfo>();
            // A Cn without a component, or whose component has a NaN boiling temperature, aborts
            // with an exception instead of leaving a gap.
            for (int i = Conf.DistillationByComponentBegin; i <= Conf.DistillationByComponentEnd; i++)
            {
                string name = DistillationCommonFunctions.MakeNameByCn(i);
                DistComponent component = GetComponentBySynonym(name);
                if (component == null)
                    throw new DistillationComponentNotFoundException(name);
                double temperature = component.BoilingTemperature;
                if (double.IsNaN(temperature))
                    throw new DistillationComponentBoilingTemperatureNotSetException(name);
                
                // Cn groups with no peaks leave the concentration at 0.
                commonGroupConcentrations.TryGetValue(name, out double percentOfComponent);
                // Example: slices at 50 (1), 90 (2) and 120 (3) with boiling temperatures 60 and
                // 100 give totals of 1 and then 3; the total carries over between Cn values.
                while (isMove && slicesEnumerator.Current != null && slicesEnumerator.Current.Temperature <= component.BoilingTemperature)
                {
                    concentrationK += slicesEnumerator.Current.Concentration;
                    isMove = slicesEnumerator.MoveNext();
                }
                
                var distRow = new DistillationByComponentInfo
                {
                    Temperature = temperature,
                    Percent = concentrationK,
                    Concentration = percentOfComponent,
                    Name = name,
                };
                result.Add(distRow);
            }
            slicesEnumerator.Dispose();
            return result;
        }
        
        /// <summary>
        /// Null or empty input gives null; otherwise a trailing '+' is dropped before normalizing,
        /// so a C-plus style name finds its base component.
        /// </summary>
        public DistComponent GetComponentBySynonym(string synonym)
        {
            if (string.IsNullOrEmpty(synonym))
                return null;
            if (synonym.Last() == '+')
                synonym = synonym.Substring(0, synonym.Length - 1);
            synonym = synonym.ToSynonym();
            ComponentsBySynonyms.TryGetValue(synonym, out var value);
            return value;
        }
        
        /// <summary>
        /// Uses the same '+' trimming and normalization, but checks one component's names directly
        /// instead of the dictionary.
        /// </summary>
        public bool IsComponentContainsSynonym(DistComponent component, string synonym)
        {
            if(component == null)
                return false;
            if (string.IsNullOrEmpty(synonym))
                return false;
            if (synonym.Last() == '+')
                synonym = synonym.Substring(0, synonym.Length - 1);
            synonym = synonym.ToSynonym();
            return component.Names.Any(n => n.ToSynonym() == synonym);
        }

        /// <summary>
        /// Looks up by main name (or first synonym for unnamed components) and returns null when
        /// none matches.
        /// </summary>
        public DistComponent GetComponentByName(string name)
        {
            name = name.ToSynonym();
            ComponentsByNames.TryGetValue(name, out var value);
            return value;
        }

        /// <summary>
        /// Returns the component's Name, which is null when the synonym is unknown or the component
        /// itself has no Name.
        /// </summary>
        private string GetOriginalNameBySynonym(string synonym)
        {
            synonym = synonym.ToSynonym();
            return GetComponentBySynonym(synonym)?.Name;
        }

        /// <summary>
        /// Null or empty names are never treated as paraffins.
        /// </summary>
        private bool IsParaffinSynonym(string synonym)
        {
            if(string.IsNullOrEmpty(synonym))
                return false;
            return Welnovel.Reference.Helpers.StringExtension.IsContains(ParaffinSynonyms, synonym);
        }

        /// <summary>
        /// Appends " - " and the component's name when the synonym resolves, so "x" becomes "x -
        /// Name"; otherwise the input is returned unchanged.
        /// </summary>
        private string GetNameWithOriginalComponentName(string name)
        {
            string originalName = GetOriginalNameBySynonym(name);
            if (originalName != null)
                name = name + " - " + originalName;
            return name;
        }
    }
    
}
