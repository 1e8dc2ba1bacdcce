using Welnovel.Panel.Common;

namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Основное взаимодействие с анализатором.
    /// </summary>
    public interface IPeripheralMaster
    {
        #region Общие методы

        /// <summary>
        /// Запустить анализ в указанном стартовом канале.
        /// </summary>
        /// <param name="startChannel">Стартовый канал.</param>
        /// <param name="device">Устройство, производящее анализ.</param>
        /// <returns>Был ли анализ запущен (true), если до этого он существовал в этом канале, то анализ не запускается
        /// и метод возвращает false, если anaiz был запущен, то метод возвращает true.</returns>
        bool StartAnalysis(int startChannel, IPeripheralDevice device);
        /// <summary>
        /// Остановить текущий анализ.
        /// </summary>
        /// <param name="startChannel">Стартовый канал.</param>
        void StopAnalysis(int startChannel);

        /// <summary>
        /// Получить количество каналов в приборе (для обходов, например).
        /// </summary>
        /// <returns></returns>
        int GetInletsCount();

        /// <summary>
        /// Получить, обнаружен ли ГХ.
        /// </summary>
        /// <returns></returns>
        bool GetIsGcConnected();

        /// <summary>
        /// Получить количество стартовых каналов.
        /// </summary>
        /// <returns>Количество стартовых каналов.</returns>
        int GetStartChannelsCount();

        /// <summary>
        /// Получить этап работы в стартовом канале.
        /// </summary>
        /// <param name="startChannel">Стартовый канал.</param>
        /// <returns>Результат работы метода.</returns>
        int GetStage(int startChannel);

        /// <summary>
        /// Получить интервал выполнения этапа.
        /// </summary>
        /// <param name="startChannel">Стартовый канал.</param>
        /// <returns>Интервал в секундах</returns>
        double GetStageTime(int startChannel);

        /// <summary>
        /// Получить время анализа.
        /// </summary>
        /// <param name="startChannel">Стартовый канал.</param>
        /// <returns>Результат выполнения.</returns>
        double GetAnalysisTime(int startChannel);

        /// <summary>
        /// Хранилище значений.
        /// Это хранилище имеет двойное назначение:
        /// Во-первых, через него сохраняются свойства устройства,
        ///    которые в дальнейшем должны быть восстановлены (например, счетчик баночек).
        /// Во-вторых, через него обеспечивается межплагинное взаимодействие.
        /// </summary>
        /// <returns>Хранилище значений</returns>
        IPeripheralStorage Storage { get; }

        /// <summary>
        /// Управление планировщиком.
        /// </summary>
        IPeripheralSchedulerControl Scheduler { get; }

        /// <summary>
        /// Set super ready flag
        /// </summary>
        /// <param name="startChannel">start channel</param>
        /// <param name="val">0/1</param>
        void SetSuperReady(int startChannel, int val);

        /// <summary>
        /// Returns the number under which this master keeps the given device.
        /// </summary>
        int GetDeviceNumber(IPeripheralDevice device);

        #endregion
    }
}
