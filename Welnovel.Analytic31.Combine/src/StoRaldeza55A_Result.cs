/*
 * Gathers the results for degassing gas, degassed condensate and unstable gas condensate, the
 * ideal and real physical characteristics, and a list of warning messages.
 */
using System.Collections.Generic;
namespace Welnovel.Analytic31.Combine.Calculations
{
    public class StoRaldeza55A_Result
    {
        public StoRaldeza55A_CalculationResult DegassingGas { get; set; }
        public StoRaldeza55A_CalculationResult DegassedCondensate { get; set; }
        public AverageCompositionCalculatorResult UnstableGasCondensate { get; set; }
        public Gost31369Parameters21 PhysicalCharacteristicsIdeal { get; set; }
        public Gost31369Parameters21 PhysicalCharacteristicsReal { get; set; }
        public List<string> WarningMessages { get; set; }
    }
}
