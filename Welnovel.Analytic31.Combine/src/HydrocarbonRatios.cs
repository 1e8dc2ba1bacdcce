/*
 * Computes a fixed list of hydrocarbon ratios and sums from one averaged chromatogram. Every
 * figure is built from mass-percent sums. GetGroupSum adds MassPerc over the peaks that pass an
 * optional filter. Peaks are grouped by comparing ComponentGroupStr with resource strings, and
 * single components are picked with IsSynonim. The constructor does all the work, appending each
 * result to Items with both the raw double and a copy formatted by the caller's round string.
 */
namespace Welnovel.Analytic31.Combine.Calculations {
    using System.Collections.Generic;
    using System.Linq;

    public class HydrocarbonRatios {
        /// <summary>
        /// Filled only by the constructor; the order of the Add calls below is the order of the
        /// list, seventeen entries in all.
        /// </summary>
        public IList<HydrocarbonRatio> Items { get; private set; }

        /// <summary>
        /// Sums MassPerc over the peaks; a null predicate keeps every peak, otherwise only the
        /// peaks it accepts count. For masses 1.5, 2.0 and 0.5 where the predicate rejects the
        /// last, the result is 3.5, and no matching peaks gives 0.
        /// </summary>
        private static double GetGroupSum(IEnumerable<DhaAveragePeakWrapper> peaks, System.Predicate<DhaAveragePeakWrapper> predicate = null) {
            return peaks.Where(p => (predicate == null) || predicate(p)).Sum(p => p.MassPerc);
        }

