/*
 * Adds to ICalculation the chromatogram package that the averaging calculation built from its
 * inputs.
 */
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CalculationMiddle
{
    public interface ICalculationMiddle : ICalculation
    {
        ChromatogramPackage Package { get; }
    }
}
