namespace Welnovel.Periphery.Pal
{
    /// <summary>
    /// Режимы скорости работы подачи образца в инжекторе шприца
    /// </summary>
    public enum InjectionSpeedMode
    {
        /// <summary>
        /// Скорость работы подачи образца в инжекторе шприца в нормальном режиме
        /// </summary>
        Normal,
        /// <summary>
        /// Скорость работы подачи образца в инжекторе шприца в быстром режиме
        /// </summary>
        Fast
    }

    /// <summary>
    /// Режим управления сигналом для инжекции.
    /// </summary>
    public enum InjectionSignalMode
    {
        /// <summary>
        /// Сигнал об инжекции подаётся до воздействия образца.
        /// </summary>
        PreInject,

        /// <summary>
        /// Сигнал об инжекции подаётся в момент подъёма плунжера инжектора.
        /// </summary>
        PlungerUp
    }
    /// <summary>
    /// Режим управления сигналом для инжекции.
    /// </summary>
    public enum InjectionPlungerSignalMode
    {
        /// <summary>
        /// Сигнал об инжекции подаётся до воздействия образца.
        /// </summary>
        PreInject,

        /// <summary>
        /// Сигнал об инжекции подаётся в момент подъёма плунжера инжектора.
        /// </summary>
        PlungerUp,

        /// <summary>
        /// Сигнал об инжекции подаётся в момент опускания плунжера инжектора.
        /// </summary>
        PlungerDown,

        /// <summary>
        /// Сигнал об инжекции не подаётся.
        /// </summary>
        None

    }
    /// <summary>
    /// Момент подготовки головного шприца.
    /// </summary>
    public enum PrepAheadOptions
    {
        /// <summary> Подготовка головного шприца отключена. </summary>
        Disabled,

        /// <summary> Подготовка головного шприца происходит после промывки от остатков образца. </summary>
        AfterSampleRinse,

        /// <summary> Подготовка головного шприца происходит после избавления от воздушных пузырей.  </summary>
        AfterBubbleElimination,

        /// <summary>
        /// Подготовка головного шприца происходит после поднятия шприца с образцом в стартовое положение
        /// </summary>
        AfterSampleAspirateInHome
    }
}
