
/*
 * Holds one calculation's display names together with its repeatability, composition,
 * group-composition and sulfur outcomes, each set independently.
 */
namespace Welnovel.Analytic31.Combine.Calculations
{
    public class StoRaldeza55A_CalculationResult
    {
        public string Name { get; set; }
        public string ShortName { get; set; }
        public RepeatabilityResult Repeatability { get; set; }
        public CompositionResult Composition { get; set; }
        public CompositionResult GroupComposition { get; set; }
        public Welnovel.Chromatogram.Model.DeltaValue Sulfur { get; set; }
    }
}
