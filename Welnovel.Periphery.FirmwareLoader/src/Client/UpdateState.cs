namespace Welnovel.Periphery.FirmwareLoader.Client
{
    /// <summary>
    /// Overall state of an upload, reported through UpdateState.
    /// </summary>
    public enum UpdateState
    {
        /// <summary>
        /// В процессе
        /// </summary>
        InProcess,
        /// <summary>
        /// Завершено
        /// </summary>
        Completed,
        /// <summary>
        /// Успешно
        /// </summary>
        Success,
        /// <summary>
        /// Сбой
        /// </summary>
        Fail
    }
}
