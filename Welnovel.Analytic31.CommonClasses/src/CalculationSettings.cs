namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// Настройки расчета
    /// </summary>
    public class CalculationSettings
    {
        /// <summary>
        /// Принудительно считать формулу
        /// </summary>
        public bool ForceFromulaCalculate { get; set; }
    }
}
