namespace Welnovel.Chromatogram.Model
{
    [System.Flags]
    public enum PluginUse : long
    {
        /// <summary>
        /// Можно выполнить и в одиночном и в массовом режимах обработки
        /// </summary>
        SingleOrQueue = 0,

        /// <summary>
        /// Использовать в одиночном режиме обработки
        /// </summary>
        OnlySingle = 1L << 0,

        /// <summary>
        /// Использовать в массовом режиме обработки
        /// </summary>
        OnlyQueue = 1L << 1,

        /// <summary>
        /// Авто. Служебная инфа не надо AddIn-у
        /// </summary>
        Auto = 1L << 2,

        /// <summary>
        /// Type export
        /// </summary>
        Export = 1L << 3,

        /// <summary>
        /// Без особого назначения
        /// </summary>
        None = SingleOrQueue,

        Process = 1L << 4,
        Processing = 1L << 5,
        Calculation = 1L << 6,
        Both = 1L << 7,
        InDataSource = 1L << 8,
        UseInMain = 1L << 9,
        File = 1L << 10,
        Script = 1L << 11,
        ToolBar = 1L << 12,
        ProcessPhysHem = 1L << 13,
        Default = 1L << 14,
        Automatic = 1L << 15,
        Advise = 1L << 16,
        TempAndProcess = 1L << 17,
        All = 1L << 18,
        ALL = All,
        Single = 1L << 19,
        PeakCalculation = 1L << 20,
        Flyweight = 1L << 21,
        Report = 1L << 22,
        Manual = 1L << 23,
        Miscellaneous = 1L << 24,
        UseSource = 1L << 25,
        Analysis = 1L << 26,
        MSD = 1L << 27,
        System = 1L << 28,
        Hidden = 1L << 29,
        Main = 1L << 30,
        Custom = 1L << 31,
        GC = 1L << 32,
        Enabled = 1L << 33,
        Visible = 1L << 34,
        Table = 1L << 35,
        Source = 1L << 36,
        Module = 1L << 37,
        OnlySetChannel = 1L << 38,
        Calc = 1L << 39,
        Processor = 1L << 40,
        ProcessPlugin = 1L << 41,
        Chromatograms = 1L << 42,
        Analytic = 1L << 43,
        Editor = 1L << 44,
        ProcessingProcess = 1L << 45,
        CHROMATOGRAM = 1L << 46,
        OPENING = 1L << 47,
        NoiseControl = 1L << 48,
        Tools = 1L << 49,
        ProcessAndReportGenerator = 1L << 50,
        Serial = 1L << 51,
        Refinement = 1L << 52,
        Input = 1L << 53,
        Active = 1L << 54,
        RunOnce = 1L << 55,
    }
}
