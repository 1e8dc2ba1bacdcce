namespace Welnovel.Periphery.FirmwareLoader.Client
{
    /// <summary>
    /// Константы для ответа
    /// </summary>
    public static class ResponseConstants
    {
        /// <summary>
        /// Перевести на новую строку
        /// </summary>
        public const byte Lf = 10;
        /// <summary>
        /// Возврат каретки
        /// </summary>
        public const byte Cr = 13;
        /// <summary>
        /// подтверждение
        /// </summary>
        public const byte Ack = 6;
        /// <summary>
        /// готовность
        /// </summary>
        public const byte Rwc = 67;
        /// <summary>
        /// отказ
        /// </summary>
        public const byte Nak = 21;

        /// <summary>
        /// Ожидание пароля
        /// </summary>
        public const string Password = "waiting for password";
        /// <summary>
        /// Ожидание загрузки
        /// </summary>
        public const string Data = "waiting for data";

        /// <summary>
        /// Успешное завершение
        /// </summary>
        public const string UpdateSuccess = "update success.";
        /// <summary>
        /// Время ожидания
        /// </summary>
        public const string Timeout = "timeout.";
        /// <summary>
        /// Сбой
        /// </summary>
        public const string Fail = "application fail.";
    }
}
