namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Результат исполнения конкретного действия. Для этого задается поле - результат, а также помощь пользователю, почему это случилось.
    /// </summary>
    public enum PeripheralExecutionResult
    {
        /// <summary>
        /// Успешное исполнение.
        /// </summary>
        Success,

        /// <summary>
        /// Ошибка, при которой анализ отсутствует.
        /// Статус индикатора должен стать равным none.
        /// </summary>
        AnalysisMissing,

        /// <summary>
        /// Ошибка, при которой устройство неисправно.
        /// </summary>
        EquipmentFailure,

        /// <summary>
        /// Действие было остановлено.
        /// </summary>
        Stopped,

        /// <summary>
        /// Этап не может быть завершен полностью, необходим повторый (перезапуск).
        /// </summary>
        NeedRestart,

        /// <summary>
        /// Шаг был успешно завершен, при этом анализ там не найден,
        /// что не является ошибкой, в отличие от AnalysisMissing.
        /// </summary>
        NoAnalysis,
    }
}
