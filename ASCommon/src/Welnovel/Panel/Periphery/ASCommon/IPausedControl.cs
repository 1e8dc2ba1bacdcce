namespace Welnovel.Panel.Periphery.ASCommon {
    /// <summary>
    /// Интерфейс контрола с паузой.
    /// </summary>
    public interface IPausedControl {
        /// <summary>
        /// Пауза.
        /// </summary>
        bool IsPaused { get; set; }
    }
}
