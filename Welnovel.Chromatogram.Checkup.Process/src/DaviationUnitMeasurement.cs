namespace Welnovel.Chromatogram.Checkup.Process
{
    /// <summary>
    /// The unit of the maximal deviation of the checkup: relative, absolute in percent, absolute.
    /// </summary>
    public enum DaviationUnitMeasurement
    {
        Relative,
        AbsolutePercent,
        Absolute
    }
}
