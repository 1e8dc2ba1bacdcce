namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Интерфейс, указывающий, что у периферийного устройства есть занятость с параметрами устройства, отображаемого в интерфейсе.
    /// </summary>
    public interface IPeripheralBusyDeviceWithStateParams
    {
        /// <summary>
        /// Состояние устройства с параметрами, которое может быть в качестве форматирования отображено в интерфейсе.
        /// </summary>
        string DeviceStateWithParams { get; set; }

        /// <summary>
        /// Параметры, с которыми отображается состояние устройства в интерфейсе.
        /// </summary>
        string[] DeviceStateParams { get; set; }
    }
}
