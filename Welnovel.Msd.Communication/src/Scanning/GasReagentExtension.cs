/*
 * Converts between reagent gas flow and control voltage using a constant per gas. Here flow =
 * (100·v + 101.3)² · 0.0001504 / constant, and GasFlow2Voltage solves that for v.
 */
using System;

namespace Welnovel.Msd.Communication.Scanning
{
    public static class GasReagentExtension
    {
        private static double GetGasViscosity(GasReagent gas)
        {
            switch (gas)
            {
                case GasReagent.Methane: return 11.2;
                case GasReagent.Isobutane: return 8.0;
                case GasReagent.Co2: return 17.2;
                // Any other gas gives NaN, which then makes both conversions return NaN.
                default: return double.NaN;
            }
        }

        /// <summary>
        /// A flow small enough to make the square-root argument negative gives NaN.
        /// </summary>
        public static double GasFlow2Voltage(this GasReagent gas, double flow)
        {
            return (Math.Sqrt(flow*GetGasViscosity(gas)/0.0001504) - 101.3)/100;
        }

        public static double Voltage2GasFlow(this GasReagent gas, double voltage)
        {
            return Math.Pow(100*voltage + 101.3, 2)*0.0001504/GetGasViscosity(gas);
        }
    }
}
