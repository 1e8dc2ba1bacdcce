using System;

namespace Welnovel.Panel.Common
{
    /// <summary>
    /// Which parts of the instrument's params a method (mode) holds; flags combine. Method and
    /// Configuration are the names later drivers use for Mode and Config.
    /// </summary>
    [Flags]
    public enum ModeType
    {
        Mode = 1,
        Method = Mode,
        Config = 2,
        Configuration = Config,
        Expert = 4,
        Ignition = 8,
        Cooling = 16,
        Diagnostics = 32,
        Events = 64,
        EventsDefinition = 128,
        Common = 256,
        // A method loaded to run (MethodLoader), sent over ModBus (ModBusEngine) or checked before an
        // analysis by the scheduler (AnalysisTask): the method.
        Run = Mode,
        Ipc = Mode,
        Analyasys = Mode,
        All = 0xFFFF
    }

    /// <summary>
    /// Categories of a param (flags) as its ParamInfo gives them.
    /// </summary>
    [Flags]
    public enum ParamCategory : long
    {
        None = 0,
        Mode = 1L << 0,
        Config = 1L << 1,
        Expert = 1L << 2,
        Ignition = 1L << 3,
        Cooling = 1L << 4,
        Postrun = 1L << 5,
        PostRun = Postrun,
        Method = 1L << 6,
        Configuration = 1L << 7,
        Advanced = 1L << 8,
        Result = 1L << 9,
        Diagnostics = 1L << 10,
        EventsSettings = 1L << 11,
        EventsDefinitions = 1L << 12,
        System = 1L << 13,
        State = 1L << 14,
        AdditionalState = 1L << 15,
        AlarmState = 1L << 16,
        ErrorState = 1L << 17,
        ValveState = 1L << 18,
        Array = 1L << 19,
        GrowArray = 1L << 20,
        AsTableOld = 1L << 21,
        StopTable = 1L << 22,
        ValveStopTable = 1L << 23,
        ValveTimeTable = 1L << 24,
        Debug = 1L << 25,
        Hidden = 1L << 26,
        Info = 1L << 27,
        InfoIndicator = 1L << 28,
        KeepAliveMode = 1L << 29,
        MSD = 1L << 30,
        MethodDuration = 1L << 31,
        CoreParameters = 1L << 32,
        DeviceStatus = 1L << 33,
        General = 1L << 34,
        GroupMaster = 1L << 35,
        Hardware = 1L << 36,
        IsChannel = 1L << 37,
        Reference = 1L << 38,
        Regime = 1L << 39,
        Sensor = 1L << 40,
        Settings = 1L << 41,
        Signal = 1L << 42,
        Temperature = 1L << 43,
        VisibleAlways = 1L << 44,
        Function = 1L << 45,
        ModeConfiguration = 1L << 46,

        // Categories named by the TDS2 parameter descriptions (Periphery.TDS2 and 221 its UI).
        Setting = 1L << 47,
        FlagErrorCurrent = 1L << 48,
        FlagSetting = 1L << 49,
        FlagConfiguration = 1L << 50,
        ControlLimitAssigned = 1L << 51,
        ControlAssigned = 1L << 52,
        Read = 1L << 53,
        Common = 1L << 54,
        Special = 1L << 55,
        Service = 1L << 56,
        Plugin = 1L << 57,
        Observe = 1L << 58,
        Hide = 1L << 59,
        Normal_Color_Dynamic = 1L << 60,

        // Process values the sampler keeps (AS3DU2ThermoAux: thermostat and syringe temperatures).
        Process = 1L << 61
    }

    /// <summary>
    /// Category of the device a param belongs to.
    /// </summary>
    public enum DeviceCategory
    {
        None,
        New,
        Unknown,
        Hidden,
        Panel,
        GcDevice,
        Programming,
        LC,
        AuxGas,
        Auxiliary,
        Board,
        Channel,
        Chromatograph,
        Column,
        Detector,
        ExternalDetector,
        Gas,
        Inlet,
        Methanizer,
        Oven,
        Pump,
        Sampler,
        SValve,
        Thermostat,
        TransferLine,
        Valve
    }

    public enum LogMessageType
    {
        Info,
        Warning,
        Error
    }

    /// <summary>
    /// Kind of the mass spectrometer (MsdConfigInfo); no values are named by the callers.
    /// </summary>
    public enum MSDType
    {
    }

    /// <summary>
    /// Category of a queued MSD event (MsdQueueEvent); no values are named by the callers.
    /// </summary>
    public enum MsdQueueEventCategory
    {
    }
}

namespace Welnovel.Panel.Common.Helpers
{
    /// <summary>
    /// The program the shared flags belong to; the Panel is the default.
    /// </summary>
    public enum AppType
    {
        Panel,
        Analysing,
        PanelManagerService
    }

    public enum SchedulerType
    {
        Auto,
        New,
        Old,
        DCM,
        All
    }
}

namespace Welnovel.Panel.Common.Services
{
    /// <summary>
    /// Audit record kind of an interaction; no values are named by the callers.
    /// </summary>
    public enum AuditAction
    {
    }
}
