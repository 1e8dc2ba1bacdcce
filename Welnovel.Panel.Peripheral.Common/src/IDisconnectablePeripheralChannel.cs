using System;

namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Интерфейс, выставляющий дополнительное событие отключения канала.
    /// Только для каналов, которые устанавливают такое событие.
    /// Прямой канал, например, нельзя отключить.
    /// </summary>
    public interface IDisconnectablePeripheralChannel : IPeripheralChannel
    {
        /// <summary>
        /// Отключение канала.
        /// </summary>
        event Action<IPeripheralChannel> Disconnecting;
    }
}
