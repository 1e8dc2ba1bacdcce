namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// информация о распределении по компонентам
    /// <remarks>
    /// должно быть в CommonClasses, но Distillation находится в отдельной сборке (
    /// </remarks>
    /// </summary>
    public class DistillationByComponentInfo
    {
        /// <summary>
        /// Plain data holder; values are not validated here.
        /// </summary>
        public double Temperature { get; set; }
        public double Percent { get; set; }
        public double Concentration { get; set; }
        public string Name { get; set; }
    }
}
