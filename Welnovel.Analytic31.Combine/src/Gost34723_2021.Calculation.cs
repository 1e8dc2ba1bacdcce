using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.ReportHelper;
using Welnovel.Reference;
using System.Text.RegularExpressions;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// The class keeps no instance state. Calls share data only through their arguments, the peaks'
    /// Extras and the readonly tables.
    /// </summary>
    public class Gost34723_2021ex_1
    {
        #region Константы
        /// <summary>
        /// Prefix for the Extras keys written and read here. For example, Id + NoiseConst gives the
        /// key "Gost34723_2021_1Noise", which keeps these values apart from keys built from the
        /// same constant without the prefix.
        /// </summary>
        public const string Id = "Gost34723_2021_1";
        public const int Version = 1;


        /// <summary>
        /// Suffix of the per-peak concentration that SulfurContainingComponents computes and then
        /// reads back for the mean, maximum and minimum.
        /// </summary>
        private const string ConcFind = "ConcFind";

        /// <summary>
        /// Suffix for the channel Samples attached by PreliminaryWork. GetLine, GetPartHeightWidth
        /// and FindResolution read it, and fall back to the Samples passed to them when a peak
        /// lacks it.
        /// </summary>
        private const string Samples = "Samples";
        /// <summary>
        /// Suffix of the sample volume written by GetAdditionalExtrasExpressions.
        /// SulfurContainingComponents reads it with First, which throws when the key is absent.
        /// </summary>
        private const string Volume = "Volume";

        /// <summary>
        /// Read without the Id prefix in GetReportWrappers1, where a missing key counts as true.
        /// </summary>
        private const string Gost34723InHandbook = "Gost34723_2021InHandBook";

        /// <summary>
        /// Absolute uncertainty, stored as text with three decimals and parsed back by MyConvert in
        /// the report.
        /// </summary>
        private const string UncertaintyAbs = "UncertaintyAbs";
        /// <summary>
        /// Relative uncertainty in percent, stored as text with two decimals.
        /// GetAdditionalExtrasExpressions resets it to NaN.
        /// </summary>
        private const string UncertaintyRel = "UncertaintyRel";

        /// <summary>
        /// Normative uncertainty taken from the third column of ReqMetrChMassConcNominalConst.
        /// GetAdditionalExtrasExpressions resets it to NaN.
        /// </summary>
        private const string UncertaintyNorm = "UncertaintyNorm";

        /// <summary>
        /// Volume key used without the Id prefix and holding the raw volume value. Id + "Vol",
        /// written by CalcRegressionCoefficients, holds the same volume as round-trip text.
        /// </summary>
        private const string Gost34723Vol = "Gost34723_2021Vol";

        /// <summary>
        /// Unrounded relative uncertainty as a double, which the report compares against the
        /// normative value.
        /// </summary>
        private const string UncertaintyRelFull = "UncertaintyRelFull";

        /// <summary>
        /// Flag that CalculationUncertainties sets to false for every peak and switches to true
        /// when the component has rows in the nominal table. CalcRelativeDiscrepancy reads it with
        /// default false.
        /// </summary>
        private const string InHandBook = "InHandBook";
        private const string CurrentCalcSulfur = "SulfurCalc";

        #region Екстры

        /// <summary>
        /// Molar mass per peak. SulfurContainingComponents treats a present, non-NaN value as the
        /// mark of a handbook component.
        /// </summary>
        private const string MolarMass = "MolarMass";
        /// <summary>
        /// Channel noise copied from the zero-signal chromatogram, already multiplied by 1000.
        /// </summary>
        private const string NoiseConst = "Noise";
        /// <summary>
        /// Per-peak signal-to-noise ratio. Besides the averaged output, SulfurContainingComponents
        /// uses it to decide whether a concentration below 1 is set to 0.
        /// </summary>
        private const string SignalNoiseCalcConst = "SignalNoiseCalc";
        /// <summary>
        /// Text "start - end" of the noise calculation window, each time with three decimals.
        /// </summary>
        private const string NoiseIntervalConst = "NoiseIntervalConst";
        /// <summary>
        /// Per-peak detection-limit estimate from SignalNoiseCalcFunction.
        /// </summary>
        private const string CminRDiConst = "CminRDiConst";

        /// <summary>
        /// Stored as text. Any value other than "0" marks the component as a thiol, which in turn
        /// makes it a mercaptan.
        /// </summary>
        private const string ThiolConst = "Thiol";

        /// <summary>
        /// Chemical formula text. RecalculationMercAndTotalSulfur counts its sulfur atoms, and
        /// SulfurContainingComponents checks it for the letter s.
        /// </summary>
        private const string FormulaConst = "Formula";

        #endregion

        #region Метрологические характеристики
        /// <summary>
        /// Concentration ranges as [low, high] rows per component, where row a pairs with row a of
        /// MetrologicalChUoConst. The checks include both ends, so tiny offsets such as 10.0000001
        /// keep a boundary like 10 inside the first row only.
        /// </summary>
        private static readonly Dictionary<string, List<List<double>>> MetrologicalChMassConcConst =
            new Dictionary<string, List<List<double>>>
            {
                {
                    "сульфид водорода", new List<List<double>>
                    {
                        new List<double>{1, 10},
                        new List<double>{10.0000001, 50}
                    }
                },
                {
                    "карбонилсульфид", new List<List<double>>
                    {
                        new List<double>{1, 50}
                    }
                },
                {
                    "метилмеркаптан", new List<List<double>>
                    {
                        new List<double>{1, 50}
                    }
                },
                {
                    "этилмеркаптан", new List<List<double>>
                    {
                        new List<double>{1, 50}
                    }
                },
                {
                    "изопропилмеркаптан", new List<List<double>>
                    {
                        new List<double>{1, 50}
                    }
                },
                {
                    "трет-бутилмеркаптан", new List<List<double>>
                    {
                        new List<double>{1, 50}
                    }
                },
                {
                    "пропилмеркаптан", new List<List<double>>
                    {
                        new List<double>{1, 50}
                    }
                },
                {
                    "изобутилмеркаптан", new List<List<double>>
                    {
                        new List<double>{1, 50}
                    }
                },
                {
                    "втор-бутилмеркаптан", new List<List<double>>
                    {
                        new List<double>{1, 50}
                    }
                },
                {
                    "бутилмеркаптан", new List<List<double>>
                    {
                        new List<double>{1, 50}
                    }
                },
            };
        /// <summary>
        /// Coefficient rows [a, b] giving relative uncertainty a − b·C for the matching range; for
        /// example, methylmercaptan at C = 20 gives 30 − 0.2·20 = 26. The second hydrogen sulfide
        /// row goes negative above 1 (15 − 15·20 &lt; 0), so SulfurContainingComponents and FindUo
        /// put 15 in its place.
        /// </summary>
        private static readonly Dictionary<string, List<List<double>>> MetrologicalChUoConst =
            new Dictionary<string, List<List<double>>>
            {
                {
                    "сульфид водорода", new List<List<double>>
                    {
                        new List<double>{30, 1.5},
                        new List<double>{15, 15},
                    }
                },
                {
                    "карбонилсульфид", new List<List<double>>
                    {
                        new List<double>{30, 0.2}
                    }
                    
                },
                {
                    "метилмеркаптан", new List<List<double>>
                    {
                        new List<double>{30, 0.2}
                    }
                    
                },
                {
                    "этилмеркаптан", new List<List<double>>
                    {
                        new List<double>{30, 0.2}
                    }
                    
                },
                {
                    "изопропилмеркаптан", new List<List<double>>
                    {
                        new List<double>{30, 0.2}
                    }
                    
                },
                {
                    "трет-бутилмеркаптан", new List<List<double>>
                    {
                        new List<double>{30, 0.2}
                    }
                    
                },
                {
                    "пропилмеркаптан", new List<List<double>>
                    {
                        new List<double>{30, 0.2}
                    }
                    
                },
                {
                    "изобутилмеркаптан", new List<List<double>>
                    {
                        new List<double>{30, 0.2}
                    }
                    
                },
                {
                    "втор-бутилмеркаптан", new List<List<double>>
                    {
                        new List<double>{30, 0.2}
                    }
                    
                },
                {
                    "бутилмеркаптан", new List<List<double>>
                    {
                        new List<double>{30, 0.2}
                    }
                    
                },
            };

        /// <summary>
        /// Rows [low, high, normative uncertainty] per component. CalculationUncertainties takes
        /// the third value of the last row whose range contains the concentration, both ends
        /// included. GetReportWrappers1 treats a concentration as normalized only when some row has
        /// low &lt; C ≤ high. Example: carbonyl sulfide at 2 falls in the second row and gets 5.
        /// </summary>
        private static readonly Dictionary<string, List<List<double>>> ReqMetrChMassConcNominalConst =
            new Dictionary<string, List<List<double>>>
            {
                {
                    "сульфид водорода", new List<List<double>>
                    {
                        new List<double>{1, 1.4, 5},
                        new List<double>{1.40000001, 14, 4},
                        new List<double>{14.0000001, 50, 2.5}
                    }
                },
                {
                    "карбонилсульфид", new List<List<double>>
                    {
                        new List<double>{1, 1.25, 10},
                        new List<double>{1.250000001, 2.5, 5},
                        new List<double>{2.50000001, 25, 4},
                        new List<double>{25.0000001, 50, 2.5}
                    }
                    
                },
                {
                    "метилмеркаптан", new List<List<double>>
                    {
                        new List<double>{1, 2, 10},
                        new List<double>{2.0000001, 20, 4},
                        new List<double>{20.0000001, 50, 2.5}
                    }
                    
                },
                {
                    "этилмеркаптан", new List<List<double>>
                    {
                        new List<double>{1, 1.3, 10},
                        new List<double>{1.30000001, 2.6, 5},
                        new List<double>{2.60000001, 26, 4},
                        new List<double>{26.0000001, 50, 2.5}
                    }
                    
                },
                {
                    "изопропилмеркаптан", new List<List<double>>
                    {
                        new List<double>{1, 1.6, 10},
                        new List<double>{1.60000001, 3.2, 5},
                        new List<double>{3.20000001, 32, 4},
                        new List<double>{32.0000001, 50, 2.5}
                    }
                    
                },
                {
                    "трет-бутилмеркаптан", new List<List<double>>
                    {
                        new List<double>{1, 1.9, 10},
                        new List<double>{1.90000001, 3.8, 5},
                        new List<double>{3.80000001, 38, 4},
                        new List<double>{38.0000001, 50, 2.5}
                    }
                    
                },
                {
                    "пропилмеркаптан", new List<List<double>>
                    {
                        new List<double>{1, 1.6, 10},
                        new List<double>{1.60000001, 3.2, 5},
                        new List<double>{3.20000001, 32, 4},
                        new List<double>{32.0000001, 50, 2.5}
                    }
                    
                },
                {
                    "изобутилмеркаптан", new List<List<double>>
                    {
                        new List<double>{1, 1.9, 10},
                        new List<double>{1.90000001, 3.8, 5},
                        new List<double>{3.80000001, 38, 4},
                        new List<double>{38.0000001, 50, 2.5}
                    }
                    
                },
                {
                    "втор-бутилмеркаптан", new List<List<double>>
                    {
                        new List<double>{1, 1.9, 10},
                        new List<double>{1.90000001, 3.8, 5},
                        new List<double>{3.80000001, 38, 4},
                        new List<double>{38.0000001, 50, 2.5}
                    }
                    
                },
                {
                    "бутилмеркаптан", new List<List<double>>
                    {
                        new List<double>{1, 1.9, 10},
                        new List<double>{1.90000001, 3.8, 5},
                        new List<double>{3.80000001, 38, 4},
                        new List<double>{38.0000001, 50, 2.5}
                    }
                    
                },
            };
        #endregion
        #endregion

        #region Проверка остальных данных
        /// <summary>
        /// Returns a formatted message naming components whose polynomial calibration differs
        /// between a chromatogram and the next one in package order, or an empty string. Each run
        /// gets a name-sorted component list with its coefficients. A component counts as differing
        /// when its coefficient count or any coefficient value is not exactly equal. A component
        /// absent from the next run is not reported, and non-polynomial functions give empty lists
        /// that compare equal to each other.
        /// </summary>
        public static string EqualCalibrationCheck(CombineData data, List<PeakWrapper> allIndividualPeaks)
        {
            string res = "";
            List<string> peaksNamesInGradErrrors = new List<string>();
            List<GradCheckMain> gcm = new List<GradCheckMain>();
            // The order of AllChromatograms decides which runs are neighbours.
            foreach (var chrom in data.Package.AllChromatograms.ToList())
            {
                gcm.Add(new GradCheckMain()
                {
                    Chrom = chrom.Number,
                    GradCheckComponents = new List<GradCheckComponents>()
                });
            }

            foreach (var gradCheckMain in gcm)
            {
                foreach (var peakWrapper in allIndividualPeaks)
                {
                    // Peaks are assigned to a run by chromatogram number alone.
                    if (gradCheckMain.Chrom == peakWrapper.ChromNumber)
                    {
                        string name = peakWrapper.Name;
                        // The as cast yields null for other calibration types, which leaves the
                        // coefficient list empty.
                        PolynomialCalibrationFunction func = peakWrapper.Function as PolynomialCalibrationFunction;
                        List<double> koeffs = new List<double>();
                        if (func != null)
                        {
                            koeffs = func.K.ToList();
                        }
                        gradCheckMain.GradCheckComponents.Add(new GradCheckComponents { Name = name, Function = func, Coeffs = koeffs });
                    }
                }
                // Sorting by name keeps the components in a stable order. Neighbouring
                // chromatograms are matched by component name.
                gradCheckMain.GradCheckComponents = gradCheckMain.GradCheckComponents.OrderBy(n => n.Name).ToList();
            }
            for (int i = 0; i < gcm.Count; i++)
            {
                for (int j = 0; j < gcm[i].GradCheckComponents.Count; j++)
                {
                    // The last run has no successor; it is only compared as the next run of its
                    // predecessor.
                    if (i != gcm.Count - 1)
                    {
                        List<double> koeffsInList = gcm[i].GradCheckComponents[j].Coeffs;
                        // The same component is looked up by name in the next chromatogram. If it
                        // is missing there, there is nothing to compare.
                        var nextComponent = gcm[i + 1].GradCheckComponents.FirstOrDefault(c => c.Name == gcm[i].GradCheckComponents[j].Name);
                        if (nextComponent == null)
                        {
                            continue;
                        }
                        List<double> koeffsInNextList = nextComponent.Coeffs;
                        if (koeffsInList.Count == koeffsInNextList.Count)
                        {
                            for (int decoef = 0; decoef < koeffsInList.Count; decoef++)
                            {
                                // A name is added once per differing coefficient, and the Distinct
                                // below removes the repeats.
                                if (koeffsInList[decoef] != koeffsInNextList[decoef])
                                {
                                    peaksNamesInGradErrrors.Add(gcm[i].GradCheckComponents[j].Name);
                                }
                            }
                        }
                        else
                        {
                            // For example, two coefficients against none is a mismatch.
                            peaksNamesInGradErrrors.Add(gcm[i].GradCheckComponents[j].Name);
                        }
                    }
                }
            }
            if (peaksNamesInGradErrrors.Count > 0)
            {
                // Names go into the resource format, joined with ", ".
                res = String.Format(Resources.Gost34723DifferentCaqlibrationPeaks, String.Join(", ", peaksNamesInGradErrrors.Distinct().ToList()));
            }
            return res;
        }

        /// <summary>
        /// Computes signal-to-noise ratios and detection-limit estimates for the evaluated runs and
        /// averages them per component name. Noise comes from the zero-signal chromatogram channel
        /// whose name equals the peak's detector, and is stored on the peak; peaks are then grouped
        /// by chromatogram id. When every standard concentration is zero, noConcStr is set and an
        /// empty list is returned. Otherwise, when every noise is missing or zero, noNoisestr is
        /// set in the same way.
        /// </summary>
        public static List<PeakSignalNoiseWrapper_1> SignalNoiseCalcFunction(List<Chromatogram.Model.Chromatogram> chromsEvaluateOMR, Chromatogram.Model.Chromatogram chromZeroSignal, CombineSettings settings, bool isCalcPeaks, ref string noConcStr, ref string noNoisestr)
        {
            List<PeakWrapper> allIndividualPeaks = DataPreparation.GetAllPeaks(chromsEvaluateOMR, settings);
            List<string> usedPeaksFullString = new List<string>();
            List<ChrSignalNoiseWrapper_1> signalNoisesWrapper = new List<ChrSignalNoiseWrapper_1>();
            List<PeakSignalNoiseWrapper_1> result = new List<PeakSignalNoiseWrapper_1>();
            foreach (var akp in allIndividualPeaks)
            {
                usedPeaksFullString.Add(akp.Name);
            }
            usedPeaksFullString = usedPeaksFullString.Distinct().ToList();
            foreach (var channel in chromZeroSignal.Channels)
            {
                foreach (var peak in allIndividualPeaks)
                {
                    if (channel.Name == peak.Detector)
                    {
                        // Peaks with no matching channel get no noise entry, and are read as NaN
                        // below.
                        double noise = Convert.ToDouble(channel.Samples.Calculation.NoiseVoltage*1000);
                        peak.Extras.AddOrSet(new Extra { Key = Id + NoiseConst, Group = NoiseConst, Value = noise});
                        string noiseInterval = channel.Samples.Calculation.StartTime.ToString("F3") + " - " + channel.Samples.Calculation.EndTime.ToString("F3");
                        peak.Extras.AddOrSet(new Extra { Key = Id + NoiseIntervalConst, Group = NoiseIntervalConst, Value = noiseInterval});
                    }
                }
            }
            foreach (var chrom in chromsEvaluateOMR)
            {
                signalNoisesWrapper.Add(new ChrSignalNoiseWrapper_1
                {
                    ChromId = chrom.GetId(),
                    Peaks = new List<PeakWrapper>()
                });
            }
            // A peak goes into the group whose ChromId equals its own.
            foreach (var peak in allIndividualPeaks)
            {
                foreach (var sinNoiseWrapper in signalNoisesWrapper)
                {
                    if (peak.ChromId == sinNoiseWrapper.ChromId)
                    {
                        sinNoiseWrapper.Peaks.Add(peak);
                    }
                }
            }
            // All is true for empty sequences, so with no peaks at all the concentration message
            // is set and an empty list returned. This check runs before the noise check and wins
            // when both hold.
            bool allConcAreEqualToZero = signalNoisesWrapper.All(peaks => peaks.Peaks.All(c => c.ConcStandard.Value == 0));
            bool allNoiseAreEqualToZero = signalNoisesWrapper.All(peaks => peaks.Peaks.All(n => double.IsNaN(n.Extras.GetExtraValue(Id + NoiseConst, double.NaN)) | n.Extras.GetExtraValue(Id + NoiseConst, double.NaN) == 0));
            if (allConcAreEqualToZero)
            {
                noConcStr = Resources.Gost34723NoConcForSN;
                return new List<PeakSignalNoiseWrapper_1>();
            }
            if (allNoiseAreEqualToZero)
            {
                noNoisestr = Resources.Gost34723NoNoise;
                return new List<PeakSignalNoiseWrapper_1>();
            }
            foreach (var vr in signalNoisesWrapper)
            {
                foreach (var peak in vr.Peaks)
                {
                    double ratio = double.NaN;
                    double noise = peak.Extras.GetExtraValue(Id + NoiseConst, double.NaN);
                    double conc = peak.ConcStandard.Value;
                    // A zero concentration becomes NaN, so the ratio and the limit come out NaN
                    // rather than infinite.
                    if (conc == 0)
                    {
                        conc = double.NaN;
                    }
                    double cminRdi = double.NaN;
                    // For detectors whose name contains the DTP resource text, the noise is scaled
                    // by a further 1000.
                    if (peak.Detector.ToLower().Contains(Resources.Gost34723DTP.ToLower()))
                    {
                        noise = noise * 1000;
                    }
                    // Flame-photometric detectors, whose names contain either PFD resource text,
                    // use ratio H/(N·C²) and limit √(5·N·C²/H). Example: H = 1000, N = 2 and C =
                    // 10 give 1000/200 = 5 and √(1000/1000) = 1.
                    if (peak.Detector.ToLower().Contains(Resources.Gost34723DetectorPFD.ToLower()) | peak.Detector.ToLower().Contains(Resources.Gost34723DetectorPPFD.ToLower()))
                    {
                        ratio = peak.Height/(noise*(conc*conc));
                        cminRdi = Math.Sqrt((5*noise*(conc*conc))/peak.Height);
                    }
                    else
                    {
                        // Other detectors use ratio H/(N·C) and limit 5·N·C/H; the same numbers
                        // give 50 and 0.1.
                        ratio = peak.Height/(noise*conc);
                        cminRdi = (5 * noise * (conc)) / peak.Height;
                    }
                    // With isCalcPeaks, the ratio is plain height over noise, independent of
                    // concentration. The limit above stays concentration-based.
                    if (isCalcPeaks)
                    {
                        ratio = peak.Height /noise;
                    }
                    peak.Extras.AddOrSet(new Extra { Key = Id + SignalNoiseCalcConst, Group = SignalNoiseCalcConst, Value = ratio});
                    peak.Extras.AddOrSet(new Extra { Key = Id + CminRDiConst, Group = CminRDiConst, Value = cminRdi});
                }
            }
            // One result per distinct name, in first-seen order, with zeroed accumulators.
            foreach (var name in usedPeaksFullString)
            {
                result.Add(new PeakSignalNoiseWrapper_1
                {
                    Name = name,
                    SignalNoise = 0,
                    CminRDI = 0,
                    Peaks = new List<PeakWrapper>()
                });
            }
            foreach (var peakrelation in result)
            {
                foreach (var chr in signalNoisesWrapper)
                {
                    foreach (var peak in chr.Peaks)
                    {
                        if (peak.Name == peakrelation.Name)
                        {
                            // A NaN ratio makes that name's average NaN. A NaN limit, by contrast,
                            // is added as 0 and still counted.
                            double signalNoiseCalc = peak.Extras.GetExtraValue(Id + SignalNoiseCalcConst, double.NaN);
                            double cmidRdi = peak.Extras.GetExtraValue(Id + CminRDiConst, 0.0);
                            peakrelation.Peaks.Add(peak);
                            peakrelation.SignalNoise += signalNoiseCalc;
                            if (double.IsNaN(cmidRdi))
                            {
                                cmidRdi = 0;
                            }
                            peakrelation.CminRDI += cmidRdi;
                        }
                    }
                }
                // Plain means over every peak with this name, across all groups.
                peakrelation.SignalNoise = peakrelation.SignalNoise / peakrelation.Peaks.Count;
                peakrelation.CminRDI = peakrelation.CminRDI / peakrelation.Peaks.Count;
            }
            
            return result;
        }

        /// <summary>
        /// Attaches each channel's Samples to the matching peaks of the first chromatogram in the
        /// package, and returns that chromatogram's channels. The loop body runs once, for index 0,
        /// so an empty package throws. A peak matches when its analysis date, chromatogram number
        /// and detector name all equal those of the chromatogram and channel.
        /// </summary>
        public static List<Channel> PreliminaryWork(CombineData data, List<PeakWrapper> allIndividualPeaks)
        {
            List<Chromatogram.Model.Channel> channelsCol = new List<Chromatogram.Model.Channel>();
            for (int i = 0; i < 1; i++)
            {
                Chromatogram.Model.Chromatogram chrom = data.Package.AllChromatograms.ToList()[i];
                foreach (var channel in chrom.Channels)
                {
                    foreach (var peakWrapper in allIndividualPeaks)
                    {
                        if (peakWrapper.ChromDate == chrom.AnalyseDate & peakWrapper.ChromNumber == chrom.Number & peakWrapper.Detector == channel.Name)
                        {
                            peakWrapper.Extras.AddOrSet(new Extra {Key = Id + Samples, Group = Samples, Value = channel.Samples});
                        }
                    }
                    // Every channel of that run is returned, with or without matching peaks.
                    channelsCol.Add(channel);
                }
            }
            return channelsCol;
        }
        #endregion

        #region Вычисление вспомогательных значений
        /// <summary>
        /// Returns 1000 times the noise of the first channel whose name equals the peak's detector.
        /// The result is NaN when the peak is null, when no channel matches, or when reading the
        /// noise throws.
        /// </summary>
        private static double FindChannelInNoiseChr(Channels channels, PeakWrapper pks)
        {
            double noise = double.NaN;
            foreach (var ch in channels)
            {
                if (pks != null)
                    if (ch.Name == pks.Detector)
                    {
                        try
                        {
                            noise = Convert.ToDouble(ch.Samples.Calculation.NoiseVoltage * 1000.0);
                            break;
                        }
                        catch (Exception)
                        {
                            // A failure on the matching channel stops the search instead of trying
                            // further channels.
                            break;
                        }
                    }
            }
            return noise;
        }

        /// <summary>
        /// Sums 1/M per component, times its sulfur atom count in total mode, then multiplies by
        /// 32.065, the atomic mass of sulfur. A component adds only when its first peak is higher
        /// than five times the matching noise of the last zero-signal chromatogram. In mercaptan
        /// mode only components marked as mercaptans add, counting one atom each. Example: total
        /// mode, formula C2H6S2, M = 94, detected gives 2/94·32.065 ≈ 0.682. Flags are set on the
        /// first element, so an empty list throws.
        /// </summary>
        public static double RecalculationMercAndTotalSulfur(List<PeakObject_1> sulfarsWrapper, bool needMercaptan, List<Chromatogram.Model.Chromatogram> chromsZeroSignal)
        {
            Chromatogram.Model.Chromatogram chromLast = new Chromatogram.Model.Chromatogram();
            chromLast = chromsZeroSignal.LastOrDefault();
            List<PeakWrapper> pksForRelation = new List<PeakWrapper>();
            double totalSulfarAbsolute = 0;
            double massAmount = 0;
            int sNumber = 0;
            foreach (var pk in sulfarsWrapper)
            {
                var aa = pk.PeaksWrappers2.FirstOrDefault();
                if (needMercaptan)
                {
                    if (pk.InHandBook & pk.IsMercaptan)
                    {
                        sNumber = 1;
                    }
                }
                else
                {
                    // For handbook sulfur components, the formula is scanned for s or S. A digit
                    // right after it adds that many atoms, any other following character adds 1,
                    // and a final s adds 1 only when nothing was counted yet. For example,
                    // "C2H6S2" gives 2 and "H2S" gives 1.
                    if (pk.InHandBook & pk.IsSulfur)
                    {
                        string form = aa.Extras.GetExtraValue(Id + FormulaConst, "");
                        if (form != "")
                        {
                            for (int i = 0; i < form.Length; i++)
                            {
                                if (form[i].ToString().ToLower() == "s")
                                {
                                    if (i != form.Length - 1)
                                    {
                                        int sCount = 0;
                                        try
                                        {
                                            sCount = Convert.ToInt32(form[i + 1].ToString());
                                            sNumber = sNumber + sCount;
                                        }
                                        catch (Exception)
                                        {
                                            sNumber = sNumber + 1;
                                        }
                                    }
                                    else
                                    {
                                        if (sNumber == 0)
                                        {
                                            sNumber = sNumber + 1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // 1 means detected and 0 means not. It stays 1 when the noise lookup throws, for
                // example when there is no zero-signal chromatogram. It becomes 0 when the noise
                // is NaN, because the comparison is then false.
                double aaa = 1;
                try
                {
                    double noise = FindChannelInNoiseChr(chromLast.Channels, aa)*5;
                    aaa = aa.Height > noise ? 1 : 0;
                }
                catch
                {
                    
                }
                double m = pk.MolarMassSulfar;
                if (needMercaptan)
                {
                    if (pk.IsMercaptan)
                    {
                        massAmount += aaa/m;
                    }
                }
                else
                {
                    // sNumber is reset here, so each component's count starts from 0.
                    massAmount += (aaa/m) * sNumber;
                    sNumber = 0;
                }
                // The 0/0 case, an undetected component without a molar mass, is counted as 0.
                if (Double.IsNaN(massAmount))
                {
                    massAmount = 0;
                }
                totalSulfarAbsolute += massAmount;
                massAmount = 0;
            }
            double totalSulfar = 32.065*totalSulfarAbsolute;
            sulfarsWrapper.FirstOrDefault().noNoiseChromMessage = "";
            if (needMercaptan)
            {
                sulfarsWrapper.FirstOrDefault().noMercSUncert = true;
                return totalSulfar;
            }
            sulfarsWrapper.FirstOrDefault().noTotalSUncert = true;
            return totalSulfar;
        }
        #endregion

        #region Расчет пиков
        #region Подсчет соединений серы
        /// <summary>
        /// Builds one result object per distinct peak name, holding mean concentration, spread,
        /// relative and absolute uncertainty, limit and sulfur contributions. Calibration functions
        /// are copied from usedPeaks, and coefficients come from gradKoeffsWrapper as filled by
        /// CalcRegressionCoefficients. Per-peak concentrations depend on the stored signal-to-noise
        /// ratio. Combined relative uncertainties of total and mercaptan sulfur are written to the
        /// first object, and zero placeholders for hydrogen sulfide and carbonyl sulfide are
        /// appended when no object matches them.
        /// </summary>
        public static List<PeakObject_1> SulfurContainingComponents(List<PeakWrapper> allIndividualPeaks, List<PeakWrapper> usedPeaks, List<Chromatogram.Model.Chromatogram> allChrs, GostP53367Settings_1 settingsGost, CombineData data, Reference.ReferencePackage reference, List<GradKoeffsWrapper_1> gradKoeffsWrapper, bool needLinearCalc, List<string> rangeErrors)
        {
            List<string> peaksNames = new List<string>();
            foreach (var akp in allIndividualPeaks)
            {
                peaksNames.Add(akp.Name);
            }
            peaksNames = peaksNames.Distinct().ToList();
            var peaksObjects2 = new List<PeakObject_1>();
            // With no peaks, the result holds the two placeholders.
            if (allIndividualPeaks.Count > 0)
            {
                // Every peak takes the calibration function of the last used peak with the same
                // name.
                foreach (var up in usedPeaks)
                {
                    foreach (var uf in allIndividualPeaks)
                    {
                        if (uf.Name == up.Name)
                        {
                            uf.Function = up.Function;
                        }
                    }
                }
                // NaN marks values that stay uncomputed for components outside the tables or below
                // 1.
                peaksObjects2 =
                    peaksNames.Select(upf => new PeakObject_1()
                    {
                        K = 0,
                        Koeffs = new List<double>(),
                        PassportOrGradAcceptabilityError = false,
                        artificial = false,
                        noMercSUncert = false,
                        noTotalSUncert = false,
                        noNoiseChromMessage = "",
                        needClone = false,
                        IsClone = false,
                        IsThiol = false,
                        Formula = "",
                        ConcLessThan1 = false,
                        ConcMoreThan50 = false,
                        InTable1 = false,
                        Name1 = upf,
                        Name2 = "",
                        Cmid = 0,
                        Conc = 0,
                        Cmax = 0,
                        Cmin = 0,
                        CmidMerc = double.NaN,
                        CommonSulfar = double.NaN,
                        CommonSulfarAll = 0,
                        IsMercaptan = false,
                        IsSulfur = false,
                        Uabs = double.NaN,
                        Urel = double.NaN,
                        Rc = double.NaN,
                        Rlim = double.NaN,
                        Kmid = 0,
                        MolarMassSulfar = 0,
                        PeaksWrappers2 = new List<PeakWrapper>(),
                        InHandBook = false,
                        MetrologicalChUoTemp = new List<List<List<double>>>(),
                        MetrologicalChMassConcTemp = new List<List<List<double>>>(),
                        sUrelM = Double.NaN,
                        sUrel = Double.NaN,
                        sUabsM = Double.NaN,
                        sUabs = Double.NaN,
                        Acceptability = Resources.CommonAcceptable
                    }).ToList();
                foreach (var s2 in peaksObjects2)
                {
                    foreach (var pkData in allIndividualPeaks)
                    {
                        if (s2.Name1 == pkData.Name)
                        {
                            // A non-NaN molar mass marks the component as a handbook entry; the
                            // last peak with a value sets it.
                            double molarStandard = pkData.Extras.GetExtraValue(Id + MolarMass, double.NaN);
                            if (!Double.IsNaN(molarStandard))
                            {
                                s2.InHandBook = true;
                                s2.MolarMassSulfar = molarStandard;
                            }
                            string thi = pkData.Extras.GetExtraValue(Id + ThiolConst, "0");
                            if (thi != null && thi.ToString() != "0")
                            {
                                s2.IsThiol = true;
                            }
                            string form = pkData.Extras.GetExtraValue(Id + FormulaConst, "");
                            s2.Formula = form;
                            s2.PeaksWrappers2.Add(pkData);
                        }
                    }
                }
                if (needLinearCalc)
                {
                    foreach (var pObj in peaksObjects2)
                    {
                        foreach (var koeffs in gradKoeffsWrapper)
                        {
                            if (pObj.Name1 == koeffs.Name)
                            {
                                pObj.K = koeffs.Koeffs[0];
                            }
                        }
                    }
                }
                // In linear mode K takes the single coefficient; otherwise Koeffs takes the whole
                // list, which Concentration reads as two entries. Names without a wrapper keep K =
                // 0 and an empty list.
                foreach (var pObj in peaksObjects2)
                {
                    foreach (var koeffs in gradKoeffsWrapper)
                    {
                        if (pObj.Name1 == koeffs.Name)
                        {
                            if (needLinearCalc)
                            {
                                pObj.K = koeffs.Koeffs[0];
                            } else
                            {
                                pObj.Koeffs = koeffs.Koeffs;
                            }
                        }
                    }
                }
                foreach (var pO in peaksObjects2)
                {
                    // Matches by the object's name or by the group of its first peak.
                    // FirstOrDefault on a dictionary returns a pair with a null Value when nothing
                    // matches, and that null is still added. Later checks therefore look at
                    // FirstOrDefault(), and InTable1 is set only on a match.
                    var e = MetrologicalChMassConcConst.FirstOrDefault(r =>
                    {
                        var firstPeak = pO.PeaksWrappers2.FirstOrDefault();
                        return firstPeak != null && (IsRefSynonim2(reference, pO.Name1, r.Key) || IsRefSynonim2(reference, firstPeak.Group, r.Key));
                    });
                    pO.MetrologicalChMassConcTemp.Add(e.Value);
                    if (e.Value != null)
                    {
                        pO.InTable1 = true;
                    }
                    // The uncertainty table is matched the same way, so its row index follows the
                    // concentration ranges.
                    var e2 = MetrologicalChUoConst.FirstOrDefault(r =>
                    {
                        var firstPeak = pO.PeaksWrappers2.FirstOrDefault();
                        return firstPeak != null && (IsRefSynonim2(reference, pO.Name1, r.Key) || IsRefSynonim2(reference, firstPeak.Group, r.Key));
                    });
                    pO.MetrologicalChUoTemp.Add(e2.Value);
                }
                foreach (var pO in peaksObjects2)
                {
                    // Writes the volume keys on this component's peaks and resets their normative
                    // and relative uncertainty keys. Kmid becomes the mean peak area.
                    GetAdditionalExtrasExpressions(pO.PeaksWrappers2, allChrs);
                    foreach (var p in pO.PeaksWrappers2)
                    {
                        pO.Kmid += p.Area;
                    }
                    pO.Kmid = pO.Kmid / pO.PeaksWrappers2.Count;
                }
                foreach (var pO in peaksObjects2)
                {
                    foreach (var p in pO.PeaksWrappers2)
                    {
                        // First throws when the volume key is missing, which happens when no
                        // chromatogram matched a peak's number and date.
                        double volume = MyConvert(p.Extras.First(e => e.Key == Id + Volume).Value);
                        double conc = Concentration(p.Area, volume, pO.K, pO.Koeffs, needLinearCalc);
                        double noise = p.Extras.GetExtraValue(Id + SignalNoiseCalcConst, double.NaN);
                        // A result below 1 with a signal-to-noise ratio below 5 is set to 0. A NaN
                        // ratio fails the test, so the value is kept. Example: 0.6 at ratio 3
                        // becomes 0, while 0.6 at ratio 8 stays.
                        if (conc < 1 && noise < 5)
                        {
                            conc = 0;
                        }
                        p.Extras.AddOrSet(new Extra { Key = Id + ConcFind, Group = ConcFind, Value = conc });
                    }
                }
                foreach (var pO in peaksObjects2)
                {
                    // In linear mode the mean is recomputed from K·Area/Volume using the peak's
                    // Volume property, so the zeroing above does not enter it. Otherwise the
                    // stored values are averaged, with 1.0 standing in for a missing one.
                    for (int k = 0; k < pO.PeaksWrappers2.Count; k++)
                    {
                        if (needLinearCalc)
                        {
                            pO.Cmid += pO.K * pO.PeaksWrappers2[k].Area / pO.PeaksWrappers2[k].Volume;
                        } else {
                            pO.Cmid += pO.PeaksWrappers2[k].Extras.GetExtraValue(Id + ConcFind, 1.0);
                        }
                    }
                    pO.Cmid = pO.Cmid / pO.PeaksWrappers2.Count;
                }
                double sumUrelConc2 = 0;
                double sumConc2 = 0;
                double sumUrelConcMrc2 = 0;
                double sumConcMrc2 = 0;
                double resultTotal2 = 0;
                double resultMerc2 = 0;
                foreach (var pO in peaksObjects2)
                {
                    if (pO.PeaksWrappers2.Count > 0)
                    {
                        // Cmax and Cmin come from the stored per-peak values, with missing ones
                        // counting as 0.
                        pO.Cmax = pO.PeaksWrappers2.Max(c => c.Extras.GetExtraValue(Id + ConcFind, 0.0));
                        pO.Cmin = pO.PeaksWrappers2.Min(c => c.Extras.GetExtraValue(Id + ConcFind, 0.0));
                    }
                    else
                    {
                        pO.Cmax = Double.NaN;
                        pO.Cmin = Double.NaN;
                    }
                    if (pO.InHandBook)
                    {
                        if (pO.IsThiol)
                        {
                            // A thiol marks a mercaptan, and any s in the formula, in either case,
                            // marks a sulfur compound.
                            pO.IsMercaptan = true;
                        }
                        if (pO.Formula.ToLower().Contains("s"))
                        {
                            pO.IsSulfur = true;
                        }
                        // Uncertainty is set only when both table entries were found and have
                        // rows.
                        if (pO.MetrologicalChMassConcTemp != null& pO.MetrologicalChUoTemp != null && pO.MetrologicalChMassConcTemp.FirstOrDefault() != null & pO.MetrologicalChUoTemp.FirstOrDefault() != null && pO.MetrologicalChMassConcTemp.FirstOrDefault().Count > 0 &
                            pO.MetrologicalChUoTemp.FirstOrDefault().Count > 0)
                        {
                            if (pO.Cmid < 1)
                            {
                                pO.ConcLessThan1 = true;
                            }
                            if (pO.Cmid > 50)
                            {
                                pO.ConcMoreThan50 = true;
                            }
                            // Urel = a − b·Cmid for a range that contains Cmid. For example,
                            // hydrogen sulfide at 5 gives 30 − 1.5·5 = 22.5, and in its second
                            // range it is 15. Below 1 no range matches, and Urel stays NaN.
                            for (int a = 0; a < pO.MetrologicalChMassConcTemp.FirstOrDefault().Count; a++)
                            {
                                if (pO.Cmid >= pO.MetrologicalChMassConcTemp.FirstOrDefault()[a][0] & pO.Cmid <= pO.MetrologicalChMassConcTemp.FirstOrDefault()[a][1])
                                {
                                    pO.Urel = pO.MetrologicalChUoTemp.FirstOrDefault()[a][0] - (pO.MetrologicalChUoTemp.FirstOrDefault()[a][1] * pO.Cmid);
                                    if (a == 1 && IsRefSynonim2(reference, pO.Name1, Resources.Gost34723HydrogenSulfide))
                                    {
                                        pO.Urel = 15;
                                    }
                                }
                                else if (pO.ConcMoreThan50)
                                {
                                    if (IsRefSynonim2(reference, pO.Name1, Resources.Gost34723HydrogenSulfide))
                                    {
                                        pO.Urel = 15;
                                    } else
                                    {
                                        pO.Urel = 20;
                                    }
                                    if (pO.Cmid < pO.MetrologicalChMassConcTemp.FirstOrDefault()[a][1])
                                    {
                                        pO.Urel = 0;
                                        rangeErrors.Add(Resources.Gost34723ConcLessRange);
                                    }
                                }
                            }
                        }
                    }
                    // For mercaptan sulfur, c3 = Cmid·32.065/M, and (Urel·c3/100)² is summed.
                    // Example: Cmid 20, M 48 and Urel 26 give c3 ≈ 13.36 and a square of about
                    // 12.07. Components below 1 or without a molar mass add nothing.
                    if (pO.IsMercaptan)
                    {
                        if (pO.Cmid >= 1 && pO.MolarMassSulfar != 0)
                        {
                            double c3Res = pO.Cmid * 32.065 / pO.MolarMassSulfar;
                            resultMerc2 = resultMerc2 + c3Res;
                            double urelFor3 = pO.Urel * c3Res / 100;
                            double uCorel3 = urelFor3 * urelFor3;
                            sumUrelConcMrc2 = sumUrelConcMrc2 + uCorel3;
                        }
                    }
                    // The same is done for total sulfur over all components with Cmid ≥ 1 and a
                    // molar mass. Here Uabs = Urel·Cmid/100, for example 26·20/100 = 5.2.
                    if (pO.Cmid >= 1 && pO.MolarMassSulfar != 0)
                    {
                        double c3Res = pO.Cmid * 32.065 / pO.MolarMassSulfar;
                        resultTotal2 = resultTotal2 + c3Res;
                        pO.Uabs = pO.Urel * pO.Cmid / 100;
                        double urelFor3 = pO.Urel * c3Res / 100;
                        double uCorel3 = urelFor3 * urelFor3;
                        sumUrelConc2 = sumUrelConc2 + uCorel3;
                    }
                    // CmidMerc and CommonSulfar are set only from 1 upward; the All variants are
                    // set at any level.
                    if (pO.IsMercaptan)
                    {
                        if (pO.Cmid >= 1)
                        {
                            pO.CmidMerc = pO.Cmid * 32.065 / pO.MolarMassSulfar;
                        }
                        pO.CmidMercAll = pO.Cmid * 32.065 / pO.MolarMassSulfar;
                    }
                    if (pO.Cmid >= 1)
                    {
                        pO.CommonSulfar = pO.Cmid * 32.065 / pO.MolarMassSulfar;
                    }
                    pO.CommonSulfarAll = pO.Cmid * 32.065 / pO.MolarMassSulfar;
                    // The limit factor is 1 for 1 < Cmid ≤ 10 and 0.8 otherwise. It is NaN when
                    // Cmid was flagged below 1 or above 50. Example: Cmid 20 with Urel 26 gives
                    // Rlim 20.8.
                    double koeffRlem = 0.8;
                    if (pO.Cmid > 1 & pO.Cmid <= 10)
                    {
                        koeffRlem = 1;
                    }
                    if (pO.Cmid > 10 & pO.Cmid <= 50)
                    {
                        koeffRlem = 0.8;
                    }
                    if (pO.ConcLessThan1 || pO.ConcMoreThan50)
                    {
                        koeffRlem = Double.NaN;
                    }
                    pO.Rlim = koeffRlem * pO.Urel;
                    // With at least two runs, Rc = (Cmax − Cmin)/Cmid·100; for example, 21, 19 and
                    // 20 give 10.
                    if (pO.PeaksWrappers2.Count >= 2)
                    {
                        pO.Rc = (pO.Cmax - pO.Cmin) / pO.Cmid * 100;
                    }
                }
                // The root of the sum of squares gives the combined absolute uncertainty, and
                // dividing by the total gives percent; a zero or NaN sum becomes NaN. With the
                // single component of the example above, √12.07 ≈ 3.47, and 3.47·100/13.36 ≈ 26,
                // its own Urel.
                sumUrelConc2 = double.IsNaN(sumUrelConc2) | sumUrelConc2.IsZero() ? Double.NaN : Math.Sqrt(sumUrelConc2);
                double sUrel2 = sumUrelConc2 * 100 / resultTotal2;
                sumUrelConcMrc2 = double.IsNaN(sumUrelConcMrc2) | sumUrelConc2.IsZero() ? Double.NaN : Math.Sqrt(sumUrelConcMrc2);
                double sUrelM2 = sumUrelConcMrc2 * 100 / resultMerc2;
                // The combined figures are stored on the first object only.
                peaksObjects2.FirstOrDefault().sUrelM = sUrelM2;
                peaksObjects2.FirstOrDefault().sUrel = sUrel2;
                peaksObjects2.FirstOrDefault().CommonMercaptanSulfur123 = new DeltaValueRounded(sumUrelConcMrc2, sumUrelConc2, 0);
            }
            else
            {
                // The placeholders use the resource names themselves.
                List<string> names = new List<string>
                {
                    Resources.Gost34723HydrogenSulfide,
                    Resources.Gost34723CarbonylSulfide
                };
                peaksObjects2 = NoPeaksCreateCollection(peaksObjects2, names);
            }
            // After either branch, hydrogen sulfide and carbonyl sulfide are each added as a
            // placeholder when no object's name is a synonym of them.
            bool hs = true;
            bool cs = true;
            foreach (var pO in peaksObjects2)
            {
                if (IsRefSynonim2(reference, pO.Name1, Resources.Gost34723HydrogenSulfide))
                {
                    hs = false;
                }
                if (IsRefSynonim2(reference, pO.Name1, Resources.Gost34723CarbonylSulfide))
                {
                    cs = false;
                }
            }
            if (hs)
            {
                List<string> names = new List<string>
                {
                    Resources.Gost34723HydrogenSulfide
                };
                peaksObjects2 = NoPeaksCreateCollection(peaksObjects2, names);
            }
            if (cs)
            {
                List<string> names = new List<string>
                {
                    Resources.Gost34723CarbonylSulfide
                };
                peaksObjects2 = NoPeaksCreateCollection(peaksObjects2, names);
            }
            return peaksObjects2;
        }
        
        /// <summary>
        /// Appends one artificial, zero-filled object per name to the given list and returns that
        /// same list. Members not set here keep their type defaults.
        /// </summary>
        public static List<PeakObject_1> NoPeaksCreateCollection(List<PeakObject_1> peaksObjects1, List<string> peaksNames)
        {
            foreach (var name in peaksNames)
            {
                peaksObjects1.Add(new PeakObject_1
                {
                    artificial = true,
                    Name1 = name,
                    Name2 = "",
                    Cmid = 0,
                    Conc = 0,
                    Cmax = 0,
                    Cmin = 0,
                    CmidMerc = 0,
                    CommonSulfar =0,
                    IsMercaptan = false,
                    IsSulfur = false,
                    Uabs = 0,
                    Urel = 0,
                    Rc = 0,
                    Rlim = 0,
                    Kmid = 0,
                    MolarMassSulfar = 0,
                    PeaksWrappers2 = new List<PeakWrapper>(),
                    InHandBook = false,
                    MetrologicalChUoTemp = new List<List<List<double>>>(),
                    MetrologicalChMassConcTemp = new List<List<List<double>>>()
                });
            }
            return peaksObjects1;
        }

        /// <summary>
        /// Inverts the calibration. Linear mode gives k·A/V, for example 0.05·1000/2 = 25.
        /// Otherwise the result is 10^((lg A − koefs[0])/koefs[1])/V; koefs [1, 1], A = 1000 and V
        /// = 2 give 10²/2 = 50. A list with fewer than two entries throws inside the try, and the
        /// result stays NaN.
        /// </summary>
        private static double Concentration(double responce, double volume, double k, List<double> koefs, bool needLinearCalc)
        {
            double conc = Double.NaN;
            if (!needLinearCalc)
            {
                try
                {
                    conc = Math.Pow(10, ((Math.Log10(responce) - koefs[0])/koefs[1]))/volume;
                }
                catch (Exception)
                {
                }
            }
            else
            {
                conc = (k * responce / volume);
            }
            return conc;
        }
        
        #endregion

        #region Подсчет Rs

        /// <summary>
        /// Pairs each peak name with the next name in a channel-ordered list and averages their
        /// resolution over the runs holding both. Names are collected per detector, channels with
        /// the most distinct names come first, and the distinct names in that order form the list.
        /// Each pair gets the Samples of a channel holding its first name. Resolution is NaN when
        /// the detectors differ in any run, when the first name appears in fewer than two runs,
        /// when no run holds both, or for the last name.
        /// </summary>
        public static List<PeakObject_1> CreateWrappersAndFindResolution(List<PeakWrapper> allIndividualPeaks, List<Chromatogram.Model.Channel> channelsCol)
        {
            // Sorting by chromatogram number fixes the order of names within a channel and of runs
            // within each pair.
            allIndividualPeaks = allIndividualPeaks.OrderBy(n => n.ChromNumber).ToList();
            List<string> peaksNames = new List<string>();
            List<string> channelsNames = new List<string>();
            foreach (var akp in allIndividualPeaks)
            {
                channelsNames.Add(akp.Detector);
            }
            channelsNames = channelsNames.Distinct().ToList();
            var presenceOfPeaksInEachChannel = new List<ChannelsPeaks_1>();
            foreach (var chn in channelsNames)
            {
                presenceOfPeaksInEachChannel.Add(new ChannelsPeaks_1
                {
                    Channel = chn,
                    Peaks = new List<string>(),
                    SamplesData = new Samples()
                });
            }
            foreach (var chnl in presenceOfPeaksInEachChannel)
            {
                foreach (var peak in allIndividualPeaks)
                {
                    if (chnl.Channel == peak.Detector)
                    {
                        chnl.Peaks.Add(peak.Name);
                    }
                }
                chnl.Peaks = chnl.Peaks.Distinct().ToList();
            }
            // OrderByDescending is stable, so channels with equal counts keep their first-seen
            // order.
            presenceOfPeaksInEachChannel = presenceOfPeaksInEachChannel.OrderByDescending(p => p.Peaks.Count).ToList();
            foreach (var prSample in presenceOfPeaksInEachChannel)
            {
                foreach (var smple in channelsCol)
                {
                    if (prSample.Channel == smple.Name)
                    {
                        prSample.SamplesData = smple.Samples;
                    }
                }
            }
            foreach (var chanpeak in presenceOfPeaksInEachChannel)
            {
                foreach (var pnam in chanpeak.Peaks)
                {
                    peaksNames.Add(pnam);
                }
            }
            peaksNames = peaksNames.Distinct().ToList();
            var peaksObjects1 = new List<PeakObject_1>();
            for (int i = 0; i < peaksNames.Count; i++)
            {
                if (i < peaksNames.Count - 1)
                {
                    peaksObjects1.Add(new PeakObject_1
                    {
                        Name1 = peaksNames[i],
                        Name2 = peaksNames[i + 1],
                        PeaksWrappers = new List<List<PeakWrapper>>(),
                        SamplesData = new Samples()
                    });
                }
                else
                {
                    peaksObjects1.Add(new PeakObject_1
                    {
                        Name1 = peaksNames[i],
                        Name2 = "",
                        PeaksWrappers = new List<List<PeakWrapper>>(),
                        SamplesData = new Samples()
                    });
                }
            }
            foreach (var polw in peaksObjects1)
            {
                foreach (var pknw in allIndividualPeaks)
                {
                    if (polw.Name1 == pknw.Name)
                    {
                        // Creates one list per occurrence of the first name, starting with that
                        // peak.
                        polw.PeaksWrappers.Add(new List<PeakWrapper> { pknw });
                    }
                }
            }
            foreach (var odt in peaksObjects1)
            {
                foreach (var pknm in allIndividualPeaks)
                {
                    if (odt.Name2 == pknm.Name)
                    {
                        // The partner is added to the list from the same chromatogram. Only the
                        // first partner, at index 1, is used below.
                        foreach (var prs in odt.PeaksWrappers)
                        {
                            if (prs[0].ChromId == pknm.ChromId)
                            {
                                prs.Add(pknm);
                            }
                        }
                    }
                }
            }
            foreach (var pObj in peaksObjects1)
            {
                foreach (var chanpeak in presenceOfPeaksInEachChannel)
                {
                    foreach (var pn in chanpeak.Peaks)
                    {
                        if (pObj.Name1 == pn)
                        {
                            // A name found in several channels takes the Samples of the last one
                            // in the sorted order.
                            pObj.SamplesData = chanpeak.SamplesData;
                        }
                    }
                }
            }
            foreach (var po in peaksObjects1)
            {
                double resolution = 0;
                int pairedCount = 0;
                foreach (var k in po.PeaksWrappers)
                {
                    if (k.Count > 1)
                    {
                        pairedCount++;
                        PeakWrapper peakExA = k[0];
                        PeakWrapper peakExB = k[1];
                        // Missing detectors become empty text, so two peaks without a detector
                        // count as equal.
                        if (peakExA.Detector == null)
                        {
                            peakExA.Detector = "";
                        }
                        if (peakExB.Detector == null)
                        {
                            peakExB.Detector = "";
                        }
                        if (peakExA.Detector == peakExB.Detector)
                        {
                            double rs = FindResolution(peakExA, peakExB, po.SamplesData);
                            resolution = resolution + rs;
                        }
                        else
                        {
                            // Once NaN, the sum stays NaN for this pair.
                            resolution = double.NaN;
                        }
                    }
                }
                // Divides by the chromatogram lists that have a partner peak.
                po.Resolution = resolution / pairedCount;
                if (po.PeaksWrappers.Count < 2 | po.Name2 == "")
                {
                    po.Resolution = double.NaN;
                }
            }
            return peaksObjects1;
        }

        /// <summary>
        /// Returns coef·(tB − tA)/(wB + wA): the apex time difference over the sum of widths, each
        /// taken at a fraction of the peak's height above its own baseline. By default the
        /// coefficient is 1.177 and the widths are measured at half height. Example: apexes at 2.0
        /// and 2.3 with half-height widths 0.1 and 0.15 give 1.177·0.3/0.25 ≈ 1.41.
        /// </summary>
        private static double FindResolution(PeakWrapper peakExA, PeakWrapper peakExB, Samples _samples)
        {
            PeakPoints PointsB = peakExB.Points;
            PeakPoints PointsA = peakExA.Points;
            int beginB, endB;
            Line lineB = GetLine(peakExB, out beginB, out endB, _samples);
            int beginA, endA;
            Line lineA = GetLine(peakExA, out beginA, out endA, _samples);
            double rsCoef = 1.177;
            double part = 0.5;
            // Applies when A ends where B begins, within 1e-9. If the smaller boundary height
            // exceeds half of the smaller peak height, widths move to 0.607 of height with
            // coefficient 1.0. If it also exceeds 0.607 of the smaller height, they move to 0.882
            // with coefficient 0.5.
            if (Math.Abs(PointsA.End.Time - PointsB.Begin.Time) < 1e-9)
            {
                // Both boundary heights are read from peak A's samples, at A's end index and at
                // B's begin index.
                var mpcom = peakExA.Extras.GetExtraValue(Id + Samples, _samples);
                double timeB = Math.Abs(mpcom.Data[endA] - lineA.X2Y(endA));
                double timeA = Math.Abs(mpcom.Data[beginB] - lineB.X2Y(beginB));
                // The smaller of the two boundary signal heights above each peak's baseline is
                // compared against fractions of peak heights.
                double intervalTime = Math.Min(timeB, timeA);
                if (intervalTime > 0)
                {
                    double HB = peakExA.Height;
                    double MEB = 0.5 * HB;
                    double HA = peakExB.Height;
                    double MEA = 0.5 * HA;
                    if (Math.Min(MEB, MEA) < intervalTime)
                    {
                        double HBn = 0.607 * HB;
                        double HAn = 0.607 * HA;
                        if (Math.Min(HBn, HAn) < intervalTime)
                        {
                            rsCoef = 0.5;
                            part = 0.882;
                        }
                        else
                        {
                            rsCoef = 1.0;
                            part = 0.607;
                        }
                    }
                }
            }
            double WB = GetPartHeightWidth(peakExB, lineB, beginB, endB, part, _samples);
            double WA = GetPartHeightWidth(peakExA, lineA, beginA, endA, part, _samples);
            return rsCoef * (PointsB.Top.Time - PointsA.Top.Time) / (WB + WA);
        }

        /// <summary>
        /// Scans from beginIndex towards endIndex for the first sample whose height above the
        /// baseline reaches part·Height, then for the first later sample below that level. It
        /// returns the time between the first qualifying sample and the sample before the drop.
        /// Example: threshold 50 and heights 10, 40, 60, 90, 70, 45 from index 0 give indices 2 and
        /// 4. If the signal never drops, the end index is used; if it never reaches the level, the
        /// whole span is returned.
        /// </summary>
        private static double GetPartHeightWidth(PeakWrapper peakEx, Line line, int beginIndex, int endIndex, double part, Samples _samples)
        {
            var peakWrapper = peakEx;
            var samples = peakWrapper.Extras.GetExtraValue(Id + Samples, _samples);
            double PartHeight = peakWrapper.Height * part;
            int i0 = beginIndex, i1 = endIndex;
            for (int i = beginIndex; i < endIndex; ++i)
            {
                double y = Math.Abs(samples.Data[i] - line.X2Y(i));
                if (i0 == beginIndex)
                {
                    if (y >= PartHeight)
                    {
                        i0 = i;
                    }
                }
                else if (y < PartHeight)
                {
                    i1 = i - 1;
                    break;
                }
            }
            return samples.IndexToTime(i1) - samples.IndexToTime(i0);
        }

        /// <summary>
        /// Converts the peak's begin and end times to sample indices, raising begin to at least 0
        /// and lowering end to at most the last index. It returns the straight baseline between the
        /// begin and end responses, addressed by index.
        /// </summary>
        private static Line GetLine(PeakWrapper peakEx, out int beginIndex, out int endIndex, Samples _samples)
        {
            var samples = peakEx.Extras.GetExtraValue(Id + Samples, _samples);
            beginIndex = samples.TimeToIndex(peakEx.Points.Begin.Time);
            endIndex = samples.TimeToIndex(peakEx.Points.End.Time);
            if (beginIndex < 0)
            {
                beginIndex = 0;
            }
            if (endIndex >= samples.Data.Count)
            {
                endIndex = samples.Data.Count - 1;
            }
            return new Line(beginIndex, peakEx.Points.Begin.Response, endIndex, peakEx.Points.End.Response);
        }

        #endregion

        #region Вывод отчетов
        /// <summary>
        /// Builds report rows grouped by component name, one row per used peak, with concentration,
        /// area, absolute and relative uncertainty, normative value, volume and verdict. The
        /// verdict is unacceptable when the relative uncertainty exceeds the normative one after
        /// both pass through DeltaValueRounded with 2. It becomes non-normalized when no
        /// nominal-table row has low &lt; C ≤ high. With notRound, round becomes "R" and the raw
        /// values are shown.
        /// </summary>
        public static List<ReportPeaksWrapper_1> GetReportWrappers1(Reference.ReferencePackage reference, List<PeakWrapper> usedPeaksFull, List<string> usedPeaksFullString, string round, bool notRound)
        {
            if (notRound)
            {
                round = "R";
            }
            List<ReportPeaksWrapper_1> resultList = new List<ReportPeaksWrapper_1>();
            foreach (string us in usedPeaksFullString)
            {
                List<ReportPeaksWrapperInside_1> reportpeakInside1 = new List<ReportPeaksWrapperInside_1>();
                resultList.Add(new ReportPeaksWrapper_1 { Name = us, Values = reportpeakInside1 });
            }
            foreach (var aaa in resultList)
            {
                foreach (PeakWrapper uPf in usedPeaksFull)
                {
                    if (aaa.Name == uPf.Name)
                    {
                        PolynomialCalibrationFunction yry = uPf.Function as PolynomialCalibrationFunction;
                        if (yry != null)
                        {
                            // NeedShow requires a polynomial function whose coefficients are
                            // neither all zero nor all NaN; Double.Equals treats NaN as equal to
                            // NaN.
                            if (!yry.K.All(v => v.Equals(0)))
                            {
                                if (!yry.K.All(v => v.Equals(Double.NaN)))
                                {
                                    aaa.NeedShow = true;
                                }
                            }
                        }
                        aaa.InHandBook = uPf.Extras.GetExtraValue(Gost34723InHandbook, true);
                        double conc = uPf.ConcStandard.Value;
                        double anss = uPf.Extras.GetExtraValue(Id + UncertaintyRelFull, Double.NaN);
                        double uotn = new DeltaValueRounded(anss, anss, 2).Delta;
                        double unanss = uPf.Extras.GetExtraValue(Id + UncertaintyNorm, double.NaN);
                        double unrm = new DeltaValueRounded(unanss, unanss, 2).Delta;
                        string uunacss = uotn > unrm ? Resources.CommonUnacceptable : Resources.CommonAcceptable;
                        string det = uPf.Detector != null ? uPf.Detector : "";
                        bool notInRanges = false;
                        bool isLinears = false;
                        // For detectors other than the flame-photometric ones, a concentration
                        // outside 40–60 sets notInRangeForLinears.
                        if (!(det.ToLower().Contains(Resources.Gost34723DetectorPFD.ToLower()) | det.ToLower().Contains(Resources.Gost34723DetectorPPFD.ToLower())))
                        {
                            isLinears = true;
                            if (conc < 40 | conc > 60)
                            {
                                notInRanges = true;
                            }
                        }
                        bool inHandBookTable = false;
                        // Matched by the peak's name or group, lowercased. Example: carbonyl
                        // sulfide at 2.5 lies in (1.25, 2.5] and is normalized.
                        var concTableMetr = ReqMetrChMassConcNominalConst.FirstOrDefault(r => IsRefSynonim2(reference, uPf.Name.ToLower(), r.Key.ToLower()) || IsRefSynonim2(reference, uPf.Group.ToLower(), r.Key.ToLower()));
                        if (concTableMetr.Value != null)
                        {
                            foreach (var m in concTableMetr.Value)
                            {
                                if (conc > m[0] & conc <= m[1])
                                {
                                    inHandBookTable = true;
                                }
                            }
                        }
                        if (!inHandBookTable)
                        {
                            uunacss = Resources.Gost34723NonNormalized;
                        }
                        // A format such as "F3" becomes "G3" for the volume, while the area keeps
                        // the original format.
                        var tr = round;
                        if (round != "R")
                        {
                            char[] sa = tr.ToCharArray();
                            sa[0] = 'G';
                            tr = new string(sa);
                        }
                        else
                        {
                            uotn = anss;
                            unrm = unanss;
                        }

                        // First throws when the volume key is missing.
                        var vol = uPf.Extras.First(e => e.Key == Gost34723Vol).Value != null
                            ? ((double) uPf.Extras.First(e => e.Key == Gost34723Vol).Value).ToString(tr)
                            : " ";
                        var resp = !double.IsNaN(uPf.Area) | Common.IsNotNull(uPf.Area) | !uPf.Area.IsZero()
                            ? uPf.Area.ToString(round)
                            : " ";
                        // The absolute uncertainty was stored as text and is parsed back here,
                        // giving NaN when parsing fails.
                        double uAbs = uPf.Extras.First(e => e.Key == Id + UncertaintyAbs).Value != null
                            ? MyConvert(
                                uPf.Extras.First(e => e.Key == Id + UncertaintyAbs).Value)
                            : Double.NaN;

                        var op = new ReportPeaksWrapperInside_1
                        {
                            Name = aaa.Name,
                            isLinear = isLinears,
                            notInRangeForLinears = notInRanges,
                            Conc = Double.IsNaN(conc) ? " " : conc.ToString(CultureInfo.InvariantCulture),
                            Area = resp,
                            Uabs = Double.IsNaN(uAbs) ? " " : uAbs.ToString(CultureInfo.InvariantCulture),
                            Uotn = Double.IsNaN(uotn) ? " " : uotn.ToString(CultureInfo.InvariantCulture),
                            Unorm = Double.IsNaN(unrm) ? " " : unrm.ToString(CultureInfo.InvariantCulture),
                            Vol = vol,
                            Acceptability = uunacss
                        };
                        aaa.Values.Add(op);
                    }

                }
            }
            foreach (var dt in resultList)
            {
                // Rows are ordered by their concentration text, not numerically.
                dt.Values = dt.Values.OrderBy(c => c.Conc).ToList();
            }
            return resultList;
        }

        /// <summary>
        /// Returns a − b·C from the uncertainty table for the range containing C, where C is conc
        /// or, when conc is NaN, the value's own Conc. A later matching range overrides an earlier
        /// one, and no match gives NaN. A negative result for hydrogen sulfide returns 15 at once.
        /// InHandBook is set when both tables have rows. Example: methylmercaptan at 40 gives 30 −
        /// 0.2·40 = 22.
        /// </summary>
        private static double FindUo(PeakWrapper2Values_1 peakWrapper2Values, Reference.ReferencePackage reference, double conc)
        {
            double up = Double.NaN;
            if (peakWrapper2Values.MetrologicalChMassConcTemp != null & peakWrapper2Values.MetrologicalChUoTemp != null)
            {
                // Despite their names, the first local holds the concentration ranges and the
                // second the uncertainty coefficients.
                var metrologicalChUoTemp = peakWrapper2Values.MetrologicalChMassConcTemp.FirstOrDefault();
                var metrologicalChUoTemp1 = peakWrapper2Values.MetrologicalChUoTemp.FirstOrDefault();
                if (metrologicalChUoTemp1 != null && metrologicalChUoTemp != null && metrologicalChUoTemp.Count > 0 & metrologicalChUoTemp1.Count > 0)
                {
                    peakWrapper2Values.InHandBook = true;
                    for (int k = 0; k < metrologicalChUoTemp.Count; k++)
                    {
                        double conc4 = double.IsNaN(conc) ? peakWrapper2Values.Conc : conc;
                        if (conc4 >= metrologicalChUoTemp[k][0] & conc4 <= metrologicalChUoTemp[k][1])
                        {
                            up = metrologicalChUoTemp1[k][0] - metrologicalChUoTemp1[k][1] * conc4;
                            if (up < 0 && IsRefSynonim2(reference, peakWrapper2Values.Name, Resources.Gost34723HydrogenSulfide))
                            {
                                up = 15;
                                return up;
                            }
                        }
                    }
                }
            }
            return up;
        }

        /// <summary>
        /// Groups used peaks by name into per-run values, then compares each run with the runs of
        /// the same component at the same concentration. ValuePairRkj is 100·(max − min)/mean of
        /// the per-run C·V/A ratios for linear detectors, or of the raw areas otherwise;
        /// ValuePairRkjNorm is a factor times the table uncertainty. Each name's concentration
        /// range, clipped to 1–50, is appended to gradPeaks. Concentrations with fewer than three
        /// runs are listed for tabulated components, and values are returned sorted by
        /// concentration.
        /// </summary>
        public static List<PeakWrapper2_1> CalcRelativeDiscrepancy(List<PeakWrapper> usedPeaksFull, string currentCalcString, CombineData data, Reference.ReferencePackage reference, ref List<PeakGradRelation_1> gradPeaks)
        {
            List<PeakWrapper2_1> res = new List<PeakWrapper2_1>();
            List<double> tempList = new List<double>();
            List<string> usedPeaksFullString = new List<string>();
            foreach (var uPf in usedPeaksFull)
            {
                double conc1 = (!double.IsNaN(uPf.ConcStandard.Value) | Common.IsNotNull(uPf.ConcStandard.Value)) & !uPf.ConcStandard.Value.IsZero() ? uPf.ConcStandard.Value : uPf.Conc.Value;
                usedPeaksFullString.Add(uPf.Name);
                tempList.Add(conc1);
            }
            usedPeaksFullString = usedPeaksFullString.Distinct().ToList();
            foreach (var p1 in usedPeaksFullString)
            {
                res.Add(new PeakWrapper2_1
                {
                    Name = p1,
                    Values = new List<PeakWrapper2Values_1>(),
                    ConcLessList = new List<string>()
                });
            }
            foreach (var name in res)
            {
                foreach (var peakWrapper in usedPeaksFull)
                {
                    if (name.Name == peakWrapper.Name)
                    {
                        PolynomialCalibrationFunction yry = peakWrapper.Function as PolynomialCalibrationFunction;
                        if (yry != null)
                        {
                            if (!yry.K.All(v => v.Equals(0)))
                            {
                                if (!yry.K.All(v => v.Equals(Double.NaN)))
                                {
                                    name.NeedShow = true;
                                }
                            }
                        }
                        // One value per peak, keyed by chromatogram id. InHandBook is read from
                        // the key that CalculationUncertainties writes, with default false.
                        name.Values.Add(new PeakWrapper2Values_1
                        {
                            Name = peakWrapper.Name,
                            IsLinearDetector = false,
                            Conc = 0,
                            Chrom = peakWrapper.ChromId,
                            ChromDate = peakWrapper.ChromDate,
                            ChromNum = peakWrapper.ChromNumber.ToString(),
                            K = new List<double>(),
                            Height = 0,
                            Resp = 0,
                            Vol = 0,
                            ValuePairRkjNorm = 0,
                            InHandBook = peakWrapper.Extras.GetExtraValue(Id + InHandBook, false),
                            MetrologicalChMassConcTemp = new List<List<List<double>>>(),
                            MetrologicalChUoTemp = new List<List<List<double>>>()
                        });
                    }
                }
                    
            }
            foreach (var name in res)
            {
                foreach (var uPf in usedPeaksFull)
                {
                    if (name.Name == uPf.Name)
                    {
                        double conc = (!double.IsNaN(uPf.ConcStandard.Value) | Common.IsNotNull(uPf.ConcStandard.Value)) & !uPf.ConcStandard.Value.IsZero() ? uPf.ConcStandard.Value : uPf.ConcStandard.Value;
                        foreach (var peakWrapper2Value in name.Values)
                        {
                            if (peakWrapper2Value.Chrom == uPf.ChromId)
                            {
                                // Table lookup by name or by the peak's group. When the range
                                // table does not match, both lists stay empty.
                                var e = MetrologicalChMassConcConst.FirstOrDefault(r => IsRefSynonim2(reference, peakWrapper2Value.Name, r.Key) || IsRefSynonim2(reference, uPf.Group, r.Key));
                                if (e.Key != null & e.Value != null)
                                {
                                    peakWrapper2Value.MetrologicalChMassConcTemp.Add(e.Value);
                                }
                                var e2 = MetrologicalChUoConst.FirstOrDefault(r => IsRefSynonim2(reference, peakWrapper2Value.Name, r.Key) || IsRefSynonim2(reference, uPf.Group, r.Key));
                                if (e.Key != null & e.Value != null)
                                {
                                    peakWrapper2Value.MetrologicalChUoTemp.Add(e2.Value);
                                }
                                string det = uPf.Detector != null ? uPf.Detector : "";
                                // Detectors other than the flame-photometric ones count as linear.
                                if (!(det.ToLower().Contains(Resources.Gost34723DetectorPFD.ToLower()) | det.ToLower().Contains(Resources.Gost34723DetectorPPFD.ToLower())))
                                {
                                    peakWrapper2Value.IsLinearDetector = true;
                                }
                                peakWrapper2Value.Conc = conc;
                                peakWrapper2Value.K = GetCalibrationCoeffs(uPf.Function);
                                peakWrapper2Value.Height = uPf.Height;
                                peakWrapper2Value.Resp = uPf.Area;
                                // First throws when the volume key is missing, and a value that
                                // cannot be converted becomes NaN.
                                peakWrapper2Value.Vol = MyConvert(uPf.Extras.First(e1 => e1.Key == Gost34723Vol).Value);
                                peakWrapper2Value.RespCol = new List<double>();
                                peakWrapper2Value.ConcCol = new List<double>();
                                peakWrapper2Value.VolCol = new List<double>();
                                peakWrapper2Value.ConcCount = 0;
                            }
                        }
                    }
                }
            }
            foreach (var peakWrapper2 in res)
            {
                foreach (var peakWrapper2Value in peakWrapper2.Values)
                {
                    foreach (var ressVal in res)
                    {
                        foreach (var ressVal2 in ressVal.Values)
                        {
                            // Every value with the same name and an equal concentration, itself
                            // included, feeds the replicate lists, so ConcCount is at least 1. For
                            // example, three runs at 10 give each of them ConcCount 3.
                            if (ressVal2.Name == peakWrapper2Value.Name & ressVal2.Conc.IsEqual(peakWrapper2Value.Conc))
                            {
                                peakWrapper2Value.ConcCol.Add(ressVal2.Conc);
                                peakWrapper2Value.VolCol.Add(ressVal2.Vol);
                                peakWrapper2Value.RespCol.Add(ressVal2.Resp);
                                peakWrapper2Value.ConcCount++;
                            }
                        }
                    }
                }
            }
            foreach (var peakWrapper2 in res)
            {
                List<double> concs = new List<double>();
                foreach (var peakWrapper2Value in peakWrapper2.Values)
                {
                    concs.Add(peakWrapper2Value.Conc);
                }
                concs = concs.Distinct().ToList();
                // Example: concentrations 0.5, 5 and 80 give the range 1 to 50.
                double concMaxForGrad = concs.Max();
                if (concMaxForGrad > 50)
                {
                    concMaxForGrad = 50;
                }
                double concMinForGrad = concs.Min();
                if (concMinForGrad < 1)
                {
                    concMinForGrad = 1;
                }
                gradPeaks.Add(new PeakGradRelation_1
                {
                    Name = peakWrapper2.Name,
                    Cmin = concMinForGrad,
                    Cmax = concMaxForGrad
                });
                foreach (PeakWrapper2Values_1 peakWrapper2Value in peakWrapper2.Values)
                {
                    double relay = 0.8;
                    // Table uncertainty at the value's own concentration.
                    double minUn = FindUo(peakWrapper2Value, reference, double.NaN);
                    peakWrapper2.InHandBook = peakWrapper2Value.InHandBook;
                    double resMax1 = double.NaN;
                    double resMin1 = double.NaN;
                    double resAvg1 = double.NaN;
                    if (peakWrapper2Value.IsLinearDetector)
                    {
                        List<double> rs = new List<double>();
                        // Pairs with a zero or NaN concentration or area are skipped. Example:
                        // ratios 0.050, 0.052 and 0.048 give 100·0.004/0.05 = 8.
                        for (int j = 0; j < peakWrapper2Value.ConcCount; j++)
                        {
                            if (!peakWrapper2Value.ConcCol[j].IsZeroOrNan() & !peakWrapper2Value.RespCol[j].IsZeroOrNan())
                            {
                                double currentK = peakWrapper2Value.ConcCol[j] * peakWrapper2Value.VolCol[j] / peakWrapper2Value.RespCol[j];
                                rs.Add(currentK);
                            }
                        }
                        if (rs.Count > 0)
                        {
                            resMax1 = rs.Max();
                            resMin1 = rs.Min();
                            resAvg1 = rs.Sum() / rs.Count;
                        }
                        peakWrapper2Value.ValuePairRkjNorm = relay*minUn;
                    }
                    else
                    {
                        // Only concentrations strictly inside the clipped range get an
                        // interpolated factor.
                        if (peakWrapper2Value.Conc > concMinForGrad & peakWrapper2Value.Conc < concMaxForGrad)
                        {
                            FindUo(peakWrapper2Value, reference, concMinForGrad);
                            FindUo(peakWrapper2Value, reference, concMaxForGrad);
                            // The limit factor runs linearly from 0.8 at Cmin down to 0.65 at
                            // Cmax. Example: with range 1–50 and C=25.5, 0.8 - (24.5/49)*0.15 =
                            // 0.725.
                            relay = 0.8 - (((peakWrapper2Value.Conc - concMinForGrad)/(concMaxForGrad - concMinForGrad))*(0.8 - 0.65));
                        }
                        else
                        {
                            // At the range ends the factor is 0.65 or 0.8, and outside 1–50 it is
                            // NaN; in any other case it stays 0.8.
                            if (peakWrapper2Value.Conc == concMaxForGrad)
                            {
                                relay = 0.65;
                            }
                            if (peakWrapper2Value.Conc == concMinForGrad)
                            {
                                relay = 0.8;
                            }
                            if (peakWrapper2Value.Conc > 50 | peakWrapper2Value.Conc < 1)
                            {
                                relay = double.NaN;
                            }
                        }
                        // Non-linear detectors compare the raw areas of the replicates.
                        resMax1 = peakWrapper2Value.RespCol.Max();
                        resMin1 = peakWrapper2Value.RespCol.Min();
                        resAvg1 = peakWrapper2Value.RespCol.Sum()/peakWrapper2Value.RespCol.Count;
                    }
                    peakWrapper2Value.ValuePairRkjNorm = relay*minUn;
                    peakWrapper2Value.ValuePairRkj = (1e2*(resMax1 - resMin1))/resAvg1;
                    // This lookup uses the name only, not the group.
                    var concTableMetr = MetrologicalChMassConcConst.FirstOrDefault(r => IsRefSynonim2(reference, peakWrapper2Value.Name.ToLower(), r.Key.ToLower()));
                    if (concTableMetr.Key != null & concTableMetr.Value != null)
                    {
                        // A nonzero concentration with fewer than three runs is listed as text.
                        if (peakWrapper2Value.ConcCount < 3 && peakWrapper2Value.Conc != 0)
                        {
                            peakWrapper2.ConcLessList.Add(peakWrapper2Value.Conc.ToString(CultureInfo.InvariantCulture));
                        }
                    }
                }
            }
            foreach (var peakWrapper2 in res)
            {
                if (peakWrapper2.ConcLessList.Count > 0)
                {
                    peakWrapper2.ConcLessList = peakWrapper2.ConcLessList.Distinct().ToList();
                }
            }
            foreach (var ress in res)
            {
                ress.Values = ress.Values.OrderBy(c => c.Conc).ToList();
            }
            return res;
        }
        #endregion
        #endregion

        #region Расчет неопределенности
        /// <summary>
        /// Stores per-peak uncertainty data derived from the standard's concentration C and delta.
        /// These are the relative uncertainty delta/C·100, as two-decimal text and as a double; the
        /// absolute one as three-decimal text; the handbook flag; and the normative value from the
        /// last nominal-table row containing C. Example: hydrogen sulfide at 10 with delta 0.3
        /// gives 3, and the row 1.40000001–14 gives the norm 4. It must run after
        /// GetAdditionalExtrasExpressions, which resets two of these keys.
        /// </summary>
        public static void CalculationUncertainties(List<PeakWrapper> usedPeaksFull, string round, CombineData data, Reference.ReferencePackage reference)
        {
            foreach (PeakWrapper uPf in usedPeaksFull)
            {
                uPf.Extras.AddOrSet(new Extra { Key = Id + InHandBook, Group = "IH", Value = false});
                // A zero concentration becomes NaN, so the relative uncertainty comes out NaN
                // rather than infinite.
                double conc1 = (!double.IsNaN(uPf.ConcStandard.Value) | Common.IsNotNull(uPf.ConcStandard.Value)) & !uPf.ConcStandard.Value.IsZero() ? uPf.ConcStandard.Value : double.NaN;
                if (conc1.IsZero())
                {
                    conc1 = Double.NaN;
                }
                double delta5 = !double.IsNaN(uPf.ConcStandard.Delta) | Common.IsNotNull(uPf.ConcStandard.Delta) | !uPf.ConcStandard.Delta.IsZero() ? uPf.ConcStandard.Delta : 0;
                double uo = (delta5 / conc1) * 100;
                uPf.Extras.AddOrSet(new Extra{Key = Id + UncertaintyRel, Group = "UO", Value = uo.ToString("F2")});
                uPf.Extras.AddOrSet(new Extra { Key = Id + UncertaintyRelFull, Group = "UO", Value = uo });
                uPf.Extras.AddOrSet(new Extra { Key = Id + UncertaintyAbs, Group = "UA", Value = delta5.ToString("F3")});
                double un = Double.NaN;
                List<List<double>> metrchH = new List<List<double>>();
                var e = ReqMetrChMassConcNominalConst.FirstOrDefault(r => IsRefSynonim2(reference, uPf.Name.ToLower(), r.Key.ToLower()) || IsRefSynonim2(reference, uPf.Group.ToLower(), r.Key.ToLower()));
                // An unmatched lookup yields a pair with a null key and value. That skips this
                // block and leaves UncertaintyNorm as it was.
                if (e.Key != null | e.Value != null)
                {
                    metrchH = e.Value;
                    if (metrchH.Count > 0)
                    {
                        uPf.Extras.AddOrSet(new Extra { Key = Id + InHandBook, Group = "IH", Value = true });

                        foreach (var m in metrchH)
                        {
                            // Both ends are inclusive, and a later row overrides an earlier one. A
                            // NaN concentration matches no row and leaves un at NaN.
                            if (conc1 >= m[0] & conc1 <= m[1])
                            {
                                un = m[2];
                            }
                        }
                        uPf.Extras.AddOrSet(new Extra { Key = Id + UncertaintyNorm, Group = "UN", Value = un });
                    }
                }
            }
        }
        #endregion

        #region Расчет коэффициентов
        /// <summary>
        /// Attaches sample volumes, collects the distinct used names into usedPeaksFullString, and
        /// fills each wrapper's Koeffs and Equation. Linear mode stores one value, the mean of
        /// C·V/A. Otherwise areas are averaged per distinct C·V, and PointD.CalcLinear on lg(C·V)
        /// and lg of those means supplies B and K, stored in that order. Equations use
        /// settingsGost.Round with F and G turned into E, and GetAdditionalExtrasExpressions runs
        /// last.
        /// </summary>
        public static void CalcRegressionCoefficients(GostP53367Settings_1 settingsGost, List<GradKoeffsWrapper_1> gradKoeffsWrapper, List<Chromatogram.Model.Chromatogram> allChroms, List<PeakWrapper> usedPeaksFull, List<PeakWrapper> usedPeaks, ref List<string> usedPeaksFullString, bool needLinearCalc)
        {
            foreach (var currentPeak in usedPeaksFull)
            {
                foreach (var chromatogram in allChroms)
                {
                    // Both the number and the date must match.
                    if (chromatogram.Number == currentPeak.ChromNumber & chromatogram.AnalyseDate == currentPeak.ChromDate)
                    {
                        // Stored as round-trip text under Id + "Vol", a key distinct from both
                        // Gost34723Vol and Id + Volume.
                        currentPeak.Extras.AddOrSet(new Extra { Key = Id + "Vol", Group = "V", Value = chromatogram.Sample.Volume.Value.ToString("R") });
                    }
                }
            }
            // usedPeaksFullString is replaced by a new deduplicated list.
            usedPeaksFullString.AddRange(usedPeaksFull.Select(uPn => uPn.Name));
            usedPeaksFullString = usedPeaksFullString.Distinct().ToList();
            if (needLinearCalc)
            {
                foreach (var koeffsW in gradKoeffsWrapper)
                {
                    double k = Double.NaN;
                    List<double> concRespList = new List<double>();
                    for (int i = 0; i < koeffsW.Values.Count; i++)
                    {
                        // Runs with a zero or NaN concentration or area are skipped. Example: C
                        // 10, V 2 and A 400 give 0.05.
                        if (!koeffsW.Values[i].Conc.IsZeroOrNan() & !koeffsW.Values[i].Resp.IsZeroOrNan())
                        {
                            double currentK = koeffsW.Values[i].Conc * koeffsW.Values[i].Vol / koeffsW.Values[i].Resp;
                            concRespList.Add(currentK);
                        }
                    }
                    // With no usable runs Max throws and the catch keeps k at NaN, so the equation
                    // shows "-".
                    try
                    {
                        double resMax = concRespList.Max();
                        double resMin = concRespList.Min();
                        double resAvg = concRespList.Sum() / concRespList.Count;
                        k = resAvg;
                    }
                    catch (Exception)
                    {
                    }
                    koeffsW.Koeffs.Add(k);
                }
            }
            else
            {
                foreach (var koeffsW in gradKoeffsWrapper)
                {
                    List<double> conc = new List<double>();
                    List<double> resp = new List<double>();
                    List<double> concMid = new List<double>();
                    List<double> concVol = new List<double>();
                    List<double> concConc = new List<double>();
                    List<double> concResp = new List<double>();
                    foreach (var koeffsWValue in koeffsW.Values)
                    {
                        // Runs with a zero concentration, area or volume are left out of the fit.
                        if (!(koeffsWValue.Conc == 0 | koeffsWValue.Resp == 0 | koeffsWValue.Vol == 0))
                        {
                            concVol.Add(koeffsWValue.Conc * koeffsWValue.Vol);
                            concResp.Add(koeffsWValue.Resp);
                        }
                    }
                    // Equal C·V products merge into one point at their mean area. For example,
                    // areas 990 and 1010 at C·V = 10 give the point (1, lg 1000 = 3).
                    foreach (double t in concVol.ToList().Distinct().ToList())
                    {
                        List<double> temp = new List<double>();
                        for (int j = 0; j < concVol.Count; j++)
                        {
                            if (t == concVol[j])
                            {
                                temp.Add(concResp[j]);
                            }
                        }
                        concConc.Add(t);
                        double y2 = temp.Sum() / temp.Count;
                        concMid.Add(y2);
                        conc.Add(Math.Log10(t));
                        resp.Add(Math.Log10(y2));
                    }
                    var kVector = PointD.CalcLinear(conc, resp);
                    conc.Clear(); resp.Clear(); concVol.Clear(); concResp.Clear(); concConc.Clear(); concMid.Clear();
                    koeffsW.Koeffs.Add(kVector.B);
                    koeffsW.Koeffs.Add(kVector.K);
                }
            }
            foreach (var t in gradKoeffsWrapper)
            {
                string roundWithoutG = settingsGost.Round;
                // For example, "F3" becomes "E3", so the coefficients print in exponential form.
                roundWithoutG = roundWithoutG.Replace("F", "E");
                roundWithoutG = roundWithoutG.Replace("G", "E");
                string lin;
                string q;
                if (needLinearCalc)
                {
                    string y = "";
                    if (t.Koeffs[0] >= 0)
                    {
                        y = (t.Koeffs[0]).ToString(roundWithoutG);
                    }
                    else
                    {
                        y = " - " + t.Koeffs[0].ToString(roundWithoutG);
                    }
                    // Produces the linear form "C = k ∙ A/q".
                    lin = Double.IsNaN(t.Koeffs[0]) ? "-" : "C = " + y + " ∙ A/q";
                    t.Equation.Add(lin);
                }
                else
                {
                    string y2 = t.Koeffs[0] >= 0 ? "+" + t.Koeffs[0].ToString(roundWithoutG) : t.Koeffs[0].ToString(roundWithoutG);
                    string y1 = t.Koeffs[1] >= 0 ? t.Koeffs[1].ToString(roundWithoutG) : " - " + t.Koeffs[1].ToString(roundWithoutG);
                    // The first line shows 10 to the power of the first coefficient as the factor,
                    // and the second line shows the logarithmic form. Either coefficient being NaN
                    // gives "-".
                    double y = Math.Pow(10, t.Koeffs[0]);
                    string k = y.ToString(roundWithoutG);
                    lin = Double.IsNaN(t.Koeffs[0]) | Double.IsNaN(t.Koeffs[1]) ? "-" : "A =" + k + " ∙ (C∙q)^" + y1;
                    q = Double.IsNaN(t.Koeffs[0]) | Double.IsNaN(t.Koeffs[1]) ? "-" : "Lg(A) =" + y1 + "∙Lg(C∙q)" + y2;
                    t.Equation.Add(lin);
                    t.Equation.Add(q);
                }
            }
            GetAdditionalExtrasExpressions(usedPeaksFull, allChroms);
        }

        #endregion

        #region Вспомагательная часть
        private static double MyConvert(object str)
        {
            double temp = Double.NaN;
            try
            {
                temp = Convert.ToDouble(str);
            }
            catch (Exception)
            {
            }
            return temp;
        }

        #endregion
        /// <summary>
        /// Проверка имен на эквивалентность
        /// </summary>
        public static bool IsRefSynonim2(Reference.ReferencePackage reference, string name1, string name2)
        {
            // Without a component list the method returns false, even for identical names.
            if (reference.Components == null)
            {
                return false;
            }

                // A formula-like name written with the letters in this pattern is rewritten with
                // Latin C, H and O, so it can equal a Latin spelling.
                if (Regex.IsMatch(name1, @"[СНО][НО0-9]+"))
                {
                    name1 = name1.Replace("С", "C").Replace("Н", "H").Replace("О", "O");
                }

                if (Regex.IsMatch(name2, @"[СНО][НО0-9]+"))
                {
                    name2 = name2.Replace("С", "C").Replace("Н", "H").Replace("О", "O");
                }

                // Names that are equal, ignoring case, match without a lookup.
                if (string.Equals(name1, name2, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }

                // Otherwise the first reference component listing name1 decides, and name2 must be
                // one of its names.
                var component = reference.Components.FirstOrDefault(c => c.Names.Any(n =>
                    string.Equals(n, name1, System.StringComparison.InvariantCultureIgnoreCase)));
                if (component == null)
                {
                    return false;
                }
                    return component.Names.Any(n =>
                        string.Equals(n, name2, System.StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// For every peak, sets Gost34723Vol and Id + Volume to the volume of the chromatogram with
        /// the same number and analysis date, then resets the normative and relative uncertainty
        /// keys to NaN. Peaks without such a chromatogram get no volume keys, so later First
        /// lookups on them throw. Calling this after CalculationUncertainties discards those two
        /// values.
        /// </summary>
        public static void GetAdditionalExtrasExpressions(List<PeakWrapper> usedPeaks, List<Chromatogram.Model.Chromatogram> allChrss)
        {
            foreach (PeakWrapper i in usedPeaks)
            {
                foreach (Chromatogram.Model.Chromatogram chrom in allChrss)
                {
                    // Both the number and the date must match.
                    if ((chrom.Number == i.ChromNumber) & (chrom.AnalyseDate == i.ChromDate))
                    {
                        i.Extras.AddOrSet(new Extra
                        {
                            Key = Gost34723Vol,
                            Group = "V",
                            Value = chrom.Sample.Volume.Value
                        }); 
                        i.Extras.AddOrSet(new Extra
                        {
                            Key = Id + "Volume",
                            Group = "V",
                            Value = chrom.Sample.Volume.Value
                        });
                    }
                }
                i.Extras.AddOrSet(new Extra
                {
                    Key = Id + UncertaintyNorm,
                    Group = "UN",
                    Value = Double.NaN
                });
                i.Extras.AddOrSet(new Extra
                {
                    Key = Id + UncertaintyRel,
                    Group = "UO",
                    Value = Double.NaN
                });
            }
        }

        /// <summary>
        /// Returns all polynomial coefficients, the single value of an average or tabular function,
        /// or an empty list for a null function or any other type.
        /// </summary>
        private static List<double> GetCalibrationCoeffs(CalibrationFunction func)
        {
            List<double> coeffs = new List<double>();
            PolynomialCalibrationFunction polynomial = func as PolynomialCalibrationFunction;
            if (polynomial != null)
            {
                coeffs.AddRange(polynomial.K);
            }
            else
            {
                AverageCalibrationFunction average = func as AverageCalibrationFunction;
                if (average != null)
                {
                    coeffs.Add(average.K);
                }
                else
                {
                    TabularCalibrationFunction tabular = func as TabularCalibrationFunction;
                    if (tabular != null)
                    {
                        coeffs.Add(tabular.K);
                    }
                }
            }
            return coeffs;
        }

        /// <summary>
        /// Builds one wrapper per distinct name, with one value per distinct chromatogram id among
        /// the used peaks. A run without that peak gives a value with an empty detector and zeros,
        /// which the coefficient fits skip. When several peaks match, the last one wins, and a NaN
        /// standard concentration becomes 0. Wrappers whose non-empty detectors differ are then
        /// flagged.
        /// </summary>
        public static List<GradKoeffsWrapper_1> GetGradKoeffsWrapper(List<PeakWrapper> usedPeaksFull)
        {
            List<GradKoeffsWrapper_1> result = new List<GradKoeffsWrapper_1>();
            List<string> chromIds = new List<string>();
            List<string> peaksNames = new List<string>();
            foreach (var peak in usedPeaksFull)
            {
                chromIds.Add(peak.ChromId);
                peaksNames.Add(peak.Name);
            }
            peaksNames = peaksNames.Distinct().ToList();
            chromIds = chromIds.Distinct().ToList();
            foreach (var name in peaksNames)
            {
                GradKoeffsWrapper_1 wrapper = new GradKoeffsWrapper_1();
                wrapper.Name = name;
                wrapper.DetectorsAreNotEqual = false;
                wrapper.DetectorsAreAllLinear = false;
                wrapper.Equation = new List<string>();
                wrapper.Koeffs = new List<double>();
                List<GradKoeffsValuesWrapper_1> values = new List<GradKoeffsValuesWrapper_1>();
                foreach (var chromId in chromIds)
                {
                    string detector = "";
                    double conc = 0;
                    double resp = 0;
                    double vol = 0;
                    foreach (var peak in usedPeaksFull)
                    {
                        if (peak.Name == name & peak.ChromId == chromId)
                        {
                            detector = peak.Detector;
                            conc = double.IsNaN(peak.ConcStandard.Value) ? 0 : peak.ConcStandard.Value;
                            resp = peak.Area;
                            vol = peak.Volume;
                        }
                    }
                    values.Add(new GradKoeffsValuesWrapper_1
                    {
                        Name = wrapper.Name,
                        ChromId = chromId,
                        Detector = detector,
                        Conc = conc,
                        Resp = resp,
                        Vol = vol
                    });
                }
                wrapper.Values = values;
                result.Add(wrapper);
            }
            foreach (var wrapper in result)
            {
                string firstDetector = wrapper.Values.Select(v => v.Detector).FirstOrDefault(d => !string.IsNullOrEmpty(d)) ?? "";
                foreach (var value in wrapper.Values)
                {
                    // Empty detectors, from runs without the peak, are ignored in the comparison.
                    if (value.Detector != "" && firstDetector != "" && value.Detector != firstDetector)
                    {
                        wrapper.DetectorsAreNotEqual = true;
                    }
                }
            }
            foreach (var wrapper in result)
            {
                if (!wrapper.DetectorsAreNotEqual)
                {
                    // Linear means a detector other than the flame-photometric ones. It is decided
                    // by the first run that has the peak.
                    string detector = wrapper.Values.Select(v => v.Detector).FirstOrDefault(d => !string.IsNullOrEmpty(d)) ?? "";
                    // A name with no detector at all also counts as linear, since empty text
                    // contains neither resource text.
                    if (!(detector.ToLower().Contains(Resources.Gost34723DetectorPFD.ToLower()) | detector.ToLower().Contains(Resources.Gost34723DetectorPPFD.ToLower())))
                    {
                        wrapper.DetectorsAreAllLinear = true;
                    }
                }
            }
            return result;
        }
    }
}
