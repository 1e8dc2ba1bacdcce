namespace Welnovel.Analytic31.CalculationMiddle
{
    /// <summary>
    /// A container class for the unique identificator of the calculation extension.
    /// </summary>
    public static class CalculationMiddleIDs
    {
        /// <summary>
        /// Must stay equal to CalcMiddle.Id, which repeats this string as a literal rather than
        /// referencing the constant.
        /// </summary>
        public const string CalculationMiddleId = "Welnovel.Analytic31.Calculation.CalculationMiddle";
    }
}
