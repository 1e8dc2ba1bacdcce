using System;

namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Интерфейс, указывающий, что периферийное устройство может быть занято.
    /// Если прибор занят, то запуск новых анализов не производится.
    /// </summary>
    public interface IPeripheralBusyDevice : IPeripheralDevice, IDisposable
    {
        /// <summary>
        /// Загруженность устройства.
        /// </summary>
        bool IsBusy { get; }

        /// <summary>
        /// Состояние устройства, которое может быть вставлено в лог и отображено в интерфейсе.
        /// </summary>
        string DeviceState { get; }
    }
}
