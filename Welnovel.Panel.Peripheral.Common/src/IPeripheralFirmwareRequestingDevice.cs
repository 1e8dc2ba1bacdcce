using System;

namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Интерфейс, поддерживающий требование загрузки прошивки до инициализации.
    /// </summary>
    public interface IPeripheralFirmwareRequestingDevice
    {
        /// <summary>
        /// Версия устройства в прошивке.
        /// </summary>
        string Version { get; }

        /// <summary>
        /// Необходимо ли производить обновление прошивки устройства, то есть надо ли получать прошивку и предлагать ее пользователю.
        /// </summary>
        bool NeedFirmwareUpgrade { get; }

        /// <summary>
        /// Получить прошивку
        /// </summary>
        /// <returns>Прошивка для прошивания</returns>
        byte[] GetFirmwareBytes();
    }
}
