/*
 * Turns a string into a double: numeric text parses directly, other text is evaluated with
 * report.Calc, and empty input or any failure gives NaN.
 */
using System;
using FastReport;

namespace Welnovel.Chromatogram.FReport.Process.Controls
{
    static class ValueGetterHelper
    {
        public static Double CalcDoubleValue(this Report report, string valueSource)
        {
            if (String.IsNullOrEmpty(valueSource))
                return Double.NaN;

            double value;
            if (!Double.TryParse(valueSource, out value))
            {
                try
                {
                    // Unboxing needs an exact double, so an int result from Calc also ends as NaN.
                    value = (double)report.Calc(valueSource);
                }
                catch (Exception)
                {
                    value = Double.NaN;
                }
            }
            return value;
        }
    }
}
