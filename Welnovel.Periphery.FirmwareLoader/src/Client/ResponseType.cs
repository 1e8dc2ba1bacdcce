namespace Welnovel.Periphery.FirmwareLoader.Client
{
    /// <summary>
    /// Reply kinds returned by ReadResponse; Empty means nothing complete yet, ConnectionError
    /// means the link failed.
    /// </summary>
    public enum ResponseType
    {
        /// <summary>
        /// Получено имя
        /// </summary>
        CheckName,
        /// <summary>
        /// Ожидание пароля
        /// </summary>
        WaitingForPassword,
        /// <summary>
        /// ожидание данных
        /// </summary>
        WaitingForData,
        /// <summary>
        /// Квитирование
        /// </summary>
        Rwc,
        /// <summary>
        /// Подтверждение
        /// </summary>
        Ack,
        /// <summary>
        /// Отказ
        /// </summary>
        Nak,
        /// <summary>
        /// Обновление успешно
        /// </summary>
        UpdateSuccess,
        /// <summary>
        /// Тайм-аут
        /// </summary>
        Timeout,
        /// <summary>
        /// Ошибка приложения
        /// </summary>
        ApplicationFail,
        /// <summary>
        /// Неизвестный пакет
        /// </summary>
        Unknown,
        /// <summary>
        /// Пустое сообщение
        /// </summary>
        Empty,
        /// <summary>
        /// Ошибка соединения
        /// </summary>
        ConnectionError,
    }
}
