/*
 * Adds a read-only CalcInView flag to a calculation; ICalculationBase already comes in through
 * ICalculation.
 */
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.Calculation.Classes
{
    public interface ICacheCalculation: ICalculation, ICalculationBase
    {
        bool CalcInView { get; }
    }
}
