using System;
using System.Collections.Generic;

namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Периферийное устройство
    /// </summary>
    public interface IPeripheralDevice : IDisposable
    {
        /// <summary>
        /// Формат:
        /// Modbus: "Modbus id 16"
        /// RS232: "Cом2 115200"
        /// TCP/IP: "127.0.0.1:5150"
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Пользовательское имя устройства.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Средство взаимодействия с устройством
        /// </summary>
        IPeripheralCommunication Communication { get; }

        /// <summary>
        /// Get list of available stages.
        /// </summary>
        /// <returns>The list of stages.</returns>
        IEnumerable<IPanelStage> GetStages(IPeripheralSettings settings);

        /// <summary>
        /// Perform stage.
        /// </summary>
        /// <param name="stage">The stage to perform.</param>
        /// <returns></returns>
        PeripheralStageExecutionResult Execute(IPanelStage stage);

        /// <summary>
        /// Сообщить устройству о событии анализа.
        /// </summary>
        /// <param name="ev">Событие.</param>
        /// <param name="startChannel">Стартовый номер канала, в котором выполняется анализ.</param>
        void InformEvent(GCEvents ev, int startChannel);

        /// <summary>
        /// Запустить планировщик: вначале проводить сигнализацию, а потом - для каждого пустого стартового канала – проводить анализ.
        /// </summary>
        void Start();

        /// <summary>
        /// Остановить планировщик. Анализы не останавливаются. Сигнализация - прекращается.
        /// </summary>
        void Stop();

        /// <summary>
        /// Приостановить планировщик.
        /// </summary>
        void Pause();

        /// <summary>
        /// Продолжить планировщик.
        /// </summary>
        void Resume();

        /// <summary>
        /// Событие сообщения для журнала.
        /// </summary>
        event Action<IPeripheralDevice, bool, string> OnMessage;
    }
}
