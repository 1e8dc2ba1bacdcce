/*
 * Noise-measurement options for a checkup. Unlike ICheckupSettings, every member has a setter, so
 * holders of this interface can change them.
 */
namespace Welnovel.Chromatogram.Checkup.Process
{
    public interface INoiseSettings
    {
        double BeginNoiseInterval { get; set; }
        double EndNoiseInterval { get; set; }
        bool UseGraphicInterval { get; set; }
        bool FindIntervalWithMinNoise { get; set; }
        bool FindWithSatisfactoryDrift { get; set; }
        bool AllowDrift { get; set; }
        double IntervalLength { get; set; }
        string InstrumentType { get; set; }
        string Document { get; set; }
    }
}
