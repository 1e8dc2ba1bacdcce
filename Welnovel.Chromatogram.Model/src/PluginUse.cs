namespace Welnovel.Chromatogram.Model
{
    /// <summary>
    /// About forty names alias Process, which is 0, so they are indistinguishable at runtime, and
    /// HasFlag(Process) is true for every value. The flags actually used are bits 2, 17, 18, 19,
    /// 29, 30 and 31. The long base type keeps 1L &lt;&lt; 31 positive.
    /// </summary>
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
        OnlySingle = Single,

        /// <summary>
        /// Использовать в массовом режиме обработки
        /// </summary>
        OnlyQueue = TempAndProcess,

        /// <summary>
        /// Авто. Служебная инфа не надо AddIn-у
        /// </summary>
        Auto = 1L << 2,

        /// <summary>
        /// Type export
        /// </summary>
        Export = All,

        /// <summary>
        /// Без особого назначения
        /// </summary>
        None = SingleOrQueue,

        Process = SingleOrQueue,
        Processing = Process,
        Calculation = Process,
        Both = Process,
        InDataSource = All,
        UseInMain = Process,
        File = All,
        Script = Process,
        ToolBar = Process,
        ProcessPhysHem = Process,
        Default = Process,
        Automatic = Process,
        Advise = Process,
        /// <summary>
        /// OnlyQueue, OnlySingle and Export refer to these later members, which C# allows.
        /// </summary>
        TempAndProcess = 1L << 17,
        All = 1L << 18,
        ALL = All,
        Single = 1L << 19,
        PeakCalculation = Process,
        Flyweight = Process,
        Report = Process,
        Manual = Process,
        Miscellaneous = Process,
        UseSource = Process,
        Analysis = All,
        MSD = All,
        System = Process,
        Hidden = 1L << 29,
        Main = 1L << 30,
        Custom = 1L << 31,
        GC = Process,
        Enabled = All,
        Visible = All,
        Table = Process,
        Source = Process,
        Module = Process,
        OnlySetChannel = Process,
        Calc = Process,
        Processor = Process,
        ProcessPlugin = Process,
        Chromatograms = Process,
        Analytic = Process,
        Editor = Process,
        ProcessingProcess = All,
        CHROMATOGRAM = Process,
        OPENING = Process,
        NoiseControl = Process,
        Tools = Process,
        ProcessAndReportGenerator = Process,
        Serial = Process,
        Refinement = Process,
        Input = Process,
        Active = Process,
        RunOnce = Process,
    }
}
