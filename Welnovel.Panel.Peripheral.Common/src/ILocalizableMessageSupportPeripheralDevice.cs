using System;

namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Интерфейс, добавляющий возможность локализации посланных сообщений.
    /// </summary>
    public interface ILocalizableMessageSupportPeripheralDevice : IPeripheralDevice, IDisposable
    {
        /// <summary>
        /// Локализуемое событие посылки сообщений.
        /// Параметрами служат: устройство, является ли сообщение ошибкой, сообщение и его параметры.
        /// </summary>
        event Action<IPeripheralDevice, bool, string, string[]> OnMessageEx;
    }
}