        /// <summary>
        /// round is passed to double.ToString as the format string for every OutputValue, while
        /// Value keeps full precision. Each OutputValue repeats its Value expression instead of
        /// reusing it, so a change to one formula must be made in both places.
        /// </summary>
        public HydrocarbonRatios(DhaAverageChromatogramWrapper chromatogram, string round) {
            // Each GetGroupSum call below that takes peaks filters it again, since no sum is
            // cached.
            var peaks = chromatogram.Peaks;

            Items = new List<HydrocarbonRatio>();

            // н-алканы / изо-алканы
            var normalAlkanes = peaks.Where(p => p.ComponentGroupStr == Properties.Resources.DhaParaffins).ToArray();
            // Groups are matched by exact string equality with resource texts, so a peak whose
            // group string differs in any way falls outside every group sum. ToArray fixes these
            // subsets so the later sums reuse them.
            var isoAlkanes = peaks.Where(p => p.ComponentGroupStr == Properties.Resources.DhaIsoparaffins).ToArray();
            // Ratios divide doubles, so a zero denominator sum yields infinity, or NaN when the
            // numerator is also zero, rather than an exception; the formatted text then shows the
            // culture's infinity or NaN symbol. Example: normal alkanes 12 and isoalkanes 30 give
            // 0.4.
            Items.Add(new HydrocarbonRatio {
                Name = Properties.Resources.DhaHydrocarbonRatios_Nalkanes_IsoAlkanes,
                Value = GetGroupSum(normalAlkanes) / GetGroupSum(isoAlkanes),
                OutputValue = (GetGroupSum(normalAlkanes) / GetGroupSum(isoAlkanes)).ToString(round),
            });

            // алканы / циклоалканы
            var cycloalcans = peaks.Where(p => p.ComponentGroupStr == Properties.Resources.DhaNaphtenes).ToArray();
            // Alkanes here are normal plus iso, so 12 and 30 over naphthenes of 14 give 3. The
            // cyclopentanes and cyclohexanes below are naphthene peaks with ComponentCycleCn 5 or
            // 6, so other ring sizes enter only this whole-group sum. Kmet divides n-hexane by C6
            // isoalkanes (RealComponentCn 6) plus cyclohexane plus methylcyclopentane: 3 over 2 +
            // 0.5 + 0.5 gives 1.
            Items.Add(new HydrocarbonRatio {
                Name = Properties.Resources.DhaHydrocarbonRatios_Alkanes_Cycloalcanes,
                Value = (GetGroupSum(normalAlkanes) + GetGroupSum(isoAlkanes)) / GetGroupSum(cycloalcans),
                OutputValue = ((GetGroupSum(normalAlkanes) + GetGroupSum(isoAlkanes)) / GetGroupSum(cycloalcans)).ToString(round),
            });

            // циклопентаны / циклогексаны
            Items.Add(new HydrocarbonRatio {
                Name = Properties.Resources.DhaHydrocarbonRatios_Cyclopentanes_Cyclohexanes,
                Value = GetGroupSum(cycloalcans, p => p.ComponentCycleCn == 5) / GetGroupSum(cycloalcans, p => p.ComponentCycleCn == 6),
                OutputValue = (GetGroupSum(cycloalcans, p => p.ComponentCycleCn == 5) / GetGroupSum(cycloalcans, p => p.ComponentCycleCn == 6)).ToString(round),
            });

            // циклогексаны / алканы
            Items.Add(new HydrocarbonRatio {
                Name = Properties.Resources.DhaHydrocarbonRatios_Cyclohexanes_Alkanes,
                Value = GetGroupSum(cycloalcans, p => p.ComponentCycleCn == 6) / (GetGroupSum(normalAlkanes) + GetGroupSum(isoAlkanes)),
                OutputValue = (GetGroupSum(cycloalcans, p => p.ComponentCycleCn == 6) / (GetGroupSum(normalAlkanes) + GetGroupSum(isoAlkanes))).ToString(round),
            });

            // циклопентаны / изоалканы
            Items.Add(new HydrocarbonRatio {
                Name = Properties.Resources.DhaHydrocarbonRatios_cyclopentanes_isoalkanes,
                Value = GetGroupSum(cycloalcans, p => p.ComponentCycleCn == 5) / GetGroupSum(isoAlkanes),
                OutputValue = (GetGroupSum(cycloalcans, p => p.ComponentCycleCn == 5) / GetGroupSum(isoAlkanes)).ToString(round),
            });

            // нГептан / метилциклогексан
            Items.Add(new HydrocarbonRatio {
                Name = Properties.Resources.DhaHydrocarbonRatios_nHeptane_methylcyclohexane,
                Value = GetGroupSum(peaks, p => p.IsSynonim("н-гептан")) / GetGroupSum(peaks, p => p.IsSynonim("метилциклогексан")),
                OutputValue = (GetGroupSum(peaks, p => p.IsSynonim("н-гептан")) / GetGroupSum(peaks, p => p.IsSynonim("метилциклогексан"))).ToString(round),
            });

            // этилбензол / ксилол
            Items.Add(new HydrocarbonRatio {
                Name = Properties.Resources.DhaHydrocarbonRatios_ethylbenzene_xylene,
                Value = GetGroupSum(peaks, p => p.IsSynonim("этилбензол")) / GetGroupSum(peaks, p => p.IsSynonim("м-ксилол") || p.IsSynonim("п-ксилол") || p.IsSynonim("о-ксилол")),
                OutputValue = (GetGroupSum(peaks, p => p.IsSynonim("этилбензол")) / GetGroupSum(peaks, p => p.IsSynonim("м-ксилол") || p.IsSynonim("п-ксилол") || p.IsSynonim("о-ксилол"))).ToString(round),
            });

            // м-Xylene / o-Xylene
            Items.Add(new HydrocarbonRatio {
                Name = Properties.Resources.DhaHydrocarbonRatios_mXylene_oXyl,
                Value = GetGroupSum(peaks, p => p.IsSynonim("м-ксилол")) / GetGroupSum(peaks, p => p.IsSynonim("о-ксилол")),
                OutputValue = (GetGroupSum(peaks, p => p.IsSynonim("м-ксилол")) / GetGroupSum(peaks, p => p.IsSynonim("о-ксилол"))).ToString(round),
            });

            // Кмет
            Items.Add(new HydrocarbonRatio {
                Name = Properties.Resources.DhaHydrocarbonRatios_Kmet,
                Value = GetGroupSum(peaks, p => p.IsSynonim("н-гексан")) / (GetGroupSum(isoAlkanes, p => p.RealComponentCn == 6)
                                                                             + GetGroupSum(peaks, p => p.IsSynonim("циклогексан"))
                                                                             + GetGroupSum(peaks, p => p.IsSynonim("метилциклопентан"))),
                OutputValue = (GetGroupSum(peaks, p => p.IsSynonim("н-гексан")) / (GetGroupSum(isoAlkanes, p => p.RealComponentCn == 6)
                                                                             + GetGroupSum(peaks, p => p.IsSynonim("циклогексан"))
                                                                             + GetGroupSum(peaks, p => p.IsSynonim("метилциклопентан")))).ToString(round),
            });

            // м-Xylene + p-Xylene / o-Xylene
            Items.Add(new HydrocarbonRatio {
                Name = Properties.Resources.DhaHydrocarbonRatios_mPXylenes_oXylene,
                Value = GetGroupSum(peaks, p => p.IsSynonim("м-ксилол") || p.IsSynonim("п-ксилол")) / GetGroupSum(peaks, p => p.IsSynonim("о-ксилол")),
                OutputValue = (GetGroupSum(peaks, p => p.IsSynonim("м-ксилол") || p.IsSynonim("п-ксилол")) / GetGroupSum(peaks, p => p.IsSynonim("о-ксилол"))).ToString(round),
            });

            // бензол / н-С6
            Items.Add(new HydrocarbonRatio {
                Name = Properties.Resources.DhaHydrocarbonRatios_benzene_n_C6,
                Value = GetGroupSum(peaks, p => p.IsSynonim("бензол")) / GetGroupSum(peaks, p => p.IsSynonim("н-гексан")),
                OutputValue = (GetGroupSum(peaks, p => p.IsSynonim("бензол")) / GetGroupSum(peaks, p => p.IsSynonim("н-гексан"))).ToString(round),
            });

            // толуол / н-С7
            Items.Add(new HydrocarbonRatio {
                Name = Properties.Resources.DhaHydrocarbonRatios_toluene_n_C7,
                Value = GetGroupSum(peaks, p => p.IsSynonim("толуол")) / GetGroupSum(peaks, p => p.IsSynonim("н-гептан")),
                OutputValue = (GetGroupSum(peaks, p => p.IsSynonim("толуол")) / GetGroupSum(peaks, p => p.IsSynonim("н-гептан"))).ToString(round),
            });

            // циклогексан / метилциклопентан
            Items.Add(new HydrocarbonRatio {
                Name = Properties.Resources.DhaHydrocarbonRatios_tsS6_mtss5,
                Value = GetGroupSum(peaks, p => p.IsSynonim("циклогексан")) / GetGroupSum(peaks, p => p.IsSynonim("метилциклопентан")),
                OutputValue = (GetGroupSum(peaks, p => p.IsSynonim("циклогексан")) / GetGroupSum(peaks, p => p.IsSynonim("метилциклопентан"))).ToString(round),
            });

            // циклогексан / 2-метилгексан
            Items.Add(new HydrocarbonRatio {
                Name = Properties.Resources.DhaHydrocarbonRatios_tsS6_2_mS6,
                Value = GetGroupSum(peaks, p => p.IsSynonim("циклогексан")) / GetGroupSum(peaks, p => p.IsSynonim("2-метилгексан")),
                OutputValue = (GetGroupSum(peaks, p => p.IsSynonim("циклогексан")) / GetGroupSum(peaks, p => p.IsSynonim("2-метилгексан"))).ToString(round),
            });

            // бензол / 2,4 - диметилпентан
            Items.Add(new HydrocarbonRatio {
                Name = Properties.Resources.DhaHydrocarbonRatios_benzene_2_4_dimethylpentane,
                Value = GetGroupSum(peaks, p => p.IsSynonim("бензол")) / GetGroupSum(peaks, p => p.IsSynonim("2,4-диметилпентан")),
                OutputValue = (GetGroupSum(peaks, p => p.IsSynonim("бензол")) / GetGroupSum(peaks, p => p.IsSynonim("2,4-диметилпентан"))).ToString(round),
            });

            // КА + ЦА
            var aromatics = peaks.Where(p => p.ComponentGroupStr == Properties.Resources.DhaAromatics).ToArray();
            // The last two entries are sums, not ratios, of the aromatics and naphthenes group
            // masses. Aromatics 30 and naphthenes 10 give 40 and 30 + 2 × 10 = 50, and with no
            // denominator these stay finite.
            Items.Add(new HydrocarbonRatio {
                Name = Properties.Resources.DhaHydrocarbonRatios_Aromatics_plus_cycloalkanes,
                Value = GetGroupSum(aromatics) + GetGroupSum(cycloalcans),
                OutputValue = (GetGroupSum(aromatics) + GetGroupSum(cycloalcans)).ToString(round),
            });

            // КА + 2ЦА
            Items.Add(new HydrocarbonRatio {
                Name = Properties.Resources.DhaHydrocarbonRatios_Aromatics_plus_2__Cycloalkanes,
                Value = GetGroupSum(aromatics) + (2 * GetGroupSum(cycloalcans)),
                OutputValue = (GetGroupSum(aromatics) + (2 * GetGroupSum(cycloalcans))).ToString(round),
            });
        }
    }
}
