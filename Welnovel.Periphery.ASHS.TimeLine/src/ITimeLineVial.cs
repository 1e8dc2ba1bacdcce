namespace Welnovel.Periphery.ASHS.TimeLine
{
    /// <summary>
    /// A vial bar of the timeline: its stages in minutes, drawn in the incubator row.
    /// </summary>
    public interface ITimeLineVial
    {
        string Name { get; }
        double StartTime { get; }
        double LoadTime { get; }
        int IncubatorNumber { get; }
        double IncubationTime { get; }
        double SamplingTime { get; }
        double AnalysisTime { get; }
        double DelayTime { get; }
        double EndTime { get; }
    }
}
