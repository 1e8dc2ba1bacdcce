namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Корректировка площадей
    /// </summary>
    public class CorrectionCalc
    {
        /// <summary>
        /// ChromId пробы
        /// </summary>
        public string ChromId { get; set; }
        /// <summary>
        /// Текущая площадь O2
        /// </summary>
        public double O2CurrentArea { get; set; }

        /// <summary>
        /// Исправленная площадь O2
        /// </summary>
        public double O2ChangedArea { get; set; }
        /// <summary>
        /// Текущая площадь N2
        /// </summary>
        public double N2CurrentArea { get; set; }
        /// <summary>
        /// Исправленная площадь N2
        /// </summary>
        public double N2ChangedArea { get; set; }
    }
}
