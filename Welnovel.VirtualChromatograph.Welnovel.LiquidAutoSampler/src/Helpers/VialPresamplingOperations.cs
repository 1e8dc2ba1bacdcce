namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// Пробоподготовка
    /// </summary>
    public class VialPresamplingOperations
    {
        /// <summary>
        /// Номер флакона
        /// </summary>
        public int VialNumber { get; set; }
        /// <summary>
        /// Деривация
        /// </summary>
        public bool Derivatization { get; set; }
        /// <summary>
        /// Растворение
        /// </summary>
        public bool Dilution { get; set; }
    }
}
