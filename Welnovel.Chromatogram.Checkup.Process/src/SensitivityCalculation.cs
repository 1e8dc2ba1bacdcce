/*
 * Computes a sensitivity value for each peak of a set of chromatograms: the main chromatogram plus
 * selected reference-mixture or calibration chromatograms, each paired with a baseline
 * chromatogram that supplies the noise signal. Run drives a fixed order: select and wrap the
 * chromatograms, check restrictions, clear earlier results, get calibration functions by running
 * the quantitation plugin on each chromatogram, compute noise and sensitivity per peak, then
 * average sensitivity per peak name. Messages gather in the shared ErrorList.Current, which Run
 * clears first and later publishes on the first wrapper and in the "Sensitivity" object table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Welnovel.Chromatogram.Checkup.Process.Helpers;
using Welnovel.Chromatogram.Checkup.Process.Properties;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.Checkup.Process
{
    using Chromatogram = Welnovel.Chromatogram.Model.Chromatogram;

    public class SensitivityCalculation
    {
        /// <summary>
        /// Steps must run in this order: results are cleared before new ones are written,
        /// calibration functions must exist before Calculate reads them, and averages need every
        /// peak's value.
        /// </summary>
        [Localizable(false)]
        public static void Run(PluginData data, Extras processExtras, SensitivitySettings settings, ParallelOptions parallelOptions, ILog log)
        {
            ChromatogramPackage package = data.Package;

            // ErrorList.Current is shared state, so messages from a previous run would otherwise
            // leak into this run's text.
            ErrorList.Current.Clear();

            List<ChromatogramWrapper> calculationChromatograms = GetCalculationChromatograms(package, settings).ToList();

            // With nothing to calculate, Run returns without touching ObjectTables, so no
            // "Sensitivity" entry is written.
            if (!calculationChromatograms.Any())
            {
                log.Error(Resources.SensitivityCalculation_Error_No_Chromatograms_For_Calc);
                return;
            }
            CheckRestrictions(calculationChromatograms, log);
            foreach (var chromatogram in calculationChromatograms)
            {
                // Removes values of members marked with SensitivityClearableAttribute so no
                // earlier sensitivity result survives into this run.
                chromatogram.Clear(typeof(SensitivityClearableAttribute));
            }
            PrepareFunctions(calculationChromatograms, data, processExtras, parallelOptions, log);
            Calculate(calculationChromatograms, AllowedValues.Instance[settings.InstrumentType], settings.NoiseSettings.Document);
            CalcAverages(calculationChromatograms);
            // The collected message text is attached only to the first wrapper, which is always
            // the main chromatogram.
            calculationChromatograms.First().SensitivityMessages = ErrorList.Current.Text;
            data.ObjectTables["Sensitivity"] = new
            {
                Chromatograms = calculationChromatograms,
                NoiseChromatogram = calculationChromatograms.First().NoiseChromatogram,
                Settings = settings,
                Messages = ErrorList.Current.Text
            };
        }

        /// <summary>
        /// Only the second check also logs an error. The noise-chromatogram warning is logged and
        /// listed, while out-of-range peaks are only listed. None of these checks stops the
        /// calculation.
        /// </summary>
        private static void CheckRestrictions(IList<ChromatogramWrapper> chromatograms, ILog log)
        {
            if (!chromatograms.Any())
            {
                return;
            }
            // GetCalculationChromatograms uses the chromatogram itself as its noise source when no
            // baseline file was loaded, so equality here means no baseline is available.
            if (chromatograms.First().NoiseChromatogram.Chromatogram == chromatograms.First().Chromatogram)
            {
                ErrorList.Current.Add(Resources.SensitivityCalculation_Error_No_Noise_Chromatogram);
                log.Warn(Resources.SensitivityCalculation_Error_No_Noise_Chromatogram);
            }
            // Integrable channels without a noise channel get no noise value in CalcPeakNoise;
            // each affected channel name is reported once.
            string[] channelNames = (from b in chromatograms.SelectMany(chromatogram => chromatogram.Channels, (chromatogram, channel) => new { chromatogram, channel }) where b.channel.IsIntegrable && b.channel.NoiseChannel == null select b.channel.Name).Distinct().ToArray();
            if (channelNames.Any())
            {
                var error = string.Format(Resources.SensitivityCalculationErrorNoChannels, string.Join("; ", channelNames));
                log.Error(error);
                ErrorList.Current.Add(error);
            }
            // Lists peaks whose time span is not fully inside the noise channel's start and end
            // time; CalcPeakNoise skips exactly these peaks, so their noise stays at its cleared
            // value.
            string[] names = (
                    from b in
                        chromatograms.SelectMany(
                            chromatogramWrapper => chromatogramWrapper.Peaks.Where(p => p.Peak.Points != null),
                            (chromatogramWrapper, peakWrapper) => new { chromatogramWrapper, peakWrapper })
                    where b.peakWrapper.Channel.NoiseChannel != null && (b.peakWrapper.Peak.Points.Begin.Time < b.peakWrapper.Channel.NoiseChannel.StartTime ||
                            b.peakWrapper.Peak.Points.End.Time > b.peakWrapper.Channel.NoiseChannel.EndTime)
                    select b.peakWrapper.Name
                    ).Distinct().ToArray();
            if (names.Any())
            {
                ErrorList.Current.Add(string.Format(Resources.SensitivityCalculation_Error_Peak_Out_Of_Noise_Chromatogram, string.Join(", ", names)));
            }
        }

        /// <summary>
        /// Each chromatogram first receives functions from the quantitation run; StandardFunctions
        /// then replaces them for peaks that name a standard.
        /// </summary>
        private static void PrepareFunctions(IEnumerable<ChromatogramWrapper> calculationChromatograms, PluginData data, Extras processExtras, ParallelOptions parallelOptions, ILog log)
        {
            foreach (var calculationChromatogram in calculationChromatograms)
            {
                GetCalcFuncs(calculationChromatogram, data, processExtras, parallelOptions, log);
                StandardFunctions(calculationChromatogram);
            }
        }

        /// <summary>
        /// A peak with a Standard name takes the calibration function of the peak with that name in
        /// the same chromatogram. If no such peak exists, the function from the quantitation run is
        /// kept.
        /// </summary>
        private static void StandardFunctions(ChromatogramWrapper chromatogram)
        {
            foreach (var peakWrapper in chromatogram.Peaks)
            {
                if (string.IsNullOrEmpty(peakWrapper.Peak.Standard))
                {
                    continue;
                }
                PeakWrapper standard = chromatogram.Peaks.FirstOrDefault(p => p.Name == peakWrapper.Peak.Standard);
                if (standard != null)
                {
                    peakWrapper.Sensitivity.SensitivityCalibrationFunction = standard.Peak.CalibrationFunc;
                }
            }
        }

        /// <summary>
        /// Sets every peak's response to Area before quantitation, so the resulting calibration
        /// functions are area-based.
        /// </summary>
        private static void GetCalcFuncs(ChromatogramWrapper chromatogram, PluginData data, Extras processExtras, ParallelOptions parallelOptions, ILog log)
        {
            ChangeResponseType(chromatogram.Chromatogram, PeakResponse.Area);
            var process = PluginFactory.Processes["Rennodex.Chromatogram.Quantitation.Process"];
            if (process == null)
            {
                log.Error(Resources.SensitivityCalculation_Error_No_Quantitation_Process);
                return;
            }
            // The package's current chromatogram and list are saved so they can be restored after
            // the plugin run. The plugin sees the wrapped chromatogram as current and works on a
            // deep clone of the list.
            var tempChromatogram = data.Package.Chromatogram;
            var tempChromatograms = data.Package.Chromatograms;

            data.Package.Chromatogram = chromatogram.Chromatogram;
            data.Package.Chromatograms = Serializer.DeepClone(tempChromatograms);
            process.Run(data, processExtras, log, parallelOptions);
            // Reads the calibration functions that the plugin run left on the wrapped
            // chromatogram's peaks.
            CopyCalFuncResults(chromatogram.Chromatogram, chromatogram);

            data.Package.Chromatogram = tempChromatogram;
            data.Package.Chromatograms = tempChromatograms;
        }

        /// <summary>
        /// Pairs every source channel and peak with every target channel and peak, keeping pairs
        /// whose channel names and peak names match. If names repeat, the last matching source peak
        /// wins.
        /// </summary>
        private static void CopyCalFuncResults(Chromatogram sourceChromatogram, ChromatogramWrapper targetChromatogram)
        {
            foreach (var result in from sourceChannel in sourceChromatogram.Channels
                                   from targetChannelWrapper in targetChromatogram.Channels
                                   from sourcePeak in sourceChannel.Peaks
                                   from targetPeakWrapper in targetChannelWrapper.Peaks
                                   where sourceChannel.Name == targetChannelWrapper.Name && sourcePeak.Name == targetPeakWrapper.Name
                                   select new { SourcePeak = sourcePeak, TargetPeak = targetPeakWrapper })
            {
                result.TargetPeak.Sensitivity.SensitivityCalibrationFunction = result.SourcePeak.CalibrationFunc;
            }
        }


        private static void ChangeResponseType(Chromatogram chromatogram, PeakResponse response)
        {
            foreach (var peak in chromatogram.Channels.SelectMany(channel => channel.Peaks, (channel, peak) => peak))
            {
                peak.Response = response;
            }
        }

        /// <summary>
        /// Returns true as soon as any peak with a polynomial or piecewise calibration function has
        /// a response other than Area.
        /// </summary>
        private static bool IsCalibrationNeeded(ChromatogramWrapper chromatogram)
        {
            foreach (var peak in chromatogram.Peaks)
            {
                var polynomialCalibrationFunction = peak.Peak.CalibrationFunc as PolynomialCalibrationFunction;
                var piecewiseCalibrationFunction = peak.Peak.CalibrationFunc as PiecewiseCalibrationFunction;
                if (polynomialCalibrationFunction != null || piecewiseCalibrationFunction != null)
                {
                    if (peak.Peak.Response != PeakResponse.Area)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static void Calculate(IEnumerable<ChromatogramWrapper> chromatograms, AllowedValuesInstrument instrument, string document)
        {
            foreach (var chromatogram in chromatograms)
            {
                foreach (var peak in chromatogram.Peaks)
                {
                    // Sample.Volume must have a value here, because .Value is read for every peak.
                    CalcPeak(peak, chromatogram.Sample.Volume.Value, instrument, document);
                }
            }
        }

        /// <summary>
        /// Uses two times the noise as the smallest detectable response. Without a usable function
        /// the value is computed from height instead, for example noise 0.5, concentration 10 and
        /// height 4 give 2 * 0.5 * 10 / 4 = 2.5.
        /// </summary>
        private static void CalcPeak(PeakWrapperBase peak, double volume, AllowedValuesInstrument instrument, string document)
        {
            AllowedValuesDetector detector = instrument[Detectors.GetDetectorType(peak.Channel.Name, peak.Channel.Channel.DetectorType), document, peak.Channel.Modification];
            CalcPeakNoise(peak, detector);
            var func = peak.Sensitivity.SensitivityCalibrationFunction;
            // A polynomial whose coefficients are all below double.Epsilon or NaN counts as
            // unusable. For example K = {0, -1} takes the height branch, as does a tabular
            // function when the peak has no standard.
            if (func == null
                || func is PolynomialCalibrationFunction && (((PolynomialCalibrationFunction) func).K.Count == 0 || ((PolynomialCalibrationFunction) func).K.All(k => k < double.Epsilon || Double.IsNaN(k)))
                || func is TabularCalibrationFunction && string.IsNullOrEmpty(peak.Peak.Standard))
            {
                peak.Sensitivity.SensitivityValue = 2 * peak.Sensitivity.SensitivityNoise * peak.Concentration.Value/peak.Calculation.Height;
            }
            else if (func is TabularCalibrationFunction && !string.IsNullOrEmpty(peak.Peak.Standard))
            {
                var calibrationFunc = peak.Peak.CalibrationFunc as TabularCalibrationFunction;
                // The doubled noise is first scaled by K of the peak's own tabular function,
                // converted to a quantity by the sensitivity function, then divided by sample
                // volume.
                peak.Sensitivity.SensitivityValue = func.ResponseToQuantity(calibrationFunc.K * 2 * peak.Sensitivity.SensitivityNoise).Value / volume;
            }
            else
            {
                peak.Sensitivity.SensitivityValue = func.ResponseToQuantity(2 * peak.Sensitivity.SensitivityNoise).Value / volume;
            }
        }

        /// <summary>
        /// Any of the three early returns leaves SensitivityNoise and SensitivityIsNoiseNormal
        /// unset for the peak.
        /// </summary>
        private static void CalcPeakNoise(PeakWrapperBase peak, AllowedValuesDetector detector)
        {
            ChannelWrapperBase noiseChannel = peak.Channel.NoiseChannel;
            if (noiseChannel == null)
            {
                return;
            }
            if (peak.Peak.Points == null)
            {
                return;
            }
            if (peak.Peak.Points.Begin.Time < noiseChannel.StartTime || peak.Peak.Points.End.Time > noiseChannel.EndTime)
            {
                return;
            }
            // Copies the noise channel's samples that lie between the peak's begin and end index;
            // the end index itself is excluded.
            var beginIndex = noiseChannel.TimeToIndex(peak.Peak.Points.Begin.Time);
            var data = new double[noiseChannel.TimeToIndex(peak.Peak.Points.End.Time) - beginIndex];
            Array.Copy(noiseChannel.Data.ToArray(), beginIndex, data, 0, data.Length);
            NoiseCalculation.Median(data);
            DetectorType detectorType = NoiseCalculation.GetDetectorType(noiseChannel.Name, noiseChannel.Channel.DetectorType);
            DataBundle db = new DataBundle();
            NoiseCalculation.CalcNoiseOnInterval(ref db, data, noiseChannel, detectorType, detector);
            // Stores the interval noise multiplied by 1000. For Dtp, Dtx and Pdd detectors this is
            // further multiplied by the detector's coefficient.
            peak.Sensitivity.SensitivityNoise = db.Noise*1000;
            switch (detectorType)
            {
                case DetectorType.Dtp:
                case DetectorType.Dtx:
                case DetectorType.Pdd:
                {
                    peak.Sensitivity.SensitivityNoise *= detector.Coeff;
                }
                break;
            }
            // Compares the raw interval noise, not the scaled value, against the detector's
            // allowed noise limit.
            peak.Sensitivity.SensitivityIsNoiseNormal = detector.Noise > db.Noise;
        }

        /// <summary>
        /// Peaks with the same name across all chromatograms share one average; for example values
        /// 2 and 4 give 3 on both peaks. One NaN value makes that group's average NaN.
        /// </summary>
        private static void CalcAverages(IEnumerable<ChromatogramWrapper> chromatograms)
        {
            var peakWrappers = chromatograms.SelectMany(chromatogramWrapper => chromatogramWrapper.Peaks, (chromatogramWrapper, peakWrapper) => peakWrapper);
            foreach (var group in peakWrappers.GroupBy(pw => pw.Name))
            {
                double average = group.Average(peak => peak.Sensitivity.SensitivityValue);
                foreach (var item in @group)
                {
                    item.Sensitivity.SensitivityAverageValue = average;
                }
            }
        }

        /// <summary>
        /// The result is lazy. Run calls ToList once, so each wrapper is created a single time.
        /// </summary>
        private static IEnumerable<ChromatogramWrapper> GetCalculationChromatograms(ChromatogramPackage package, SensitivitySettings settings)
        {
            string mainChromatogramPath = ChromatogramFileNameHelper.GetChromatogramFileName(package.Chromatogram);
            if (settings.LoadLatestBaseLine)
            {
                // Overwrites the caller's settings with the latest baseline path, so the choice
                // persists in the settings object.
                settings.BaseLineChromatogram = BaseLineHelper.GetLatestBaseLine(package);
            }
            var noiseChrom = File.Exists(settings.BaseLineChromatogram) ? ChromatogramPackageSerializer.Deserialize(settings.BaseLineChromatogram) : null;
            var noise = noiseChrom == null ? null : noiseChrom.Chromatogram;

            // Skips the path equal to the main chromatogram's file name, compared
            // case-insensitively, so the main chromatogram is not loaded twice.
            List<Chromatogram> chroms =
                settings.Chromatograms.Where(ch => !string.Equals(mainChromatogramPath, ch, StringComparison.InvariantCultureIgnoreCase))
                    .Select(ch => ChromatogramPackageSerializer.DeepCloneMainChrom(ChromatogramPackageSerializer.Deserialize(ch).Chromatogram))
                    .ToList();
            Chromatogram mainChrom = ChromatogramPackageSerializer.DeepCloneMainChrom(package.Chromatogram);
            // The main chromatogram goes to index 0, which Run and CheckRestrictions rely on when
            // they use First().
            chroms.Insert(0, mainChrom);

            // Keeps reference mixtures, calibration chromatograms only when
            // CalcCalibrationChromatograms is set, and the main chromatogram regardless of
            // purpose. Rejected chromatograms are dropped, including the main one.
            var ret = chroms
                .Where(chromatogram => (chromatogram.Purpose == ChromatogramPurpose.ReferenceMixture || ((settings.CalcCalibrationChromatograms && chromatogram.Purpose == ChromatogramPurpose.Calibration) || chromatogram == mainChrom))
                    && !chromatogram.IsReject)
                .Select(chromatogram => new ChromatogramWrapper(chromatogram, noise ?? chromatogram));
            return ret;
        }
    }
}
