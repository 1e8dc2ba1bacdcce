/*
 * Implemented by objects that expose a CalibrationStatistics instance through Statistics.
 */
namespace Welnovel.Chromatogram.Model
{
    public interface ICalibrationStatistics
    {
        CalibrationStatistics Statistics { get; }
    }
}
