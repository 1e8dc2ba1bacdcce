namespace Welnovel.Analytic31.Calculation
{
    /// <summary>
    /// NoSettingsEditor marks calculations that show no settings editor at all.
    /// </summary>
    public enum SettingsType
    {
        /// <summary>
        /// Нормальный тип, как у лигандного расчета, дохлого...
        /// </summary>
        Default, 
        /// <summary>
        /// Тип, для которого нет редактора настроек.
        /// </summary>
        NoSettingsEditor
    }
}
