using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData
{
    /// <summary>
    /// Аппаратная конфигурация автосемплера: кадр конфигурации <see cref="AutoSamplerConfiguration"/>
    /// и настройки панели, которые в кадр не входят.
    /// </summary>
    public class LASConfiguration : AutoSamplerConfiguration, IFrame
    {
        /// <summary>
        /// Предварительная подготовка: промывки перед отбором пробы идут отдельной стадией.
        /// </summary>
        public bool Preparation { get; set; }

        /// <summary>
        /// Наименьший номер флакона с пробой
        /// </summary>
        public int MinVialNumber { get; set; } = 1;

        /// <summary>
        /// Наибольший номер флакона с пробой
        /// </summary>
        public int MaxVialNumber { get; set; } = 120;
    }
}
