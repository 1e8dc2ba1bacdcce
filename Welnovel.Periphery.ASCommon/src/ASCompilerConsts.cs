namespace Welnovel.Periphery.ASCommon
{
    /// <summary>
    /// Stages of a sequence; members carry no explicit values, so reordering changes their numbers.
    /// </summary>
    public enum CompilerStages
    {
        None,
        Pause,
        AirWashing,
        TopWashing,
        SolventWashing,
        SampleWashing,
        Sampling,
        SamplingSandwich,
        SamplingSandwichWithSolvent,
        SamplingSandwichWithStandard,
        SamplePreparation,
        Injection,
        DoubleInjectionSolventWashing,
        DoubleInjectionTopWashing,
        DoubleInjectionAirWashing,
        DoubleInjectionSampleWashing,
        Waiting,
        DoubleSampling,
        DoubleInjection,
        AfterSolventWashing,
        AfterTopWashing,
        AfterAirWashing,
        LoadingVials,
        UnloadingVials
    }
	
	public enum Goal
    {
	    Unknown,
		MoveToCycleVial,
        Extended,
        Compact,

        // Names of the same goals in the AS2M24 plugin.
        SampleNeedle = Extended,
        SlivNeedle = Compact
    }
	
    public enum SamplingType
    {
        Simple,
        Sandwich,
        SandwichWithSolvent,
        SandwichWithInternalStandart,
        BigInjection,
        ByHeadspace
    }

    public enum TypeWashing
    {
        None,
        FromVials,
        Top
    }

    /// <summary>
    /// Unlike ServicePart, these have no explicit values and are numbered by position.
    /// </summary>
    public enum Undefined
    {
        None,
        OneByte,
        TwoByte,
        ThreeByte,
        All
    }

    public enum ValveState
    {
        Off,
        On
    }

    public enum SpecialVials
    {
        None,
        A,
        B,
        C,
        D,
        E,
        F,

        // Names of the same positions in the AS2M18 plugin.
        WashA = A,
        WashM = B,
        WashC = C,
        SliwASM = D,

        // Names of the positions in the AS3D plugin.
        VialSlow = A,
        VialFast = B,
        VialDouble = C,

        // Positions of the AS2M24 plugin.
        First = 7,
        Third,
        Wash_1,
        Wash_2,
        Sliv_1,
        Sliv_2,

        // Positions of the AS3DU plugin; its long wash vials are the wash vials 1-4.
        Allonge,
        WashVial1,
        WashVial2,
        WashVial3,
        WashVial4,
        AirgapVial,
        LongVial1 = WashVial1,
        LongVial2 = WashVial2,
        LongVial3 = WashVial3,
        LongVial4 = WashVial4,
        LongVial5 = 19,

        // Names of the AS3DU-2 thermo aux plugin (Welnovel.Periphery.AS3DU2ThermoAux): no vial chosen, its six wash vials (compiled
        // after the sample vials) and a free choice of vial (this project's own code).
        NoVial = None,
        UpWash = A,
        NormalWash = B,
        HighPolarWash = C,
        Suppl_Wash1 = D,
        Suppl_Wash2 = E,
        Suppl_Wash3 = F,
        Free = 20
    }

    public enum PanelStageType
    {
        Sampling,
        SamplePreparing,
        Injecting,
        Preparing,
        Run,
        PreAnalytical,
        StartForSelected
    }

    public enum SensorPosition
    {
        MaxVialDepth,
        MaxEvaporatorDepth,
        TouchVial,
        Up,

        // Names of the same positions in the AS2M24 plugin: down to the vial, and up again.
        Wash_1 = TouchVial,
        Wash_2 = Up
    }

    public enum PositionPurpose
    {
        Home,
        Sample,
        Standard,
        SolventA,
        SolventB,
        Evaporator,
        Waste,
        Thermostate,
        BarCodeReader
    }
}
