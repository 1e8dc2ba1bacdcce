/*
 * Holds, for one chromatogram id, an oxygen peak, a nitrogen peak and two nitrogen concentration
 * values. On request it rewrites the peaks' concentrations so oxygen reads zero and nitrogen takes
 * the stored values.
 */
using System;

using Welnovel.Analytic31.Combine.Base;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Gost31369CorrectedComposition
    {
        public String ChromId
        {
            get;
        }

        public double NitrogenConc
        {
            get;
        }

        public double NitrogenConc2
        {
            get;
        }

        public PeakWrapper Oxygen
        {
            get;
        }

        public PeakWrapper Nitrogen
        {
            get;
        }

        public Gost31369CorrectedComposition(String chromId, PeakWrapper oxygen, PeakWrapper nitrogen,
            double nitrogenConc, double nitrogenConc2)
        {
            this.ChromId = chromId;
            this.Oxygen = oxygen;
            this.Nitrogen = nitrogen;
            this.NitrogenConc = nitrogenConc;
            this.NitrogenConc2 = nitrogenConc2;
        }

        /// <summary>
        /// Writes through the stored peaks, so anything else holding them sees the change, and
        /// repeat calls change nothing further. Conc takes NitrogenConc and Conc2 takes
        /// NitrogenConc2.
        /// </summary>
        public void ApplyCorrection()
        {
            this.Oxygen.Conc.Value = 0;
            this.Oxygen.Conc2.Value = 0;

            this.Nitrogen.Conc.Value = NitrogenConc;
            this.Nitrogen.Conc2.Value = NitrogenConc2;
        }
    }
}
