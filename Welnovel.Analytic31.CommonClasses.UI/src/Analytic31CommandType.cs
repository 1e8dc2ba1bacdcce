namespace Welnovel.Analytic31.CommonClasses.UI
{
    /// <summary>
    /// Тип команды.
    /// </summary>
    public enum Analytic31CommandType
    {
        /// <summary>
        /// Неопределенный. Обрабатывается отдельно от остальных команд.
        /// </summary>
        Undefined,
        /// <summary>
        /// Показать градуировку для хроматограммы.
        /// </summary>
        ShowGraduation,
        /// <summary>
        /// Показать уровни калибровки для хроматограммы.
        /// </summary>
        ShowGraduationLevels,
        /// <summary>
        /// Открыть окно настроек, которое общее для основных реопозиториев.
        /// </summary>
        ShowSettings,
        /// <summary>
        /// Удаление градуировочных хроматограмм из проекта.
        /// </summary>
        RemoveGraduationChromatograms,
        /// <summary>
        /// Открыть окно интегрирования (запуск интегратора).
        /// </summary>
        ShowIntegrationWindow,
        /// <summary>
        /// Показ детального окна с информацией из MS.
        /// </summary>
        ShowNistDetailWindow,
        /// <summary>
        /// Экспорт данных из базы NIST  MSSEARCH.
        /// </summary>
        ExportMSSearch,
        /// <summary>
        /// Идентификация веществ по базам масс-спектров.
        /// </summary>
        MSDIdentification,
        /// <summary>
        /// Поиск масс-спектров с указанными параметрами.
        /// </summary>
        SpectrManualSearch,
        Button,
        CacheOpen,
        Calculate,
        CanExecuteRequery,
        ChangeSettings,
        Command,
        Common,
        CopyData,
        Default,
        Edit,
        ExportForEdit,
        File,
        FitChromatogramInWindow,
        GraphAndChannelSetup,
        Identification,
        MenuSetup,
        OpenAnalyze,
        OpenSetupWindow,
        Operation,
        Property,
        RemoveTrace,
        Settings,
        SettingsSelectedTriangleType,
        ShowFullSetup,
        ShowSettingsWindow,
        ShowSetupWindow,
        SpectrSettings,
        Standart,
        SwitchLevels,
        SwitchWindow,
        Tab,
        TableSetup,
        Test,
        Tool,
        UserDependable,
        ViewAll
    }

}
