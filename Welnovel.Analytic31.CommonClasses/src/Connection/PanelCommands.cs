namespace Welnovel.Analytic31.CommonClasses.Connection
{
    /// <summary>
    /// Unknown is the default value, used when no command is recognised.
    /// </summary>
    public enum PanelCommands
    {
        Unknown,
        /// <summary>
        /// Производится показ панели
        /// </summary>
        Show,
        /// <summary>
        /// Устанавливается флаг зарчепления записи
        /// </summary>
        SetReject
    }
}
