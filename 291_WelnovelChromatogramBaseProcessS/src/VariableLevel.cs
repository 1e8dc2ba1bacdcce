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
        /// <summary>Сохраняемые между расчётами: хранятся как Project</summary>
        Conserved,
        /// <summary>Настройки пользователя: хранятся как Project</summary>
        User,
        /// <summary>На время работы программы: хранятся как Project</summary>
        Session,
        /// <summary>Текущее значение: хранится как Project</summary>
        Current
    }
}
