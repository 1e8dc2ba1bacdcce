/*
 * Plain data holders that gather the results of one calculation run. Two
 * Gost57851_2_2017_CalculationResult instances sit beside an averaged composition, two sets of
 * physical characteristics and the warnings.
 */
using System.Collections.Generic;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Gost57851_2_2017_CalculationResult
    {
        public string Name { get; set; }

        public string ShortName { get; set; }

        public RepeatabilityResult Repeatability { get; set; }

        public CompositionResult Composition { get; set; }

        public CompositionResult GroupComposition { get; set; }

        public DeltaValue Sulfur { get; set; }
    }

    public class Gost57851_2_2017_Result
    {
        public Gost57851_2_2017_CalculationResult DegassingGas { get; set; }

        public Gost57851_2_2017_CalculationResult DegassedCondensate { get; set; }

        public AverageCompositionCalculatorResult UnstableGasCondensate { get; set; }

        public Gost31369Parameters21 PhysicalCharacteristicsIdeal { get; set; }

        public Gost31369Parameters21 PhysicalCharacteristicsReal { get; set; }
        
        /// <summary>
        /// Not initialised here; it stays null until a caller assigns a list.
        /// </summary>
        public List<string> WarningMessages { get; set; }
    }
}
