namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    #region Enumaration

    /// <summary>
    ///     Команда пользовательского интерфейса
    /// </summary>
    public enum UICommand
    {
        /// <summary>
        ///     Добавить режим в режим работы автосемплера с пользовательским программированием
        /// </summary>
        AddMode = 0,

        /// <summary>
        ///     Удалить режим из режима работы автосемплера с пользовательским программированием
        /// </summary>
        DeleteMode,
        /// <summary>
        ///     Запустить режим работы автосемплера с пользовательским программированием
        /// </summary>
        StartProgMode,
        /// <summary>
        ///     Добавить режим работы автосемплера с пользовательским программированием
        /// </summary>
        AddProgMode,
        /// <summary>
        ///     Удалить режим работы автосемплера с пользовательским программированием
        /// </summary>
        DeleteProgMode,
        /// <summary>
        ///     Остановить выполняемый режим работы автосемплера с пользовательским программированием
        /// </summary>
        StopProgMode,
        /// <summary>
        ///     Послать команду автосемплеру во внутреннее меню 
        /// </summary>
        SamplerCommand,
        /// <summary>
        ///     Запросить статус автосемплера
        /// </summary>
        Status,
        /// <summary>
        ///     Инициализация автосемплера
        /// </summary>
        Init,
        /// <summary>
        ///     Команды режима работы автосемплера с пользовательским программированием
        /// </summary>
        ModeCommands,
        /// <summary>
        ///     Запрос установки значения параметра команды  
        /// </summary>
        SetCommand,
        /// <summary>
        ///     Скачать режим работы автосемплера с пользовательским программированием
        /// </summary>
        DownloadMode,
        /// <summary>
        ///     Загрузить режим работы автосемплера с пользовательским программированием
        /// </summary>
        UploadMode,
        /// <summary>
        ///     Режим обслуживания автосемплера
        /// </summary>
        Service,
        /// <summary>
        ///     Диагностика автосемплера
        /// </summary>
        Diagnostics
    }

    /// <summary>
    ///     Режимы автосемплера
    /// </summary>
    public enum SamplerModes
    {
        /// <summary>
        ///     Режим обслуживания автосемплера
        /// </summary>
        ServiceMode = 1,
        /// <summary>
        ///     Режим работы
        /// </summary>
        NormalMode
    }

    /// <summary>
    ///     Тестовая ячейка
    /// </summary>
    public enum Motors
    {
        /// <summary>
        ///     Ось Х
        /// </summary>
        XMotor = 1,
        /// <summary>
        ///     Ось У
        /// </summary>
        YMotor,
        /// <summary>
        ///     Внешняя игла
        /// </summary>
        ExtNeedleMotor,
        /// <summary>
        ///     Внутренняя игла
        /// </summary>
        IntNeedleMotor,
        /// <summary>
        ///     Сэмплинг
        /// </summary>
        SamplingMotor
    }   

    /// <summary>
    ///     Результат теста
    /// </summary>
    public enum TestResultValues
    {
        /// <summary>
        ///     Тест пройден
        /// </summary>
        Ok = 1,

        /// <summary>
        ///     Тест не пройден
        /// </summary>
        Fail
    }

    #endregion
}
