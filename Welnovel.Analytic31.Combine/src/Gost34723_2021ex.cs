/*
 * Static helpers turn chromatogram peaks of a fixed set of sulfur compounds into calibration
 * coefficients, concentrations, signal-to-noise figures, peak resolutions, uncertainty norms and
 * summed sulfur contents. There is no instance state: results travel in returned wrapper lists and
 * in each PeakWrapper's Extras, under string keys beginning with Id. GetGradKoeffsWrapper groups
 * calibration points and CalcRegressionCoefficients adds their coefficients.
 * SulfurContainingComponents reads those coefficients together with the signal-to-noise extras
 * from SignalNoiseCalcFunction, and its per-compound objects feed RecalculationMercAndTotalSulfur.
 * Three static tables keyed by compound name, matched through IsRefSynonim2, supply concentration
 * ranges and uncertainty terms.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Reference;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Gost34723_2021ex
    {
        /// <summary>
        /// Prefix of the Extras keys. Id plus a suffix constant such as Volume gives the key
        /// "Gost34723_2021Volume", and several keys below are written out in full with the same
        /// prefix.
        /// </summary>
        public const string Id = "Gost34723_2021";

        public const int Version = 1;

        /// <summary>
        /// Concentration ranges per compound, each a pair [lower, upper] compared inclusively at
        /// both ends. The tiny offsets such as 10.0000001 keep neighbouring ranges from sharing a
        /// boundary, so a value of exactly 10 falls only into the first range. Range i lines up
        /// with entry i of MetrologicalChUoConst for the same compound.
        /// </summary>
        private static readonly Dictionary<string, List<List<double>>> MetrologicalChMassConcConst = new Dictionary<string, List<List<double>>>
        {
            {
                "сульфид водорода", new List<List<double>>
                {
                    new List<double> {1, 10},
                    new List<double> {10.0000001, 50}
                }
            },
            {
                "карбонилсульфид", new List<List<double>>
                {
                    new List<double> {1, 50}
                }
            },
            {
                "метилмеркаптан", new List<List<double>>
                {
                    new List<double> {1, 50}
                }
            },
            {
                "этилмеркаптан", new List<List<double>>
                {
                    new List<double> {1, 50}
                }
            },
            {
                "изопропилмеркаптан", new List<List<double>>
                {
                    new List<double> {1, 50}
                }
            },
            {
                "трет-бутилмеркаптан", new List<List<double>>
                {
                    new List<double> {1, 50}
                }
            },
            {
                "пропилмеркаптан", new List<List<double>>
                {
                    new List<double> {1, 50}
                }
            },
            {
                "изобутилмеркаптан", new List<List<double>>
                {
                    new List<double> {1, 50}
                }
            },
            {
                "втор-бутилмеркаптан", new List<List<double>>
                {
                    new List<double> {1, 50}
                }
            },
            {
                "бутилмеркаптан", new List<List<double>>
                {
                    new List<double> {1, 50}
                }
            }
        };

        /// <summary>
        /// Linear terms [a, b] of the relative uncertainty a − b·C, for the range with the same
        /// index in MetrologicalChMassConcConst. For a mercaptan at C = 5 this gives 30 − 0.2·5 =
        /// 29, and the first hydrogen-sulfide pair at C = 5 gives 30 − 1.5·5 = 22.5. The second
        /// hydrogen-sulfide pair goes negative for any C above 1, and both
        /// SulfurContainingComponents and FindUo replace that result with 15.
        /// </summary>
        private static readonly Dictionary<string, List<List<double>>> MetrologicalChUoConst = new Dictionary<string, List<List<double>>>
        {
            {
                "сульфид водорода", new List<List<double>>
                {
                    new List<double> {30, 1.5},
                    new List<double> {15, 15}
                }
            },
            {
                "карбонилсульфид", new List<List<double>>
                {
                    new List<double> {30, 0.2}
                }
            },
            {
                "метилмеркаптан", new List<List<double>>
                {
                    new List<double> {30, 0.2}
                }
            },
            {
                "этилмеркаптан", new List<List<double>>
                {
                    new List<double> {30, 0.2}
                }
            },
            {
                "изопропилмеркаптан", new List<List<double>>
                {
                    new List<double> {30, 0.2}
                }
            },
            {
                "трет-бутилмеркаптан", new List<List<double>>
                {
                    new List<double> {30, 0.2}
                }
            },
            {
                "пропилмеркаптан", new List<List<double>>
                {
                    new List<double> {30, 0.2}
                }
            },
            {
                "изобутилмеркаптан", new List<List<double>>
                {
                    new List<double> {30, 0.2}
                }
            },
            {
                "втор-бутилмеркаптан", new List<List<double>>
                {
                    new List<double> {30, 0.2}
                }
            },
            {
                "бутилмеркаптан", new List<List<double>>
                {
                    new List<double> {30, 0.2}
                }
            }
        };

        /// <summary>
        /// Nominal uncertainty per concentration range as triples [lower, upper, norm].
        /// CalculationUncertainties takes the norm of the range that holds the concentration, with
        /// both bounds inclusive. GetReportWrappers1 only checks membership, and it excludes the
        /// lower bound. For the first key, a concentration of 10 lies in 1.40000001–14 and gets the
        /// norm 4.
        /// </summary>
        private static readonly Dictionary<string, List<List<double>>> ReqMetrChMassConcNominalConst = new Dictionary<string, List<List<double>>>
        {
            {
                "сульфид водорода", new List<List<double>>
                {
                    new List<double> {1, 1.4, 5},
                    new List<double> {1.40000001, 14, 4},
                    new List<double> {14.0000001, 50, 2.5}
                }
            },
            {
                "карбонилсульфид", new List<List<double>>
                {
                    new List<double> {1, 1.25, 10},
                    new List<double> {1.250000001, 2.5, 5},
                    new List<double> {2.50000001, 25, 4},
                    new List<double> {25.0000001, 50, 2.5}
                }
            },
            {
                "метилмеркаптан", new List<List<double>>
                {
                    new List<double> {1, 2, 10},
                    new List<double> {2.0000001, 20, 4},
                    new List<double> {20.0000001, 50, 2.5}
                }
            },
            {
                "этилмеркаптан", new List<List<double>>
                {
                    new List<double> {1, 1.3, 10},
                    new List<double> {1.30000001, 2.6, 5},
                    new List<double> {2.60000001, 26, 4},
                    new List<double> {26.0000001, 50, 2.5}
                }
            },
            {
                "изопропилмеркаптан", new List<List<double>>
                {
                    new List<double> {1, 1.6, 10},
                    new List<double> {1.60000001, 3.2, 5},
                    new List<double> {3.20000001, 32, 4},
                    new List<double> {32.0000001, 50, 2.5}
                }
            },
            {
                "трет-бутилмеркаптан", new List<List<double>>
                {
                    new List<double> {1, 1.9, 10},
                    new List<double> {1.90000001, 3.8, 5},
                    new List<double> {3.80000001, 38, 4},
                    new List<double> {38.0000001, 50, 2.5}
                }
            },
            {
                "пропилмеркаптан", new List<List<double>>
                {
                    new List<double> {1, 1.6, 10},
                    new List<double> {1.60000001, 3.2, 5},
                    new List<double> {3.20000001, 32, 4},
                    new List<double> {32.0000001, 50, 2.5}
                }
            },
            {
                "изобутилмеркаптан", new List<List<double>>
                {
                    new List<double> {1, 1.9, 10},
                    new List<double> {1.90000001, 3.8, 5},
                    new List<double> {3.80000001, 38, 4},
                    new List<double> {38.0000001, 50, 2.5}
                }
            },
            {
                "втор-бутилмеркаптан", new List<List<double>>
                {
                    new List<double> {1, 1.9, 10},
                    new List<double> {1.90000001, 3.8, 5},
                    new List<double> {3.80000001, 38, 4},
                    new List<double> {38.0000001, 50, 2.5}
                }
            },
            {
                "бутилмеркаптан", new List<List<double>>
                {
                    new List<double> {1, 1.9, 10},
                    new List<double> {1.90000001, 3.8, 5},
                    new List<double> {3.80000001, 38, 4},
                    new List<double> {38.0000001, 50, 2.5}
                }
            }
        };


        /// <summary>
        /// Group names and key suffixes for Extras entries; a full key is Id followed by the
        /// suffix, as in Id + Volume.
        /// </summary>
        private const string ConcFind = "ConcFind";
        private const string Samples = "Samples";
        private const string Volume = "Volume";
        /// <summary>
        /// Used as a whole key without Id in front. CalculationUncertainties sets it, and the
        /// report and discrepancy code read it back with different defaults.
        /// </summary>
        private const string Gost34723InHandbook = "Gost34723_2021InHandBook";

        /// <summary>
        /// UncertaintyRel holds the relative uncertainty as F2 text and UncertaintyRelFull the same
        /// value as a double. UncertaintyAbs holds the absolute uncertainty as F3 text; all three
        /// are written by CalculationUncertainties.
        /// </summary>
        private const string UncertaintyAbs = "UncertaintyAbs";
        private const string UncertaintyRel = "UncertaintyRel";
        private const string UncertaintyNorm = "UncertaintyNorm";

        /// <summary>
        /// A whole key, not a suffix. It holds the sample volume that GetReportWrappers1 casts back
        /// to double and CalcRelativeDiscrepancy converts with MyConvert.
        /// </summary>
        private const string Gost34723Vol = "Gost34723_2021Vol";
        private const string UncertaintyRelFull = "UncertaintyRelFull";

        private const string InHandBook = "InHandBook"; // т.е. в МВИ или паспорте

        private const string CurrentCalcSulfur = "SulfurCalc";

        private const string MolarMass = "MolarMass";
        private const string NoiseConst = "Noise";
        private const string SignalNoiseCalcConst = "SignalNoiseCalc";
        private const string NoiseIntervalConst = "NoiseIntervalConst";
        private const string CminRDiConst = "CminRDiConst";
        private const string ThiolConst = "Thiol";
        private const string FormulaConst = "Formula";

        /// <summary>
        /// Computes per-peak signal-to-noise and CminRDi values for the evaluation chromatograms
        /// and averages them per peak name. Noise comes from the zero-signal chromatogram's channel
        /// whose name equals the peak's detector. On failure it returns an empty list and sets one
        /// ref message: noConcStr when every peak has a zero standard concentration, otherwise
        /// noNoisestr when no peak has a non-zero noise. With no peaks at all the first check
        /// already holds, so noConcStr is set.
        /// </summary>
        public static List<PeakSignalNoiseWrapper> SignalNoiseCalcFunction(List<Chromatogram.Model.Chromatogram> chromsEvaluateOMR,
            Chromatogram.Model.Chromatogram chromZeroSignal, CombineSettings settings, bool isCalcPeaks, ref string noConcStr, ref string noNoisestr)
        {
            var peaks = DataPreparation.GetAllPeaks(chromsEvaluateOMR, settings);

            var peaksNames = new List<string>();

            foreach (PeakWrapper peak in peaks)
            {
                peaksNames.Add(peak.Name);
            }
            peaksNames = peaksNames.Distinct().ToList();

            var chrsCommon = new List<ChrSignalNoiseWrapper>();
            foreach (Channel ch in chromZeroSignal.Channels)  // в нулевом хроматограмме количество каналов равно количеству каналов в анализируемой серии хроматограмм
            {
                foreach (PeakWrapper pk in peaks)
                {
                    if (ch.Name == pk.Detector)
                    {
                        // NoiseVoltage is scaled by 1000 before storing; FindChannelInNoiseChr
                        // applies the same scaling, so noise values from both places are
                        // comparable.
                        double noiseV = Convert.ToDouble(ch.Samples.Calculation.NoiseVoltage*1000);
                        pk.Extras.AddOrSet(new Extra { Key = "Gost34723_2021Noise", Group = NoiseConst, Value= noiseV });

                        // The noise interval is kept as text "start - end", each time with three
                        // decimals, for example "0.500 - 1.250".
                        var noiseBorders = ch.Samples.Calculation.StartTime.ToString("F3") + " - " + ch.Samples.Calculation.EndTime.ToString("F3");
                        pk.Extras.AddOrSet(new Extra { Key = "Gost34723_2021NoiseIntervalConst", Group = NoiseIntervalConst, Value = noiseBorders });
                    }
                }
            }

            // засовываем в обертку пики вычисленные для одной хроматограммы
            foreach (Chromatogram.Model.Chromatogram chr in chromsEvaluateOMR)
            {
                // One bucket per evaluation chromatogram. Peaks are then sorted into buckets by
                // ChromId, and a peak whose ChromId matches no bucket takes no further part.
                chrsCommon.Add(new ChrSignalNoiseWrapper
                {
                    ChromId = chr.GetId(),
                    Peaks = new List<PeakWrapper>()
                });
            }

            foreach (var pk in peaks)
            {
                foreach (ChrSignalNoiseWrapper chr in chrsCommon)
                {
                    if (pk.ChromId == chr.ChromId)
                    {
                        chr.Peaks.Add(pk);
                    }
                }
            }

            // Both checks run before any division, so an all-zero input returns early with a
            // message instead of producing NaN results. The | here evaluates both sides but yields
            // an ordinary logical OR.
            bool noConc = chrsCommon.All(wr => wr.Peaks.All(c => c.ConcStandard.Value == 0));
            bool noNoise = chrsCommon.All(wr => wr.Peaks.All(c => double.IsNaN(c.Extras.GetExtraValue("Gost34723_2021Noise", double.NaN)) | c.Extras.GetExtraValue("Gost34723_2021Noise", double.NaN) == 0));

            if (noConc)
            {
                noConcStr = Resources.Gost34723NoConcForSN;
                return new List<PeakSignalNoiseWrapper>();
            }

            if (noNoise)
            {
                noNoisestr = Resources.Gost34723NoNoise;
                return new List<PeakSignalNoiseWrapper>();
            }

            foreach (ChrSignalNoiseWrapper chr in chrsCommon)
            {
                foreach (var pk in chr.Peaks)  // SignalToNoise = Height/Noise;  CminRDi = (5 * Noise * N) / Height;
                {
                    double snr = double.NaN;
                    double noise = pk.Extras.GetExtraValue("Gost34723_2021Noise", double.NaN);
                    double peakConc = pk.ConcStandard.Value;
                    // A zero standard concentration becomes NaN, so its SNR and CminRDi come out
                    // NaN rather than infinite.
                    if (peakConc == 0)
                    {
                        peakConc = double.NaN;
                    }
                    double noiseDi = double.NaN;
                    if (pk.Detector.ToLower().Contains(Resources.Gost34723DTP.ToLower()))
                    {
                        noise = noise * 1000;  // для ДТП шум в милливольтах
                    }

                    // PFD and PPFD detectors use the squared concentration. With Height 200, noise
                    // 2 and concentration 10 they give SNR 200/(2·100) = 1 and CminRDi
                    // √(5·2·100/200) ≈ 2.24. Other detectors give SNR 200/(2·10) = 10 and CminRDi
                    // 5·2·10/200 = 0.5.
                    if (pk.Detector.ToLower().Contains(Resources.Gost34723DetectorPFD.ToLower()) |
                        pk.Detector.ToLower().Contains(Resources.Gost34723DetectorPPFD.ToLower()))
                    {
                        snr = pk.Height / (noise * (peakConc * peakConc));
                        noiseDi = Math.Sqrt(5 * noise * (peakConc * peakConc) / pk.Height);
                    }
                    else
                    {
                        snr = pk.Height / (noise * peakConc);
                        noiseDi = 5 * noise * peakConc / pk.Height;
                    }

                    // isCalcPeaks replaces the SNR with plain height over noise (200/2 = 100 in
                    // the example above) but leaves CminRDi as computed.
                    if (isCalcPeaks)
                    {
                        snr = pk.Height / noise;
                    }

                    pk.Extras.AddOrSet(new Extra { Key = "Gost34723_2021SignalNoiseCalc", Group = SignalNoiseCalcConst, Value = snr });
                    pk.Extras.AddOrSet(new Extra { Key = "Gost34723_2021CminRDiConst", Group = CminRDiConst, Value = noiseDi });
                }
            }
            var wrappers = new List<PeakSignalNoiseWrapper>();

            foreach (var nm in peaksNames)
            {
                wrappers.Add(new PeakSignalNoiseWrapper
                {
                    Name = nm,
                    SignalNoise = 0,
                    CminRDI = 0,
                    Peaks = new List<PeakWrapper>()
                });
            }

            // Averages per name across all chromatograms. A NaN SNR stays NaN in the average. A
            // NaN CminRDi counts as 0 but still adds to the divisor, so values 0.5 and NaN average
            // to 0.25.
            foreach (var pk in wrappers)
            {
                foreach (var chr in chrsCommon)
                {
                    foreach (var common in chr.Peaks)
                    {
                        if (common.Name == pk.Name)
                        {
                            double snr = common.Extras.GetExtraValue("Gost34723_2021SignalNoiseCalc", double.NaN);
                            double cminRDi = common.Extras.GetExtraValue("Gost34723_2021CminRDiConst", 0.0);
                            pk.Peaks.Add(common);
                            pk.SignalNoise += snr;
                            if (Double.IsNaN(cminRDi))
                            {
                                cminRDi = 0;
                            }
                            pk.CminRDI += cminRDi;
                        }
                    }
                }
                pk.SignalNoise = pk.SignalNoise / pk.Peaks.Count;
                pk.CminRDI = pk.CminRDI / pk.Peaks.Count;
            }

            return wrappers;
        }
        /// <summary>
        /// Attaches the Samples of each channel in the package's first chromatogram to the peaks
        /// recorded on that chromatogram and detector, and returns those channels. A peak matches
        /// when its chromatogram date, number and detector name all agree. FindResolution,
        /// GetPartHeightWidth and GetLine read this Samples extra first and fall back to the sample
        /// data passed to them. The package must hold at least one chromatogram for the index to
        /// succeed.
        /// </summary>
        public static List<Channel> PreliminaryWork(CombineData data, List<PeakWrapper> allIndividualPeaks)
        {
            var channelsCol = new List<Channel>();

            for (int i = 0; i < 1; i++) // в двухколоночник разрешаем ответ вставлять только из хотя бы одной хроматограммы(т.к. все равно необходимо 2 колонки в хроматографе), 
                                        //поэтому заполняем сведения о шуме только по первой хроматограмме
            {
                Chromatogram.Model.Chromatogram chrom = data.Package.AllChromatograms.ToList()[i];

                
                foreach (Channel channel in chrom.Channels)  
                {
                    foreach (PeakWrapper pk in allIndividualPeaks)
                    {
                        if (pk.ChromDate == chrom.AnalyseDate && pk.ChromNumber == chrom.Number && pk.Detector == channel.Name)
                        {
                            pk.Extras.AddOrSet(new Extra { Key = "Gost34723_2021Samples", Group = Gost34723_2021ex.Samples, Value = channel.Samples });
                        }
                    }
                    channelsCol.Add(channel);
                }
            }
            return channelsCol;
        }
        /// <summary>
        /// Returns the noise of the first channel named like the peak's detector, scaled by 1000
        /// like SignalNoiseCalcFunction. It returns NaN when the peak is null, no channel matches
        /// or the conversion throws.
        /// </summary>
        private static double FindChannelInNoiseChr(Channels channels, PeakWrapper pks)
        {
            double noise = double.NaN;
            foreach (Channel channel in channels)
            {
                if (pks != null && channel.Name == pks.Detector)
                {
                    try
                    {
                        noise = Convert.ToDouble(channel.Samples.Calculation.NoiseVoltage*1000);
                        break;
                    }
                    catch (Exception)
                    {
                        break;
                    }
                }
            }
            
            return noise;
        }
        /// <summary>
        /// Sums a sulfur content over the compound objects from SulfurContainingComponents. With
        /// needMercaptan it sums over mercaptans; otherwise it sums over sulfur compounds weighted
        /// by their sulfur-atom count. Noise is taken from the last zero-signal chromatogram; with
        /// none, it returns 0 and stores a message on the first object. It always flags the first
        /// object's matching uncertainty as unavailable, so the list must not be empty.
        /// </summary>
        public static double RecalculationMercAndTotalSulfur(List<PeakObject> sulfarsWrapper, bool needMercaptan, List<Chromatogram.Model.Chromatogram> chromsZeroSignal)
        {
            double absoluteContentMercOrTotalSulfur = 0.0;

            if (chromsZeroSignal != null && chromsZeroSignal.Count > 0)
            {
                Chromatogram.Model.Chromatogram chr = new Chromatogram.Model.Chromatogram();
                chr = chromsZeroSignal.LastOrDefault();

                var summ = 0.0;
                var result = 0.0;
                int formulaMol = 0;
                foreach (PeakObject sulfOb in sulfarsWrapper)
                {
                    PeakWrapper firstSulf = sulfOb.PeaksWrappers2.FirstOrDefault();
                    if (needMercaptan)   // если нужны метилмеркаптан и этилмеркаптан для расчетов (если в рецепте есть метилмеркаптан и этилмеркаптан)
                    {
                        if (sulfOb.InHandBook & sulfOb.IsMercaptan)
                        {
                            formulaMol = 1;
                        }
                    }
                    else
                    {
                        // Counts sulfur atoms from the formula text, reading only the single
                        // character after each S or s. "CS2" gives 2, and "COS" and "H2S" give 1.
                        // "CH3SSCH3" gives 2, because each S followed by a non-digit adds 1
                        // through the caught conversion error.
                        if (sulfOb.InHandBook & sulfOb.IsSulfur)
                        {
                            var molValue = firstSulf.Extras.GetExtraValue("Gost34723_2021Formula", "");

                            if (molValue != "")
                            {
                                for (int i = 0; i < molValue.Length; i++)
                                {
                                    if (molValue[i].ToString().ToLower() == "s") // ищем символ s в формуле
                                    {
                                        if (i != molValue.Length - 1) // если он не последний, то смотрим, какая цифра идет после него, чтоб узнать какой у нас коэфф-т
                                        {
                                            var num = 0;
                                            try
                                            {
                                                num = Convert.ToInt32(molValue[i + 1].ToString());  // пытаемся преобразовать символ в цифру
                                                formulaMol += num;
                                            }
                                            catch (Exception)
                                            {
                                                formulaMol++;
                                            }
                                        }
                                        else   // если он  последний, то только одна сера, т.е. +1
                                        {
                                            // A trailing S adds 1 only while the count is still 0.
                                            // In "SCS" the leading S counts 1 through the caught
                                            // error, and the trailing one adds nothing.
                                            if (formulaMol == 0)
                                            {
                                                formulaMol++;
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }

                    // Noise of the channel that recorded the first peak, times 5, is the detection
                    // threshold: with noise 0.4 a peak needs a Height above 2 to count. A NaN
                    // noise makes the comparison false, so the component counts as not detected.
                    double noise = FindChannelInNoiseChr(chr.Channels, firstSulf);
                    noise = noise * 5; 

                    // The content is built from detection flags, not from measured concentrations.
                    // Each detected component adds 32.065·nS/M. For M = 34.08 and nS = 1 that is ≈
                    // 0.941. A placeholder of an absent component has no peak and counts as not
                    // detected.
                    int peakresult = firstSulf != null && firstSulf.Height > noise ? 1 : 0; // исключаем пики соединений, которые не детектируются

                    double molarMass = (sulfOb).MolarMassSulfar;

                    // Mercaptan mode adds 1/M for each detected mercaptan. Sulfur mode adds nS/M
                    // and then clears nS for the next object. A zero molar mass with no detection
                    // gives 0/0, which the NaN check clears to 0.
                    if (needMercaptan)
                    {
                        if (sulfOb.IsMercaptan)
                        {
                            summ = summ + peakresult / molarMass;
                        }
                    }
                    else
                    {
                        summ = summ + (peakresult / molarMass)*formulaMol;
                        formulaMol = 0;
                    }

                    if (double.IsNaN(summ))
                    {
                        summ = 0;
                    }
                    result = result + summ;
                    summ = 0;

                }

                // Example in sulfur mode: detected compounds with M 34.08, nS 1 and M 60.07, nS 1
                // sum to 1/34.08 + 1/60.07 ≈ 0.04599, and times 32.065 that is ≈ 1.475.
                absoluteContentMercOrTotalSulfur = 32.065 * result;
                sulfarsWrapper.FirstOrDefault().noNoiseChromMessage = "";
            }
            else
            {
                sulfarsWrapper.FirstOrDefault().noNoiseChromMessage = Resources.Gost34723CalcSulfurNoNoiseChrom;
            }

            if (needMercaptan)
            {
                sulfarsWrapper.FirstOrDefault().noMercSUncert = true;
            }
            else
            {
                sulfarsWrapper.FirstOrDefault().noTotalSUncert = true;
                
            }
            return absoluteContentMercOrTotalSulfur;
        }
        /// <summary>
        /// Builds one PeakObject per distinct peak name, holding its peaks, calibration
        /// coefficients, range tables, mean concentration, spread, relative uncertainty and
        /// sulfur-equivalent contents. The combined uncertainty figures are stored on the first
        /// object. Peaks need the SignalNoiseCalc extra from SignalNoiseCalcFunction, the
        /// MolarMass, Thiol and Formula extras, and coefficients already added to gradKoeffsWrapper
        /// by CalcRegressionCoefficients. Placeholder objects for hydrogen sulfide and carbonyl
        /// sulfide are appended when no object matches their resource names.
        /// </summary>
        public static List<PeakObject> SulfurContainingComponents(List<PeakWrapper> allIndividualPeaks, List<PeakWrapper> usedPeaks,
            List<Chromatogram.Model.Chromatogram> allChrs, GostP53367Settings settingsGost, CombineData data,
            ReferencePackage reference, List<GradKoeffsWrapper> gradKoeffsWrapper, bool needLinearCalc, List<string> rangeErrors)
        {
            var peaksNames = new List<string>();
            foreach (PeakWrapper peak in allIndividualPeaks)
            {
                peaksNames.Add(peak.Name);
            }
            peaksNames = peaksNames.Distinct().ToList();

            var peaksObjects = new List<PeakObject>();

            if (allIndividualPeaks.Count > 0)
            {
                // Each individual peak takes the calibration function of the last used peak with
                // the same name; peaks without a used counterpart keep their own.
                foreach (PeakWrapper peak1 in usedPeaks)
                {
                    foreach (PeakWrapper pR in allIndividualPeaks)
                    {
                        if (pR.Name == peak1.Name)
                        {
                            pR.Function = peak1.Function;
                        }
                    }
                }

                // These defaults matter later. Cmid starts at 0 and is summed into, Urel stays NaN
                // unless a table range matches, and Acceptability starts as acceptable.
                peaksObjects = peaksNames.Select(upf => new PeakObject
                {
                    K = 0.0,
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
                    Name1 = upf, Name2 = "", Cmid = 0.0, Conc = 0.0, Cmax = 0.0, Cmin = 0.0,
                    CmidMerc = Double.NaN, CommonSulfar = double.NaN, CommonSulfarAll = 0.0, IsMercaptan = false, IsSulfur = false,
                    Uabs = double.NaN, Urel = double.NaN, Rc = double.NaN, Rlim = double.NaN, Kmid = 0.0,
                    MolarMassSulfar = 0.0, PeaksWrappers2 = new List<PeakWrapper>(), InHandBook = false,
                    MetrologicalChUoTemp = new List<List<List<double>>>(), MetrologicalChMassConcTemp = new List<List<List<double>>>(),
                    sUrelM = double.NaN,
                    sUrel = double.NaN,
                    sUabsM = double.NaN,
                    sUabs = double.NaN,
                    Acceptability = Resources.CommonAcceptable
                }).ToList();

                foreach (PeakObject pO in peaksObjects)
                {
                    foreach (PeakWrapper pR in allIndividualPeaks)
                    {
                        if (pO.Name1 == pR.Name)
                        {
                            // Any peak with a MolarMass extra marks the compound as listed
                            // (InHandBook), and the last such peak's molar mass is kept. IsThiol
                            // is set when any peak's Thiol extra differs from "0"; a missing extra
                            // reads as "0". The formula comes from the last peak of the name.
                            double molarMassSin = pR.Extras.GetExtraValue("Gost34723_2021MolarMass", double.NaN);

                            if (!double.IsNaN(molarMassSin))
                            {
                                pO.InHandBook = true;
                                pO.MolarMassSulfar = molarMassSin;
                            }

                            var isThiol = pR.Extras.GetExtraValue("Gost34723_2021Thiol", "0");
                            if (isThiol != null && isThiol.ToString() != "0")
                            {
                                pO.IsThiol = true;
                            }

                            var formula = pR.Extras.GetExtraValue("Gost34723_2021Formula", "");
                            pO.Formula = formula;
                            
                            pO.PeaksWrappers2.Add(pR);
                        }
                    }
                }

                if (needLinearCalc)
                {
                    foreach (PeakObject pO in peaksObjects)
                    {
                        foreach (var gR in gradKoeffsWrapper)
                        {
                            if (pO.Name1 == gR.Name)
                            {
                                pO.K = gR.Koeffs[0];
                            }
                        }
                    }
                }

                // In linear mode K is the single averaged factor. Otherwise Koeffs takes the very
                // list object of the gradKoeffsWrapper entry, holding [intercept, slope] of the
                // log-log fit, which Concentration reads.
                foreach (PeakObject pO in peaksObjects)  // находим коэффициенты к уравнению градуировки и добавляем к компонентам
                {
                    foreach (var gR in gradKoeffsWrapper)
                    {
                        if (pO.Name1 == gR.Name)
                        {
                            if (needLinearCalc)
                            {
                                pO.K = gR.Koeffs[0];
                            }
                            else
                            {
                                pO.Koeffs = gR.Koeffs;
                            }
                        }
                    }

                }

                foreach (PeakObject pO in peaksObjects)
                {
                    // Takes the first table entry whose key is a synonym of the object's name or
                    // of its first peak's Group. With no match the default pair has a null Value,
                    // which is still added. Later code must therefore check the first element for
                    // null, not the list for emptiness.
                    var metrologicalChMassConcMetr = MetrologicalChMassConcConst.FirstOrDefault(
                        r => pO.PeaksWrappers2.FirstOrDefault() != null &&
                        (IsRefSynonim2(reference, pO.Name1, r.Key) ||
                        IsRefSynonim2(reference, pO.PeaksWrappers2.FirstOrDefault().Group, r.Key)));
                    // рассматриваем как особое исключение, что Сульфид водород и ОСС требуют особого МР, не внесенного еще в лантана
                    pO.MetrologicalChMassConcTemp.Add(metrologicalChMassConcMetr.Value);
                    if (metrologicalChMassConcMetr.Value != null)
                    {
                        pO.InTable1 = true;
                    }

                    var metrologicalChUoMetr = MetrologicalChUoConst.FirstOrDefault(
                                                    r => pO.PeaksWrappers2.FirstOrDefault() != null &&
                                                    (IsRefSynonim2(reference, pO.Name1, r.Key) ||
                                                    IsRefSynonim2(reference, pO.PeaksWrappers2.FirstOrDefault().Group, r.Key)));

                    pO.MetrologicalChUoTemp.Add(metrologicalChUoMetr.Value);
                }

                foreach (PeakObject pO in peaksObjects)
                {
                    // Writes the volume extras read just below and resets the peaks'
                    // UncertaintyNorm and UncertaintyRel extras to NaN. Kmid is then the plain
                    // mean of the peak areas: areas 100 and 120 give 110.
                    GetAdditionalExtrasExpressions(pO.PeaksWrappers2, allChrs);

                    foreach (PeakWrapper pR in pO.PeaksWrappers2)
                    {
                        pO.Kmid = pO.Kmid + pR.Area;
                    }

                    pO.Kmid = pO.Kmid / pO.PeaksWrappers2.Count;
                }

                foreach (PeakObject pO in peaksObjects)
                {
                    foreach (PeakWrapper pR in pO.PeaksWrappers2)
                    {
                        // First throws if the volume extra is missing, which happens when no
                        // chromatogram in allChrs matches the peak's number and date. A result
                        // under 1 with an SNR under 3 is zeroed as not detected. A NaN SNR fails
                        // the comparison, so that concentration is kept.
                        double volume = MyConvert(pR.Extras.First(e => e.Key == Id + Gost34723_2021ex.Volume).Value);
                        double conc = Concentration(pR.Area, volume, pO.K, pO.Koeffs, needLinearCalc);
                        double snr = pR.Extras.GetExtraValue("Gost34723_2021SignalNoiseCalc", double.NaN);
                        if (conc < 1 & snr < 3)
                        {
                            conc = 0;
                        }

                        pR.Extras.AddOrSet(new Extra { Key = "Gost34723_2021ConcFind", Group = ConcFind, Value = conc });
                    }
                }

                foreach (PeakObject pO in peaksObjects)
                {
                    // Linear mode recomputes each concentration as K·Area/Volume from the peak's
                    // Volume property, not from ConcFind. The zeroing of undetected peaks above
                    // therefore affects only the non-linear mean.
                    for (int iC = 0; iC < pO.PeaksWrappers2.Count; iC++)
                    {
                        if (needLinearCalc)
                        {
                            pO.Cmid = pO.Cmid + (pO.K * pO.PeaksWrappers2[iC].Area / pO.PeaksWrappers2[iC].Volume);
                        }
                        else
                        {
                            pO.Cmid = pO.Cmid + pO.PeaksWrappers2[iC].Extras.GetExtraValue("Gost34723_2021ConcFind", 1.0);
                        }

                    }
                    pO.Cmid = pO.Cmid / pO.PeaksWrappers2.Count; // находим С среднее

                }

                double sul = 0;
                double ratio = 0;
                double sumShv = 0;
                double sumUabsQSquare = 0;
                double urelWI = 0;
                double urelMQel = 0;
                foreach (PeakObject pO in peaksObjects)
                {
                    // Cmax and Cmin always come from ConcFind, in both modes; a missing value
                    // counts as 0.
                    if (pO.PeaksWrappers2.Count > 0)
                    {
                        pO.Cmax = pO.PeaksWrappers2.Max(c => c.Extras.GetExtraValue("Gost34723_2021ConcFind", 0.0));
                        pO.Cmin = pO.PeaksWrappers2.Min(c => c.Extras.GetExtraValue("Gost34723_2021ConcFind", 0.0));
                    }
                    else
                    {
                        pO.Cmax = Double.NaN;
                        pO.Cmin = Double.NaN;
                    }

                    // Only listed compounds get the mercaptan and sulfur flags and a table-based
                    // Urel. Any s or S in the formula marks a sulfur compound.
                    if (pO.InHandBook)
                    {
                        if (pO.IsThiol)
                        {
                            pO.IsMercaptan = true;
                        }

                        if (pO.Formula.ToLower().Contains("s"))
                        {
                            pO.IsSulfur = true;
                        }

                        if (pO.MetrologicalChMassConcTemp != null & pO.MetrologicalChUoTemp != null &&
                            pO.MetrologicalChMassConcTemp.FirstOrDefault() != null &
                            pO.MetrologicalChUoTemp.FirstOrDefault() != null &&
                            pO.MetrologicalChMassConcTemp.FirstOrDefault().Count > 0 &
                            pO.MetrologicalChUoTemp.FirstOrDefault().Count > 0)
                        {
                            // Concentrations outside 1–50 are flagged. For a mercaptan at Cmid 5,
                            // range [1, 50] matches and Urel = 30 − 0.2·5 = 29. Hydrogen sulfide
                            // at Cmid 20 matches its second range and gets 15. A Cmid of 0.5
                            // matches no range and is not above 50, so Urel stays NaN.
                            if (pO.Cmid < 1)
                            {
                                pO.ConcLessThan1 = true;
                            }

                            if (pO.Cmid > 50)
                            {
                                pO.ConcMoreThan50 = true;
                            }
                            for (int i=0; i< pO.MetrologicalChMassConcTemp.FirstOrDefault().Count; i++)
                            {
                                if (pO.Cmid >= pO.MetrologicalChMassConcTemp.FirstOrDefault()[i][0] & pO.Cmid <= pO.MetrologicalChMassConcTemp.FirstOrDefault()[i][1])
                                {
                                    pO.Urel = pO.MetrologicalChUoTemp.FirstOrDefault()[i][0] - pO.MetrologicalChUoTemp.FirstOrDefault()[i][1] * pO.Cmid; // формула

                                    if (i == 1 && IsRefSynonim2(reference, pO.Name1, Resources.Gost34723HydrogenSulfide))
                                    {
                                        pO.Urel = 15;
                                    }
                                }
                                else if (pO.ConcMoreThan50)
                                {
                                    // Above 50 no range matches, so each iteration sets the fixed
                                    // value: 15 for hydrogen sulfide and 20 otherwise. A mercaptan
                                    // at Cmid 60 ends with Urel 20.
                                    if (IsRefSynonim2(reference, pO.Name1, Resources.Gost34723HydrogenSulfide))
                                    {
                                        pO.Urel = 15;
                                    }
                                    else
                                    {
                                        pO.Urel = 20;
                                    }

                                    if (pO.Cmid < (pO.MetrologicalChMassConcTemp.FirstOrDefault()[i][1]))
                                    {
                                        pO.Urel = 0;
                                        rangeErrors.Add(Resources.Gost34723ConcLessRange);
                                    }
                                }
                            }
                            
                        }
                    }

                    // Mercaptan-only sums for the combined uncertainty of mercaptan sulfur. Each
                    // compound adds its sulfur equivalent shv = Cmid·32.065/M and the square of
                    // Urel·shv/100. Compounds under 1 or without a molar mass are left out.
                    if (pO.IsMercaptan & pO.Cmid >= 1 && pO.MolarMassSulfar != 0) // для дополнительной расширенной неопределенности (для суммарной массовой концентрации меркаптановой серы)
                    {
                        double shv = pO.Cmid * 32.065 / pO.MolarMassSulfar;
                        sumShv = sumShv + shv;
                        double uabsQ = pO.Urel * shv / 100;
                        double uabsQSquare = uabsQ * uabsQ;
                        sumUabsQSquare = sumUabsQSquare + uabsQSquare;
                    }

                    // The same sums over every compound with Cmid ≥ 1 and a molar mass, plus Uabs
                    // = Urel·Cmid/100 (Urel 29 at Cmid 5 gives 1.45). Example: shv 10 with Urel 20
                    // adds 2² = 4, and shv 5 with Urel 30 adds 1.5² = 2.25. The square root 2.5
                    // over the total 15 later gives sUrel ≈ 16.7 %.
                    if (pO.Cmid >= 1 && pO.MolarMassSulfar != 0)
                    {
                        double shvSulfar = pO.Cmid * 32.065 / pO.MolarMassSulfar;

                        sul = sul + shvSulfar;

                        pO.Uabs = pO.Urel * pO.Cmid / 100;
                        double urelQ = pO.Urel * shvSulfar / 100;
                        double urelQSquare = urelQ * urelQ;

                        urelWI = urelWI + urelQSquare;
                    }

                    // The plain values require Cmid ≥ 1. The All variants are computed for any
                    // Cmid, zero included, and have no molar-mass check.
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

                    // thetaSigma is 1 for Cmid in (1, 10], 0.8 elsewhere, and NaN when either
                    // out-of-range flag is set; a Cmid of exactly 1 keeps 0.8. Rlim =
                    // thetaSigma·Urel, so Cmid 5 with Urel 29 gives 29 and Cmid 20 with Urel 26
                    // gives 20.8.
                    double thetaSigma = 0.8;

                    if (pO.Cmid > 1 && pO.Cmid <= 10)
                    {
                        thetaSigma = 1;
                    }

                    if (pO.Cmid > 10 && pO.Cmid <= 50)
                    {
                        thetaSigma = 0.8;
                    }

                    if (pO.ConcLessThan1 | pO.ConcMoreThan50)
                    {
                        thetaSigma = double.NaN;
                    }

                    pO.Rlim = thetaSigma * pO.Urel;

                    // Spread in percent of the mean needs at least two peaks. Cmax 10.2, Cmin 9.8
                    // and Cmid 10 give Rc = 4; a single peak leaves Rc at its NaN default.
                    if (pO.PeaksWrappers2.Count >= 2)
                    {
                        pO.Rc = ((pO.Cmax - pO.Cmin) / pO.Cmid) * 100;
                    }
                }


                // A zero or NaN sum gives NaN instead of 0, so a run without any counted compound
                // reports NaN rather than a zero uncertainty.
                urelWI = Double.IsNaN(urelWI) | NumericExtension.IsZero(urelWI, 0.000000000000001) ? double.NaN : Math.Sqrt(urelWI);
                ratio = urelWI * 100 / sul;

                urelMQel = Double.IsNaN(sumUabsQSquare) | NumericExtension.IsZero(urelWI, 0.000000000000001) ? double.NaN : Math.Sqrt(sumUabsQSquare);
                var sumUsulfarDelta = urelMQel * 100 / sumShv;

                // The totals live only on the first object of the list. sUrelM is for mercaptan
                // sulfur, sUrel for all sulfur, and CommonMercaptanSulfur123 holds both roots.
                peaksObjects.FirstOrDefault().sUrelM = sumUsulfarDelta;
                peaksObjects.FirstOrDefault().sUrel = ratio;
                peaksObjects.FirstOrDefault().CommonMercaptanSulfur123 = new DeltaValueRounded(urelMQel, urelWI, 0);
            }
            else
            {
                // Without any peaks the result is just the two placeholders; the checks below look
                // them up by name.
                List<string> noPeaksWarning = new List<string>() { Resources.Gost34723HydrogenSulfide, Resources.Gost34723CarbonylSulfide };
                peaksObjects = NoPeaksCreateCollection(peaksObjects, noPeaksWarning);
            }

            // A placeholder is appended for hydrogen sulfide or for carbonyl sulfide when no
            // object's name matches that resource name through IsRefSynonim2.
            bool noHydroSulf = true;
            bool noCarbonSulf = true;
            foreach (PeakObject pO in peaksObjects)
            {
                if (IsRefSynonim2(reference, pO.Name1, Resources.Gost34723HydrogenSulfide))
                {
                    noHydroSulf = false;
                }

                if (IsRefSynonim2(reference, pO.Name1, Resources.Gost34723CarbonylSulfide))
                {
                    noCarbonSulf = false;
                }
            }

            if (noHydroSulf)
            {
                List<string> noPeaksWarning = new List<string>() { Resources.Gost34723HydrogenSulfide };
                peaksObjects =NoPeaksCreateCollection(peaksObjects, noPeaksWarning);
            }

            if (noCarbonSulf)
            {
                List<string> noPeaksWarning = new List<string>() { Resources.Gost34723CarbonylSulfide };
                peaksObjects = NoPeaksCreateCollection(peaksObjects, noPeaksWarning);
            }

            return peaksObjects;
        }
        /// <summary>
        /// Appends one artificial object per name, with zero values and empty peak and table lists.
        /// It changes the passed list in place and returns it.
        /// </summary>
        public static List<PeakObject> NoPeaksCreateCollection(List<PeakObject> peaksObjects1, List<string> peaksNames)
        {
            foreach (var nm in peaksNames)
            {
                peaksObjects1.Add(new PeakObject
                {
                    artificial = true,
                    Name1 = nm, Name2 = "", Cmid = 0.0, Conc = 0.0, Cmax = 0.0, Cmin = 0.0,
                    CmidMerc = 0.0, CommonSulfar = 0.0, IsMercaptan = false, IsSulfur = false,
                    Uabs = 0.0, Urel = 0.0, Rc = 0.0, Rlim = 0.0, Kmid = 0.0,
                    MolarMassSulfar = 0.0, PeaksWrappers2 = new List<PeakWrapper>(), InHandBook = false,
                    MetrologicalChUoTemp = new List<List<List<double>>>(), MetrologicalChMassConcTemp = new List<List<List<double>>>()
                });
            }

            return peaksObjects1;
        }

        /// <summary>
        /// Converts a peak area to a concentration; linear mode gives k·A/V. Otherwise koefs holds
        /// [intercept, slope] of log10(A) = intercept + slope·log10(C·V), which is solved for C.
        /// With intercept 1, slope 2, A = 10000 and V = 10: (4 − 1)/2 = 1.5, 10^1.5 ≈ 31.62 and C ≈
        /// 3.162. A coefficient list shorter than two makes the index throw, and the result is then
        /// NaN.
        /// </summary>
        private static double Concentration(double responce, double volume, double k, List<double> koefs, bool needLinearCalc)
        {
            double concFind = Double.NaN;

            if (!needLinearCalc)
            {
                try
                {
                    concFind = Math.Pow(10, ((Math.Log10(responce) - koefs[0]) / koefs[1])) / volume;
                }
                catch (Exception)
                {
                    // ignored
                }
            }
            else
            {
                concFind = k * responce / volume;
            }

            return concFind;
        }
        /// <summary>
        /// Pairs each peak name with the next name in a channel-driven order and averages that
        /// pair's resolution over the chromatograms holding both peaks. Channels with more distinct
        /// names come first; within a channel, names follow first appearance after peaks are sorted
        /// by chromatogram number. The last name gets an empty partner. Each pair also takes its
        /// channel's Samples from channelsCol as fallback sample data for FindResolution.
        /// </summary>
        public static List<PeakObject> CreateWrappersAndFindResolution(List<PeakWrapper> allIndividualPeaks, List<Channel> channelsCol)
        {
            allIndividualPeaks = allIndividualPeaks.OrderBy(n => n.ChromNumber).ToList();  // сортируем по номеру хроматограммы в протоколе
            var peaks = new List<string>();
            var detectors = new List<string>();
            foreach (PeakWrapper pR in allIndividualPeaks)
            {
                detectors.Add(pR.Detector);
            }
            detectors = detectors.Distinct().ToList();

            var channelsPeaks = new List<ChannelsPeaks>();
            foreach (string nm in detectors)
            {
                channelsPeaks.Add(new ChannelsPeaks
                {
                    Channel = nm,
                    Peaks = new List<string>(),
                    SamplesData = new Samples()
                });
            }

            foreach (ChannelsPeaks pk in channelsPeaks)
            {
                foreach (var common in allIndividualPeaks)
                {
                    if (pk.Channel == common.Detector)
                    {
                        pk.Peaks.Add(common.Name);
                    }
                }
                pk.Peaks = pk.Peaks.Distinct().ToList();
            }

            // Ordering channels by how many distinct names they carry decides which channel's
            // names lead the pairing order.
            channelsPeaks = channelsPeaks.OrderByDescending(p => p.Peaks.Count).ToList();

            foreach (ChannelsPeaks pk in channelsPeaks)
            {
                foreach (Channel channel in channelsCol)
                {
                    if (pk.Channel == channel.Name)
                    {
                        pk.SamplesData = channel.Samples;
                    }
                }

            }
            foreach (ChannelsPeaks common in channelsPeaks)
            {
                foreach (string pks in common.Peaks)
                {
                    peaks.Add(pks);
                }

            }
            peaks = peaks.Distinct().ToList();

            var sulfarsWrapper = new List<PeakObject>();

            // For names [A, B, C] the objects are A–B, B–C and C with an empty partner.
            for (int i = 0; i < peaks.Count; i++)
            {
                if (i < peaks.Count - 1)
                {
                    sulfarsWrapper.Add(new PeakObject
                    {
                        Name1 = peaks[i],
                        Name2 = peaks[i + 1],
                        PeaksWrappers =
                            new List<List<PeakWrapper>>(),
                        SamplesData = new Samples
                        (
                        )
                    });
                }
                else
                {
                    sulfarsWrapper.Add(new PeakObject
                    {
                        Name1 = peaks[i],
                        Name2 = "",
                        PeaksWrappers =
                            new List<List<PeakWrapper>>(),
                        SamplesData= new Samples
                        (
                        )
                    });
                }
            }

            // Each occurrence of Name1 opens its own list. The Name2 peak of the same chromatogram
            // is appended to it, giving [A, B] for each chromatogram that has both.
            foreach (PeakObject sOb in sulfarsWrapper)
            {
                foreach (PeakWrapper peak in allIndividualPeaks)
                {
                    if (sOb.Name1 == peak.Name)
                    {
                        sOb.PeaksWrappers.Add(new List<PeakWrapper> { peak });
                    }
                }
            }

            foreach (PeakObject sOb in sulfarsWrapper)
            {
                foreach (PeakWrapper peak in allIndividualPeaks)
                {
                    if (sOb.Name2 == peak.Name)
                    {
                        foreach (var pkLL in sOb.PeaksWrappers)
                        {
                            // pkLL[0] is always a Name1 peak, so matching by ChromId pairs peaks
                            // from the same run. A second Name2 peak in that run lands in a third
                            // slot, which the resolution step never reads.
                            if (pkLL[0].ChromId == peak.ChromId)
                            {
                                pkLL.Add(peak);
                            }
                        }
                    }
                }
            }

            // If Name1 appears on several channels, the Samples of the last such channel in
            // channelsPeaks order win.
            foreach (PeakObject sul in sulfarsWrapper)
            {
                foreach (ChannelsPeaks cPeak in channelsPeaks)
                {
                    foreach (var name in cPeak.Peaks)
                    {
                        if (sul.Name1 == name)
                        {
                            sul.SamplesData = cPeak.SamplesData;
                        }
                    }
                }
            }

            foreach (PeakObject sul in sulfarsWrapper)
            {
                double resRes = 0;
                int pairedCount = 0;
                foreach (var pkLL in sul.PeaksWrappers)
                {
                    if (pkLL.Count > 1) //если больше одного значения в ячейке, значит нашли два пика с одинаковым именем, определяем разрешение
                    {
                        pairedCount++;
                        var peakExA = pkLL[0];
                        var peakExB = pkLL[1];

                        // Null detectors are replaced by "" on the peaks themselves, so two peaks
                        // without a detector compare as the same channel.
                        if (peakExA.Detector == null)
                        {
                            peakExA.Detector = "";
                        }

                        if (peakExB.Detector == null)
                        {
                            peakExB.Detector = "";
                        }
                        // A pair across different detectors turns the whole sum NaN, and any later
                        // addition keeps it NaN. Three chromatograms with resolutions 1.4, 1.6 and
                        // 1.5 give 4.5/3 = 1.5; no paired entries give 0/0, NaN.
                        if (peakExA.Detector == peakExB.Detector)
                        {
                            double result2 = Gost34723_2021ex.FindResolution(peakExA, peakExB, sul.SamplesData);
                            resRes = resRes + result2;
                        }
                        else
                        {
                            resRes = Double.NaN;
                        }
                    }
                }
                // Divides by the chromatogram entries that have a partner peak.
                sul.Resolution = resRes / pairedCount;
                // Name1 found in fewer than two peaks, or a missing partner, forces NaN whatever
                // was averaged.
                if (sul.PeaksWrappers.Count < 2 | sul.Name2 == "")
                {
                    sul.Resolution = Double.NaN;
                }
            }
            return sulfarsWrapper;
        }
        /// <summary>
        /// Resolution of peak A followed by peak B is coefficient · (tB − tA) / (wB + wA). Each
        /// width is measured at a fraction of the peak's height above its straight baseline. The
        /// defaults are coefficient 1.177 and fraction 0.5. Only when A ends exactly where B begins
        /// is the valley examined, and a valley higher than the lower half-height switches to other
        /// fixed pairs.
        /// </summary>
        private static double FindResolution(PeakWrapper peakExA, PeakWrapper peakExB, Samples _samples)
        {
            var peakB = peakExB.Points;
            var peakA = peakExA.Points;

            int baselineBIndex, baselineEIndex;
            var baselineB = GetLine(peakExB, out baselineBIndex, out baselineEIndex, _samples);

            int baselineBIndexA, baselineEIndexA;
            var baselineA = GetLine(peakExA, out baselineBIndexA, out baselineEIndexA, _samples);

            double part = 0.5;
            double result = 1.177;

            var peakBTop = peakB.Top.Time;
            var peakBBegin = peakB.Begin.Time;


            var peakATop = peakA.Top.Time;
            var peakAEnd = peakA.End.Time;

            // Valley height is the smaller baseline-corrected signal at A's end and at B's start,
            // both read from A's sample data. With heights 100 and 80, a valley of 45 exceeds
            // min(50, 40) but not min(60.7, 48.56), giving coefficient 1.0 at fraction 0.607. A
            // valley of 50 exceeds both, giving 0.5 at 0.882.
            if (Math.Abs(peakAEnd - peakBBegin) < 0.000000001)
            {
                var samplesExtra = peakExA.Extras.GetExtraValue("Gost34723_2021Samples", _samples);
                var timeA = Math.Abs(samplesExtra.Data[baselineEIndexA] - baselineA.X2Y(baselineEIndexA));
                var timeB = Math.Abs(samplesExtra.Data[baselineBIndex] - baselineB.X2Y(baselineBIndex));
                var widthToBegin = timeA < timeB ? timeA : timeB;

                if (widthToBegin > 0)
                {
                    var peakHeight = peakExA.Height;
                    var minA = peakHeight * 0.5;
                    var peakBHeight = peakExB.Height;
                    var minB = peakBHeight * 0.5;

                    if (Math.Min(minA, minB) < widthToBegin)
                    {
                        var minA2 = peakHeight * 0.607;
                        minB = peakBHeight * 0.607;
                        if (Math.Min(minA2, minB) < widthToBegin)
                        {
                            result = 0.5;
                            part = 0.882;
                        }
                        else
                        {
                            result = 1.0;
                            part = 0.607;
                        }
                    }
                }
            }

            double partHeightWidthB = GetPartHeightWidth(peakExB, baselineB, baselineBIndex, baselineEIndex, part, _samples);
            double partHeightWidthBA = GetPartHeightWidth(peakExA, baselineA, baselineBIndexA, baselineEIndexA, part, _samples);

            // Times come from Points.Top. The difference is not taken as absolute, so B must
            // follow A for a positive result.
            double resolution = result * (peakBTop - peakATop) / (partHeightWidthB + partHeightWidthBA);
            return resolution;
        }
        /// <summary>
        /// Width in time units of the part of a peak that rises at least part·Height above the
        /// baseline. The scan takes the first index at or above the threshold as the start, and the
        /// index before the next drop below it as the end. If the signal never reaches the
        /// threshold, the whole peak span is returned; if it never drops back, the end stays at
        /// endIndex. Height 100, part 0.5 and corrected samples 10, 40, 60, 90, 70, 45 give a start
        /// at the 60 and an end at the 70.
        /// </summary>
        private static double GetPartHeightWidth(PeakWrapper peakEx, Line line, int beginIndex, int endIndex, double part, Samples _samples)
        {
            var pF = peakEx;
            var samples = pF.Extras.GetExtraValue("Gost34723_2021Samples", _samples);

            double height = pF.Height * part;

            int beginPartIndex = beginIndex;
            int endPartIndex = endIndex;

            for (int i = beginIndex; i < endIndex; i++)
            {
                double delta1 = Math.Abs(samples.Data[i] - line.X2Y(i));

                if (beginPartIndex == beginIndex)
                {
                    if (delta1 >= height)
                    {
                        beginPartIndex = i;
                    }
                }
                else if (delta1 < height)
                {
                    endPartIndex = i - 1;
                    break;
                }
            }
            double partWidth = samples.IndexToTime(endPartIndex, false) - samples.IndexToTime(beginPartIndex, false);
            return partWidth;
        }
        /// <summary>
        /// Straight baseline from the peak's begin response to its end response, in sample-index
        /// coordinates, so X2Y takes an index. The indices come from the peak's begin and end
        /// times. The begin is clamped at 0 and the end at the last sample.
        /// </summary>
        private static Line GetLine(PeakWrapper peakEx, out int beginIndex, out int endIndex, Samples _samples)
        {
            var peakF = peakEx;
            var samples = peakF.Extras.GetExtraValue("Gost34723_2021Samples", _samples);

            beginIndex = samples.TimeToIndex(peakF.Points.Begin.Time, false);
            endIndex = samples.TimeToIndex(peakF.Points.End.Time, false);

            if (beginIndex < 0) beginIndex = 0;
            if (endIndex >= samples.Data.Count) endIndex = samples.Data.Count - 1;

            return new Line(beginIndex, peakF.Points.Begin.Response, endIndex, peakF.Points.End.Response);
        }

        /// <summary>
        /// Builds report rows per used peak name, one per matching peak, with concentration, area,
        /// volume, uncertainties and an acceptability verdict. The extras read here are written by
        /// CalculationUncertainties and CalcRegressionCoefficients. A missing volume or
        /// absolute-uncertainty key makes First throw. notRound forces the round-trip format "R"
        /// and reports unrounded uncertainties.
        /// </summary>
        public static List<ReportPeaksWrapper> GetReportWrappers1(ReferencePackage reference, List<PeakWrapper> usedPeaksFull, List<string> usedPeaksFullString, string round, bool notRound)
        {
            if (notRound)
            {
                round = "R";
            }

            var peaksValues = new List<ReportPeaksWrapper>();

            foreach (string nm in usedPeaksFullString)
            {
                var values = new List<ReportPeaksWrapperInside>();
                peaksValues.Add(new ReportPeaksWrapper
                {
                    Name = nm,
                    Values = values
                });
            }

            foreach (ReportPeaksWrapper val in peaksValues)
            {
                foreach (PeakWrapper uPf in usedPeaksFull)
                {
                    if (val.Name == uPf.Name)
                    {
                        if (uPf.Function is PolynomialCalibrationFunction f)
                        {
                            // Equals(double.NaN) is true for NaN, unlike ==. NeedShow therefore
                            // needs a polynomial whose coefficients are neither all zero nor all
                            // NaN.
                            if (!f.K.All(v => v.Equals(0.0)))
                            {
                                if (!f.K.All(v => v.Equals(double.NaN)))
                                {
                                    val.NeedShow = true;
                                }
                            }
                        }

                        // A peak without the listed flag counts as listed here, while
                        // CalcRelativeDiscrepancy defaults the same key to false.
                        val.InHandBook = uPf.Extras.GetExtraValue(Gost34723InHandbook, true);

                        var conc = uPf.ConcStandard.Value;
                        var uRel = uPf.Extras.GetExtraValue("Gost34723_2021UncertaintyRelFull", double.NaN);
                        var deltaRel = new DeltaValueRounded(uRel, uRel, 2).Delta;
                        var uNorm = uPf.Extras.GetExtraValue("Gost34723_2021UncertaintyNorm", double.NaN);
                        var deltaNorm = new DeltaValueRounded(uNorm, uNorm, 2).Delta;
                        // Both values pass through DeltaValueRounded with 2 before comparing. A
                        // NaN on either side makes the comparison false, so the row stays
                        // acceptable unless the range check below overrides it.
                        var acceptability = deltaRel > deltaNorm ? Resources.CommonUnacceptable : Resources.CommonAcceptable;

                        var detector = uPf.Detector ?? "";

                        var isThereWarning = false;
                        var isLinear = false;

                        // Detectors other than PFD and PPFD are treated as linear. They get a
                        // warning when the concentration lies outside 40–60; both bounds still
                        // count as inside.
                        if (!(detector.ToLower().Contains(Resources.Gost34723DetectorPFD.ToLower()) |
                            detector.ToLower().Contains(Resources.Gost34723DetectorPPFD.ToLower())))
                        {
                            isLinear = true;

                            if (conc < 40 | conc > 60)
                            {
                                isThereWarning = true;
                            }
                        }

                        var metrologicalChMassConcMetr = ReqMetrChMassConcNominalConst.FirstOrDefault(
                                                    r => IsRefSynonim2(reference, uPf.Name.ToLower(), r.Key.ToLower()) ||
                                                    IsRefSynonim2(reference, uPf.Group.ToLower(), r.Key.ToLower()));

                        // Membership excludes each range's lower bound and includes its upper
                        // bound. A concentration of 14 is in range for the first key, while one of
                        // exactly 1 lies outside every range of every key.
                        bool concInRange = false;
                        if (metrologicalChMassConcMetr.Value != null)
                        {
                            foreach (var range in metrologicalChMassConcMetr.Value)
                            {
                                if (conc > range[0] & conc <= range[1])
                                {
                                    concInRange = true;
                                }
                            }
                        }

                        if (!concInRange)
                        {
                            acceptability = Resources.Gost34723NonNormalized;
                        }

                        // For any format other than "R", the first letter is replaced by G for the
                        // volume, so "F3" becomes "G3". Under "R" the raw uncertainties replace
                        // the rounded ones.
                        string roundInside = round;
                        if (round != "R")
                        {
                            char[] a = roundInside.ToCharArray();
                            a[0] = 'G';
                            roundInside = new string(a);
                        }
                        else
                        {
                            deltaRel = uRel;
                            deltaNorm = uNorm;
                        }


                        // The volume extra is cast straight to double, so it must hold a double,
                        // as GetAdditionalExtrasExpressions stores it.
                        var vol = uPf.Extras.First(e => e.Key == Gost34723Vol).Value != null ? ((double)uPf.Extras.First(e => e.Key == Gost34723Vol).Value).ToString(roundInside) : " ";
                        var area = (!Double.IsNaN(uPf.Area) | uPf.Area.IsNotNull() | !NumericExtension.IsZero(uPf.Area, 0.000000000000001)) ? uPf.Area.ToString(round) : " ";
                        // The absolute uncertainty is stored as F3 text and parsed back with
                        // MyConvert, which reads strings in the current culture.
                        var uAbs = uPf.Extras.First(e => e.Key == "Gost34723_2021UncertaintyAbs").Value != null ? MyConvert(uPf.Extras.First(e => e.Key == "Gost34723_2021UncertaintyAbs").Value) : double.NaN;

                        var reportPeaksWrapperInside = new ReportPeaksWrapperInside
                        {
                            Name = val.Name,
                            isLinear = isLinear,
                            notInRangeForLinears = isThereWarning,
                            Conc = Double.IsNaN(conc) ? " " : conc.ToString(CultureInfo.InvariantCulture),
                            Area = area,
                            Uabs = Double.IsNaN(uAbs) ? " " : uAbs.ToString(CultureInfo.InvariantCulture),
                            Uotn = Double.IsNaN(deltaRel) ? " " : deltaRel.ToString(CultureInfo.InvariantCulture),
                            Unorm = Double.IsNaN(deltaNorm) ? " " : deltaNorm.ToString(CultureInfo.InvariantCulture),
                            Vol = vol,
                            Acceptability = acceptability
                        };
                        val.Values.Add(reportPeaksWrapperInside);
                    }
                }
            }

            foreach (ReportPeaksWrapper pt in peaksValues)
            {
                // Sorting is by the concentration text, so the order is textual: "10" comes before
                // "9".
                pt.Values = pt.Values.OrderBy(c => c.Conc).ToList();
            }
            return peaksValues;
        }

        /// <summary>
        /// Relative uncertainty a − b·C from the value's range tables, using conc or, when conc is
        /// NaN, the value's own Conc. It marks the value as listed whenever both tables hold
        /// ranges. A concentration in no range returns NaN. A negative result for hydrogen sulfide
        /// returns 15 at once, so 15 − 15·20 = −285 becomes 15, while a mercaptan at 50 gives 30 −
        /// 10 = 20.
        /// </summary>
        private static double FindUo(PeakWrapper2Values values, ReferencePackage reference, double conc)
        {
            double uo = double.NaN;
            if (values.MetrologicalChMassConcTemp != null & values.MetrologicalChUoTemp != null)
            {
                var metrologicalChMassConc = values.MetrologicalChMassConcTemp.FirstOrDefault();
                var metrologicalChUo = values.MetrologicalChUoTemp.FirstOrDefault();
                if (metrologicalChUo != null && metrologicalChMassConc != null && metrologicalChMassConc.Count > 0 & metrologicalChUo.Count > 0)
                {
                    values.InHandBook = true;
                    for (int i = 0; i < metrologicalChMassConc.Count; i++)
                    {
                        var concInside = double.IsNaN(conc) ? values.Conc : conc;
                        if (concInside >= metrologicalChMassConc[i][0] & concInside <= metrologicalChMassConc[i][1])
                        {
                            uo = metrologicalChUo[i][0] - metrologicalChUo[i][1] * concInside;

                            if (uo < 0 && IsRefSynonim2(reference, values.Name, Resources.Gost34723HydrogenSulfide))
                            {
                                uo = 15;
                                return uo;
                            }
                        }
                    }
                }
            }

            return uo;
        }
        /// <summary>
        /// Builds per-name wrappers with one value per chromatogram. For each value it computes the
        /// spread of repeated measurements at the same concentration (ValuePairRkj) and its limit
        /// ratio·Uo (ValuePairRkjNorm). Each name's concentration bounds, clamped to 1–50, are
        /// appended to gradPeaks. Concentrations of a listed compound with fewer than three repeats
        /// are collected in ConcLessList.
        /// </summary>
        public static List<PeakWrapper2> CalcRelativeDiscrepancy(List<PeakWrapper> usedPeaksFull, string currentCalcString, CombineData data,
            ReferencePackage reference, ref List<PeakGradRelation> gradPeaks)
        {
            var peaksWrapper = new List<PeakWrapper2>();

            var conces = new List<double>();
            var peaksNames2 = new List<string>();

            foreach (PeakWrapper pR in usedPeaksFull)
            {
                double conc = ((!Double.IsNaN(pR.ConcStandard.Value) | pR.ConcStandard.Value.IsNotNull()) & !NumericExtension.IsZero(pR.ConcStandard.Value, 0.000000000000001)) ? pR.ConcStandard.Value : pR.Conc.Value;
                peaksNames2.Add(pR.Name);
                conces.Add(conc);
            }
            peaksNames2 = peaksNames2.Distinct().ToList();

            foreach (string nm in peaksNames2)
            {
                peaksWrapper.Add(new PeakWrapper2 { Name = nm, Values = new List<PeakWrapper2Values>(), ConcLessList = new List<string>() });
            }

            foreach (PeakWrapper2 pW in peaksWrapper)
            {
                foreach (PeakWrapper uPn in usedPeaksFull)
                {
                    if (pW.Name == uPn.Name)
                    {
                        if (uPn.Function is PolynomialCalibrationFunction f)
                        {
                            if (!f.K.All(v => v.Equals(0.0)))
                            {
                                if (!f.K.All(v => v.Equals(double.NaN)))
                                {
                                    pW.NeedShow = true;
                                }
                            }
                        }
                        // Each used peak of the name adds one value tied to its chromatogram id;
                        // the remaining fields are filled in the next pass.
                        pW.Values.Add(new PeakWrapper2Values
                        {
                            Name = uPn.Name,
                            IsLinearDetector = false,
                            Conc = 0.0,
                            Chrom = uPn.ChromId,
                            ChromDate = uPn.ChromDate,
                            ChromNum = uPn.ChromNumber.ToString(),
                            K = new List<double>(),
                            Height = 0.0,
                            Resp = 0.0,
                            Vol = 0.0,
                            ValuePairRkjNorm = 0.0,
                            InHandBook = uPn.Extras.GetExtraValue(Gost34723InHandbook, false),
                            MetrologicalChMassConcTemp = new List<List<List<double>>>(),
                            MetrologicalChUoTemp = new List<List<List<double>>>()
                        });
                    }
                }
            }

            foreach (PeakWrapper2 pw in peaksWrapper)
            {
                foreach (PeakWrapper uPf in usedPeaksFull)
                {
                    if (pw.Name == uPf.Name)
                    {
                        // Both branches of the condition give ConcStandard.Value.
                        var conc = ((!Double.IsNaN(uPf.ConcStandard.Value) | uPf.ConcStandard.Value.IsNotNull()) & !NumericExtension.IsZero(uPf.ConcStandard.Value, 0.000000000000001)) ? uPf.ConcStandard.Value : uPf.ConcStandard.Value;

                        foreach (var wrapper2Values in pw.Values)
                        {
                            if (wrapper2Values.Chrom == uPf.ChromId)
                            {
                                // Tables are added only when the compound is found. FindUo then
                                // reads an empty list as not listed and returns NaN.
                                var metrologicalChMassConcMetr = MetrologicalChMassConcConst.FirstOrDefault(
                                    r => IsRefSynonim2(reference, wrapper2Values.Name, r.Key) ||
                                         IsRefSynonim2(reference, uPf.Group, r.Key));

                                if (metrologicalChMassConcMetr.Key != null & metrologicalChMassConcMetr.Value != null)
                                {
                                    wrapper2Values.MetrologicalChMassConcTemp.Add(metrologicalChMassConcMetr.Value);
                                }

                                var metrologicalChUoMetr = MetrologicalChUoConst.FirstOrDefault(
                                    r => IsRefSynonim2(reference, wrapper2Values.Name, r.Key) ||
                                         IsRefSynonim2(reference, uPf.Group, r.Key));

                                if (metrologicalChMassConcMetr.Key != null & metrologicalChMassConcMetr.Value != null)
                                {
                                    wrapper2Values.MetrologicalChUoTemp.Add(metrologicalChUoMetr.Value);
                                }

                                var detector = uPf.Detector ?? "";

                                if (!(detector.ToLower().Contains(Resources.Gost34723DetectorPFD.ToLower()) |
                                    detector.ToLower().Contains(Resources.Gost34723DetectorPPFD.ToLower())))
                                {
                                    wrapper2Values.IsLinearDetector = true;
                                }

                                wrapper2Values.Conc = conc;
                                wrapper2Values.K = GetCalibrationCoeffs(uPf.Function);
                                wrapper2Values.Height = uPf.Height;
                                wrapper2Values.Resp = uPf.Area;
                                wrapper2Values.Vol = MyConvert(uPf.Extras.First(e => e.Key == Gost34723Vol).Value);
                                wrapper2Values.RespCol = new List<double>();
                                wrapper2Values.ConcCol = new List<double>();
                                wrapper2Values.VolCol = new List<double>();
                                wrapper2Values.ConcCount = 0;
                            }
                        }
                    }
                }
            }

            // Every value collects all values of the same name with an equal concentration, itself
            // included, across all wrappers. With three chromatograms at 10 and two at 20, each
            // value at 10 gets a ConcCount of 3 and three responses.
            foreach (PeakWrapper2 ws in peaksWrapper)
            {
                foreach (PeakWrapper2Values wV in ws.Values)
                {
                    foreach (PeakWrapper2 ws2 in peaksWrapper)
                    {
                        foreach (PeakWrapper2Values wV2 in ws2.Values)
                        {
                            if (wV2.Name == wV.Name & NumericExtension.IsEqual(wV2.Conc, wV.Conc, 0.000000000000001))
                            {
                                wV.ConcCol.Add(wV2.Conc);
                                wV.VolCol.Add(wV2.Vol);
                                wV.RespCol.Add(wV2.Resp);
                                wV.ConcCount++;
                            }
                        }
                    }
                }
            }

            foreach (PeakWrapper2 pw in peaksWrapper)
            {
                var koncGrad = new List<double>();

                foreach (PeakWrapper2Values pwV in pw.Values)
                {
                    koncGrad.Add(pwV.Conc);
                }
                koncGrad = koncGrad.Distinct().ToList();
                // Max and Min need at least one value, which each wrapper has because its name
                // came from a peak. Bounds are clamped before being recorded, so concentrations
                // spanning 0.5–60 are stored as 1–50.
                double concMax = koncGrad.Max();
                if (concMax > 50)
                {
                    concMax = 50;
                }

                double concMin = koncGrad.Min();
                if (concMin < 1)
                {
                    concMin = 1;
                }

                // создаем оболочку для пиков и записываем минимальное и максимальное значения концентраций 

                gradPeaks.Add(new PeakGradRelation
                {
                    Name = pw.Name,
                    Cmin = concMin,
                    Cmax = concMax
                });

                foreach (PeakWrapper2Values pwV in pw.Values)
                {
                    double ratio = 0.8;
                    // Uo at the value's own concentration. pw.InHandBook ends with the flag of the
                    // last value processed.
                    double uo = FindUo(pwV, reference, Double.NaN);
                    pw.InHandBook = pwV.InHandBook;
                    double max = double.NaN;
                    double min = double.NaN;
                    double average = double.NaN;

                    // Linear detectors measure the spread of the factors conc·V/A over the
                    // repeats, skipping zero or NaN entries. Factors 0.10, 0.11 and 0.12 give
                    // 100·0.02/0.11 ≈ 18.2 %. With no usable factor, max, min and the mean stay
                    // NaN.
                    if (pwV.IsLinearDetector)
                    {
                        var kFactoList = new List<double>();

                        for (int i = 0; i < pwV.ConcCount; i++)
                        {
                            if (!pwV.ConcCol[i].IsZeroOrNan(0.000000000000001) & !pwV.RespCol[i].IsZeroOrNan(0.000000000000001))
                            {
                                double kFaktorSum = pwV.ConcCol[i] * pwV.VolCol[i] / pwV.RespCol[i];
                                kFactoList.Add(kFaktorSum);
                            }
                        }
                        if (kFactoList.Count > 0)
                        {
                            max = kFactoList.Max();
                            min = kFactoList.Min();
                            average = kFactoList.Sum() / kFactoList.Count;
                        }

                        pwV.ValuePairRkjNorm = ratio*uo;
                    }
                    else
                    {
                        if (pwV.Conc > concMin & pwV.Conc < concMax)
                        {
                            var uMin = FindUo(pwV, reference, concMin);
                            var uMax = FindUo(pwV, reference, concMax);

                            // Interpolates the ratio linearly between 0.8 at concMin and 0.65 at
                            // concMax. For concMin 1, concMax 50 and Conc 25.5: 0.8 - 0.5·0.15 =
                            // 0.725. Values equal to either bound fall to the else branch, which
                            // assigns them separately.
                            ratio = 0.8 - ((pwV.Conc - concMin) / (concMax - concMin)) * (0.8 - 0.65);
                        }
                        else
                        {
                            if (pwV.Conc == concMax)
                            {
                                ratio = 0.65;
                            }

                            if (pwV.Conc == concMin)
                            {
                                ratio = 0.8;
                            }

                            // Outside 1–50 no ratio applies and the norm becomes NaN. Because
                            // concMax is clamped to 50, a value of 60 lands here.
                            if (pwV.Conc > 50 | pwV.Conc < 1)
                            {
                                ratio = double.NaN;
                            }
                        }
                        // Non-linear detectors take the spread of the raw responses: 1000, 1050
                        // and 1100 give 100·100/1050 ≈ 9.5 %.
                        max = pwV.RespCol.Max();
                        min = pwV.RespCol.Min();
                        average = pwV.RespCol.Sum() / pwV.RespCol.Count;
                    }

                    pwV.ValuePairRkjNorm = ratio * uo;
                    pwV.ValuePairRkj = 100 * (max - min) / average;

                    var metrologicalChMassConcMetr = MetrologicalChMassConcConst.FirstOrDefault(
                        r => IsRefSynonim2(reference, pwV.Name.ToLower(), r.Key.ToLower()));

                    // Only compounds found in the range table are checked for too few repeats, and
                    // zero concentrations are ignored.
                    if (metrologicalChMassConcMetr.Key != null & metrologicalChMassConcMetr.Value != null)
                    {
                        if (pwV.ConcCount < 3 && !(pwV.Conc == 0))
                        {
                            pw.ConcLessList.Add(pwV.Conc.ToString(CultureInfo.InvariantCulture));
                        }
                    }

                }
            }

            foreach (PeakWrapper2 pw in peaksWrapper)
            {
                if (pw.ConcLessList.Count > 0)
                {
                    pw.ConcLessList = pw.ConcLessList.Distinct().ToList();
                }
            }

            foreach (PeakWrapper2 pw in peaksWrapper)
            {
                pw.Values = pw.Values.OrderBy(c => c.Conc).ToList();
            }
            return peaksWrapper;

        }
        /// <summary>
        /// For each used peak, stores the relative and absolute uncertainty of its standard
        /// concentration, plus the nominal uncertainty for that concentration from the nominal
        /// table. The listed flag is reset to false first and set true only when the compound has a
        /// table entry. GetAdditionalExtrasExpressions writes NaN under the same relative and norm
        /// keys, so whichever of the two runs later decides what those keys hold.
        /// </summary>
        public static void CalculationUncertainties(List<PeakWrapper> usedPeaksFull, string round, CombineData data, ReferencePackage reference)
        {
            foreach (PeakWrapper uPf in usedPeaksFull)
            {
                uPf.Extras.AddOrSet(new Extra { Key = Gost34723InHandbook, Group = "IH", Value =false });
                // A zero standard concentration becomes NaN, so rel comes out NaN rather than
                // infinite.
                var conc = ((!Double.IsNaN(uPf.ConcStandard.Value) | uPf.ConcStandard.Value.IsNotNull()) & !NumericExtension.IsZero(uPf.ConcStandard.Value, 0.000000000000001)) ? uPf.ConcStandard.Value : double.NaN;
                if (NumericExtension.IsZero(conc, 0.000000000000001))
                {
                    conc = double.NaN;
                }

                var abs = (!Double.IsNaN(uPf.ConcStandard.Delta) | uPf.ConcStandard.Delta.IsNotNull() | !NumericExtension.IsZero(uPf.ConcStandard.Delta, 0.000000000000001)) ? uPf.ConcStandard.Delta : 0.0;

                // A delta of 0.5 at concentration 10 gives 5, stored both as F2 text and as the
                // double 5.
                double rel = abs / conc * 100;

                uPf.Extras.AddOrSet(new Extra { Key = Id + UncertaintyRel, Group = "UO", Value = rel.ToString("F2") });
                uPf.Extras.AddOrSet(new Extra { Key = Id + UncertaintyRelFull, Group = "UO", Value = rel });

                uPf.Extras.AddOrSet(new Extra { Key = Id + UncertaintyAbs, Group = "UA", Value = abs.ToString("F3") });

                double uNorm = double.NaN;

                var names = new List<List<double>>();

                var metrologicalChMassConcMetr = ReqMetrChMassConcNominalConst.FirstOrDefault(
                                                    r => IsRefSynonim2(reference, uPf.Name.ToLower(), r.Key.ToLower()) ||
                                                    IsRefSynonim2(reference, uPf.Group.ToLower(), r.Key.ToLower()));

                // The | evaluates both sides. With no matching key the default pair has both Key
                // and Value null, and the block is skipped.
                if ((metrologicalChMassConcMetr.Key != null) | (metrologicalChMassConcMetr.Value != null))
                {
                    names = metrologicalChMassConcMetr.Value;
                    if (names.Count > 0)
                    {
                        uPf.Extras.AddOrSet(new Extra { Key = Gost34723InHandbook, Group = "IH", Value = true });
                        // Bounds are inclusive and the last matching range wins. For the first
                        // key, 10 falls in 1.40000001–14 and gets norm 4. A NaN concentration
                        // matches nothing and stores NaN.
                        foreach (var nm in names)
                        {
                            if (conc >= nm[0] & conc <= nm[1])
                            {
                                uNorm = nm[2];
                            }
                        }
                        uPf.Extras.AddOrSet(new Extra { Key = Id + UncertaintyNorm, Group = "UN", Value = uNorm });
                    }
                }
            }
        }
        /// <summary>
        /// Computes calibration coefficients and equation text for each GetGradKoeffsWrapper entry,
        /// and records volumes on the used peaks. Linear mode stores one coefficient, the mean of
        /// conc·V/A. Otherwise it stores [intercept, slope] of a straight-line fit of log10 mean
        /// response against log10(conc·V), which Concentration inverts.
        /// </summary>
        public static void CalcRegressionCoefficients(GostP53367Settings settingsGost, List<GradKoeffsWrapper> gradKoeffsWrapper,
            List<Chromatogram.Model.Chromatogram> allChroms, List<PeakWrapper> usedPeaksFull, List<PeakWrapper> usedPeaks,
            ref List<string> usedPeaksFullString, bool needLinearCalc)
        {
            foreach (PeakWrapper uPf in usedPeaksFull)
            {
                foreach (Chromatogram.Model.Chromatogram chr in allChroms)
                {
                    // A chromatogram matches when both its number and its date agree.
                    if (chr.Number == uPf.ChromNumber & chr.AnalyseDate == uPf.ChromDate)
                    {
                        // The same key is written again as a double by
                        // GetAdditionalExtrasExpressions at the end of this method.
                        uPf.Extras.AddOrSet(new Extra { Key = Gost34723_2021ex.Gost34723Vol, Group = "V", Value = chr.Sample.Volume.Value.ToString("R") });
                    }
                }
            }

            // The ref list is reassigned, so the caller's variable receives the new de-duplicated
            // list of names.
            usedPeaksFullString.AddRange(usedPeaksFull.Select(uPn => uPn.Name));
            usedPeaksFullString = usedPeaksFullString.Distinct().ToList();

            if (needLinearCalc)  // для линейных
            {
                foreach (var gr in gradKoeffsWrapper)
                {
                    double cFaktor = double.NaN;
                    var kFactoList = new List<double>();

                    // Entries with zero or NaN concentration or response are skipped, which drops
                    // the zero entries GetGradKoeffsWrapper creates for chromatograms lacking the
                    // peak. Points (10, 1, 2000) and (20, 1, 4100) give factors 0.005 and ≈
                    // 0.00488, with a mean ≈ 0.00494.
                    for (int i = 0; i < gr.Values.Count; i++)
                    {
                        if (!gr.Values[i].Conc.IsZeroOrNan(0.000000000000001) & !gr.Values[i].Resp.IsZeroOrNan(0.000000000000001))
                        {
                            double kFaktorSum = gr.Values[i].Conc * gr.Values[i].Vol / gr.Values[i].Resp;
                            kFactoList.Add(kFaktorSum);
                        }
                    }

                    // An empty factor list makes Max throw. The catch leaves cFaktor NaN, which
                    // the equation step then shows as "-".
                    try
                    {
                        double max = kFactoList.Max();
                        double min = kFactoList.Min();
                        cFaktor = kFactoList.Sum() / kFactoList.Count;
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                    
                    gr.Koeffs.Add(cFaktor);
                }
            }
            else // для остальных (нелинейных)
            {
                foreach (var gr in gradKoeffsWrapper)
                {
                    var x = new List<double>();
                    var y = new List<double>();
                    var cMass= new List<double>();
                    var respMass = new List<double>();

                    var concetrValue = new List<double>();
                    var averageRespond = new List<double>();

                    // Points with zero concentration, volume or response are dropped. Responses at
                    // equal conc·V are averaged into one log-log point, so responses 100 and 120
                    // at conc·V 10 give (1, log10 110 ≈ 2.041).
                    foreach (var grValue in gr.Values)
                    {
                        if (!(grValue.Conc == 0 | grValue.Vol == 0 | grValue.Resp == 0))
                        {
                            cMass.Add(grValue.Conc * grValue.Vol);
                            respMass.Add(grValue.Resp);
                        }
                    }
                    var concenList = cMass.Distinct().ToList();
                    foreach (double conc in concenList)
                    {
                        var oneConcRespond = new List<double>();
                        for (int i = 0; i < cMass.Count; i++)
                        {
                            if (conc == cMass[i])
                            {
                                oneConcRespond.Add(respMass[i]);
                            }

                        }
                        concetrValue.Add(conc);
                        double average = oneConcRespond.Sum() / oneConcRespond.Count;
                        averageRespond.Add(average);

                        x.Add(Math.Log10(conc));
                        y.Add(Math.Log10(average));
                    }

                    // The intercept B is added before the slope K; Concentration and the equation
                    // text read them in that order.
                    var pointD = PointD.CalcLinear(x, y);

                    x.Clear();
                    y.Clear();
                    cMass.Clear();
                    respMass.Clear();

                    concetrValue.Clear();
                    averageRespond.Clear();

                    gr.Koeffs.Add(pointD.B);
                    gr.Koeffs.Add(pointD.K);
                }
            }

            foreach (GradKoeffsWrapper gr in gradKoeffsWrapper)
            {
                // The number format is forced to exponent notation: "F3" or "G3" becomes "E3".
                string valRound = settingsGost.Round;
                valRound = valRound.Replace("F", "E");
                valRound = valRound.Replace("G", "E");

                // The linear equation reads C = k ∙ A/q, and a NaN factor is shown as "-". The
                // non-linear branch adds two equation strings instead of one.
                if (needLinearCalc)
                {
                    var first2 = "";
                    if (gr.Koeffs[0] >= 0)
                    {
                        first2 = ((gr.Koeffs[0]).ToString(valRound));
                    }
                    else
                    {
                        first2 = (" - " + (gr.Koeffs[0]).ToString(valRound));
                    }

                    string eq;
                    if (double.IsNaN(gr.Koeffs[0]))
                    {
                        eq = "-";
                    }
                    else
                    {
                        eq = ("C = " + first2 + " ∙ A/q");
                    }
                    gr.Equation.Add(eq);
                }
                else
                {
                    var first = "";
                    if (gr.Koeffs[0] >= 0)
                    {
                        first = ("+" + (gr.Koeffs[0]).ToString(valRound));
                    }
                    else
                    {
                        first = (gr.Koeffs[0]).ToString(valRound);
                    }

                    string second;
                    if (gr.Koeffs[1] >= 0)
                    {
                        second = ((gr.Koeffs[1]).ToString(valRound));
                    }
                    else
                    {
                        second = (" - " + (gr.Koeffs[1]).ToString(valRound));
                    }

                    // The power form shows 10 to the intercept as the factor and the slope as the
                    // exponent. Intercept 1 and slope 2 give A = 10 ∙ (C∙q)^2 in the chosen
                    // format.
                    var first1 = (Math.Pow(10, gr.Koeffs[0])).ToString(valRound);

                    string eq;
                    string eq2;
                    if (double.IsNaN(gr.Koeffs[0]) | double.IsNaN(gr.Koeffs[1]))
                    {
                        eq = "-";
                        eq2 = "-";
                    }
                    else
                    {
                        eq = ("A =" + first1 + " ∙ (C∙q)^" + second);
                        eq2 = ("Lg(A) =" + second + "∙Lg(C∙q)" + first);
                    }
                    gr.Equation.Add(eq);
                    gr.Equation.Add(eq2);
                }
            }

            // Also sets the double volume extras and resets the relative and norm uncertainty
            // extras to NaN on every used peak.
            GetAdditionalExtrasExpressions(usedPeaksFull, allChroms); 
        }

        private static double MyConvert(object str)
        {
            double conv = double.NaN;

            try
            {
                conv = Convert.ToDouble(str);
            }
            catch (Exception)
            {
                // ignored
            }
            return conv;
        }
        /// <summary>
        /// True when the names are equal ignoring case, or when both appear among the names of the
        /// first reference component that lists name1. It returns false whenever the reference has
        /// no component list, even for equal names. Both names must be non-null for the regex
        /// checks.
        /// </summary>
        public static bool IsRefSynonim2(ReferencePackage reference, string name1, string name2)  // проверяет является ли вещество 2ого параметра синонимом к 1ому 
        {
            var references = reference.Components;
            if (references == null)
            {
                return false;
            }

            // Formula-like names typed with Cyrillic С, Н or О followed by Н, О or digits are
            // rewritten with Latin C, H and O. A Cyrillic "СН4" thus equals a Latin "CH4". The
            // replacement covers the whole string once any such run occurs.
            if (Regex.IsMatch(name1, "[СНО][НО0-9]+"))
            {
                name1 = name1.Replace("С", "C").Replace("Н", "H").Replace("О", "O");
            }

            if (Regex.IsMatch(name2, "[СНО][НО0-9]+"))
            {
                name2 = name2.Replace("С", "C").Replace("Н", "H").Replace("О", "O");
            }
            if (string.Equals(name1, name2, StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }

            // name1 is matched with the invariant culture and name2 with the current culture. Only
            // the first component listing name1 is searched.
            var component = references.FirstOrDefault(c => c.Names.Any(n => string.Equals(n, name1, StringComparison.InvariantCultureIgnoreCase)));
            if (component == null)
            {
                return false;
            }

            return component.Names.Any(n => string.Equals(n, name2, StringComparison.CurrentCultureIgnoreCase));
        }
        /// <summary>
        /// For each peak, copies the sample volume of the chromatogram with the same number and
        /// date into both volume keys as a double. The norm and relative uncertainty keys are set
        /// to NaN even when no chromatogram matches.
        /// </summary>
        public static void GetAdditionalExtrasExpressions(List<PeakWrapper> usedPeaks, List<Chromatogram.Model.Chromatogram> allChrss)
        {
            foreach (PeakWrapper uPs in usedPeaks)
            {
                foreach (Chromatogram.Model.Chromatogram chr in allChrss)
                {
                    if (chr.Number == uPs.ChromNumber & chr.AnalyseDate == uPs.ChromDate)
                    {
                        uPs.Extras.AddOrSet(new Extra { Key = Gost34723_2021ex.Gost34723Vol, Group = "V", Value = chr.Sample.Volume.Value });
                        uPs.Extras.AddOrSet(new Extra { Key = Id + Gost34723_2021ex.Volume, Group = "V", Value = chr.Sample.Volume.Value });
                    }
                }
                uPs.Extras.AddOrSet(new Extra { Key = Id + UncertaintyNorm, Group = "UN", Value = double.NaN });
                uPs.Extras.AddOrSet(new Extra { Key = Id + UncertaintyRel, Group = "UO", Value = double.NaN });
            }
        }
        /// <summary>
        /// Returns all polynomial coefficients, or the single K of an average or tabular function.
        /// Any other function type, or null, gives an empty list.
        /// </summary>
        private static List<double> GetCalibrationCoeffs(CalibrationFunction func)
        {
            var rez = new List<double>();
            if (func is PolynomialCalibrationFunction polynomial)
            {
                rez.AddRange(polynomial.K);
            }
            else if (func is AverageCalibrationFunction average)
            {
                rez.Add(average.K);
            }
            else if (func is TabularCalibrationFunction tabular)
            {
                rez.Add(tabular.K);
            }
            return rez;
        }
        /// <summary>
        /// Builds one calibration wrapper per peak name, with one entry per chromatogram id found
        /// among the used peaks, so every name has the same number of entries. A chromatogram
        /// without that name gets an entry with an empty detector and zero values, which the later
        /// filters skip. A NaN standard concentration becomes 0, and when a name occurs twice in
        /// one chromatogram the last peak wins.
        /// </summary>
        public static List<GradKoeffsWrapper> GetGradKoeffsWrapper(List<PeakWrapper> usedPeaksFull)
        {
            var gradKoeffsWrapper = new List<GradKoeffsWrapper>();

            var chrDate = new List<string>();
            var gtadPeakName = new List<string>();
            foreach (PeakWrapper pW in usedPeaksFull)
            {
                chrDate.Add(pW.ChromId);
                gtadPeakName.Add(pW.Name);
            }
            gtadPeakName = gtadPeakName.Distinct().ToList();
            chrDate = chrDate.Distinct().ToList();

            foreach (var nm in gtadPeakName)
            {
                var gr = new GradKoeffsWrapper();

                gr.Name = nm;
                gr.DetectorsAreNotEqual = false;
                gr.DetectorsAreAllLinear = false;
                gr.Equation = new List<string>();
                gr.Koeffs = new List<double>();

                var rr = new List<GradKoeffsValuesWrapper>();

                foreach (var ch in chrDate)
                {
                    string detectorValue = "";
                    double concValue = 0.0;
                    double respValue = 0.0;
                    double volume = 0.0;
                    foreach (PeakWrapper pk in usedPeaksFull)
                    {
                        if (pk.Name == nm && pk.ChromId == ch)
                        {
                            detectorValue = pk.Detector;
                            concValue = double.IsNaN(pk.ConcStandard.Value) ? 0.0 : pk.ConcStandard.Value;
                            respValue = pk.Area;
                            volume = pk.Volume;
                        }
                    }

                    rr.Add(new GradKoeffsValuesWrapper
                    {
                        Name = gr.Name,
                        ChromId = ch,
                        Detector = detectorValue,
                        Conc = concValue,
                        Resp = respValue,
                        Vol = volume
                    });
                }
                gr.Values = rr;
                gradKoeffsWrapper.Add(gr);
            }

            // A name is flagged when any non-empty detector differs from its first non-empty
            // detector.
            foreach (GradKoeffsWrapper grW1 in gradKoeffsWrapper)
            {
                string det1 = grW1.Values.Select(v => v.Detector).FirstOrDefault(d => !string.IsNullOrEmpty(d)) ?? "";
                foreach (GradKoeffsValuesWrapper gradValue in grW1.Values)
                {
                    if (gradValue.Detector != "" && det1 != "" && gradValue.Detector != det1)
                    {
                        grW1.DetectorsAreNotEqual = true;
                    }
                }
            }

            // Only names on a single detector are checked. A detector other than PFD and PPFD,
            // including an empty one, counts as linear.
            foreach (GradKoeffsWrapper grW1 in gradKoeffsWrapper)
            {
                if (!grW1.DetectorsAreNotEqual)
                {

                    var det1 = grW1.Values.Select(v => v.Detector).FirstOrDefault(d => !string.IsNullOrEmpty(d)) ?? "";

                    if (!(det1.ToLower().Contains(Resources.Gost34723DetectorPFD.ToLower()) |
                        det1.ToLower().Contains(Resources.Gost34723DetectorPPFD.ToLower())))

                    {
                        grW1.DetectorsAreAllLinear = true;
                    }
                }
            }

            return gradKoeffsWrapper;
        }
    }
}
