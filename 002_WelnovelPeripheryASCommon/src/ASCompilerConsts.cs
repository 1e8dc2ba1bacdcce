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
		MoveToCycleVial
    }
	
    public enum SamplingType
    {
        Simple,
        Sandwich,
        SandwichWithSolvent,
        SandwichWithInternalStandart,
        BigInjection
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
        A,
        B,
        C,
        D,
        E,
        F
    }

    public enum PanelStageType
    {
        Sampling,
        SamplePreparing,
        Injecting,
        Preparing
    }

    public enum SensorPosition
    {
        MaxVialDepth,
        MaxEvaporatorDepth,
        TouchVial,
        Up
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
