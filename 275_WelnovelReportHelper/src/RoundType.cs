namespace Welnovel.ReportHelper
{
    /// <summary>
    /// How a number is rounded for a report: F - digits after the point, G - significant digits, E - exponent form.
    /// </summary>
    public enum RoundType
    {
        F,
        G,
        E
    }
}
