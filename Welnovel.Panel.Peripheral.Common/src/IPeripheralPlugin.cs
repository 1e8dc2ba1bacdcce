using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Интерфейс плагина периферийного устройства.
    /// </summary>
    public interface IPeripheralPlugin : IPluginInfo, IPluginMetadata
    {
        /// <summary>
        /// Check support.
        /// </summary>
        /// <param name="data">
        /// Data to check support by device.
        /// Device may support only prefix
        /// or may support exact request.
        /// </param>
        /// <returns>Operation result.</returns>
        bool CheckSupport(byte[] data);

        /// <summary>
        /// Create device.
        /// </summary>
        /// <param name="communication">Communication for device.</param>
        /// <param name="deviceId">Initial identifier for device. May be used as serial number unformtunate.</param>
        /// <returns>Device instance.</returns>
        IPeripheralDevice GetPeripheralDevice(IPeripheralCommunication communication, string deviceId);

        /// <summary>
        /// Get peripheral device settings.
        /// If settings exists, the are selected and does not change by user.
        /// </summary>
        /// <param name="device">Device to get settings.</param>
        /// <returns>Device settings.</returns>
        IPeripheralSettings GetPeripheralSettings(IPeripheralDevice device);


        /// <summary>
        /// The icon name of plugin
        /// </summary>
        string Icon { get; }
    }
}
