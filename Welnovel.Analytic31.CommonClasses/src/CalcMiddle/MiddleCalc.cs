/*
 * Averages formula results of a chromatogram package across its chromatograms and assembles a
 * CalcMiddleResult. The entry point first runs the externally assigned CalcMiddleProcess. It then
 * averages the slots marked IgnoreZero or WithZero into the main chromatogram's peaks and
 * recalculates the slots marked Recalc. Next it sums member values into group peaks and wraps
 * everything in lazy report lines. Averaging runs before recalculation, and group sums are taken
 * only after both.
 */
namespace Welnovel.Analytic31.CommonClasses.CalcMiddle
{
    using Chromatogram.Model;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class MiddleCalc
    {
        /// <summary>
        /// Shared by all callers through this static field. Once it holds a non-null delegate, any
        /// further assignment throws. CalcMiddleResult invokes it unguarded, so it must be assigned
        /// before the first call.
        /// </summary>
        private static Action<ChromatogramPackage> _calcMiddleProcess;

        public static Action<ChromatogramPackage> CalcMiddleProcess
        {
            get
            {
                return _calcMiddleProcess;
            }
            set
            {
                if (_calcMiddleProcess != null)
                {
                    throw new Analytic31Exception("CalcMiddleProcess");
                }
                _calcMiddleProcess = value;
            }
        }

        public static T CalcMiddleResult<T>(this ChromatogramPackage pack, CalcMiddleSettings settings) where T: CalcMiddleResult, new()
        {
            // A null package yields default(T), which is null because T is constrained to a class.
            if (pack == null)
            {
                return default(T);
            }
            // Purposes stay set to Analysis through the whole computation and are restored only
            // after both result arrays are built.
            Utils.SetAllPurpose(pack, ChromatogramPurpose.Analysis);
            CalcMiddleProcess(pack);
            if (settings != null)
            {
                CalcMiddleFormulaResults(pack, settings.GetMiddleRules());
                CalcFormulaMiddle(pack, settings.CountRepeat, settings.GetRecalcRules());
            }
            T local = new T();
            local.Package = pack;
            local.CalcMidle = Utils.GetResult(pack.Chromatogram, false, true).ToArray();
            // Group peaks are ordered by top time, then by name. Peaks without points get
            // double.MinValue and so sort first.
            local.CalcGroup = Utils.GetResult(pack.Chromatogram, true, true).OrderBy(a => GetTime(a.Peak.Points)).ThenBy(a => a.Peak.Name).ToArray();
            CalcGroupFormulaSum(local.CalcGroup);
            Utils.RestorePurpose(pack);
            // Both report lines are lazy iterators. GetGroupPeaks and GetParallelPeaks therefore
            // run only when a caller enumerates them, after purposes are restored, and again on
            // each enumeration.
            local.ReportLineGroups = ToReportLineGroup(local.CalcGroup, pack);
            local.ReportLine = ToReportLineClassic(local.CalcMidle, pack);
            return local;
        }

        /// <summary>
        /// Skipped when no slot is marked Recalc. Otherwise it recomputes only the peak formulas
        /// whose index is a Recalc key, and no chromatogram formulas, with count taken from
        /// CountRepeat.
        /// </summary>
        private static void CalcFormulaMiddle(ChromatogramPackage pack, int count, MiddleFormulaRule[] rules)
        {
            if (rules.Length != 0)
            {
                Utils.FillMiddleFormula(pack);
                CalculateFormulaParams args = new CalculateFormulaParams {
                    CalcChromatogram = i => false,
                    CalcPeak = i => rules.Any(a => a.Key == i)
                };
                Utils.FormulaCalculate(pack, count, args);
            }
        }

        /// <summary>
        /// For each group peak whose Tag holds a Peak array, each of the ten slots becomes the sum
        /// of that slot across the array. For example, members holding 1.5 and 2.5 give 4.0. Peaks
        /// with any other Tag keep their values.
        /// </summary>
        private static void CalcGroupFormulaSum(ResultPeak[] groups)
        {
            foreach (ResultPeak peak in groups)
            {
                Peak[] tag = peak.Peak.Tag as Peak[];
                if (tag != null)
                {
                    for (int i = 0; i < 10; i++)
                    {
                        peak.Peak.FormulaResult[i] = tag.Sum(a => a.FormulaResult[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Each peak channel of the main chromatogram collects its own peak plus the peaks with the
        /// same peak and channel names from every chromatogram in the package. The average for each
        /// rule is written back to the main peak only.
        /// </summary>
        private static void CalcMiddleFormulaResults(ChromatogramPackage pack, MiddleFormulaRule[] rules)
        {
            if (rules.Length != 0)
            {
                Dictionary<PeakChannel, List<Peak>> dictionary = new Dictionary<PeakChannel, List<Peak>>();
                foreach (PeakChannel channel in pack.Chromatogram.AllPeakChannel(true))
                {
                    dictionary[channel] = new List<Peak> { channel.Peak };
                }
                foreach (Chromatogram chromatogram in pack.Chromatograms)
                {
                    foreach (PeakChannel channel2 in chromatogram.AllPeakChannel(true))
                    {
                        PeakChannel cachePeakChannel = channel2;
                        // Matching is by names only. The first entry found wins, and peaks with no
                        // match in the main chromatogram are ignored.
                        KeyValuePair<PeakChannel, List<Peak>> pair = dictionary.FirstOrDefault<KeyValuePair<PeakChannel, List<Peak>>>(a => (a.Key.Peak.Name == cachePeakChannel.Peak.Name) && (a.Key.Channel.Name == cachePeakChannel.Channel.Name));
                        if (pair.Key != null)
                        {
                            pair.Value.Add(cachePeakChannel.Peak);
                        }
                    }
                }
                foreach (KeyValuePair<PeakChannel, List<Peak>> pair2 in dictionary)
                {
                    PeakChannel key = pair2.Key;
                    List<Peak> list = pair2.Value;
                    foreach (MiddleFormulaRule rule in rules)
                    {
                        FormulaRuleType type = rule.Type;
                        double sum = 0.0;
                        int count = 0;
                        foreach (Peak peak1 in list)
                        {
                            double value = peak1.FormulaResult[rule.Key];
                            sum += value;
                            // Every value is added to the sum, but IgnoreZero counts only values
                            // that differ from zero by more than double.Epsilon. For values 0, 2
                            // and 4, WithZero gives 6/3 = 2 and IgnoreZero gives 6/2 = 3.
                            if (type == FormulaRuleType.IgnoreZero)
                            {
                                if (!Utils.IsSame(value, 0.0, double.Epsilon))
                                {
                                    count++;
                                }
                            }
                            else if (type == FormulaRuleType.WithZero)
                            {
                                count++;
                            }
                            else
                            {
                                // Not reached through CalcMiddleResult, which passes only the
                                // output of GetMiddleRules.
                                throw new Analytic31Exception($"Неизвестный тип усреднения {type}");
                            }
                        }
                        // With IgnoreZero and all values zero, count stays 0, so the slot is set
                        // to 0.0 instead of dividing by zero.
                        key.Peak.FormulaResult[rule.Key] = (count > 0) ? (sum / count) : 0.0;
                    }
                }
            }
        }

        private static IEnumerable<GroupPeak> ToReportLineGroup(ResultPeak[] peaks, ChromatogramPackage package)
        {
            foreach (ResultPeak itemCachePeak in peaks)
            {
                yield return new GroupPeak { 
                    Peak = itemCachePeak,
                    PeaksTuple = package.Chromatogram.GetGroupPeaks(itemCachePeak)
                };
            }
        }

        private static IEnumerable<ClassicPeak> ToReportLineClassic(ResultPeak[] peaks, ChromatogramPackage package)
        {
            foreach (ResultPeak itemCachePeak in peaks)
            {
                yield return new ClassicPeak { 
                    Peak = itemCachePeak,
                    PeaksTuple = itemCachePeak.Peak.GetParallelPeaks(ChromatogramPurpose.Analysis, itemCachePeak.Channel, package)
                };
            }
        }

        private static double GetTime(PeakPoints points)
        {
            if (points == null)
            {
                return double.MinValue;
            }
            return points.Top.Time;
        }
    }
}
