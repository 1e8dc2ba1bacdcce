/*
 * Checks a series of chromatograms against instrument normatives. It loads the package's main
 * chromatogram plus the listed chromatogram files, then computes per-component averages, spreads
 * and outlier flags across the series, and optionally detection limits and a signal change against
 * a second series. Run drives the flow: it builds wrapper lists, calls Calc, then picks a leading
 * peak and plot points and publishes everything as the "Checkup" object table. Calc copies
 * detector normatives onto channels before the componentwise pass, because the spread checks
 * compare against those values. Results are written onto the shared peak and channel wrappers, and
 * problems are reported through ErrorList.Current or the log.
 */
namespace Welnovel.Chromatogram.Checkup.Process
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using Welnovel.Chromatogram.Checkup.Process.Helpers;
    using Welnovel.Chromatogram.Manager;
    using Welnovel.Chromatogram.Model;
    using Welnovel.Reference;
    using Helpers;
    using Properties;

    /// <summary>
    /// Операции проверки хроматограммы.
    /// </summary>
    public static class CheckupCalculation
    {
        #region Данные

        /// <summary>
        /// Used only in the ob branch of CalcLimit, where it multiplies the absolute temperature
        /// (Celsius plus 273.15) in the denominator of the mass formula.
        /// </summary>
        private const double R = 8314510.0;

        #endregion

        #region Методы

        /// <summary>
        /// Entry point for a check. It returns early, with no table written, when no chromatogram
        /// survives loading. Otherwise it fills data.ObjectTables["Checkup"] after Calc has stored
        /// its results on the wrappers.
        /// </summary>
        internal static void Run(PluginData data, ICheckupSettings settings, Action checkCancel,
                                 Model.Chromatogram baseLine, ILog log)
        {
            // The main chromatogram is added first, so unless it is rejected it sits at index 0,
            // which Calc and ComponentwiseCalc treat as the reference chromatogram.
            var calcChromatograms = GetChromatogramsForCalc(data.Package, settings.GetChromatogramsForCalc(), baseLine, false).ToList();
            if (!calcChromatograms.Any())
                return;

            // The second series leaves out the main chromatogram and gets no baseline. It is used
            // only by the signal change calculation.
            var chromatograms2 = GetChromatogramsForCalc(data.Package, settings.ChromatogramsForSignalChangeCalc.Split(new char[1]), null, true).ToList();
            Calc(calcChromatograms, chromatograms2, settings, log);
            // This is the same selection Calc uses: checkup or leading peaks of the first
            // chromatogram, ordered by retention time.
            var peakWrappers = calcChromatograms[0].Peaks.Where(peakWrapper => peakWrapper.IsCheckup || peakWrapper.IsLeading).OrderBy(p => p.Peak.Retention.Time.Value).ToList();

            // Fallback chain: the peak marked leading, else the earliest checkup peak, else a
            // wrapper built from empty model objects. The last case lets the table and plot code
            // below read names and channels without a null check.
            var leadingPeak = peakWrappers.FirstOrDefault(p => p.IsLeading) ?? peakWrappers.FirstOrDefault() ?? new PeakWrapper(new Peak(), new ChannelWrapper(new Channel()), new Component(), new ChromatogramWrapper(new Model.Chromatogram()));
            // Marks the chosen peak as leading even when it came from a fallback, so the published
            // table always has a leading peak flagged.
            leadingPeak.IsLeading = true;
            // Plot points follow the leading component on its channel in every chromatogram,
            // ordered by analysis date. The y value is the peak response (area or height, as set
            // on the peak), and x is the date as formatted text. The == check keeps only peaks
            // listed under the chromatogram being scanned.
            var chromatogramsList = calcChromatograms.SelectMany(chromatogram => chromatogram.Peaks, (chromatogram, peak) => new { chromatogram, peak }).Where(b => b.peak.Chromatogram == b.chromatogram && b.peak.Name == leadingPeak.Name && b.peak.Channel.Name == leadingPeak.Channel.Name)
                .OrderBy(b => b.chromatogram.Chromatogram.AnalyseDate).Select(b => new
                    {
                        y = Model.PeakExtension.Response(b.peak.Peak, b.peak.Peak.Response),
                        stringType = b.peak.Peak.Response,
                        x = b.chromatogram.Chromatogram.AnalyseDate.ToString("dd.MM.yyyy HH:mm:ss"),
                        chromatogramNumber = b.chromatogram.Chromatogram.Number,
                    }).ToList();

            // The graph title uses the area wording only when the leading peak's response is Area;
            // any other response gets the height wording.
            var graphic = string.Format(Properties.Resources.CheckupCalculation_Run_Graphic, leadingPeak.Name, leadingPeak.Channel.Name, leadingPeak.Peak.Response == PeakResponse.Area ? Resources.CheckupCalculation_Run_GraphOf_Area : Resources.CheckupCalculation_Run_GraphOf_Height);
            // ErrorList.Current.Text is read at this point, so it holds the messages added during
            // Calc and earlier in this call.
            data.ObjectTables["Checkup"] = new
            {
                Type = settings.ToTypePresenter(),
                CalcChromatograms = calcChromatograms,
                Chromatograms2 = chromatograms2,
                Peaks = peakWrappers,
                LeadingPeak = leadingPeak,
                Channel = leadingPeak.Channel,
                NoiseChromatogram = leadingPeak.Chromatogram.NoiseChromatogram,
                NoiseChannel = leadingPeak.Channel.NoiseChannel,
                PlotData = chromatogramsList,
                Graphs = graphic,
                ErrorList = ErrorList.Current.Text,
            };
        }

        /// <summary>
        /// Performs all calculations in place on the wrappers. A missing instrument type is logged
        /// and stops everything. Normatives are copied to channels first, then old results are
        /// cleared, components are computed, and then the optional anomaly lists, limits and signal
        /// change follow.
        /// </summary>
        internal static void Calc(IList<ChromatogramWrapper> calcChromatograms, IList<ChromatogramWrapper> chromatograms2,
                                  ICheckupSettings settings, ILog log)
        {
            if (!calcChromatograms.Any())
                return;

            // Looks up the instrument by the configured type. A null result means no type was
            // chosen, and nothing further is computed.
            var instrument = AllowedValues.Instance[settings.InstrumentType];
            if (instrument == null)
            {
                log.Error(Resources.ChromatographTypeNotSelected, null);
                return;
            }

            foreach (var channel in calcChromatograms.SelectMany(chrom => chrom.Channels))
            {
                // Each channel's detector is chosen from its name (with no stored detector type),
                // the settings document and the channel modification. The normatives copied here
                // are what CalcComponentRelativeMds and CalcHplcLimit compare against.
                var detector = instrument[Detectors.GetDetectorType(channel.Name, null), settings.Document, channel.Modification];

                channel.RSDAutosamplerTimeNormative    = detector.RSDAutosamplerTime;
                channel.RSDAutosamplerAreaNormative    = detector.RSDAutosamplerArea;
                channel.RSDAutosamplerHeightNormative  = detector.RSDAutosamplerHeight;

                channel.RSDCapillaryNormative       = detector.RSDCapillary;

                channel.RSDManualTimeNormative      = detector.RSDManualTime;
                channel.RSDManualAreaNormative      = detector.RSDManualArea;
                channel.RSDManualHeightNormative    = detector.RSDManualHeight;

                channel.DetectingLimitNormative     = detector.MDL;
            }

            // Must run before ComponentwiseCalc, because DetectAnormalPeaks only ever sets anomaly
            // flags to true and never back to false.
            ClearCalcs(calcChromatograms);
            ComponentwiseCalc(calcChromatograms, settings);

            // An empty list here means the first chromatogram has no checkup or leading peaks.
            // That is logged as an error and the remaining steps are skipped.
            var peaksList = calcChromatograms[0].Peaks.Where(peakWrapper => peakWrapper.IsCheckup || peakWrapper.IsLeading).OrderBy(p => p.Peak.Retention.Time.Value).ToList();

            if (peaksList.Count == 0)
            {
                log.Error(Resources.CheckupCalculation_NoComponents, null);
                return;
            }

            // These lists depend on the anomaly flags that ComponentwiseCalc has just set.
            if (settings.CalcAnormals)
            {
                foreach (var peakWrapper in peaksList)
                {
                    var wrapper = peakWrapper;
                    // Each peak gets the outliers that share its name, collected from every
                    // chromatogram in the calculation.
                    peakWrapper.AnormalPeaks = (from ch in calcChromatograms from p in ch.Peaks where (p.IsAreaAnormal || p.IsHeightAnormal || p.IsTimeAnormal) && p.Name == wrapper.Name select p).Cast<PeakWrapperBase>().ToList();
                }
            }

            if (settings.CalcLimitsMode != CalcLimitsMode.NotCalc)
            {
                // CalcAverageLimits reads DetectingLimit, so it has to follow CalcLimits.
                CalcLimits(settings, calcChromatograms, instrument);
                CalcAverageLimits(calcChromatograms);
            }

            if (settings.CalcSignalChange)
            {
                // Needs a peak already marked IsLeading in the first series. Run marks its
                // fallback leading peak only after Calc returns, so that fallback has no effect
                // here.
                CalcSignalChange(calcChromatograms, chromatograms2, settings);
            }
        }

        /// <summary>
        /// Compares the leading component between two series. For area, height and top time it
        /// computes the absolute difference of the two series averages as a percentage of the first
        /// series average. It returns without changes when there is no leading peak, the second
        /// series is empty, or either series has no usable matching peak.
        /// </summary>
        private static IList<ChromatogramWrapper> CalcSignalChange(IList<ChromatogramWrapper> chromatograms1, IList<ChromatogramWrapper> chromatograms2, ICheckupSettings settings)
        {
            var leadingPeak = (from ch in chromatograms1 from p in ch.Peaks where p.IsLeading select p).FirstOrDefault();
            if (leadingPeak == null)
            {
                return chromatograms2;
            }

            var instrument = AllowedValues.Instance[settings.InstrumentType];

            if (chromatograms2.Count == 0)
                return chromatograms2;

            // The detector supplies ChangeFor48Hour, which is the normative for all three
            // percentages.
            var detector = instrument[Detectors.GetDetectorType(leadingPeak.Channel.Name, leadingPeak.Channel.Channel.DetectorType), settings.Document, leadingPeak.Channel.Modification];

            // Only permanent peaks with points, sharing both the leading peak's name and its
            // channel name, take part in the comparison.
            var peaks1 = (from ch in chromatograms1 from p in ch.Peaks where p.IsPermanent && p.Points != null && p.Name == leadingPeak.Name && p.Channel.Name == leadingPeak.Channel.Name select p).ToArray();
            var peaks2 = (from ch in chromatograms2 from p in ch.Peaks where p.IsPermanent && p.Points != null && p.Name == leadingPeak.Name && p.Channel.Name == leadingPeak.Channel.Name select p).ToArray();

            if (peaks1.Length == 0 || peaks2.Length == 0)
            {
                return chromatograms2;
            }

            var areaAver1 = peaks1.Average(p => p.Peak.Calculation.Area);
            var areaAver2 = peaks2.Average(p => p.Peak.Calculation.Area);

            // Example: first series area average 200 and second series 210 give |210 − 200| × (100
            // / 200) = 5.
            leadingPeak.AreaSignalChange = Math.Abs(areaAver2 - areaAver1) * (100.0 / areaAver1);

            var heightAver1 = peaks1.Average(p => p.Peak.Calculation.Height);
            var heightAver2 = peaks2.Average(p => p.Peak.Calculation.Height);

            leadingPeak.HeightSignalChange = Math.Abs(heightAver2 - heightAver1) * (100.0 / heightAver1);

            // Both time averages are taken as absolute values before they are compared.
            var timeAver1 = Math.Abs(peaks1.Average(p => p.Peak.Points.Top.Time));
            var timeAver2 = Math.Abs(peaks2.Average(p => p.Peak.Points.Top.Time));

            leadingPeak.TopTimeSignalChange = Math.Abs(timeAver2 - timeAver1) * (100.0 / timeAver1);

            leadingPeak.SignalChangeNormative = detector.ChangeFor48Hour;

            // Normal only when all three changes are strictly below the normative. A NaN in any of
            // them makes this false.
            leadingPeak.SignalChangeNormal =
                (leadingPeak.AreaSignalChange < leadingPeak.SignalChangeNormative) &&
                (leadingPeak.HeightSignalChange < leadingPeak.SignalChangeNormative) &&
                (leadingPeak.TopTimeSignalChange < leadingPeak.SignalChangeNormative);

            // The leading peak's results are copied to every matching peak of both series, so each
            // row shows the same values.
            foreach (var wrapper in peaks1.Concat(peaks2))
            {
                wrapper.AreaSignalChange = leadingPeak.AreaSignalChange;
                wrapper.HeightSignalChange = leadingPeak.HeightSignalChange;
                wrapper.TopTimeSignalChange = leadingPeak.TopTimeSignalChange;
                wrapper.SignalChangeNormative = leadingPeak.SignalChangeNormative;
                wrapper.SignalChangeNormal = leadingPeak.SignalChangeNormal;
            }

            return chromatograms2;
        }

        /// <summary>
        /// Checks that all chromatograms share one instrument mode, as compared through their
        /// InstrumentXml. The check runs only when the first chromatogram's root element is
        /// PM3State. The first chromatogram is compared against itself, so it never appears in the
        /// list of mismatches.
        /// </summary>
        public static void CheckModesEquals(IList<ChromatogramWrapper> chromatograms)
        {
            if (!chromatograms.Any())
                return;

            var first = XElement.Parse(chromatograms.First().Chromatogram.InstrumentXml);
            if (first.Name != "PM3State")
                return;

            RemoveNodes(first);

            var badModes = new List<string>();
            foreach (var chromatogram in chromatograms)
            {
                var element = XElement.Parse(chromatogram.Chromatogram.InstrumentXml);
                RemoveNodes(element);
                if (!new XNodeEqualityComparer().Equals(first, element))
                    badModes.Add(chromatogram.Chromatogram.AnalyseDate.ToString("dd.MM.yyyy HH:mm:ss"));
            }

            // Mismatching chromatograms are named by their analysis dates, joined into one error
            // message.
            if (badModes.Any())
                ErrorList.Current.Add(string.Format(Resources.CheckupCalculation_CheckModesEquals_NotEquals, string.Join(", ", badModes)));
        }

        private static void RemoveNodes(XElement element)
        {
            var node = element.Element("J");
            if (node != null)
            {
                node.Remove();
            }

            var node2 = element.Element("I");
            if (node2 != null)
            {
                node2.Remove();
            }
        }

        /// <summary>
        /// Passes CheckupClearableAttribute to each wrapper's Clear, so that what gets cleared is
        /// selected by that attribute.
        /// </summary>
        private static void ClearCalcs(IEnumerable<ChromatogramWrapper> chromatograms)
        {
            foreach (var calcChromatogram in chromatograms)
            {
                calcChromatogram.Clear(typeof(CheckupClearableAttribute));
            }
        }

        /// <summary>
        /// For each channel and component pair, averages DetectingLimit and AnalysisSensivity over
        /// the calculable peaks and stores the results on every peak in the group, calculable or
        /// not. When no peak is calculable, both averages are 0.
        /// </summary>
        private static void CalcAverageLimits(IEnumerable<ChromatogramWrapper> chromatograms)
        {
            // Peaks without a name are skipped. The group key is the channel name concatenated
            // with the peak name.
            foreach (var group in chromatograms.SelectMany(chromatogram => chromatogram.Channels, (chromatogram, channel) => new { chromatogram, channel })
                .SelectMany(b => b.channel.Peaks, (b, peak) => new { b, peak }).Where(b => !string.IsNullOrEmpty(b.peak.Name)).GroupBy(b => b.b.channel.Name + b.peak.Name, b => b.peak))
            {
                var peaks = group.Where(p => p.IsCalculatable).ToArray();
                var limitAver = peaks.Length == 0 ? 0.0 : peaks.Average(peakchannel => peakchannel.DetectingLimit);

                var averAnalysisSensivity = peaks.Length == 0 ? 0.0 : @group.Where(p => p.IsCalculatable).Average(peakchannel => peakchannel.AnalysisSensivity);
                foreach (var peakWrapper in group)
                {
                    peakWrapper.AverageDetectingLimit = limitAver;
                    peakWrapper.AverageAnalysisSensivity = averAnalysisSensivity;
                }
            }
        }

        /// <summary>
        /// Computes a detection limit for each qualifying peak, using the noise of the channel's
        /// noise channel. In ob mode a reference with components is required, and any failure there
        /// adds an error and stops the whole calculation. Channels that lack a noise channel are
        /// reported once by name and then skipped.
        /// </summary>
        private static void CalcLimits(ICheckupSettings settings, IList<ChromatogramWrapper> chromatograms, AllowedValuesInstrument instrument)
        {
            if (!chromatograms.Any())
                return;

            var components = (Components)null;
            // Only ob mode needs molar masses. In every other mode, components stays null and
            // molarMass stays NaN.
            if (settings.ConcentrationUnit == ConcentrationUnits.ob)
            {
                if (string.IsNullOrEmpty(settings.ReferenceName))
                {
                    ErrorList.Current.Add(Resources.CheckupCalculation_CalcLimits_ErrorReferenceNotSelected);
                    return;
                }

                var package = Reference.Load(settings.ReferenceName);
                if (package == null)
                {
                    ErrorList.Current.Add(string.Format(Resources.CheckupCalculation_CalcLimits_ErrorReferenceNotFound, settings.ReferenceName));
                    return;
                }

                components = package.Components;
                if (!components.Any())
                {
                    ErrorList.Current.Add(string.Format(Resources.CheckupCalculation_CalcLimits_ErrorNoComponents, settings.ReferenceName));
                    return;
                }
            }

            // This gathers distinct channel names, not chromatograms. The loop below still runs
            // for channels that do have noise channels.
            var chromatogramsWithoutNoiseChannels = (from chrom in chromatograms from channel in chrom.Channels where channel.IsIntegrable && channel.NoiseChannel == null select channel.Name).Distinct().ToList();
            if (chromatogramsWithoutNoiseChannels.Any())
            {
                ErrorList.Current.Add(string.Format(Resources.CheckupCalculation_CalcLimits_ErrorNoChannelsInNoiseChromatograms, string.Join(", ", chromatogramsWithoutNoiseChannels)));
            }

            foreach (var chrom in chromatograms)
            {
                var gasFlow = settings.GasFlow;
                var pressure = settings.Pressure;
                var temperature = settings.Temperature;

                var integrableChannels = chrom.Channels.Where(channel => channel.IsIntegrable);
                foreach (var ch in integrableChannels)
                {
                    var noiseChannel = ch.NoiseChannel;
                    if (noiseChannel == null)
                    {
                        continue;
                    }

                    var noise = noiseChannel.NoiseInVolts;

                    // Peaks with zero or negative area are skipped, because area is the divisor in
                    // the limit formulas.
                    var corrPeaks = from peak in ch.Peaks
                                    where peak.IsPermanent && peak.Points != null && peak.Calculation.Area > 0.0
                                    select peak;

                    foreach (var peakWrapper in corrPeaks)
                    {
                        // A component missing from the reference, or one without a molar mass,
                        // leaves NaN here, and in ob mode NaN then carries into DetectingLimit.
                        var molarMass = double.NaN;
                        if (components != null)
                        {
                            var component = components[peakWrapper.Name];
                            molarMass = component != null ? component.MolarMass ?? double.NaN : double.NaN;

                            // Missing reference data is reported only for the leading peak, so
                            // other components fail silently with a NaN limit.
                            if (peakWrapper.IsLeading && ((component == null && settings.ConcentrationUnit == ConcentrationUnits.ob) || (component == null || component.MolarMass == null)))
                            {
                                if (component == null && settings.ConcentrationUnit == ConcentrationUnits.ob)
                                    ErrorList.Current.Add(string.Format(Resources.CheckupCalculation_CalcLimits_ErrorThereIsNoComponentInReference, peakWrapper.Name));
                                else if (component == null || component.MolarMass == null)
                                    ErrorList.Current.Add(string.Format(Resources.CheckupCalculation_CalcLimits_ErrorThereIsNoMolarMassForComponent, peakWrapper.Name));
                            }
                        }

                        var pe = peakWrapper;
                        // The concentration comes from the matching peak in the first
                        // chromatogram, found via IsEquals. If no such peak exists it is NaN.
                        var leadingPeak = chromatograms[0].Peaks.FirstOrDefault(p => p.IsEquals(pe));
                        var concentration = leadingPeak != null ? leadingPeak.Concentration.Value : double.NaN;

                        var detector = instrument[Detectors.GetDetectorType(ch.Name, ch.Channel.DetectorType), settings.Document, ch.Modification];

                        // Volume is divided by 1000 in both branches. Pressure is multiplied by
                        // 1000 only for CalcLimit.
                        if (settings.CalcLimitsMode == CalcLimitsMode.Hplc)
                            CalcHplcLimit(settings, peakWrapper, noise, settings.Volume / 1000.0);
                        else
                            CalcLimit(settings, peakWrapper, concentration, noise, settings.Volume / 1000.0, molarMass, gasFlow, pressure * 1000.0, temperature, peakWrapper.Peak.Calculation.Area, peakWrapper.Peak.Calculation.Height, detector);
                    }
                }
            }
        }

        /// <summary>
        /// Example: noise 0.01, peak concentration 5, settings volume 1000 (so volume 1.0),
        /// FlowSpeed 60 (so flow 1.0) and area 100 give 2 × 0.01 × 5 / (100 × 1) = 0.001. The peak
        /// counts as normal when this is strictly below the channel normative.
        /// </summary>
        private static void CalcHplcLimit(ICheckupSettings settings, PeakWrapperBase peak, double noise, double volume)
        {
            var concentration = peak.Concentration.Value * volume;
            var flow = (settings.FlowSpeed / 60.0);

            peak.DetectingLimit = 2 * noise * concentration / (peak.Peak.Calculation.Area * flow);
            peak.IsDetectingLimitNormal = peak.DetectingLimit < peak.Channel.DetectingLimitNormative;
            peak.DetectingLimitUnits = GetConcentrationUnits(CalcLimitsMode.Hplc, settings.ConcentrationUnit, DetectorType.None);
        }

        /// <summary>
        /// Sets DetectingLimit and its units by mode, concentration unit and detector type. Dtp and
        /// Dtx scale noise by detector.Coeff and divide by gas flow per second. Pdd scales by Coeff
        /// only. Other detectors use the raw noise. Hplc mode is never routed here: it falls into
        /// the default branch and throws.
        /// </summary>
        private static void CalcLimit(ICheckupSettings settings, PeakWrapperBase peak, double concentration, double noise, double volume, double molarMass, double gasFlow, double pressure, double temperature,
                                      double averArea, double averHeight, AllowedValuesDetector detector)
        {
            var detectorType = GetDetectorType(peak.Channel.Name, peak.Channel.Channel.DetectorType);

            // Area and height are divided by 1000 before they are used as divisors.
            var averAreaMicrovoltSecond = averArea / 1000.0;
            var averHeightMicrovolt = averHeight / 1000.0;
            switch (settings.CalcLimitsMode)
            {
                case CalcLimitsMode.NotCalc:
                    return;
                case CalcLimitsMode.Standard:
                    switch (settings.ConcentrationUnit)
                    {
                        case ConcentrationUnits.mgml:
                            var concentrationG = concentration / 1000;
                            // Example: concentration 2 becomes 0.002. With volume 0.001, Division
                            // 9 and DivisionCoefficient 1, this gives n = 0.001 × (0.002 / 10) × 1
                            // = 2e-7.
                            var n = volume * (concentrationG / (settings.Division + 1)) * settings.DivisionCoefficient;

                            if (detectorType == DetectorType.Dtp || detectorType == DetectorType.Dtx)
                            {
                                peak.DetectingLimit = 2.0 * (noise * detector.Coeff) * n / (averAreaMicrovoltSecond * gasFlow / 60.0);
                                peak.DetectingLimitUnits = Resources.CheckupCalculation_CalcLimit_GPerMl;
                            }
                            else if (detectorType == DetectorType.Pdd)
                            {
                                peak.DetectingLimit = 2.0 * (noise * detector.Coeff) * n / averAreaMicrovoltSecond;
                                peak.DetectingLimitUnits = Resources.CheckupCalculation_CalcLimit_GPerSecond;
                            }
                            else
                            {
                                peak.DetectingLimit = 2.0 * noise * n / averAreaMicrovoltSecond;
                                peak.DetectingLimitUnits = Resources.CheckupCalculation_CalcLimit_GPerSecond;
                            }
                            break;
                        case ConcentrationUnits.ob:
                            // The ob branch turns the percentage concentration (times 0.01) into a
                            // mass through volume, pressure, molar mass and absolute temperature,
                            // with the same Division and DivisionCoefficient scaling as the mgml
                            // branch.
                            var m = (volume * pressure * molarMass * settings.DivisionCoefficient * (0.01 * concentration / (settings.Division + 1))) / (R * (temperature + 273.15));
                            if (detectorType == DetectorType.Dtp || detectorType == DetectorType.Dtx)
                            {
                                peak.DetectingLimit = 2.0 * (noise * detector.Coeff) * m / (averAreaMicrovoltSecond * gasFlow / 60.0);
                                peak.DetectingLimitUnits = Resources.CheckupCalculation_CalcLimit_GPerMl;
                            }
                            else if (detectorType == DetectorType.Pdd)
                            {
                                peak.DetectingLimit = 2.0 * (noise * detector.Coeff) * m / averAreaMicrovoltSecond;
                                peak.DetectingLimitUnits = Resources.CheckupCalculation_CalcLimit_GPerSecond;
                            }
                            else
                            {
                                peak.DetectingLimit = 2.0 * noise * m / averAreaMicrovoltSecond;
                                peak.DetectingLimitUnits = Resources.CheckupCalculation_CalcLimit_GPerSecond;
                            }
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
                case CalcLimitsMode.VolumePercents:
                    // This mode divides by peak height, not area. Dtp, Dtx and Pdd all scale noise
                    // by Coeff.
                    if (detectorType == DetectorType.Dtp || detectorType == DetectorType.Dtx || detectorType == DetectorType.Pdd)
                    {
                        peak.DetectingLimit = 2.0 * (noise * detector.Coeff) * concentration / averHeightMicrovolt;
                    }
                    else
                    {
                        peak.DetectingLimit = 2.0 * noise * concentration / averHeightMicrovolt;
                    }
                    peak.DetectingLimitUnits = Resources.CheckupCalculation_CalcLimit_VolumePercents;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Returns the unit label that matches each branch of CalcLimit and CalcHplcLimit: null for
        /// NotCalc, and a throw for unknown enum values.
        /// </summary>
        public static string GetConcentrationUnits(CalcLimitsMode mode, ConcentrationUnits concentrationUnits, DetectorType detectorType)
        {
            switch (mode)
            {
                case CalcLimitsMode.NotCalc:
                    return null;
                case CalcLimitsMode.Standard:
                    switch (concentrationUnits)
                    {
                        case ConcentrationUnits.mgml:
                            return (detectorType == DetectorType.Dtp || detectorType == DetectorType.Dtx) ? Resources.CheckupCalculation_CalcLimit_GPerMl : Resources.CheckupCalculation_CalcLimit_GPerSecond;
                        case ConcentrationUnits.ob:
                            return (detectorType == DetectorType.Dtp || detectorType == DetectorType.Dtx) ? Resources.CheckupCalculation_CalcLimit_GPerMl : Resources.CheckupCalculation_CalcLimit_GPerSecond;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                case CalcLimitsMode.VolumePercents:
                    return Resources.CheckupCalculation_CalcLimit_VolumePercents;
                case CalcLimitsMode.Hplc:
                    return Resources.CheckupCalculation_CalcLimit_GPerMl;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Splits the work into one group per channel name and component. Each group holds that
        /// component's permanent peaks on same-named integrable channels across all chromatograms.
        /// A component is included only when the first chromatogram marks it checkup or leading on
        /// that channel.
        /// </summary>
        private static void ComponentwiseCalc(IList<ChromatogramWrapper> chromatograms, ICheckupSettings settings)
        {
            var chromatogram = chromatograms.FirstOrDefault();
            if (chromatogram == null)
                return;

            var channelDict = (from chm in chromatograms from chan in chm.Channels where chan.IsIntegrable select chan).GroupBy(channel => channel.Name).ToList();

            var peakGroups = new List<IGrouping<string, PeakWrapperBase>>();

            foreach (var chGroup in channelDict.Select(chGroup => (from channel in chGroup.ToList() from peak in channel.Peaks where peak.IsPermanent select new { channel, peak })
                .Where(b => (from mChannel in chromatogram.Channels where (mChannel.IsIntegrable && mChannel.Name == b.channel.Name) from mPeak in mChannel.Peaks where mPeak.Name == b.peak.Name select mPeak)
                .Any(e => e.IsCheckup || e.IsLeading)).Select(b => b.peak).GroupBy(peak => peak.Name).ToList()))
            {
                peakGroups.AddRange(chGroup);
            }

            foreach (var group in peakGroups)
            {
                CalcComponentsGroup(group.ToList(), settings.CalcAnormals, settings);
            }
        }

        /// <summary>
        /// Averages are computed once before anomaly detection and again after it. The second call
        /// makes the WithoutAnormals averages exclude the peaks just flagged.
        /// </summary>
        private static void CalcComponentsGroup(IList<PeakWrapperBase> peaks, bool detectAnormals, ICheckupSettings settings)
        {
            CalcAverages(peaks);
            if (detectAnormals)
            {
                DetectAnormalPeaks(peaks);
            }
            CalcComponentRelativeMds(peaks, settings);
            CalcComponentRelativeMds(peaks, settings);
            CalcAverages(peaks);
        }

        private static IList<PeakWrapperBase> GetNormalPeaks(IEnumerable<PeakWrapperBase> peaks)
        {
            return peaks.Where(p => !p.IsTimeAnormal && !p.IsAreaAnormal && !p.IsHeightAnormal).ToList();
        }

        /// <summary>
        /// Only calculable peaks feed the averages, but the results are written to every peak in
        /// the group, together with the calculable count. With no calculable peaks, or none free of
        /// anomalies, the matching averages stay NaN.
        /// </summary>
        internal static void CalcAverages(IList<PeakWrapperBase> peaks)
        {
            var calculablePeaks = peaks.Where(p => p.IsCalculatable).ToArray();
            var normalPeaks = GetNormalPeaks(calculablePeaks);

            var timeAverage = double.NaN;
            var areaAverage = double.NaN;
            var heightAverage = double.NaN;

            var timeAverageWithoutAnormals = double.NaN;
            var areaAverageWithoutAnormals = double.NaN;
            var heightAverageWithoutAnormals = double.NaN;

            if (normalPeaks.Any())
            {
                // One calculable peak without points makes the time average NaN, because that peak
                // contributes NaN.
                timeAverageWithoutAnormals = normalPeaks.Select(p => p.Points == null ? double.NaN : p.Points.Top.Time).Average();
                areaAverageWithoutAnormals = normalPeaks.Select(p => p.Calculation.Area).Average();
                heightAverageWithoutAnormals = normalPeaks.Select(p => p.Calculation.Height).Average();
            }

            if (calculablePeaks.Any())
            {
                timeAverage = calculablePeaks.Select(p => p.Points == null ? double.NaN : p.Points.Top.Time).Average();
                areaAverage = calculablePeaks.Select(p => p.Calculation.Area).Average();
                heightAverage = calculablePeaks.Select(p => p.Calculation.Height).Average();

            }
            var calcCount = calculablePeaks.Length;

            foreach (var peak in peaks)
            {
                peak.AverageTime = timeAverage;
                peak.AverageArea = areaAverage;
                peak.AverageHeight = heightAverage;

                peak.AverageTimeWithoutAnormals = timeAverageWithoutAnormals;
                peak.AverageAreaWithoutAnormals = areaAverageWithoutAnormals;
                peak.AverageHeightWithoutAnormals = heightAverageWithoutAnormals;

                peak.CalcCount = calcCount;
            }
        }

        /// <summary>
        /// Writes the relative spread, as a percentage of the mean, for time, area and height, with
        /// and without anomalous peaks. It then compares the values with the channel normatives.
        /// Any comparison with NaN is false, so a NaN spread fails every check that is in force.
        /// </summary>
        private static void CalcComponentRelativeMds(IList<PeakWrapperBase> peaks, ICheckupSettings settings)
        {
            var timeRelativeMdsNormal = double.NaN;
            var areaRelativeMdsNormal = double.NaN;
            var heightRelativeMdsNormal = double.NaN;


            var timeRelativeMdsNormalWithoutAnormals = double.NaN;
            var areaRelativeMdsNormalWithoutAnormals = double.NaN;
            var heightRelativeMdsNormalWithoutAnormals = double.NaN;

            var calculablePeaks = peaks.Where(p => p.IsCalculatable).ToArray();
            var normalPeaks = GetNormalPeaks(calculablePeaks);


            // Peaks without points are dropped from the time spread here, unlike in CalcAverages.
            if (peaks.Any())
            {
                timeRelativeMdsNormal = CalcParameterRelativeMds(calculablePeaks.Where(p => p.Points != null).Select(p => p.Points.Top.Time).ToArray());
                areaRelativeMdsNormal = CalcParameterRelativeMds(calculablePeaks.Select(p => p.Calculation.Area).ToArray());
                heightRelativeMdsNormal = CalcParameterRelativeMds(calculablePeaks.Select(p => p.Calculation.Height).ToArray());
            }

            if (normalPeaks.Any())
            {
                timeRelativeMdsNormalWithoutAnormals = CalcParameterRelativeMds(normalPeaks.Where(p => p.Points != null).Select(p => p.Points.Top.Time).ToArray());
                areaRelativeMdsNormalWithoutAnormals = CalcParameterRelativeMds(normalPeaks.Select(p => p.Calculation.Area).ToArray());
                heightRelativeMdsNormalWithoutAnormals = CalcParameterRelativeMds(normalPeaks.Select(p => p.Calculation.Height).ToArray());
            }

            foreach (var peak in peaks)
            {
                peak.TimeRelativeMDS = timeRelativeMdsNormal;
                peak.AreaRelativeMDS = areaRelativeMdsNormal;
                peak.HeightRelativeMDS = heightRelativeMdsNormal;

                peak.RSDManualTimeNormal = timeRelativeMdsNormal < peak.Channel.RSDManualTimeNormative;
                peak.RSDManualAreaNormal = areaRelativeMdsNormal < peak.Channel.RSDManualAreaNormative;
                peak.RSDManualHeightNormal = heightRelativeMdsNormal < peak.Channel.RSDManualHeightNormative;

                // The capillary check is true whenever the column is not capillary. Otherwise all
                // three spreads must be below the single capillary normative.
                peak.RSDCapillaryNormal = !settings.IsColumnCapillary || (timeRelativeMdsNormal < peak.Channel.RSDCapillaryNormative && areaRelativeMdsNormal < peak.Channel.RSDCapillaryNormative && heightRelativeMdsNormal < peak.Channel.RSDCapillaryNormative);
                // The autosampler checks are true whenever injection was not by autosampler.
                peak.RSDAutosamplerTimeNormal = !settings.IsInjectedWithAutosampler || peak.TimeRelativeMDS < peak.Channel.RSDAutosamplerTimeNormative;
                peak.RSDAutosamplerAreaNormal = !settings.IsInjectedWithAutosampler || peak.AreaRelativeMDS < peak.Channel.RSDAutosamplerAreaNormative;
                peak.RSDAutosamplerHeightNormal = !settings.IsInjectedWithAutosampler || peak.HeightRelativeMDS < peak.Channel.RSDAutosamplerHeightNormative;




                peak.TimeRelativeMDSWithoutAnormals = timeRelativeMdsNormalWithoutAnormals;
                peak.AreaRelativeMDSWithoutAnormals = areaRelativeMdsNormalWithoutAnormals;
                peak.HeightRelativeMDSWithoutAnormals = heightRelativeMdsNormalWithoutAnormals;
            }
        }

        /// <summary>
        /// Stores the absolute spreads of time, area and height on every peak of the group, and
        /// returns them for DetectAnormalPeaks.
        /// </summary>
        private static ParamsBundle CalcComponentMds(IList<PeakWrapperBase> peaks)
        {
            var timeMds = CalcParameterMds(peaks.Where(p => p.Points != null).Select(p => p.Points.Top.Time).ToArray());
            var areaMds = CalcParameterMds(peaks.Select(p => p.Calculation.Area).ToArray());
            var heightMds = CalcParameterMds(peaks.Select(p => p.Calculation.Height).ToArray());

            foreach (var peak in peaks)
            {
                peak.TimeMDS = timeMds;
                peak.AreaMDS = areaMds;
                peak.HeightMDS = heightMds;
            }

            return new ParamsBundle
            {
                Area = areaMds,
                Height = heightMds,
                Time = timeMds
            };
        }

        /// <summary>
        /// Flags a peak as anomalous in time, area or height when its distance from the group
        /// average, divided by the group spread, reaches the limit for this group size.
        /// </summary>
        private static void DetectAnormalPeaks(IList<PeakWrapperBase> peaks)
        {
            var mdses = CalcComponentMds(peaks);
            // These averages include all peaks in the group, not only calculable ones. One peak
            // without points makes timeAverage NaN, and then no peak is flagged for time.
            var timeAverage = peaks.Average(p => p.Points == null ? double.NaN : p.Points.Top.Time);
            var areaAverage = peaks.Average(p => p.Calculation.Area);
            var heightAverage = peaks.Average(p => p.Calculation.Height);

            foreach (var peak in peaks)
            {
                // When every value is equal the spread is 0, so 0 divided by 0 gives NaN. NaN
                // fails the comparison below, and no flag is set.
                var time = Math.Abs((peak.Points == null ? double.NaN : peak.Points.Top.Time) - timeAverage) / mdses.Time;
                var area = Math.Abs(peak.Calculation.Area - areaAverage) / mdses.Area;
                var height = Math.Abs(peak.Calculation.Height - heightAverage) / mdses.Height;

                // The limit is looked up by group size. Sizes with no entry use the last value of
                // Tables.Anormals.Values.
                var lim = Tables.Anormals.ContainsKey(peaks.Count) ? Tables.Anormals[peaks.Count] : Tables.Anormals.Values.Last();

                if (time >= lim)
                {
                    peak.IsTimeAnormal = true;
                }
                if (height >= lim)
                {
                    peak.IsHeightAnormal = true;
                }
                if (area >= lim)
                {
                    peak.IsAreaAnormal = true;
                }
            }
        }

        /// <summary>
        /// Example: values {2, 4, 6} have a spread of 2 and a mean of 4, so the result is (100 / 4)
        /// × 2 = 50. An empty array gives NaN.
        /// </summary>
        private static double CalcParameterRelativeMds(double[] values)
        {
            if (values.Count() == 0)
            {
                return double.NaN;
            }

            var result = CalcParameterMds(values);
            var average = values.Average();
            return (100.0 / average) * result;
        }

        /// <summary>
        /// Sample spread with an n − 1 divisor. For {2, 4, 6}: (4 + 0 + 4) / 2 = 4, and the square
        /// root is 2. Fewer than two values return 0, so a single peak always shows a relative
        /// spread of 0.
        /// </summary>
        private static double CalcParameterMds(double[] values)
        {
            if (values.Count() < 2)
            {
                return 0;
            }

            var average = values.Average();
            var n = values.Count();
            var result = values.Sum(yi => Math.Pow(yi - average, 2)) / (n - 1);
            return Math.Sqrt(result);
        }

        private static DetectorType GetDetectorType(string detectorName, string originalDetectorType)
        {
            return Detectors.GetDetectorType(detectorName, originalDetectorType);
        }

        /// <summary>
        /// Builds wrappers for the main chromatogram (unless excluded) followed by each listed
        /// file. Paths have slashes turned into backslashes. Files that are missing, or that match
        /// the main chromatogram path ignoring case, are skipped, which also keeps the main
        /// chromatogram from being loaded twice.
        /// </summary>
        private static IEnumerable<ChromatogramWrapper> GetChromatogramsForCalc(ChromatogramPackage package, IEnumerable<string> chromatograms, Model.Chromatogram baseLine, bool excludeMainChromatogram)
        {
            var mainChromatogramPath = ChromatogramFileNameHelper.GetChromatogramFileName(package.Chromatogram);
            var list = new List<Model.Chromatogram>();
            if (!excludeMainChromatogram)
                list.Add(package.Chromatogram);

            list.AddRange(chromatograms
                              .Select(ch => ch.Replace("/", @"\"))
                              .Where(ch => File.Exists(ch) && !string.Equals(mainChromatogramPath, ch, StringComparison.InvariantCultureIgnoreCase))
                              .Select(ch => ChromatogramPackageSerializer.Deserialize(ch, ChromatogramPackageDepth.MainChromatogram | ChromatogramPackageDepth.ChanneslProperties | ChromatogramPackageDepth.Peaks | ChromatogramPackageDepth.Samples).Chromatogram));

            // Rejected chromatograms are dropped (the model's ChromatogramPurpose has no clipboard
            // purpose). The query is deferred, so callers materialise it with ToList.
            return from chromatogram in list where !chromatogram.IsReject select new ChromatogramWrapper(chromatogram, baseLine);
        }
        #endregion
    }
}
