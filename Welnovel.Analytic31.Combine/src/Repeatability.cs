/*
 * Builds repeatability figures for each identified hydrocarbon group from the parallel
 * chromatograms behind an averaged result. The constructor groups peaks by group name, regroups
 * each group's parallel peaks by source chromatogram, and sums volume and mass percent per
 * chromatogram. The first two chromatograms fill the item. The mean mass percent over all
 * chromatograms is fed to a formula chosen by the isAstm7900 flag and calcId, or to the step
 * tables, to get r and R.
 */
namespace Welnovel.Analytic31.Combine.Calculations {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class RepeatabilityItem {
        public string GroupName { get; set; }
        public double VolumePercents1 { get; set; }
        public double VolumePercents2 { get; set; }
        public double MassPercents1 { get; set; }
        public double MassPercents2 { get; set; }
        /// <summary>
        /// Absolute gap between the two mass percents, recomputed on each read: 5.2 and 4.9 give
        /// 0.3.
        /// </summary>
        public double Difference { get { return Math.Abs(this.MassPercents1 - this.MassPercents2); } }
        /// <summary>
        /// Holds the CalcReproducibility result, while rMass holds CalcRepeatability; NaN means no
        /// limit applies.
        /// </summary>
        public double RMass { get; set; }
        public double rMass { get; set; }
        public string Chromatogram1 { get; set; }
        public string Chromatogram2 { get; set; }
    }

    public class Repeatability {
        private readonly List<RepeatabilityItem> _items = new List<RepeatabilityItem>();
        /// <summary>
        /// Each group needs at least two parallel chromatograms, or indexing the second entry
        /// throws. Any further chromatogram is left out of the two columns but still counts in the
        /// average.
        /// </summary>
        public Repeatability(DhaAverageChromatogramWrapper chromatogram, string calcId, bool isAstm7900) {
            var groups = from p in chromatogram.Peaks where p.ComponentGroupStr != Properties.Resources.DhaNotIdentified group p by p.ComponentGroupStr;
            foreach (var group in groups) {
                // GroupBy keys on the Chromatogram object and keeps first-appearance order, so the
                // first two groups are the first two chromatograms met among the flattened
                // parallel peaks.
                var chromGroup = from p in @group.ToArray().SelectMany(p => p.ParallelPeaks)
                    group p by p.Chromatogram;
                var chromGroupArray = chromGroup.ToArray();

                var volumePercents = chromGroupArray.Select(g => g.Sum(p => p.VolumePerc)).ToArray();
                var massPercents = chromGroupArray.Select(g => g.Sum(p => p.MassPerc)).ToArray();

                var item = new RepeatabilityItem()
                {
                    GroupName = group.Key,
                    MassPercents1 = massPercents[0],
                    VolumePercents1 = volumePercents[0],
                    MassPercents2 = massPercents[1],
                    VolumePercents2 = volumePercents[1],
                    RMass = CalcReproducibility(massPercents.Average(), calcId, group.Key.ToGasGroup(), isAstm7900),
                    rMass = CalcRepeatability(massPercents.Average(), calcId, group.Key.ToGasGroup(), isAstm7900),
                    Chromatogram1 = chromGroupArray[0].Key.Number.ToString(),
                    Chromatogram2 = chromGroupArray[1].Key.Number.ToString(),
                };
                this._items.Add(item);
            }
        }

        /// <summary>
        /// isAstm7900 takes priority over calcId. ASTM 7900 at mean 2 gives 0.01982 × 10 = 0.1982,
        /// and Astm6733_01 paraffins at 10 give 0.31. Unlisted groups and unknown calcIds give NaN.
        /// </summary>
        private static double CalcRepeatability(double aver, string calcId, GasGroup group, bool isAstm7900) {
            if (isAstm7900) {
                return 0.01982 * (aver + 8);
            }
            if (calcId == "Astm6733_01") {
                switch(group) {
                    case GasGroup.GrParaffins:
                    case GasGroup.GrIsoparaffins:
                    case GasGroup.GrNaphthenes:
                    case GasGroup.GrOlefins:
                        return 0.01 + aver * 0.03;
                    case GasGroup.GrAromatics:
                        return 0.05 + aver * 0.02;
                    default:
                        return double.NaN;
                }
            } else if (calcId == "Astm6730_19") {
                switch(group) {
                    case GasGroup.GrNaphthenes:
                        return Math.Sqrt(aver)*0.08;
                    case GasGroup.GrOlefins:
                        return Math.Sqrt(aver) * 0.18;
                    case GasGroup.GrAromatics:
                        return 0.98;
                    default:
                        return double.NaN;
                }
            } else if (calcId == "Astm6729_20" || calcId == "Astm5134_13" || calcId == "Gost32507_2013a" || calcId == "Gost32507_2013b" || calcId == "Gost32507_35_2013b") {
                return RepeatabilityTable.GetValue(aver);
            } else {
                return double.NaN;
            }
        }

