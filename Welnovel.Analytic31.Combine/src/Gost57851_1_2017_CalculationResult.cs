/*
 * Holds the outputs of one composition calculation: repeatability, component composition, group
 * composition and a sulfur value carried as a DeltaValue.
 */
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    ///     Результат обработки группового состава
    /// </summary>
    public class Gost57851_1_2017_CalculationResult
    {
        public RepeatabilityResult Repeatability { get; set; }

        public CompositionResult Composition { get; set; }

        public CompositionResult GroupComposition { get; set; }

        public DeltaValue Sulfur { get; set; }
    }
}
