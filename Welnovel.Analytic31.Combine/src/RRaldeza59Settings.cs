namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Настройки расчета
    /// </summary>
    public class RRaldeza59Settings
    {
        /// <summary>
        /// Считать C3 или нет
        /// </summary>
        public bool CalcC3 { get; set; }
        /// <summary>
        /// Считать C5 или нет
        /// </summary>
        public bool CalcC5 { get; set; }
        /// <summary>
        /// Количество знаков после запятой
        /// </summary>
        public string Round { get; set; }
        /// <summary>
        /// Поправка на воздух
        /// </summary>
        public RRaldeza59AirCorrection AirCorrection { get; set; }
        /// <summary>
        /// Посчитать разрешение пиков или нет
        /// </summary>
        public bool PeaksResolution { get; set; }
    }
}
