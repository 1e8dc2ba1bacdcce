namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Управлелние планировщиком прибора.
    /// </summary>
    public interface IPeripheralSchedulerControl
    {
        /// <summary>
        /// Запустить планировщик: вначале проводить сигнализацию, а потом - для каждого пустого стартового канала – проводить анализ.
        /// </summary>
        void Start();

        /// <summary>
        /// Приостановить планировщик.
        /// </summary>
        void Pause();

        /// <summary>
        /// Продолжить планировщик.
        /// </summary>
        void Resume();

        /// <summary>
        /// Остановить планировщик. Анализы не останавливаются. Сигнализация - прекращается.
        /// </summary>
        void Stop();

        /// <summary>
        /// Занят ли анализатор.
        /// </summary>
        bool IsBusy { get; }

        /// <summary>
        /// Write message to log.
        /// </summary>
        /// <param name="message">Message text.</param>
        /// <param name="isError">Is error.</param>
        /// <param name="messageOwner">Message owner.</param>
        void LogMessage(string message, bool isError, string messageOwner);
    }
}
