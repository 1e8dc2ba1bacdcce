namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Сопоставление температуры кипения и доли компонентов.
    /// </summary>
    public class Correlation: TempPercentPair
    {
        /// <summary>
        /// Температура по Stp5-77.
        /// </summary>
        public double TemperatureStp577 { get; internal set; }

        /// <summary>
        /// Температура по ASTM 2887.
        /// </summary>
        public double TemperatureAstm2887 { get; internal set; }
    }
}
