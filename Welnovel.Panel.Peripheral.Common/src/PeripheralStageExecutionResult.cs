namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Представление результата исполнения этапа.
    /// </summary>
    public class PeripheralStageExecutionResult
    {
        /// <summary>
        /// Результат исполнения.
        /// </summary>
        public PeripheralExecutionResult Result { get; set; }

        /// <summary>
        /// Сообщение. Локализуемо.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Параметры сообщения (локализуемо).
        /// </summary>
        public object[] MessageParams { get; set; } = new object[0];
    }
}
