/*
 * Converts a pressure between units by dividing by the source unit's factor and multiplying by the
 * target unit's factor. Every factor expresses the same shared reference amount in its own unit.
 * For example, 202.6 kPa / 101.3 = 2, and 2 * 14.7 = 29.4 psi. Equal units return the input
 * unchanged.
 */
using Welnovel.Panel.PM2.Properties;

namespace Welnovel.Panel.PM2.Helpers
{
    public static class PressureConverter
    {
        public static double Convert(double source, PressureUnits sourceUnits, PressureUnits targetUnits)
        {
            var result = source;

            if (sourceUnits == targetUnits)
                return result;

            // A unit missing from a switch is left unscaled, so it acts as the shared reference
            // unit itself.
            switch (sourceUnits)
            {
                case PressureUnits.psuKPA:
                    result /= 101.3;
                    break;
                case PressureUnits.psuPSI:
                    result /= 14.7;
                    break;
                case PressureUnits.psuBAR:
                    result /= 1.013;
                    break;
                case PressureUnits.psuDIN:
                    result /= 1013000;
                    break;
                case PressureUnits.psuMM:
                    result /= 760;
                    break;
            }
            switch (targetUnits)
            {
                case PressureUnits.psuKPA:
                    result *= 101.3;
                    break;
                case PressureUnits.psuPSI:
                    result *= 14.7;
                    break;
                case PressureUnits.psuBAR:
                    result *= 1.013;
                    break;
                case PressureUnits.psuDIN:
                    result *= 1013000;
                    break;
                case PressureUnits.psuMM:
                    result *= 760;
                    break;
            }
            return result;
        }
    }
}
