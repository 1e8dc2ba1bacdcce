namespace Welnovel.Panel.Session
{
    /// <summary>
    /// Режим аналитики
    /// </summary>
    public enum AnalyticProgram
    {
        None,       // отсутствует
        External,   // внешняя
        Analytic15, // аналитик 1.5
        Analytic25, // аналитик 2.5
        Analytic30,
    }

    /// <summary>
    /// Autosave
    /// </summary>
    public enum SessionAutoSaveMode
    {
        None, // отсутствует

        AiaLevel1, // Сохранять в формате АИА

        Ieee754 // Сохранять в формате IEEE 754
    }

    public enum DataType
    {
        Float,
        Integer,
        String,
        Bool
    }

    /// <summary>
    /// Ведущий канал
    /// </summary>
    public enum SessionLead
    {
        AnyChannel,     // Любой канал
        Start1,         // Канал, контролирующий Start1
        Start2,         // Канал, контролирующий Start2
        StartOnAnalysis // Триггер на запуск анализа
    }

    /// <summary>
    /// Синхронизация времени в сессии
    /// </summary>
    public enum SyncSessionTimeMode
    {
        None,       // Отсутствует
        AnalysisTime // от начала анализа
    }
}
