/*
 * Reduces a chromatogram's hydrocarbon composition to methane, ethane, propane and a butane
 * equivalent, spreads it across reference mixes, and evaluates a two-variable polynomial for each
 * mix from reference tables named Mix plus the mix number. Data passes between steps by changing
 * shared objects. SimplifyComposition sets the static Psi, and GetMix builds per-mix peak copies
 * and matrices. CalcWmix and FindMixWithWmin flag the mix with the smallest Wmix,
 * CalcConcVolumeStart shares each component among the other mixes, and CalcMnStart evaluates Mn
 * for them. Approximation nudges methane in the outlier mix and recomputes, CalcFinalMn weights
 * the Mn values, and GetMix5 relies on Psi from an earlier SimplifyComposition call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Reference;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Gost34704_2020ex
    {
        #region Id
        public const string Id = "Gost34704_2020";
        #endregion

        /// <summary>
        /// Sum of the simplified components' ConcVolume from the latest SimplifyComposition call;
        /// it is static, so every caller shares it, and GetMix5 reads it later.
        /// </summary>
        public static double Psi { get; set; }
        /// <summary>
        /// 1-based position of the first flagged mix after FindMixWithWmin, or 0 when none is
        /// flagged, because FindIndex then returns -1.
        /// </summary>
        public static int MixNumber;

        /// <summary>
        /// Keeps CO2 and hydrocarbon peaks and rescales ConcVolume so that, within each
        /// chromatogram, the peaks that have a value total 100. The new values are written into the
        /// peak objects passed in, which are the same objects returned; peaks without ConcVolume
        /// stay in the list unscaled.
        /// </summary>
        public static List<PeakWrapper> SimplifyCompositionWithC02(List<PeakWrapper> allPeaks)
        {
            var peaks = allPeaks.Where((p) => p.ChemFormula != null && (p.ChemFormula.Formula == "CO2" || p.ChemFormula.IsHydrocarbon)).ToList();

            foreach (var group in peaks.GroupBy((p) => p.ChromId)) {
                var param = peaks.Where((p) => p.ChromId == group.Key && p.ConcVolume != null);
                double sumVolume = param.Sum((p) => p.ConcVolume.Value);

                foreach (var p in param) {
                    p.ConcVolume.Value = (p.ConcVolume.Value * 100.00) / sumVolume;
                }
            }

            return peaks;
        }

        /// <summary>
        /// Uses only the chromatogram of the first peak and reads ConcVolume2. The result holds at
        /// most four components in the fixed order CH4, C2H6, C3H8, C4H10, each present only when
        /// its source is; CalcMnStart depends on this order when it chooses X and Y.
        /// </summary>
        public static List<Gost34704PeakWrapper> SimplifyComposition(List<PeakWrapper> allPeaks, string buthane)
        {
            List<Gost34704PeakWrapper> peaks = new List<Gost34704PeakWrapper>();

            var firstChromId = allPeaks.FirstOrDefault()?.ChromId;
            var param = allPeaks.Where((p) => p.ChromId == firstChromId).Where((p) => p.ChemFormula != null && (p.ChemFormula.Formula == "CO2" || p.ChemFormula.IsHydrocarbon)).ToList();

            // Methane is the first one-carbon hydrocarbon found, and it keeps its own name and
            // formula.
            var peak1 = param.FirstOrDefault((p) => p.ChemFormula.IsHydrocarbon && p.ChemFormula.AtomCount("C") == 1);

            Gost34704PeakWrapper ch = peak1 != null ? new Gost34704PeakWrapper(peak1) : null;

            var c2 = param.Where((p) => p.ChemFormula.IsHydrocarbon && p.ChemFormula.AtomCount("C") == 2).ToArray();

            Gost34704PeakWrapper c2H6 = null;

            if (c2.Length > 0) {
                // All two-carbon hydrocarbons are summed from ConcVolume2 into one peak, which
                // takes the name of the first one found and the C2H6 formula.
                double v2 = c2.Sum((p) => p.ConcVolume2.Value);
                c2H6 = new Gost34704PeakWrapper(c2[0].Name, new ChemFormulaInfo("C2H6"), v2);
            }

            var c3 = param.Where((p) => p.ChemFormula.IsHydrocarbon && p.ChemFormula.AtomCount("C") == 3).ToArray();
            Gost34704PeakWrapper c3H8 = null;
            if (c3.Length > 0) {
                double v3 = c3.Sum((p) => p.ConcVolume2.Value);
                c3H8 = new Gost34704PeakWrapper(c3[0].Name, new ChemFormulaInfo("C3H8"), v3);
            }

            var c4 = param.Where((p) => p.ChemFormula.IsHydrocarbon && p.ChemFormula.AtomCount("C") == 4).ToArray();
            var c5 = param.Where((p) => p.ChemFormula.IsHydrocarbon && p.ChemFormula.AtomCount("C") == 5).ToArray();
            var c6 = param.Where((p) => p.ChemFormula.IsHydrocarbon && p.ChemFormula.AtomCount("C") >= 6).ToArray();

            double paraffinOlefinSum1 = c4.Length > 0 ? c4.Sum((p) => p.ConcVolume2.Value) : 0.0;
            double paraffinOlefinSum2 = c5.Length > 0 ? c5.Sum((p) => p.ConcVolume2.Value) : 0.0;
            double paraffinOlefinSum3 = c6.Length > 0 ? c6.Sum((p) => p.ConcVolume2.Value) : 0.0;

            // C5 and heavier groups are folded into the butane equivalent with weights 2.3 and
            // 5.3. For example, C4 1.0, C5 0.5 and C6+ 0.2 give 1.0 + 1.15 + 1.06 = 3.21.
            paraffinOlefinSum1 = paraffinOlefinSum1 + 2.3 * paraffinOlefinSum2 + 5.3 * paraffinOlefinSum3;
            Gost34704PeakWrapper c4H10 = null;

            if (paraffinOlefinSum1 > 0) {
                c4H10 = new Gost34704PeakWrapper(buthane, new ChemFormulaInfo("C4H10"), paraffinOlefinSum1);
            }

            if (ch != null) {
                peaks.Add(ch);
            }
            if (c2H6 != null) {
                peaks.Add(c2H6);
            }
            if (c3H8 != null) {
                peaks.Add(c3H8);
            }
            if (c4H10 != null) {
                peaks.Add(c4H10);
            }
            // Psi is set even when the list is empty, in which case it is 0.
            Psi = peaks.Sum((p) => p.ConcVolume);
            return peaks;
        }

       
        /// <summary>
        /// With num 0, one mix is built per simplified peak, numbered from 1; otherwise a single
        /// mix numbered num is built. Each mix gets its own peak copies, so later per-mix changes
        /// do not leak between mixes.
        /// </summary>
        public static Gost34704Mix[] GetMix(ReferencePackage reference, List<Gost34704PeakWrapper> allPeaks, int num = 0)
        {
            int count = num == 0 ? allPeaks.Count : 1;
            Gost34704Mix[] mixes = new Gost34704Mix[count];
            for (int index = 0; index < count; index++) {
                int mixNum = num == 0 ? index + 1 : num;
                string mixName = String.Format("Mix{0}", num == 0 ? index + 1 : num);
                Welnovel.Reference.Helpers.TabRows rTable = reference.GetTable(mixName, null);
                double[,] matrix = new double[8, 7];

                for (int rTableRowIndex = 0; rTableRowIndex <= 7; rTableRowIndex++) {
                    for (int rTableCellIndex = 0; rTableCellIndex <= 7; rTableCellIndex++) {
                        if (rTableCellIndex != 0) {
                            double cellValue = CombineBase.ToDoubleSafe(rTable[rTableRowIndex][rTableCellIndex], 0.0);
                            matrix[rTableRowIndex, rTableCellIndex - 1] = cellValue;
                        }
                    }
                }
                var peaks = allPeaks.Select((peak) => new Gost34704PeakWrapper(peak.Name, peak.ChemFormula, peak.ConcVolume)).ToArray();

                // Each mix leaves out exactly one component by giving it SimpMixCoeff 0: mix 1
                // drops CH4, mix 2 drops C4H10, mix 3 drops C2H6 and mix 4 drops C3H8. Peaks with
                // any other formula get no Coeff.
                foreach (Gost34704PeakWrapper peak in peaks) {
                    switch (peak.ChemFormula.Formula) {
                        case "CH4":
                            peak.Coeff = new MixCoeff { SimpMixCoeff = mixNum != 1 ? 1 : 0, Rmax = 100, Rsum = 1000 };
                            break;
                        case "C2H6":
                            peak.Coeff = new MixCoeff { SimpMixCoeff = mixNum != 3 ? 1 : 0, Rmax = 100, Rsum = 640 };
                            break;
                        case "C3H8":
                            peak.Coeff = new MixCoeff { SimpMixCoeff = mixNum != 4 ? 1 : 0, Rmax = 100, Rsum = 600 };
                            break;
                        case "C4H10":
                            peak.Coeff = new MixCoeff { SimpMixCoeff = mixNum != 2 ? 1 : 0, Rmax = 100, Rsum = 480 };
                            break;
                    }
                }

                mixes[index] = new Gost34704Mix() {
                    Number = mixNum, 
                    Peaks = peaks, 
                    Matrix = matrix,
                };
            }

            return mixes;
        }

        /// <summary>
        /// Wmix sums ConcVolume·SimpMixCoeff·Rmax/Rsum, computed in double because ConcVolume comes
        /// first. For example, CH4 at 90 adds 90·1·100/1000 = 9 in mix 2 and nothing in mix 1.
        /// Every peak needs a Coeff from GetMix.
        /// </summary>
        public static void CalcWmix(Gost34704Mix[] mixes)
        {
            foreach (var mix in mixes) {
                double Wmix = 0;
                foreach (var peak in mix.Peaks) {
                    Wmix += peak.ConcVolume * peak.Coeff.SimpMixCoeff * peak.Coeff.Rmax / peak.Coeff.Rsum;
                }
                mix.Wmix = Wmix;
            }
        }

        /// <summary>
        /// Flags as not calculated the first mix whose Wmix matches the minimum within 1e-15. Flags
        /// from earlier calls are not cleared.
        /// </summary>
        public static void FindMixWithWmin(Gost34704Mix[] mixes)
        {
            var wmin = mixes.Min((m) => m.Wmix);
            var mix = mixes.FirstOrDefault((m) => m.Wmix.IsEqual(wmin, 1e-15));
            if (mix != null) {
                mix.IsNotCalc = true;
            }
            MixNumber = Array.FindIndex(mixes, (m) => m.IsNotCalc) + 1;
        }

        /// <summary>
        /// For each component, counts the calculated mixes that include it (matched by Name) and
        /// splits its ConcVolume evenly among them. That share times SimpMixCoeff is written into
        /// every mix's copy, the flagged mix too. For example, with mix 2 flagged, CH4 at 90 is in
        /// mixes 3 and 4, so each gets 45 and mix 1 gets 0. Each mix is then scaled to 100 in
        /// ConcVolumeStartNorm.
        /// </summary>
        public static void CalcConcVolumeStart(Gost34704Mix[] mixes, List<Gost34704PeakWrapper> peaks)
        {
            foreach (var peak in peaks) {
                int sumSimpCoef = 0;
                foreach (var mix in mixes) {
                    if (mix.IsNotCalc != true) {
                        var p = mix.Peaks.FirstOrDefault((e) => e.Name == peak.Name);
                        if (p != null) {
                            sumSimpCoef += p.Coeff.SimpMixCoeff;
                        }
                    }
                }
                peak.ConcVolumeStart = peak.ConcVolume / sumSimpCoef;
                peak.SumSimpMixCoeff = sumSimpCoef;
                foreach (var mix in mixes) {
                    var point = mix.Peaks.FirstOrDefault((e) => e.Name == peak.Name);
                    if (point != null) {
                        point.ConcVolumeStart = peak.ConcVolumeStart * point.Coeff.SimpMixCoeff;
                    }
                }
            }

            foreach (var mix in mixes) {
                double cv = mix.Peaks.Sum((m) => m.ConcVolumeStart);
                foreach (var peak in mix.Peaks) {
                    peak.ConcVolumeStartNorm = 100.0 * peak.ConcVolumeStart / cv;
                }
            }
        }

        /// <summary>
        /// Returns NaN for null input; otherwise returns the spread between the largest and
        /// smallest Mn of the calculated mixes.
        /// </summary>
        public static double CalcMnStart(Gost34704Mix[] mixes)
        {
            if (mixes == null) {
                return Double.NaN;
            }

            var items = mixes.Where((m) => m.IsNotCalc != true);
            foreach (Gost34704Mix mix in items) {
                // coefMix keeps the peak order from SimplifyComposition. With all four components,
                // mix 1 uses X = C3H8 and Y = C2H6, mixes 2 and 4 use X = CH4 and Y = C2H6, and
                // mix 3 uses X = CH4 and Y = C3H8. The mix from GetMix5 gives X = CH4 and Y = CO2.
                Gost34704PeakWrapper[] coefMix = mix.Peaks.Where((p) => p.Coeff.SimpMixCoeff > 0).ToArray();
                double X = 0;
                double Y = 0;

                // Renormalizing after coefMix is taken still works, because coefMix holds the same
                // peak objects, so X and Y see the updated ConcVolumeStartNorm.
                MixRenorm(mix);

                if (mix.Number == 1) {
                    X = coefMix[1].ConcVolumeStartNorm;
                    Y = coefMix[0].ConcVolumeStartNorm;
                }
                else {
                    X = coefMix[0].ConcVolumeStartNorm;
                    Y = coefMix[1].ConcVolumeStartNorm;
                }

                // Mn = Σ Matrix[i,j]·X^i·Y^j for i from 0 to 7 and j from 0 to 6, where the row
                // gives the power of X and the column the power of Y.
                double sum = 0;
                for (int i = 0; i <= 7; i++) {
                    double vi = 0;
                    for (int j = 0; j <= 6; j++) {
                        double vj = mix.Matrix[i, j] * Math.Pow(X, i) * Math.Pow(Y, j);
                        vi += vj;
                    }
                    sum += vi;
                }
                mix.Mn = sum;
            }

            var mnMax = mixes.Where((m) => m.IsNotCalc != true).Max((m) => m.Mn);
            var mnMin = mixes.Where((m) => m.IsNotCalc != true).Min((m) => m.Mn);
            return Math.Abs(mnMax - mnMin);
        }

        /// <summary>
        /// The CH4 step is added to ConcVolumeStart itself, so it accumulates over repeated calls.
        /// A mix without CH4 keeps the norms from CalcConcVolumeStart.
        /// </summary>
        private static void MixRenorm(Gost34704Mix mix)
        {
            var peak = mix.Peaks.FirstOrDefault((c) => c.ChemFormula.Formula == "CH4");
            if (peak == null) {
                return;
            }
            peak.ConcVolumeStart += mix.CoeffCh4Change;
            double sumConcStart = mix.Peaks.Sum((p) => p.ConcVolumeStart);
            foreach (var p in mix.Peaks) {
                p.ConcVolumeStartNorm = 100.0 * p.ConcVolumeStart / sumConcStart;
            }
        }

        /// <summary>
        /// Picks the first calculated mix whose Mn lies farthest from mnAvg. Its CH4 step becomes
        /// -0.0001 when its Mn is above the average and +0.0001 when below; every other mix gets 0.
        /// CalcMnStart then applies the step and returns the new spread, so each call moves the
        /// outlier's methane by another 0.0001.
        /// </summary>
        public static double Approximation(Gost34704Mix[] mixes, double mnAvg)
        {
            var mnDelta = mixes.Where((m) => m.IsNotCalc != true).Max((m) => Math.Abs(m.Mn - mnAvg));
            var mix = mixes.Where((m) => m.IsNotCalc != true).FirstOrDefault((m) => Math.Abs(m.Mn - mnAvg).IsEqual(mnDelta, 1e-15));

            foreach (var m in mixes.Where((m) => m.IsNotCalc != true)) {
                if (m != mix) {
                    m.CoeffCh4Change = 0.0;
                }
                else {
                    m.CoeffCh4Change = (m.Mn > mnAvg ? -0.0001 : +0.0001);
                }
            }

            return CalcMnStart(mixes);
        }

        /// <summary>
        /// Returns null unless both peaks are given. Methane's ConcVolume is replaced by Psi, so
        /// SimplifyComposition must run first. The CH4/CO2 pair is then scaled to 100; for example,
        /// Psi 97 and CO2 1 become about 98.98 and 1.02.
        /// </summary>
        public static Gost34704Mix[] GetMix5(ReferencePackage reference, PeakWrapper ch4, PeakWrapper co2)
        {
            if (ch4 == null || co2 == null) {
                return null;
            }

            Gost34704PeakWrapper p_ch4 = new Gost34704PeakWrapper(ch4);
            Gost34704PeakWrapper p_co2 = new Gost34704PeakWrapper(co2);
            p_ch4.ConcVolume = Psi;
            List<Gost34704PeakWrapper> param = new List<Gost34704PeakWrapper>{p_ch4, p_co2};
            double sumArea = param.Sum((p) => p.ConcVolume);
            foreach (var p in param) {
                p.ConcVolume = (100.0 * p.ConcVolume) / sumArea;
            }

            var mixes = GetMix(reference, param, 5);
            // Every peak of the single mix 5, CO2 included, gets SimpMixCoeff 1 with Rmax and Rsum
            // left at 0. Its start values equal the already scaled ConcVolume.
            foreach (var p in mixes[0].Peaks) {
                p.Coeff = new MixCoeff() { SimpMixCoeff = 1 };
                p.ConcVolumeStart = p.ConcVolume;
                p.ConcVolumeStartNorm = p.ConcVolume;
            }

            return mixes;
        }

        /// <summary>
        /// Weights each calculated mix's Mn by its ConcVolumeStart total as a fraction of 100 and
        /// sums the results; for example, a mix whose shares total 40 contributes 0.4·Mn.
        /// </summary>
        public static double CalcFinalMn(Gost34704Mix[] mixes)
        {
            double sumMn = 0.0;
            foreach (var mix in mixes.Where((m) => m.IsNotCalc != true)) {
                var sumSimpCoeff = mix.Peaks.Sum((p) => p.ConcVolumeStart) / 100.0;
                sumMn += sumSimpCoeff * mix.Mn;
            }
            return sumMn;
        }
    }

    /// <summary>
    /// One simplified component; every mix holds its own copies.
    /// </summary>
    public class Gost34704PeakWrapper
    {
        public string Name { get; set; }
        public ChemFormulaInfo ChemFormula { get; set; }

        public double ConcVolume { get; set; }
        /// <summary>
        /// Share of ConcVolume assigned to one mix by CalcConcVolumeStart, possibly shifted by
        /// MixRenorm.
        /// </summary>
        public double ConcVolumeStart { get; set; }
        /// <summary>
        /// ConcVolumeStart rescaled so the mix totals 100; CalcMnStart takes X and Y from it.
        /// </summary>
        public double ConcVolumeStartNorm { get; set; }

        public MixCoeff Coeff { get; set; }
        /// <summary>
        /// Number of calculated mixes that include this component, which is the divisor used in
        /// CalcConcVolumeStart.
        /// </summary>
        public int SumSimpMixCoeff { get; set; }

        public Gost34704PeakWrapper()
        {
        }

        /// <summary>
        /// Copies ConcVolume2 into ConcVolume; a null peak leaves all members at their defaults.
        /// </summary>
        public Gost34704PeakWrapper(PeakWrapper peak)
        {
            if (peak == null) {
                return;
            }
            this.Name = peak.Name;
            this.ChemFormula = peak.ChemFormula;
            this.ConcVolume = peak.ConcVolume2.Value;
        }

        public Gost34704PeakWrapper(string name, ChemFormulaInfo chemFormula, double concVolume)
        {
            this.Name = name;
            this.ChemFormula = chemFormula;
            this.ConcVolume = concVolume;
        }
    }

    /// <summary>
    /// One reference mix: its table number, its own peak copies and polynomial matrix, plus results
    /// written by the calculation steps.
    /// </summary>
    public class Gost34704Mix
    {
        public int Number { get; set; }

        public Gost34704PeakWrapper[] Peaks { get; set; }

        /// <summary>
        /// 8×7 coefficients from the Mix table, where the row is the power of X and the column the
        /// power of Y.
        /// </summary>
        public double[,] Matrix { get; set; }

        /// <summary>
        /// Set for the mix with the smallest Wmix; CalcMnStart, Approximation and CalcFinalMn skip
        /// such mixes.
        /// </summary>
        public bool IsNotCalc { get; set; }

        public double Wmix { get; set; }

        public double Mn { get; set; }

        /// <summary>
        /// CH4 step set by Approximation and added to ConcVolumeStart by MixRenorm.
        /// </summary>
        public double CoeffCh4Change { get; set; }
    }
    
    /// <summary>
    /// SimpMixCoeff is 1 when the component belongs to the mix and 0 when it is left out; Rmax and
    /// Rsum feed only Wmix.
    /// </summary>
    public class MixCoeff
    {
        public int SimpMixCoeff { get; set; }
        public int Rmax { get; set; }
        public int Rsum { get; set; }
    }
}
