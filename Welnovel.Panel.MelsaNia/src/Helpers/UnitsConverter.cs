/*
 * Converts a pressure between psi, bar and kPa by going through kPa: 2 bar becomes 200 kPa, then
 * 200 / 6.89475729 ≈ 29.0 psi. Equal units return the input unchanged. A source unit outside these
 * three becomes 0, and a target outside them yields NaN.
 */
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia.Helpers
{
    internal static class UnitsConverter
    {
        public static double Convert(double source, PressureUnits sourceUnits, PressureUnits targetUnits)
        {
            if (sourceUnits == targetUnits)
                return source;
            double doubleValue;
            switch (sourceUnits)
            {
                case PressureUnits.psi:
                    doubleValue = source * 6.89475729;
                    break;
                case PressureUnits.bar:
                    doubleValue = source * 100.0;
                    break;
                case PressureUnits.kPa:
                    doubleValue = source;
                    break;
                default:
                    doubleValue = 0.0;
                    break;
            }
            switch (targetUnits)
            {
                case PressureUnits.psi:
                    return doubleValue / 6.89475729;
                case PressureUnits.bar:
                    return doubleValue / 100.0;
                case PressureUnits.kPa:
                    return doubleValue;
                default:
                    return double.NaN;
            }
        }
    }
}
