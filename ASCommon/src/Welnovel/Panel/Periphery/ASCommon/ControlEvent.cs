namespace Welnovel.Panel.Periphery.ASCommon {
    /// <summary>
    /// События в плагине автосамплера.
    /// </summary>
    public enum ControlEvent {
        /// <summary>
        /// Старт последовательности.
        /// </summary>
        StartSequence,
        /// <summary>
        /// Остановка последовательности.
        /// </summary>
        StopSequence,
        /// <summary>
        /// Старт анализа.
        /// </summary>
        StartAnalys,
        /// <summary>
        /// Остановка анализа.
        /// </summary>
        StopAnalys
    }
}
