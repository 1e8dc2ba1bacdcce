namespace Welnovel.Periphery.AS2M
{
    /// <summary>
    /// Тип ответа
    /// </summary>
    public enum ASAnswer {
        /// <summary>
        /// Default value, set before any reply has been classified.
        /// </summary>
        None,

        /// <summary>
        /// Неизвестный ответ
        /// </summary>
        Unknown,

        /// <summary>
        /// Идентификация
        /// </summary>
        Id,

        /// <summary>
        /// Подтверждение метода
        /// </summary>
        ConfirmMethod,

    }
}
