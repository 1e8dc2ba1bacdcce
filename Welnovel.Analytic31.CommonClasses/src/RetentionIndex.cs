namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// Retention index with its class error for a stationary phase class.
    /// </summary>
    public class RetentionIndex
    {
        /// <summary>
        /// Значение индекса удержания
        /// </summary>
        public double Value { get; set; }

        /// <summary>
        /// Погрешность (класс точности)
        /// </summary>
        public double ClassError { get; set; }

        /// <summary>
        /// Погрешность для доверительного интервала 95%
        /// </summary>
        public double ClassError95 => ClassError * 4.32;

        /// <summary>
        /// Наименование класса неподвижной фазы
        /// </summary>
        public string ClassName { get; set; }
    }
}