        /// <summary>
        /// Same selection as CalcRepeatability with wider limits: ASTM 7900 at mean 2 gives 1.267,
        /// and Astm6733_01 aromatics at 5 give 0.4.
        /// </summary>
        private static double CalcReproducibility(double aver, string calcId, GasGroup group, bool isAstm7900) {
            if (isAstm7900) {
                return 0.1267 * (aver + 8);
            }
            if (calcId == "Astm6733_01") {
                switch(group) {
                    case GasGroup.GrParaffins:
                    case GasGroup.GrIsoparaffins:
                    case GasGroup.GrNaphthenes:
                    case GasGroup.GrOlefins:
                        return 0.04 + aver * 0.07;
                    case GasGroup.GrAromatics:
                        return 0.1 + aver * 0.06;
                    default:
                        return double.NaN;
                }
            } else if (calcId == "Astm6730_19") {
                switch(group) {
                    case GasGroup.GrNaphthenes:
                        return Math.Sqrt(aver) * 0.384;
                    case GasGroup.GrOlefins:
                        return Math.Sqrt(aver) * 0.555;
                    case GasGroup.GrAromatics:
                        return 2.706;
                    default:
                        return double.NaN;
                }

            }
            else if (calcId == "Astm6729_20" || calcId == "Astm5134_13" || calcId == "Gost32507_2013a" || calcId == "Gost32507_2013b" || calcId == "Gost32507_35_2013b") {
                return ReproducibilityTable.GetValue(aver);
            }
            else {
                return double.NaN;
            }
        }

        public IEnumerable<RepeatabilityItem> Items {
            get {
                // OrderBy is deferred and sorts again on each enumeration; it is stable, so names
                // mapping to the same gas group keep insertion order.
                return this._items.OrderBy(i => i.GroupName, new GroupComparer());
                }
        }
    }

    static class RepeatabilityTable {
        /// <summary>
        /// Bands of mean mass percent: up to 1 gives 0.1, above 1 to 10 gives 0.4, and above 10 to
        /// 45 gives 1.2. Above 45, or NaN where every comparison fails, gives NaN.
        /// </summary>
        public static double GetValue(double massPercents) {
            if (massPercents <= 1) {
                return 0.1;
            }
            else if (massPercents > 1 && massPercents <= 10) {
                return 0.4;
            }
            else if (massPercents > 10 && massPercents <= 45) {
                return 1.2;
            }
            return double.NaN;
        }
    }

    static class ReproducibilityTable {
        /// <summary>
        /// Same bands as RepeatabilityTable with 0.3, 0.8 and 1.6, so 12 percent gives 1.6.
        /// </summary>
        public static double GetValue(double massPercents) {
            if (massPercents <= 1) {
                return 0.3;
            }
            else if (massPercents > 1 && massPercents <= 10) {
                return 0.8;
            }
            else if (massPercents > 10 && massPercents <= 45) {
                return 1.6;
            }
            return double.NaN;
        }
    }

    class GroupComparer:IComparer<string> {
        public int Compare(string x, string y) {
            var groupX = x.ToGasGroup();
            var groupY = y.ToGasGroup();
            if (groupX == groupY) {
                return 0;

            } else {
                // Order follows the numeric order of the GasGroup values that ToGasGroup returns,
                // not the text of the names.
                return groupX < groupY ? -1 : 1;
            }
        }
    }
}
