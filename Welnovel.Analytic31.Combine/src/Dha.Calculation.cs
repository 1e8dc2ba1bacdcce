/*
 * Works out per-peak and whole-sample results for a detailed hydrocarbon analysis chromatogram.
 * CalcChromatogram drives the run: it copies sample-level extras onto every peak and looks up the
 * hexen internal standard. It then fills peak properties by interpolating reference values over
 * retention time, and computes mass, volume and molar percents unless averaging. The later steps
 * fold those per-peak values into group percents, group and total averages, boiling points and
 * distillation temperatures. The steps share state only through the peak wrappers, so each one
 * relies on fields the earlier steps wrote.
 */
namespace Welnovel.Analytic31.Combine.Calculations
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Chromatogram.Model;
    using Welnovel.Analytic31.CommonClasses;
    using Welnovel.Reference;
    using Properties;

    public static partial class Dha
    {
        /// <summary>
        /// Builds three result lists in the order mass, volume, molar, each holding one PercTable
        /// whose Group is the total-result label.
        /// </summary>
        private static List<List<PercTable>> GetResultPercTables()
        {
            var listMassRes = new List<PercTable>();
            var listVolRes = new List<PercTable>();
            var listMolRes = new List<PercTable>();
            listMassRes.Add(new PercTable
                                {
                                    Group = Resources.DhaTotal_Result.ToString(),
                                });

            listVolRes.Add(new PercTable
                               {
                                   Group = Resources.DhaTotal_Result.ToString(),
                               });
            listMolRes.Add(new PercTable
                               {
                                   Group = Resources.DhaTotal_Result.ToString(),
                               });

            var results = new List<List<PercTable>> { listMassRes, listVolRes, listMolRes };
            return results;
        }

        /// <summary>
        /// Returns false with hexenMissing set when Astm7900 is on and no hexen peak exists, and in
        /// that case nothing is calculated. Otherwise it runs every step and returns true with
        /// hexenMissing empty. When isAverage is true, peak percents are not recomputed, so the
        /// percents already on the peaks feed the later steps.
        /// </summary>
        private static bool CalcChromatogram<T>(ChromatogramWrapperBase<T> chromatogramWrapper, DhaSettings settings, ReferencePackage reference, out string hexenMissing, bool isAverage)
            where T : DhaPeakWrapper
        {
            hexenMissing = string.Empty;
            var peaks = chromatogramWrapper.Peaks.ToArray();

            // CalcPeaksPerc reads these three extras from each peak's own Extras, so the
            // sample-level values must be copied onto the peaks before it runs.
            var extra = chromatogramWrapper.Chromatogram.Extras.FirstOrDefault(k => k.Key == DhaInternalStandardMassHexenConst);

            if (extra != null)
            {
                foreach (var peak in peaks)
                {
                    peak.Peak.Extras.Add(extra);
                }
            }

            var extra1 = chromatogramWrapper.Chromatogram.Extras.FirstOrDefault(k => k.Key == DhaDensityCrudeOilConst);

            if (extra1 != null)
            {
                foreach (var peak in peaks)
                {
                    peak.Peak.Extras.Add(extra1);
                }
            }

            var extra2 = chromatogramWrapper.Chromatogram.Extras.FirstOrDefault(k => k.Key == DhaAbsoluteConst);

            if (extra2 != null)
            {
                foreach (var peak in peaks)
                {
                    peak.Peak.Extras.Add(extra2);
                }
            }

            var hexenName = Resources.DhaHexenName;
            // Hexen is searched for only under Astm7900, and otherwise stays null. A peak matches
            // by a case-insensitive name or, if it has an attached component, by a reference
            // synonym.
            var hexen = !settings.Astm7900 ?
                default(T) :
                peaks
                    .FirstOrDefault(p => string.Equals(p.Name, hexenName, StringComparison.InvariantCultureIgnoreCase)
                            || (p.IsComponentAttached && reference.Components.IsSynonyms(p.Name, hexenName)));

            if (settings.Astm7900 && hexen == null)
            {
                hexenMissing = Resources.DhaFatalErrorHexenMissing;
                return false;
            }

            // Must come first, because it sets the Density, MolarMass, Sensitivity, Boiling,
            // Pressure and LineIndex values that every later step reads.
            CalcPeaksRubber(peaks, chromatogramWrapper.DeadTime);
            if (!isAverage)
            {
                CalcPeaksPerc(peaks, settings, hexen);
            }

            CalcPercents(peaks, chromatogramWrapper.MassPercents, GasTypePercent.CpMass);
            CalcPercents(peaks, chromatogramWrapper.VolumePercents, GasTypePercent.CpVolume);
            CalcPercents(peaks, chromatogramWrapper.MolarPercents, GasTypePercent.CpMolar);
            // Group averages use the ASTM-normalized percents whenever Astm7900 or partial
            // normalization is on.
            CalcAverages(peaks, chromatogramWrapper.Averages, settings.Astm7900 || settings.DetectPartNormalization, hexen);
            CalcBoilings(peaks, chromatogramWrapper.Boilings);
            CalcTemperatures(peaks, chromatogramWrapper.Temperatures, settings.Alpha, settings.Betta, settings.Gamma);
            CalcOctaneNum(peaks, chromatogramWrapper.OctaneNum, chromatogramWrapper.OctaneMotorNum, settings.CalcOctaneNumberForNotIdentified);

            return true;
        }

        /// <summary>
        /// The absolute part total is the summed peak area scaled by k1, for example areas 40 and
        /// 60 with k1 0.5 give 50.
        /// </summary>
        private static double CalcNormalizationPercents(IEnumerable<DhaPeakWrapper> peaks, double k1)
        {
            return peaks.Sum(p => p.Area) * k1;
        }

        /// <summary>
        /// Each band collects (time, value) points from peaks with attached components, and every
        /// peak then reads its value at its own time. This lets unidentified peaks get properties
        /// interpolated from nearby known components.
        /// </summary>
        private static void CalcPeaksRubber<T>(T[] peaks, double deadTime)
            where T : DhaPeakWrapper
        {
            var rubberPointsBandInd = new GasRubberBand();
            var rubberPointsBandLogInd = new GasRubberBand();
            var rubberPointsBandDensity = new GasRubberBand();
            var rubberPointsBandMolarMass = new GasRubberBand();
            var rubberPointsBandSensitivity = new GasRubberBand();
            var rubberPointsBandBoiling = new GasRubberBand();
            var rubberPointsBandPressure = new GasRubberBand();
            var rubberPointsBandOctaneNum = new GasRubberBand();
            var rubberPointsBandOctaneMotNum = new GasRubberBand();

            // The log band is seeded at log10(1e-7) = -7 with deadTime as its value, and the index
            // band at deadTime with index 0.
            rubberPointsBandLogInd.Add(new RubberBandPoint { First = Math.Log10(1e-7), Second = deadTime });
            rubberPointsBandInd.Add(new RubberBandPoint { First = deadTime, Second = 0d });
            foreach (var peak in peaks.Where(p => p.IsComponentAttached))
            {
                // Only positive component indices give index points. The log point is skipped when
                // the time equals the dead time, since log10(0) is negative infinity.
                if (peak.ComponentIndex > 0)
                {
                    rubberPointsBandInd.Add(peak.Time, peak.ComponentIndex);
                    if (Math.Abs(peak.Time - deadTime) > double.Epsilon)
                    {
                        rubberPointsBandLogInd.Add(Math.Log10(peak.Time - deadTime), peak.ComponentIndex);
                    }
                }

                // NaN reference values are left out, so a missing property never becomes a band
                // point.
                if (!double.IsNaN(peak.ComponentDensity))
                {
                    rubberPointsBandDensity.Add(peak.Time, peak.ComponentDensity);
                }

                if (!double.IsNaN(peak.ComponentMolarMass))
                {
                    rubberPointsBandMolarMass.Add(peak.Time, peak.ComponentMolarMass);
                }

                if (!double.IsNaN(peak.ComponentSensitivity))
                {
                    rubberPointsBandSensitivity.Add(peak.Time, peak.ComponentSensitivity);
                }

                if (!double.IsNaN(peak.ComponentBoiling))
                {
                    rubberPointsBandBoiling.Add(peak.Time, peak.ComponentBoiling);
                }

                if (!double.IsNaN(peak.ComponentPressure))
                {
                    rubberPointsBandPressure.Add(peak.Time, peak.ComponentPressure);
                }

                if (!double.IsNaN(peak.ComponentOctaneNum))
                {
                    rubberPointsBandOctaneNum.Add(peak.Time, peak.ComponentOctaneNum); 
                }

                if (!double.IsNaN(peak.ComponentOctaneMotNum))
                {
                    rubberPointsBandOctaneMotNum.Add(peak.Time, peak.ComponentOctaneMotNum);
                }
            }

            // Runs over all peaks, identified or not, so each one gets interpolated properties.
            foreach (var peak in peaks)
            {
                peak.LineIndex = rubberPointsBandInd.First2Second(peak.Time, true);
                // LogIndex is set only after the dead time and is otherwise left unchanged.
                if (peak.Time > deadTime)
                {
                    peak.LogIndex = rubberPointsBandLogInd.First2Second(Math.Log10(peak.Time - deadTime), true);
                }

                peak.Density = rubberPointsBandDensity.First2Second(peak.Time, false);
                peak.MolarMass = rubberPointsBandMolarMass.First2Second(peak.Time, false);
                peak.Sensitivity = rubberPointsBandSensitivity.First2Second(peak.Time, false);
                peak.Boiling = rubberPointsBandBoiling.First2Second(peak.Time, true);
                peak.Pressure = rubberPointsBandPressure.First2Second(peak.Time, true);
                peak.OctaneNum = rubberPointsBandOctaneNum.First2Second(peak.Time, false);
                peak.OctaneMotNum = rubberPointsBandOctaneMotNum.First2Second(peak.Time, false);
            }
        }

        /// <summary>
        /// Computes MassPerc, VolumePerc and MolarPerc for every peak except hexen, plus
        /// ASTM-normalized mass and molar percents. The hexen peak's own percents are not touched
        /// here.
        /// </summary>
        private static void CalcPeaksPerc<T>(T[] peaks, DhaSettings settings, DhaPeakWrapper hexen)
            where T : DhaPeakWrapper
        {
            var k1 = settings.K1;

            try
            {
                // The first peak's absolute extra replaces settings.K1. If conversion fails, or
                // there are no peaks and the access throws, the empty catch keeps the settings
                // value.
                if (peaks.FirstOrDefault().Peak.Extras.FirstOrDefault(k => k.Key == DhaAbsoluteConst)?.Value != null)
                {
                    k1 =
                        Convert.ToDouble(
                            peaks.FirstOrDefault().Peak.Extras.FirstOrDefault(k => k.Key == DhaAbsoluteConst)?.Value);
                }
            }
            catch
            {

            }

            // With partial normalization, results total the absolute area sum times k1 rather than
            // 100.
            var normalizationPercents = settings.DetectPartNormalization
                                                ? CalcNormalizationPercents(peaks, k1)
                                                : 100;

            double allMassPercents = 0;
            double allVolPercents = 0;
            double allMolarPercents = 0;
            double massAstmSum = 0;

            foreach (var peak in peaks.Where(p => p != hexen))
            {
                // Worked example: area 200 times sensitivity 1.1 gives 220. With hexen present, an
                // internal standard of 5, hexen area 100 and sensitivity 1.0, the value becomes
                // 220 * 5 / 100 / 1 = 11.
                peak.MassPerc = peak.Area * peak.Sensitivity;
                var internalStandardMassPercents = settings.InternalStandardMassPercents;

                // Per-peak extras override the settings for the internal standard and crude oil
                // density. A value that cannot be converted is ignored, and the settings value
                // stays.
                try
                {
                    if (peak.Peak.Extras.FirstOrDefault(k => k.Key == DhaInternalStandardMassHexenConst)?.Value != null)
                    {
                        internalStandardMassPercents =
                            Convert.ToDouble(
                                peak.Peak.Extras.FirstOrDefault(k => k.Key == DhaInternalStandardMassHexenConst)?.Value);
                    }
                }
                catch
                {
                }

                var oilDensity = settings.OilDensity;

                try
                {
                    if (peak.Peak.Extras.FirstOrDefault(k => k.Key == DhaDensityCrudeOilConst)?.Value != null)
                    {
                        oilDensity =
                            Convert.ToDouble(
                                peak.Peak.Extras.FirstOrDefault(k => k.Key == DhaDensityCrudeOilConst)?.Value);
                    }
                }
                catch
                {
                }

                if (hexen != null)
                {
                    peak.MassPerc = peak.MassPerc * internalStandardMassPercents / hexen.Area / hexen.Sensitivity;
                }

                // In internal-standard or partial-normalization modes, volume comes from crude oil
                // density over component density and the molar percent is NaN. In the plain mode,
                // both are relative values that are normalized further down.
                if (hexen != null || settings.DetectPartNormalization)
                {
                    peak.VolumePerc = (peak.MassPerc * oilDensity) / peak.Density;
                    peak.MolarPerc = double.NaN;
                }
                else
                {
                    peak.VolumePerc = peak.MassPerc / peak.Density;
                    peak.MolarPerc = peak.MassPerc / peak.MolarMass;
                }

                // Under the NaN molar branch, allMolarPercents becomes NaN as well.
                allMassPercents += peak.MassPerc;
                allVolPercents += peak.VolumePerc;
                allMolarPercents += peak.MolarPerc;
                massAstmSum += peak.MassPercASTM;
            }

            // нормирование массовой %%
            massAstmSum = 0;
            // MassPercASTM uses only area times sensitivity normalized to 100, whatever hexen or
            // k1 are. For example, raw values 30 and 10 give 75 and 25.
            peaks
                .Where(p => p != hexen)
                .ProcessAll(peakWrapper =>
                    {
                        peakWrapper.MassPercASTM = peakWrapper.Area * peakWrapper.Sensitivity;
                        // massAstmSum is reset above, so the divisor is the sum of these new
                        // ASTM values and the percents total 100.
                        massAstmSum += peakWrapper.MassPercASTM;
                    })
                .ProcessAll(
                    peakWrapper => peakWrapper.MassPercASTM = peakWrapper.MassPercASTM / massAstmSum * 100);

            // Each ASTM mass percent is divided by molar mass and rescaled to 100. For example,
            // 75/25 = 3 and 25/50 = 0.5 sum to 3.5, which gives about 85.7 and 14.3.
            double molarAstmSum = 0;
            peaks
                .Where(p => p != hexen)
                .ProcessAll(peakWrapper =>
                    {
                        peakWrapper.MolarPercASTM = peakWrapper.MassPercASTM / peakWrapper.MolarMass;
                        molarAstmSum += peakWrapper.MolarPercASTM;
                    })
                .ProcessAll(peakWrapper =>
                    {
                        peakWrapper.MolarPercASTM = peakWrapper.MolarPercASTM / molarAstmSum * 100;
                    });

            // Under Astm7900, MassPerc and VolumePerc keep their internal-standard values with no
            // further scaling.
            if (settings.Astm7900)
            {
                return;
            }

            // Hexen is non-null only under Astm7900, which has returned above. Every peak here
            // therefore went through the first loop.
            foreach (var peak in peaks)
            {
                var oilDensity = settings.OilDensity;

                try
                {
                    if (peak.Peak.Extras.FirstOrDefault(k => k.Key == DhaDensityCrudeOilConst)?.Value != null)
                    {
                        oilDensity =
                            Convert.ToDouble(
                                peak.Peak.Extras.FirstOrDefault(k => k.Key == DhaDensityCrudeOilConst)?.Value);
                    }
                }
                catch
                {
                }

                // Rescales mass so the total equals normalizationPercents, for example raw 3 and 1
                // with a target of 100 become 75 and 25.
                peak.MassPerc = peak.MassPerc / allMassPercents * normalizationPercents;
                // With partial normalization, volume is recomputed from the normalized mass, and
                // otherwise the relative volume is rescaled to the target.
                peak.VolumePerc = settings.DetectPartNormalization
                                      ? peak.MassPerc * oilDensity / peak.Density
                                      : peak.VolumePerc / allVolPercents * normalizationPercents;
                // Under partial normalization MolarPerc was NaN, so it stays NaN.
                peak.MolarPerc = peak.MolarPerc / allMolarPercents * normalizationPercents;
            }
        }

        /// <summary>
        /// Only peaks with a nonzero carbon number count. Each adds its chosen percent to the group
        /// row for its carbon number, and a new row is created the first time a number appears.
        /// Rows already in percents are reused, so values add onto what they held.
        /// </summary>
        private static void CalcPercents(IEnumerable<DhaPeakWrapper> peaks, GasPercents percents, GasTypePercent gasTypePercent)
        {
            foreach (var peak in peaks.Where(p => p.ComponentCn != 0))
            {
                peak.IsCalced = true;
                var tmpPeak = peak;
                var percent = percents.Items.FirstOrDefault(p => p.Group == tmpPeak.ComponentCn);
                if (percent == null)
                {
                    percent = new GasPercent { Group = peak.ComponentCn, GroupStr = peak.ComponentCnStr };
                    percents.Items.Add(percent);
                }

                double val;
                switch (gasTypePercent)
                {
                    case GasTypePercent.CpMass:
                        val = peak.MassPerc;
                        break;
                    case GasTypePercent.CpVolume:
                        val = peak.VolumePerc;
                        break;
                    case GasTypePercent.CpMolar:
                        val = peak.MolarPerc;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("gasTypePercent");
                }

                percent[peak.ComponentGroupStr] += val;
            }
        }

        /// <summary>
        /// Peaks other than hexen are grouped into GasAverage rows, and each group and the total
        /// then get molar mass, vapour pressure and densities at 20 °C and 15 °C.
        /// </summary>
        private static void CalcAverages(IEnumerable<DhaPeakWrapper> peaks, GasAverages averages, bool calcByMassPercents, DhaPeakWrapper hexen)
        {
            var avers = new Dictionary<GasAverage, List<DhaPeakWrapper>>();
            foreach (var peak in peaks.Where(p => p != hexen))
            {
                // Named peaks without an attached component or carbon number fall into the "*"
                // group, and unnamed peaks fall into the not-identified group.
                var name = "*";
                if (string.IsNullOrEmpty(peak.Name))
                {
                    name = Resources.DhaNotIdentified;
                }
                else if (peak.IsComponentAttached && peak.ComponentCn != 0)
                {
                    name = peak.ComponentCnStr.ToString(CultureInfo.InvariantCulture);
                }

                // Rows are matched case-insensitively by name, and an existing row is reused
                // before a new one is added.
                var average = averages.Items.FirstOrDefault(a => a.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));
                if (average == null)
                {
                    average = new GasAverage() { Name = name };
                    averages.Items.Add(average);
                }

                if (!avers.TryGetValue(average, out List<DhaPeakWrapper> peakWrappers))
                {
                    avers[average] = new List<DhaPeakWrapper>();
                }

                avers[average].Add(peak);
            }

            // Molar mass is the ASTM-mass-weighted mean, for example 60 % at 100 and 40 % at 150
            // give (6000 + 6000) / 100 = 120.
            foreach (var avgPair in avers)
            {
                // молярная масса
                avgPair.Key.Mass = avgPair.Value.Sum(p => p.MassPercASTM * p.MolarMass) / avgPair.Value.Sum(p => p.MassPercASTM);
                avgPair.Key.DivMass = avgPair.Key.Mass / avgPair.Value.Sum(p => p.MassPerc);

                // давление насыщенных паров
                if (calcByMassPercents)
                {
                    // Vapour pressure is the mole-fraction-weighted sum of component pressures,
                    // using ASTM molar percents here or plain molar percents below.
                    avgPair.Key.Pressure = avgPair.Value.Sum(p => (p.MolarPercASTM / 100) * p.Pressure);
                }
                else
                {
                    avgPair.Key.Pressure = avgPair.Value.Sum(p => (p.MolarPerc / 100) * p.Pressure);
                    avgPair.Key.DivPressure = avgPair.Key.Pressure / avgPair.Value.Sum(p => p.MolarPerc / 100);
                }

                // плотность при 20С
                if (calcByMassPercents)
                {
                    // The expression reduces to Σw / Σ(w/ρ), a mass-weighted harmonic mean. For
                    // example, equal shares at 0.6 and 0.8 give 100 / 145.83 ≈ 0.686.
                    avgPair.Key.Density = 1000 / (avgPair.Value.Sum(p => 10 * p.MassPercASTM / p.Density) / avgPair.Value.Sum(p => p.MassPercASTM)) / 100;
                    avgPair.Key.DivDensity = avgPair.Key.Density / avgPair.Value.Sum(p => p.MassPercASTM);
                }
                else
                {
                    // Here density is instead the volume-weighted arithmetic mean of component
                    // densities.
                    avgPair.Key.Density = avgPair.Value.Sum(p => p.VolumePerc * p.Density) / avgPair.Value.Sum(p => p.VolumePerc);
                    avgPair.Key.DivDensity = avgPair.Key.Density / avgPair.Value.Sum(p => p.VolumePerc);
                }

                // The 15 °C density adds five times the correction for the 20 °C density. A NaN
                // correction leaves the 20 °C value.
                var normCorrect = DensityToTemperatureCorrection.Get(avgPair.Key.Density);
                avgPair.Key.Density15 = double.IsNaN(normCorrect) ? avgPair.Key.Density : avgPair.Key.Density + (5 * normCorrect);
            }

            // Молярная масса
            averages.Total.Mass = averages.Items.Where(a => !a.IsNull()).Sum(a => avers[a].Sum(p => p.MassPercASTM * p.MolarMass)) / averages.Items.Where(a => !a.IsNull()).Sum(a => avers[a].Sum(p => p.MassPercASTM));

            // Плотность при 20С
            averages.Total.Density = calcByMassPercents
                                         ?
                                             1000 / averages.Items.Sum(a => 10 * avers[a].Sum(p => p.MassPerc)
                                                                                 / averages.Items.Sum(av => avers[av].Sum(p => p.MassPerc))
                                                                                 * 100 / a.Density)
                                         :
                                             averages.Items.Sum(a => avers[a].Sum(p => p.VolumePerc * p.Density))
                                             / averages.Items.Sum(a => avers[a].Sum(p => p.VolumePerc));

            // Давление насыщенных паров
            averages.Total.Pressure = averages.Items.Sum(a => a.Pressure);
            // The totals take each group's share of the summed MassPerc, so the 15 °C total is 1 /
            // Σ(share / Density15), a harmonic mean over groups. In the volume mode, each group's
            // Density15 is weighted by its VolumePerc divided by 100, with no division by the
            // volume total.
            if (calcByMassPercents)
            {
                averages.Total.Density15 = 1000 / averages.Items.Sum(a =>
                                           10 * avers[a].Sum(p => p.MassPerc) /
                                           averages.Items.Sum(av => avers[av].Sum(p => p.MassPerc)) * 100 /
                                           a.Density15);

            }
            else
            {
                averages.Total.Density15 = averages.Items.Sum(a => a.Density15 * avers[a].Sum(p => p.VolumePerc) * 0.01);
            }

        }

        /// <summary>
        /// For each distillation point, finds the boiling point of the peak at which the cumulative
        /// percent, taken in retention-time order, first exceeds that point's Percent. This is done
        /// once by mass and once by volume.
        /// </summary>
        private static void CalcBoilings(IEnumerable<DhaPeakWrapper> peaks, GasBoilings boilings)
        {
            // Sorts a copy, so the caller's peak order is kept for the later steps.
            var sortedPeaks = new List<DhaPeakWrapper>(peaks);
            sortedPeaks.Sort((p1, p2) => p1.Time.CompareTo(p2.Time));

            // по массовой
            double massPercSum = 0;
            // Items must be ordered by ascending Percent and must not be empty. Reading item 0 of
            // an empty list throws ArgumentOutOfRangeException.
            int iterator = 0;
            var distillation = boilings.Items[iterator];
            foreach (var peak in sortedPeaks)
            {
                massPercSum += peak.MassPerc;
                // Example: points 10 and 50 with masses 5, 20 and 40 at boiling points 30, 60 and
                // 90 give sums 5, 25 and 65. At 25 the 10 point gets 60, and at 65 the 50 point
                // gets 90. Points never exceeded keep their old value.
                while (iterator < boilings.Items.Count && distillation.Percent < massPercSum)
                {
                    distillation.Mass = peak.Boiling;
                    iterator++;
                    if (iterator < boilings.Items.Count)
                    {
                        distillation = boilings.Items[iterator];
                    }
                }
            }

            //по объемной
            double volumePercSum = 0;
            // Repeats the same walk on volume percents, so both passes must start from the first
            // item.
            iterator = 0;
            distillation = boilings.Items[iterator];
            foreach (var peak in sortedPeaks)
            {
                volumePercSum += peak.VolumePerc;
                while (iterator < boilings.Items.Count && distillation.Percent < volumePercSum)
                {
                    distillation.Volume = peak.Boiling;
                    iterator++;
                    if (iterator < boilings.Items.Count)
                    {
                        distillation = boilings.Items[iterator];
                    }
                }
            }
        }

        /// <summary>
        /// Finds the consecutive group pair whose VolumeSum brackets percent, with the lower end
        /// exclusive and the upper end inclusive. It returns the lower group's LineIndex as Z along
        /// with both sums.
        /// </summary>
        private static CurrentAndNextIndex GetCurrentAndNextIndex(GasLineIndexGroups gasLineIndexGroups, double percent)
        {
            // With no groups, the defaults make the caller interpolate as Z 0 over the range 0 to
            // 1.
            var currentAndNextIndex = new CurrentAndNextIndex { Current = 0, Next = 1, Z = 0 };

            var firstOrigin = new GasLineIndexGroup();
            if (!gasLineIndexGroups.Any())
            {
                return currentAndNextIndex;
            }

            for (int i = 0; i < gasLineIndexGroups.Count - 1; i++)
            {
                firstOrigin = gasLineIndexGroups[i];
                var secondOrigin = gasLineIndexGroups[i + 1];
                if (percent > firstOrigin.VolumeSum && percent <= secondOrigin.VolumeSum)
                {
                    currentAndNextIndex.Z = firstOrigin.LineIndex;
                    currentAndNextIndex.Current = firstOrigin.VolumeSum;
                    currentAndNextIndex.Next = secondOrigin.VolumeSum;
                    return currentAndNextIndex;
                }
            }

            // With no bracket found, Current equals Next, so the caller sets the temperature to 0.
            // This falls back to the second-to-last group, or to an empty group when there is only
            // one.
            currentAndNextIndex.Z = firstOrigin.LineIndex;
            currentAndNextIndex.Current = firstOrigin.VolumeSum;
            currentAndNextIndex.Next = firstOrigin.VolumeSum;
            return currentAndNextIndex;
        }

        /// <summary>
        /// Records the cumulative VolumePerc at each multiple of 100 in LineIndex. It then converts
        /// each distillation percent to a line index by linear interpolation between those points
        /// and applies the quadratic alpha·x² + betta·x + gamma.
        /// </summary>
        private static void CalcTemperatures(IEnumerable<DhaPeakWrapper> peaks, GasTemperatures gasTemperatures, double alpha, double betta, double gamma)
        {
            double volumeSum = 0;

            bool flag = false;
            int Z = 100;

            GasLineIndexGroup previousZ = null;

            var gasLineIndexGroups = new GasLineIndexGroups();

            // Peaks are walked in the order given, not re-sorted, so the groups follow the
            // caller's ordering.
            foreach (var peak in peaks)
            {
                while (Z < peak.LineIndex)
                {
                    if (peak.LineIndex < Z && flag)
                    {
                        flag = false;
                        continue;
                    }

                    // A group's VolumeSum is the volume before the current peak, because the
                    // peak's own volume is added after the loop. For example, LineIndex 150 (10
                    // %), 250 (20 %) and 260 (5 %) give groups (100, 0) and (200, 10), and then
                    // (300, 35) from the closing entry below.
                    previousZ = new GasLineIndexGroup { LineIndex = Z, VolumeSum = volumeSum };
                    flag = true;
                    gasLineIndexGroups.Add(previousZ);
                    Z += 100;
                }

                volumeSum += peak.VolumePerc;
            }

            // A closing group at the final Z with the full volume sum is added after the last
            // one. This entry closes the top band for interpolation.
            if (previousZ != null && Z >= previousZ.LineIndex)
            {
                gasLineIndexGroups.Add(new GasLineIndexGroup { LineIndex = Z, VolumeSum = volumeSum });
            }

            foreach (var gasDistillation in gasTemperatures.Items)
            {
                var currentAndNext = GetCurrentAndNextIndex(gasLineIndexGroups, gasDistillation.Percent);
                // Continuing the example, percent 20 lies between 10 and 35, so lineIndex = 200 +
                // 100·10/25 = 240 before the quadratic is applied.
                if (currentAndNext.Next > currentAndNext.Current)
                {
                    var lineIndex = currentAndNext.Z + 100 * (gasDistillation.Percent - currentAndNext.Current) / (currentAndNext.Next - currentAndNext.Current);
                    gasDistillation.Temperature = alpha * lineIndex * lineIndex + betta * lineIndex + gamma;
                }
                else
                {
                    // Percents that are not bracketed, such as 0 or values beyond the last group,
                    // get temperature 0.
                    gasDistillation.Temperature = 0;
                }
            }
        }
    }
}
