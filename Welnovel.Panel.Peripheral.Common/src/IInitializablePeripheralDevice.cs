using System;

namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Интерфейс, добавляющий возможность проинициализровать плагин.
    /// </summary>
    public interface IInitializablePeripheralDevice : IPeripheralDevice, IDisposable
    {
        /// <summary>
        /// Производит инициализацию устройства.
        /// </summary>
        void Initialize();
    }
}
