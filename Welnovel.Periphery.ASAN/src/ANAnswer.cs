namespace Welnovel.Periphery.ASAN
{
    /// <summary>
    /// Тип ответа устройства
    /// </summary>
    public enum ANAnswer
    {
        /// <summary>
        /// None comes first, so it is the default value zero.
        /// </summary>
        None,
        Unknown,
        Id,
        ConfirmMethod,
    }
}
