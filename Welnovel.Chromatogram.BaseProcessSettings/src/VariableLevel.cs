namespace Welnovel.Chromatogram.BaseProcessSettings
{
    /// <summary>
    /// Where a setting's value is stored, from one step up to the whole project.
    /// </summary>
    public enum VariableLevel
    {
        Process,
        Chromatogram,
        Project,
        /// <summary>Параметры хроматограммы: хранятся как Chromatogram</summary>
        ChromatogramParameters,
        /// <summary>Сохраняемые между расчётами: хранятся с процессом в очереди, как Process</summary>
        Conserved,
        /// <summary>Настройки пользователя: хранятся с настройками пользователя</summary>
        User,
        /// <summary>На время работы программы</summary>
        Session,
        /// <summary>Текущее значение: хранится с проектом</summary>
        Current
    }
}
