namespace Welnovel.ReportHelper
{
    /// <summary>
    /// How a number is rounded for a report: F - digits after the point, G - significant digits, E - exponent form.
    /// </summary>
    public enum RoundType
    {
        F,
        G,
        E,
        // The names Combine's rounding rules (RoundRules: GOST R 54484) use: digits after the point,
        // significant digits, and the uncertainty rounding rule.
        DecimalDigits = F,
        SignDigits = G,
        Uncert
    }
}
