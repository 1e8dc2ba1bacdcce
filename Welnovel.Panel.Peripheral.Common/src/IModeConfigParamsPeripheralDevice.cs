using Welnovel.Panel.Common;
using System;
using System.Collections.Generic;

namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Интерфейс плагина, поддерживающего конфигурацию устройства.
    /// </summary>
    public interface IModeConfigParamsPeripheralDevice : IPeripheralDevice, IDisposable
    {
        /// <summary>
        /// Получить конфигурацию режимов.
        /// </summary>
        /// <returns>Конфигурация режимов.</returns>
        IEnumerable<Param> GetModeConfig();
    }
}
