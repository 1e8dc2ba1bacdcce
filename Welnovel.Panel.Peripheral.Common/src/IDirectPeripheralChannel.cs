namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Интерфейс, выставляющий дополнительное требование установки серийного номера.
    /// Только для каналов, подключенных напрямую.
    /// </summary>
    public interface IDirectPeripheralChannel : IDisconnectablePeripheralChannel
    {
        /// <summary>
        /// Установить серийный номер устройства.
        /// Этот метод необходим только для прямого подключения устройства.
        /// </summary>
        /// <param name="serialNumber">Серийный номер устройства.</param>
        void SetSerialNumber(string serialNumber);
    }
}
