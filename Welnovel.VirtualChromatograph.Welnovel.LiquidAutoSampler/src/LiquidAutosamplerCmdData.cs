/*
 * Numeric code tables for the autosampler protocol. They cover programmable-mode step commands,
 * device commands, carriage positions, method flow states and stages, needles, taps, syringe
 * destinations and device states. Most members carry explicit values, so their codes do not depend
 * on declaration order. Description attributes hold keys for display text, not the text itself.
 */
using System;
using System.ComponentModel;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2
{
    /// <summary>
    /// Values start at 1, so default(AsModeCommandId), which is 0, matches no named member.
    /// </summary>
    [Serializable]
    public enum AsModeCommandId
    {
        [Description(@"Mode_WashingInPort")] WashingInPortCommand = 1, // Промывка иглы в порте 

        [Description(@"Mode_InjectionPortWashing")]
        InjectionPortWashingCommand = 2, // Промывка иглы в порту ввода 

        [Description(@"Mode_SolventWashingInVial")]
        SolventWashingInVialCommand = 3, // Промывка иглы в флаконе с растворителем

        [Description(@"Mode_SyringePositioning")]
        SyringePositioningCommand = 4, // Позиционирование шприца

        [Description(@"Mode_Intake")] IntakeCommand = 5, // Набор дозы 

        [Description(@"Mode_Outtake")] OuttakeCommand = 6, // Выброс дозы

        [Description(@"Mode_Repeat")] RepeatCommand = 7, // Повтор

        [Description(@"Mode_TurnTap")] TurnTapCommand = 8, // Переключить кран

        [Description(@"Common_Delay")] DelayCommand = 9, // Задержка

        [Description(@"Common_AnalysisStart")] StartAnalysisCommand = 10, // Старт анализа

        [Description(@"Mode_SampleSink")] SinkCommand = 11, // Слив пробы

        [Description(@"Mode_SyringeIn")] SyringeInCommand = 12, // Шприц в дозаторе №1

        [Description(@"Mode_SyringeOut")] SyringeOutCommand = 13 // Шприц на парковке №2
    }

    /// <summary>
    ///     Позиция каретки
    /// </summary>
    public enum CarriagePositionId
    {
        /// <summary>
        /// Position codes are sparse: Home is 0, Sink is 224 and Evaporator is 238. Solvents A–D
        /// take the consecutive codes 250–253, so SolventA + 2 gives 252, which is SolventC.
        /// </summary>
        Home = 0,
        SolventA = 250,
        SolventB = 251,
        SolventC = 252,
        SolventD = 253,
        Sink = 224,
        Evaporator = 238
    }

    /// <summary>
    ///     Команда автосемплеру
    /// </summary>
    public enum CommandId
    {
        /// <summary>
        /// NoCommand is 0, so an uninitialised CommandId reads as NoCommand.
        /// </summary>
        NoCommand = 0,
        RunMethod = 1,
        Stop = 2,
        Pause = 3,
        Resume = 4,
        ServiceMode = 5,
        WorkMode = 6,
        TapAPosition = 7,
        TapBPosition = 8,
        Calibration = 9,
        Start = 10,
        ResetCounters = 11,
        RunTest = 12,
        Diagnostics = 13,
        RunProgMethod = 14,
        Init = 15,
        UpdateConfig = 16,
        Washing = 17,
        Reset = 18
    }

    /// <summary>
    ///     Счётчики автосемплера
    /// </summary>
    public enum Counters
    {
        SyringeCounter = 1,
        TapCounter = 2
    }

    /// <summary>
    ///     Состояние выполнения режима
    /// </summary>
    public enum MethodFlowState
    {
        /// <summary>
        /// Starts at 1, so 0 is not a named flow state.
        /// </summary>
        Run = 1,
        Ready = 2,
        Pause = 3,
        Resume = 4,
        Start = 5,
        Stop = 6,
        Finish = 7,
        Error = 8,
        Preparation = 9
    }

    /// <summary>
    ///     Стадия выполнения режима
    /// </summary>
    public enum MethodStage
    {
        /// <summary>
        /// Waiting is 0, so a freshly created stage value reads as Waiting.
        /// </summary>
        [Description(@"AnalysisStatus_Waiting")] Waiting = 0,

        [Description(@"Ready")] Ready = 1,

        [Description(@"Mode_WashingInPort")] WashingInPort = 2,

        [Description(@"Mode_InjectionPortWashing")]
        TapWashing = 3,

        [Description(@"Mode_SolventWashingInVial")]
        SolventWashing = 4,

        [Description(@"Mode_Dilution")] Dilution = 5,

        [Description(@"Mode_Derivatization")] Derivatization = 6,

        [Description(@"Mode_Outtake")] Sampling = 7,

        [Description(@"Mode_Intake")] Injection = 8,

        [Description(@"Calibration")] Calibration = 9,

        [Description(@"AutoSampler_ServiceMode")]
        ServiceMode = 10,

        [Description(@"Mode_Injected")] Injected = 11,

        [Description(@"Mode_ErrorReset")] ErrorReset = 12,

        [Description(@"Mode_SwitchTap")] SwitchTap = 13,

        [Description(@"Mode_SyringePositioning")]
        SyringePositioning = 14,

        [Description(@"Mode_SampleSink")] SampleSink = 15
    }

    /// <summary>
    ///     Игла
    /// </summary>
    public enum NeedleId
    {
        /// <summary>
        /// The values are 1 and 2, so 0 names no needle.
        /// </summary>
        ThickNeedle = 1,
        ThinNeedle = 2
    }

    /// <summary>
    ///     Нештатное состояние автосемплера
    /// </summary>
    public enum SamplerAbnormalStateId
    {
        /// <summary>
        /// These are the same numbers as AsError.Stop and AsError.Pause (240 and 241), so both
        /// enums read these two codes alike.
        /// </summary>
        Stop = 240,
        Pause = 241
    }

    /// <summary>
    ///     Эквиваленты нештатных состояний автосемплера
    /// </summary>
    public enum SamplerAbnormalStatesEquivalentId
    {
        /// <summary>
        /// 17 and 18 are the next two codes after AsError's last error, NoSolventError = 16.
        /// </summary>
        Stop = 17,
        Pause = 18
    }

    /// <summary>
    ///     Идентификатор автосемплера
    /// </summary>
    public enum SamplerId
    {
        Id = 1
    }

    /// <summary>
    ///     Состояние автосемплера
    /// </summary>
    public enum SamplerStateId
    {
        /// <summary>
        /// Standby is 0, so a default state value reads as Standby; the codes then run
        /// consecutively up to 20.
        /// </summary>
        Standby = 0,
        CarriageMovementToWashingPort = 1,
        CarriageMovementToHome = 2,
        CarriageMovementToInjectionPort = 3,
        CarriageMovementToVial = 4,
        CarriageMovementToSolventVial = 5,
        ExternalNeedleMovement = 6,
        InternalNeedleMovement = 7,
        NeedleSyncUpMovement = 8,
        Calibration = 9,
        Service = 10,
        Test = 11,
        NeedleSyncDownMovement = 12,
        ValveOn = 13,
        ValveOff = 14,
        SyringeMovement = 15,
        MovementToEvaporator = 16,
        SamplingStateEvaporator = 17,
        AnalysisStateEvaporator = 18,
        Wait = 19,
        Reset = 20
    }

    /// <summary>
    ///     Назначение перемещения шприца
    /// </summary>
    public enum SyringeDestinationType
    {
        /// <summary>
        /// Vial is 0, so a default destination value is Vial.
        /// </summary>
        Vial = 0,
        SolventVial = 1,
        Tap = 2,
        WashingPort = 3,
        Home = 4
    }

    /// <summary>
    ///     Положение крана
    /// </summary>
    public enum TapPosition
    {
        /// <summary>
        /// A is 1 and B is 2, so a value of 0 names neither position.
        /// </summary>
        A = 1,
        B = 2
    }
}
