using System.ComponentModel;

namespace EvrelioAutosampler.Helpers
{
    /// <summary>
    /// Current state of an analysis (shown by name through the enum converter).
    /// </summary>
    [TypeConverter(typeof(EnumConverter))]
    public enum AnalysisStatus
    {
        NotStarted,
        Waiting,
        Sampling,
        Analysis,
        Finished,
        Missing,
        Interrupted,
        Paused,
        RunMethod,
        NotActive
    }
}
