namespace Welnovel.Periphery.LAS2
{
    /// <summary>How an LAS2 stage ended; LASCommunication.Result turns it into the Panel's result and message.</summary>
    public enum AnalysisStatus
    {
        Finished,
        Interrupted,
        Error,
        Missing,
        NoAnalysis,
        NotExecuted
    }

    /// <summary>The device type the sampler reports at initialisation (LASInitialization.DeviceType).</summary>
    public enum AutomationSystemModel
    {
        Unknown = 0,
        LAS = 1
    }
}
