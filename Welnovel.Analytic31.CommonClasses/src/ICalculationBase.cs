namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// A calculation extension as Common.GetExtension hands it out; Analytic31.Calculation's
    /// ICalculation builds on it.
    /// </summary>
    public interface ICalculationBase
    {
    }
}
