/*
 * Lists the signal smoothing options: none, or one of three boxcar settings.
 */
namespace Welnovel.Analytic31.MSDNoise
{
    public enum SignalSmooting
    {
        None,
        Boxсar3,
        Boxсar5,
        Boxсar7
    }
}
