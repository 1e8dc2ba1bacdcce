namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Настройки анализа для периферийного устройства.
    /// </summary>
    public interface IPeripheralSettings
    {
        /// <summary>
        /// Both state values are settable strings; this interface fixes no format for them.
        /// </summary>
        string ModeState { get; set; }

        string AnalysisState { get; set; }

        /// <summary>
        /// Устройство, для которого созданы настройки.
        /// </summary>
        IPeripheralDevice Device { get; }

        /// <summary>
        /// Начальный канал.
        /// </summary>
        int StartChannel { get; set; }

        /// <summary>
        /// Номер пробирки.
        /// </summary>
        int VialNumber { get; set; }

        /// <summary>
        /// Объем анализа.
        /// </summary>
        double Volume { get; }

        /// <summary>
        /// Время анализа.
        /// </summary>
        double AnalysisTime { get; set; }
    }
}
