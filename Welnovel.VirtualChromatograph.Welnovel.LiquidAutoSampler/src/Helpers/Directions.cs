namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// Направление перемещения иглы
    /// </summary>
    public enum Directions
    {
        /// <summary>
        /// Без перемещения
        /// </summary>
        NoDirection = 0,
        /// <summary>
        /// Внутрь 
        /// </summary>
        XLeft,
        /// <summary>
        ///  Cнаружу
        /// </summary>
        XRight,
        /// <summary>
        /// Вниз
        /// </summary>
        YDown,
        /// <summary>
        /// Вверх
        /// </summary>
        YUp
    }
}
