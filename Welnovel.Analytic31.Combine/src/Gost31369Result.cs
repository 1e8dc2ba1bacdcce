/*
 * Carries the computed gas-property results for one chromatogram id as plain settable doubles with
 * no logic of its own, so every value stays zero until something assigns it. Properties fall into
 * a main-component block, a block of full results, and two prefixed blocks that repeat parts of
 * it.
 */
using System;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Gost31369Result
    {
        public String ChromId { get; set; }

        /// <summary>
        /// Only four values exist for the main component: molar mass, summation factor, and the
        /// high and low molar combustion heats.
        /// </summary>
        public double MolarMassMainComponent { get; set; }
        public double SumFactorMainComponent { get; set; }
        public double HighCombustionHeatMolarMainComponent { get; set; }
        public double LowCombustionHeatMolarMainComponent { get; set; }

        public double MolarMass { get; set; }
        public double CompressFactor { get; set; }

        /// <summary>
        /// Each heat comes as a high and low pair, given per mole, per mass, and per volume under
        /// ideal and real conditions.
        /// </summary>
        public double HighCombustionHeatMolar { get; set; }
        public double LowCombustionHeatMolar { get; set; }

        public double HighCombustionHeatMass { get; set; }
        public double LowCombustionHeatMass { get; set; }

        public double HighCombustionHeatVolumeIdeal { get; set; }
        public double LowCombustionHeatVolumeIdeal { get; set; }
        public double HighCombustionHeatVolumeReal { get; set; }
        public double LowCombustionHeatVolumeReal { get; set; }

        public double DensityAbsIdeal { get; set; }
        public double DensityRelIdeal { get; set; }
        public double DensityAbsReal { get; set; }
        public double DensityRelReal { get; set; }

        public double WobbeIdeal { get; set; }
        public double WobbeReal { get; set; }

        /// <summary>
        /// The Un group repeats every property from MolarMass through WobbeReal, one for one under
        /// the same names.
        /// </summary>
        public double UnMolarMass { get; set; }
        public double UnCompressFactor { get; set; }

        public double UnHighCombustionHeatMolar { get; set; }
        public double UnLowCombustionHeatMolar { get; set; }

        public double UnHighCombustionHeatMass { get; set; }
        public double UnLowCombustionHeatMass { get; set; }

        public double UnHighCombustionHeatVolumeIdeal { get; set; }
        public double UnLowCombustionHeatVolumeIdeal { get; set; }
        public double UnHighCombustionHeatVolumeReal { get; set; }
        public double UnLowCombustionHeatVolumeReal { get; set; }

        public double UnDensityAbsIdeal { get; set; }
        public double UnDensityRelIdeal { get; set; }
        public double UnDensityAbsReal { get; set; }
        public double UnDensityRelReal { get; set; }

        public double UnWobbeIdeal { get; set; }
        public double UnWobbeReal { get; set; }

        /// <summary>
        /// The Unr group is narrower, holding only molar and volumetric heats plus absolute
        /// densities, with no molar mass, compression factor, mass heat, relative density or Wobbe
        /// entry.
        /// </summary>
        public double UnrHighCombustionHeatMolar { get; set; }
        public double UnrLowCombustionHeatMolar { get; set; }

        public double UnrHighCombustionHeatVolumeIdeal { get; set; }
        public double UnrLowCombustionHeatVolumeIdeal { get; set; }
        public double UnrHighCombustionHeatVolumeReal { get; set; }
        public double UnrLowCombustionHeatVolumeReal { get; set; }

        public double UnrDensityAbsIdeal { get; set; }
        public double UnrDensityAbsReal { get; set; }
    }
}
