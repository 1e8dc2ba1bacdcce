namespace Welnovel.Panel.UI.Mnemo.Interfaces
{
    /// <summary>
    /// Конфигурируемый класс устройства
    /// </summary>
    public interface IMnemoDevice
    {
        /// <summary>
        /// Название прибора
        /// </summary>
        string DeviceName { get; }
        /// <summary>
        /// Объект с конфигурацией устройства
        /// </summary>
        IMnemoDeviceControl DeviceControl { get; }
    }
}
