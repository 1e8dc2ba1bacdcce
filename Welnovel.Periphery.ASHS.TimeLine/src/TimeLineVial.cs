/*
 * Plain data holder implementing ITimeLineVial: a vial's name, tag, incubator row, start and end
 * times, and the durations of its five consecutive stages.
 */
namespace Welnovel.Periphery.ASHS.TimeLine
{
    public class TimeLineVial:ITimeLineVial
    {
        public object Tag { get; set; }
        public string Name { get; set; }
        public double StartTime { get; set; }
        public double LoadTime { get; set; }
        public int IncubatorNumber { get; set; }
        public double IncubationTime { get; set; }
        public double SamplingTime { get; set; }
        public double AnalysisTime { get; set; }
        public double DelayTime { get; set; }
        public double EndTime { get; set; }
    }
}
