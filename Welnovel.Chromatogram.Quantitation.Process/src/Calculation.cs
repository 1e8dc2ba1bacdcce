/*
 * Computes quantitation results for the peaks of chromatograms: response percentages,
 * concentrations by absolute, external-standard or internal-standard calibration, normalization to
 * a total, accuracy against calibration concentrations, and averages over parallel chromatograms.
 * Run1 handles one chromatogram in order: per-channel percentages, then (for external standard)
 * channel coefficients with absolute calibration, then the chosen calibration method, then
 * Normalize. PostRun normalizes and computes accuracy for each chromatogram in a package, then
 * calls Run2. Run2 averages parallel peaks into Calculation2, clears deltas and recomputes
 * accuracy. For arithmetic averaging it reruns Run1 on a deep clone that carries the averaged
 * values and copies the concentrations back. All results are written into the peaks' calculation
 * objects in place, so later steps read what earlier ones wrote.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.Quantitation.Process
{
    /// <summary>
    /// 计算工具类
    /// </summary>
    public static class Calculation
    {
        #region PostRun

        /// <summary>
        /// Splits norm among the peaks in proportion to area and, separately, to height. For
        /// example, areas 30 and 10 with norm 100 give 75 and 25. When a total is zero or negative,
        /// every peak gets 0 instead of a division by zero. The sequence is enumerated once per sum
        /// and again in the loop.
        /// </summary>
        private static void CalcResponsePercent(IEnumerable<Peak> peaks, double norm)
        {
            var areaAll = peaks.Sum(peak => peak.Calculation.Area);
            var heightAll = peaks.Sum(peak => peak.Calculation.Height);

            foreach (var peak in peaks)
            {
                peak.Calculation.AreaPercent = areaAll > 0 ? norm * peak.Calculation.Area / areaAll : 0;
                peak.Calculation.HeightPercent = heightAll > 0 ? norm * peak.Calculation.Height / heightAll : 0;
            }
        }

        #endregion

        #region Run1

        /// <summary>
        /// Permanent peaks take a concentration from their own calibration. Non-permanent peaks are
        /// changed only when unknowns is not None: their calibration function is overwritten with a
        /// tabular one with K = 1, and their response type follows the unknowns setting. Other
        /// peaks keep whatever concentration they already had.
        /// </summary>
        private static void CalcAbsoluteCalibration(IEnumerable<Peak> peaks
            , ChromatogramSample sample, DefaultResponse unknowns)
        {
            foreach (var peak in peaks)
            {
                if (peak.IsPermanent)
                {
                    peak.Calculation.Concentration = peak.CalculationConcentration(sample);
                }
                else if (unknowns != DefaultResponse.None)
                {
                    peak.CalibrationFunc = new TabularCalibrationFunction { K = 1 }; ;
                    peak.Response = unknowns == DefaultResponse.Area
                        ? PeakResponse.Area
                        : PeakResponse.Height;
                    peak.Calculation.Concentration = peak.CalculationConcentration(sample);
                }
            }
        }

        /// <summary>
        /// Each peak's concentration is first reset to an empty DeltaValue. Non-permanent peaks
        /// therefore end with that empty value when unknowns is None.
        /// </summary>
        private static void CalcExternalStandard(IEnumerable<Peak> peaks
            , ChromatogramSample sample, DefaultResponse unknowns)
        {
            foreach (var peak in peaks)
            {
                peak.Calculation.Concentration = new DeltaValue();
                Peak standard;
                if (peak.IsPermanent)
                {
                    peak.Calculation.Concentration = peak.CalculationConcentration(sample);
                    standard = peak.Standard(false);
                    // For a permanent peak, the standard-based value replaces the own-calibration
                    // value only when a standard is found and the function is tabular.
                    if (standard != null && peak.CalibrationFunc is TabularCalibrationFunction)
                    {
                        peak.Calculation.Concentration = peak.CalculationConcentration(sample, standard);
                    }
                }
                else if (unknowns != DefaultResponse.None)
                {
                    standard = peak.Standard(false);
                    peak.CalibrationFunc = new TabularCalibrationFunction { K = 1.0 };
                    peak.Response = unknowns == DefaultResponse.Area
                        ? PeakResponse.Area
                        : PeakResponse.Height;
                    // The peak's standard name is overwritten with the found standard's name, or
                    // null when none is found.
                    peak.Standard = standard != null ? standard.Name : null;
                    peak.Calculation.Concentration = peak.CalculationConcentration(sample, standard);
                }
            }
        }

        private static void CalcInternalStandard(IEnumerable<Peak> peaks
            , ChromatogramSample sample, DefaultResponse unknowns, ILog log)
        {
            // A zero response gives an empty DeltaValue. Otherwise the standard's concentration is
            // multiplied by a ratio. With a relative internal standard, the ratio is the
            // calibration function applied to peak response over the standard's response of the
            // same type, times the multiplier ratio. Without one, it is the ratio of the two
            // calculated concentrations. Example: responses 50 and 25 give 2; if
            // ResponseToQuantity(2) returns 3, multipliers are equal and the standard
            // concentration is 2, the result is 6.
            Func<Peak, Peak, DeltaValue> calc = (peak, standard) =>
            {
                if (peak.Response().IsZero())
                {
                    return new DeltaValue();
                }

                var concentration =
                    standard.Concentration * (peak.UseRelativeInternalStandard()
                        ? peak.CalibrationFunc.ResponseToQuantity(peak.Response() / standard.Response(peak.Response)) *
                          peak.Concentration.Multiplier / standard.Concentration.Multiplier
                        : peak.CalculationConcentration(sample) / standard.CalculationConcentration(sample));
                // A negative value or delta is replaced by double.Epsilon, the smallest positive
                // double, not by zero.
                if (concentration.Value < 0)
                {
                    concentration.Value = double.Epsilon;
                }

                if (concentration.Delta < 0)
                {
                    concentration.Delta = double.Epsilon;
                }

                return concentration;
            };

            // These sets make each missing standard name, and each channel without a default
            // standard, produce only one warning per call.
            var standardNames = new HashSet<String>();
            var channelNames = new HashSet<String>();
            foreach (var peak in peaks)
            {
                peak.Calculation.Concentration = new DeltaValue();
                if (peak.IsPermanent)
                {
                    // A permanent peak starts from a clone of its configured concentration. That
                    // value stays when the peak names no standard.
                    peak.Calculation.Concentration = ((DeltaValue)peak.Concentration).Clone();
                    var standard = peak.Standard(true);
                    if (standard != null)
                    {
                        peak.Calculation.Concentration = calc(peak, standard);
                    }
                    else if (!String.IsNullOrEmpty(peak.Standard))
                    {
                        // A named standard that cannot be found yields NaN with zero delta.
                        peak.Calculation.Concentration = new DeltaValue { Value = double.NaN, Delta = 0 };
                        if (standardNames.Add(peak.Standard))
                        {
                            var chromatogram = peak.FindOwner<Model.Chromatogram>();
                            log.Warn(String.Format(Properties.Resources.Msg_StandardNotFound, peak.Standard,
                                chromatogram != null ? chromatogram.Number + " " + chromatogram.AnalyseDate : string.Empty));
                        }
                    }
                }
                else if (unknowns != DefaultResponse.None)
                {
                    var standard = peak.Standard(true);
                    if (standard != null)
                    {
                        // The unknown peak takes a deep clone of the standard's calibration
                        // function, plus the response type from settings and the standard's name,
                        // before calc runs.
                        peak.CalibrationFunc = standard.CalibrationFunc.DeepClone();
                        peak.Response = unknowns == DefaultResponse.Area
                            ? PeakResponse.Area
                            : PeakResponse.Height;
                        peak.Standard = standard.Name;
                        peak.Calculation.Concentration = calc(peak, standard);
                    }
                    else
                    {
                        // Without a default standard the concentration is NaN. The warning is
                        // keyed by the owning channel's name, or by an empty string when the peak
                        // has no channel.
                        peak.Calculation.Concentration = new DeltaValue { Value = double.NaN, Delta = 0 };
                        var channel = peak.FindOwner<Channel>();
                        var channelName = channel != null ? channel.Name : string.Empty;
                        if (channelNames.Add(channelName))
                        {
                            var chromatogram = peak.FindOwner<Model.Chromatogram>();
                            log.Warn(String.Format(Properties.Resources.Msg_DefaultStandardNotFound, channelName,
                                chromatogram != null ? chromatogram.Number + " " + chromatogram.AnalyseDate : string.Empty));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns relative scale coefficients for channels linked through same-named peaks. With
        /// fewer than two channels it returns an empty dictionary, so Run1 uses coefficient 1
        /// everywhere. Only permanent linked peaks with points are used, grouped by name. A group
        /// is kept only when it holds more than one entry, and groups are ordered by size.
        /// </summary>
        private static IDictionary<Channel, double> CalcChannelCoeffs(IEnumerable<Channel> channels)
        {
            var result = new Dictionary<Channel, double>();
            if (channels.Count() < 2) return result;

            foreach (var peakPairs in channels
                .SelectMany(channel => channel.Peaks, (channel, peak) => new { channel, peak })
                .Where(g => g.peak.IsPermanent && g.peak.Points != null && g.peak.IsLink)
                .Select(g => new { g, pair = new { Channel = g.channel, Peak = g.peak } })
                .GroupBy(g => g.pair.Peak.Name, g => g.pair)
                .Select(g => new { g, count = g.Count() })
                .Where(g => g.count > 1)
                .OrderBy(g => g.count)
                .Select(g => g.g)
            )
            {
                // Groups are taken smallest first, so a group is used only when it links to a
                // channel already scaled, or when nothing is scaled yet and it seeds the chain with
                // coefficient 1. Channels already scaled keep their coefficients.
                var linkPair = peakPairs.FirstOrDefault(pair => result.ContainsKey(pair.Channel));
                if (linkPair != null || !result.Any())
                {
                    // The coefficient carries the linked channel's scale over to the new channels.
                    // Example: a seed group with quantities A = 4 and B = 8 gives A = 4 and B = 8.
                    // A next group with B = 2 and C = 5 has coeff 8 / 2 = 4, so C = 20.
                    var coeff = linkPair != null ? result[linkPair.Channel] / linkPair.Peak.CalculationQuantity().Value : 1;
                    foreach (var pair in peakPairs.Where(pair => !result.ContainsKey(pair.Channel)))
                    {
                        result[pair.Channel] = pair.Peak.CalculationQuantity().Value * coeff;
                    }
                }
            }

            // If any peak in any channel is a link, every channel must have received a
            // coefficient; otherwise a ProcessException names the first channel that has none.
            if (channels.SelectMany(channel => channel.Peaks).Any(peak => peak.IsLink))
            {
                foreach (var channel in channels)
                {
                    if (!result.ContainsKey(channel)) throw new ProcessException(
                        String.Format(Properties.Resources.Msg_LinkNotFound, channel.Name));
                }
            }

            // Dividing by the minimum makes the smallest coefficient 1. In the example above, A =
            // 1, B = 2 and C = 5.
            if (result.Any())
            {
                var min = result.Min(item => item.Value);
                foreach (var item in result.Keys.ToArray())
                    result[item] = result[item] / min;
            }
            return result;
        }

        /// <summary>
        /// Accuracy is the absolute difference between the calibration concentration and the
        /// calculated concentration, also given as a percentage of the calibration concentration.
        /// For example, 10 and 9.5 give 0.5 and 5%. A zero calibration concentration becomes NaN,
        /// so both values come out NaN rather than infinite.
        /// </summary>
        private static void CalcAccuracy(IEnumerable<Peak> peaks, ChromatogramSample sample)
        {
            foreach (var peak in peaks)
            {
                var calibrationConcentration = peak.CalibrationConcentration().Value;
                if (calibrationConcentration.IsZero())
                {
                    calibrationConcentration = double.NaN;
                }

                peak.Calculation.Accuracy = Math.Abs(calibrationConcentration - peak.Calculation.Concentration.Value);
                peak.Calculation.AccuracyPercent = 100 * peak.Calculation.Accuracy / calibrationConcentration;

                // With a relative internal standard, calibration accuracy is the same as accuracy.
                // Otherwise it is measured against the concentration from
                // CalculationConcentration(sample, null, false).
                if (peak.UseRelativeInternalStandard())
                {
                    peak.Calculation.CalibrationAccuracy = peak.Calculation.Accuracy;
                    peak.Calculation.CalibrationAccuracyPercent = peak.Calculation.AccuracyPercent;
                }
                else
                {
                    peak.Calculation.CalibrationAccuracy = Math.Abs(calibrationConcentration - peak.CalculationConcentration(sample, null, false).Value);
                    peak.Calculation.CalibrationAccuracyPercent = 100 * peak.Calculation.CalibrationAccuracy / calibrationConcentration;
                }
            }
        }

        /// <summary>
        /// The basic peak takes what remains of the norm (100 when the norm is not positive),
        /// except under external standard. The remainder subtracts undetected peaks' configured
        /// concentrations, ignored peaks' calculated ones and the other normalized peaks. Example:
        /// norm 100, undetected 5, ignored 10 and others summing 60 give a basic concentration of
        /// 25.
        /// </summary>
        public static void Normalize(IEnumerable<Peak> peaks, ProcessQuantitation settings, CalibrationType calibrationType, ILog log)
        {
            Peak basicPeak = null;
            if (calibrationType != CalibrationType.ExternalStandard && !String.IsNullOrEmpty(settings.Basic))
            {
                var basicSynonym = settings.Basic.ToSynonym();
                // The basic peak must be permanent and match the synonym of settings.Basic. It
                // must also be undetected or have points; AloneOrDefault picks among the matches,
                // and a null result only logs a warning.
                basicPeak = peaks.Where(peak => peak.IsPermanent
                    && peak.Name.ToSynonym() == basicSynonym && (peak.Identification == PeakIdentification.Undetected || peak.Points != null)
                    ).AloneOrDefault();
                if (basicPeak == null)
                {
                    log.Warn(String.Format(Properties.Resources.Msg_BasicNotFound, settings.Basic));
                }
            }
            var p = peaks.Where(peak => peak != basicPeak).ToArray();
            var udtPeaks = p.Where(peak => peak.Identification == PeakIdentification.Undetected).ToArray();
            var ignPeaks = p.Where(peak => peak.IsNotNormalize).ToArray();
            // Internal standards are left out of normalization only for the internal-standard and
            // normalization calibration types.
            var stdPeaks = calibrationType == CalibrationType.InternalStandard || calibrationType == CalibrationType.Normalization
                ? p.Select(peak => peak.Standard(true)).Where(peak => peak != null).Distinct().ToArray() : new Peak[0];
            var calcPeaks = p.Where(peak => !udtPeaks.Concat(ignPeaks).Concat(stdPeaks).Contains(peak)).ToArray();

            var all = (DeltaValue)(settings.Norm > 0 ? settings.Norm : 100.0)
                - DeltaValue.Sum(
                udtPeaks.Select(peak => peak.Concentration).Concat(
                    ignPeaks.Select(peak => peak.Calculation.Concentration)));

            if (basicPeak != null)
            {
                basicPeak.Calculation.Concentration = all
                    - DeltaValue.Sum(calcPeaks.Select(peak => peak.Calculation.Concentration));
                // A negative remainder is clamped to 0 and a warning is logged.
                if (basicPeak.Calculation.Concentration.Value < 0)
                {
                    basicPeak.Calculation.Concentration = 0.0;
                    log.Warn(String.Format(Properties.Resources.Msg_BasicConcNeg, settings.Basic));
                }
            }

            // PreConcentration is snapshotted after the basic peak is set but before scaling, so
            // it keeps the unscaled values.
            foreach (var peak in peaks) peak.Calculation.PreConcentration = peak.Calculation.Concentration.Clone();

            // Scaling through the Normalize extension to the remaining total happens only when a
            // positive norm is set and no basic peak was found.
            if (settings.Norm > 0 && basicPeak == null)
            {
                calcPeaks.Select(peak => peak.Calculation.Concentration).Normalize(all.Value);
            }

            // Undetected and standard peaks end with both values reset to their configured
            // concentration, overriding anything computed earlier.
            foreach (var peak in udtPeaks.Concat(stdPeaks))
            {
                peak.Calculation.Concentration = ((DeltaValue)peak.Concentration).Clone();
                peak.Calculation.PreConcentration = ((DeltaValue)peak.Concentration).Clone();
            }
        }

        public static void Run1(Model.Chromatogram chromatogram, ProcessQuantitation settings, CalibrationType calibrationType, ILog log, Action checkCancel)
        {
            // Only integrable channels take part; peaks of other channels are not touched.
            var channels = chromatogram.Channels.Where(channel => channel.IsIntegrable).ToArray();
            var peaks = channels.SelectMany(channel => channel.Peaks).ToArray();

            // Percentages are computed within each channel, not across channels.
            foreach (var channel in channels) CalcResponsePercent(channel.Peaks, 100);

            if (calibrationType == CalibrationType.ExternalStandard)
            {
                var coeffs = CalcChannelCoeffs(channels);
                foreach (var channel in channels)
                {
                    CalcAbsoluteCalibration(channel.Peaks, chromatogram.Sample, settings.Unknowns);
                    double coeff;
                    // Channels without a coefficient, including every channel when the dictionary
                    // is empty, are divided by 1.
                    if (!coeffs.TryGetValue(channel, out coeff)) coeff = 1;
                    foreach (var peak in channel.Peaks)
                    {
                        peak.Calculation.Concentration /= coeff;
                    }
                    // Gives the caller a chance to cancel between channels.
                    checkCancel();
                }
            }

            // Calibration types other than these three leave the concentrations from the earlier
            // steps as they are.
            switch (calibrationType)
            {
                case CalibrationType.ExternalStandard:
                    CalcExternalStandard(peaks, chromatogram.Sample, settings.Unknowns);
                    break;
                case CalibrationType.InternalStandard:
                case CalibrationType.Normalization:
                    CalcInternalStandard(peaks, chromatogram.Sample, settings.Unknowns, log);
                    break;
            }

            Normalize(peaks, settings, calibrationType, log);
        }

        #endregion

        #region Run2

        /// <summary>
        /// Results go into each peak's Calculation2, built from the matching peaks of parallel
        /// analysis chromatograms. Each peak of the package's main chromatogram gets one.
        /// </summary>
        public static void Run2(ChromatogramPackage package,
            ProcessQuantitation settings, CalibrationType calibrationType, ILog log, Action checkCancel)
        {
            // Amplitude as a percentage of the averaged concentration; for example, amplitude 0.4
            // and concentration 8 give 5.
            Func<PeakCalculation2, double> amplitudeCalc = average => 100 * average.Amplitude / average.Concentration.Value;

            // Calculate parallel peak averages
            foreach (var channel in package.Chromatogram.Channels)
            {
                foreach (var peak in channel.Peaks)
                {
                    // Parallel positions with no peak are skipped. A peak with no parallel peaks
                    // keeps its Calculation2 unchanged.
                    var calcs = PeakTuple.ParallelPeaks(peak, channel, package, ChromatogramPurpose.Analysis)
                        .Where(tuple => tuple.Peak != null).Select(tuple => tuple.Peak.Calculation).ToArray();
                    if (calcs.Any())
                    {
                        var calc = (PeakCalculation2)peak.Calculation2;

                        calc.Count = calcs.Count();
                        calc.Time = calcs.Average(c => c.Time);

                        // Change notifications are blocked while the spread extras are set, then
                        // unblocked after the last one.
                        peak.Extras.BlockCollectionChanged = peak.BlockPropertyChanged = true;
                        // The time spread uses the top-point times of the owning peaks, skipping
                        // calculations with no owner or no points.
                        peak.Extras.SetExtra("SKOTime", 
                            calcs.Select(c => c.FindOwner<Peak>()).Where(p => p != null && p.Points != null).CalcSKO(p => p.Points.Top.Time));

                        calc.Index = calcs.Average(c => c.Index);

                        calc.Area = calcs.Average(c => c.Area);
                        calc.AreaPercent = calcs.Average(c => c.AreaPercent);
                        peak.Extras.SetExtra("SKOArea", calcs.CalcSKO(c => c.Area));

                        calc.Height = calcs.Average(c => c.Height);
                        calc.HeightPercent = calcs.Average(c => c.HeightPercent);
                        peak.Extras.SetExtra("SKOHeight", calcs.CalcSKO(c => c.Height));

                        peak.Extras.SetExtra("SKOConc", calcs.CalcSKO(c => c.Concentration.Value));

                        peak.Extras.BlockCollectionChanged = peak.BlockPropertyChanged = false;

                        // Arithmetic is not handled here: it is recomputed later by running Run1
                        // on the averaged values. Other values leave the concentrations unchanged
                        // at this point.
                        switch (settings.Average)
                        {
                            case ConcentrationAverage.EquallyAccuracy:
                                calc.Concentration = DeltaValue.Sum(calcs.Select(c => c.Concentration)) / calc.Count;
                                calc.PreConcentration = DeltaValue.Sum(calcs.Select(c => c.PreConcentration)) / calc.Count;
                                break;
                            case ConcentrationAverage.VaryingAccuracy:
                                calc.Concentration = calcs.Select(c => c.Concentration).VaryingAccuracyAverage();
                                calc.PreConcentration = calcs.Select(c => c.PreConcentration).VaryingAccuracyAverage();
                                break;
                        }

                        var calibrationConcentration = peak.CalibrationConcentration().Value;
                        if (calibrationConcentration.IsZero())
                        {
                            calibrationConcentration = double.NaN;
                        }
                        calc.Accuracy = Math.Abs(calibrationConcentration - calc.Concentration.Value);
                        calc.AccuracyPercent = 100 * calc.Accuracy / calibrationConcentration;

                        // Calibration accuracy is averaged from the individual runs, whereas
                        // accuracy above is recomputed from the averaged concentration.
                        calc.CalibrationAccuracy = calcs.Average(c => c.CalibrationAccuracy);
                        calc.CalibrationAccuracyPercent = calcs.Average(c => c.CalibrationAccuracyPercent);

                        calc.Plates = calcs.Average(c => c.Plates);
                        calc.PlatesPerMeter = calcs.Average(c => c.PlatesPerMeter);
                        calc.Resolution = calcs.Average(c => c.Resolution);
                        calc.Asymmetry = calcs.Average(c => c.Asymmetry);
                        calc.Width = calcs.Average(c => c.Width);

                        // Amplitude is the range of the individual concentrations, maximum minus
                        // minimum.
                        calc.Amplitude = calcs.Max(c => c.Concentration.Value) - calcs.Min(c => c.Concentration.Value);
                        calc.AmplitudePercent= amplitudeCalc(calc);

                        calc.Volume = DeltaValue.Sum(calcs.Select(c => c.Volume)) / calc.Count;
                        calc.RetentionFactor = calcs.Average(c => c.RetentionFactor);
                    }
                }
            }

            // When the configured range is valid (minimum below maximum) and the value falls
            // outside it, the delta is set to zero. An empty or inverted range changes nothing.
            Action<PeakConcentration, DeltaValue> clearDelta = (range, conc) =>
            {
                if (range.MinLimit < range.MaxLimit && !conc.Value.IsInRange(range.MinLimit, range.MaxLimit))
                {
                    conc.Delta = 0;
                }
            };
            foreach (var peak in package.Chromatogram.Channels.SelectMany(channel => channel.Peaks))
            {
                peak.Calculation.PreConcentration.VanishDelta();
                peak.Calculation.Concentration.VanishDelta();
                peak.Calculation2.PreConcentration.VanishDelta();
                peak.Calculation2.Concentration.VanishDelta();

                // The same configured range is applied to all four concentration values of the
                // peak.
                clearDelta(peak.Concentration, peak.Calculation.PreConcentration);
                clearDelta(peak.Concentration, peak.Calculation.Concentration);
                clearDelta(peak.Concentration, peak.Calculation2.PreConcentration);
                clearDelta(peak.Concentration, peak.Calculation2.Concentration);
            }

            // Calculate accucacy
            foreach (var chromatogram in package.AllChromatograms)
            {
                // Accuracy is recomputed for every chromatogram after the delta changes above.
                CalcAccuracy(chromatogram.Channels.Where(channel => channel.IsIntegrable).SelectMany(channel => channel.Peaks), chromatogram.Sample);
            }

            // Only Arithmetic averaging recomputes concentrations from the averaged peaks, by running
            // Run1 on a copy.
            if (settings.Average != ConcentrationAverage.Arithmetic) return;

            // Convert calculation2 to calculation for individual calculation
            var newChromatogram = package.Chromatogram.DeepClone();
            // Each peak in the clone gets Calculation2 as its Calculation, so Run1 works on the
            // averaged areas and heights without changing the package.
            foreach (var peak in newChromatogram.Channels.SelectMany(channel => channel.Peaks))
            {
                peak.Calculation = (PeakCalculation)peak.Calculation2;
            }

            Run1(newChromatogram, settings, calibrationType, log, checkCancel);

            // retuen back
            for (var i = 0; i < newChromatogram.Channels.Count; i++)
            {
                // Results are copied back by channel and peak index, which relies on the clone
                // having the same channels and peaks in the same order.
                for (var j = 0; j < newChromatogram.Channels[i].Peaks.Count; j++)
                {
                    var calc2 = package.Chromatogram.Channels[i].Peaks[j].Calculation2;
                    calc2.Concentration = newChromatogram.Channels[i].Peaks[j].Calculation.Concentration.Clone();
                    calc2.PreConcentration = newChromatogram.Channels[i].Peaks[j].Calculation.PreConcentration.Clone();
                    // Amplitude percent is recomputed because the concentration it divides by has
                    // just changed.
                    calc2.AmplitudePercent = amplitudeCalc(calc2);
                }
            }
        }

        #endregion

        public static void PostRun(ChromatogramPackage package, ILog log, Action checkCancel)
        {
            // The settings and calibration type of the package's main chromatogram are used for
            // every chromatogram in the package.
            var settings = package.Chromatogram.ProcessQuantitation;
            var calibrationType = package.Chromatogram.ProcessCalibration.Type;
            foreach (var chromatogram in package.AllChromatograms)
            {
                var peaks = chromatogram.Channels.Where(channel => channel.IsIntegrable).SelectMany(channel => channel.Peaks).ToArray();
                Normalize(peaks, settings, calibrationType, log);
                // Accuracy is computed after Normalize so that it compares the normalized
                // concentrations.
                CalcAccuracy(peaks, chromatogram.Sample);
            }
            Run2(package, settings, calibrationType, log, checkCancel);
        }
    }
}
