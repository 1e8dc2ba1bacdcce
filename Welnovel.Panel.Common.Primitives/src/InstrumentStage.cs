/*
 * Lists the states an instrument can report, with ResourceEnumConverter attached as the type's
 * TypeConverter. Null is the first member, so it is 0 and is the value of any field that was never
 * set.
 */
using System.ComponentModel;
using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.Panel.Common.Primitives
{
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum InstrumentStage
    {
        Null,
        /// <summary>
        /// Members take sequential values, so the numbers in the comments from Preparation to
        /// FatalError match their integer values, 1 to 10.
        /// </summary>
        Preparation, // 1. Подготовка 
        Waiting, // 2. Ожидание выполнения команды использовать хроматографическую систему
        Firing, // 3. Зажигание горелки 
        Ready, // 4. Устройство готово к анализу 
        BlowingPreparation, // 5. Подготовка к продувке 
        Blowing, // 6. Продувка 
        Economy, // 7. Режим экономии 
        Cooling, // 8. Охлаждение 
        Analysis, // 9. Проведение анализа 
        FatalError, // 10. Фатальная ошибка 
        /// <summary>
        /// The members from here on have no numbered comment. Adding a member anywhere but the end
        /// shifts the integer value of every member after it.
        /// </summary>
        MethodLaunching,
        AnalysisLaunching,
        WaitingPeriphery,
        Aborting,
        Active,
        Alarm,
        /// <summary>
        /// Analisis and Analysis are separate members with different values, so code matching one
        /// does not match the other.
        /// </summary>
        Analisis,
        Analytic,
        Attention,
        Baking,
        Begin,
        Busy,
        BusyWithHandlingRequest,
        ColumnCooling,
        ColumnTemperatureMaintenance,
        CoolingOvenAndDetectors,
        Done,
        Emi,
        Error,
        Fault,
        GasSaver,
        Heating,
        Ignition,
        Initialization,
        Injection,
        InjectionPreparation,
        InstrumentBlowing,
        InstrumentBlowingPreparation,
        LastCycleEndedWithoutAnalysisEnd,
        Locked,
        MethodRunning,
        NotReady,
        Off,
        Pause,
        Pending,
        PeripheryWaiting,
        PostAnalysis,
        PostRun,
        PreparationAfterColumnTempMaintenace,
        Prepare,
        Preparing,
        Prerun,
        RampDown,
        RampUp,
        ReadyAnalysis,
        ReadyRun,
        ReadyWithCapilaryFlow,
        Regeneration2,
        RunEndingAmmoniaStop,
        RunLocked,
        SamplerInitialization,
        SelfBlowing,
        Service,
        SetupStart,
        Stabilization,
        Stand,
        Standby,
        Starting,
        Startup,
        Stop,
        SyringeFilling,
        SystemReady,
        TemperatureNotControlled,
        Unknown,
        UnloadBlock,
        Using,
        Wait,
        WaitStart,
        Warm,
        Work
    }
}
