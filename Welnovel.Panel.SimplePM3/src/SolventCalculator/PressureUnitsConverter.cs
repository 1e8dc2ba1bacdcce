/*
 * Converts a pressure between kPa, psi, bar, mbar and Pa by passing through kPa. The first switch
 * normalizes the input to kPa, and the second scales it to the target unit.
 */
using System;
using System.Linq;

namespace Welnovel.Panel.SimplePM3.SolventCalculator
{
    public static class PressureUnitsConverter
    {
        public static double Convert(double pressure, PressureUnits from, PressureUnits to)
        {
            // When both units are the same, the value is returned unchanged with no multiplication
            // or rounding.
            if (from == to)
            {
                return pressure;
            }
            double pressureInKPa;

            // Example: 2 Bar becomes 200 kPa here, and continuing on to Psi gives 200 / 6.894757 ≈
            // 29.01.
            switch (@from)
            {
                case PressureUnits.KPa:
                    pressureInKPa = pressure;
                    break;
                case PressureUnits.Psi:
                    pressureInKPa = pressure*6.894757;
                    break;
                case PressureUnits.Bar:
                    pressureInKPa = pressure*100;
                    break;
                case PressureUnits.mBar:
                    pressureInKPa = pressure*0.1;
                    break;
                case PressureUnits.Pa:
                    pressureInKPa = pressure*0.001;
                    break;
                default:
                    // An undefined enum value in either switch throws ArgumentOutOfRangeException
                    // naming that argument. Identical units return earlier, before this check
                    // runs.
                    throw new ArgumentOutOfRangeException("from", @from, null);
            }

            switch (to)
            {
                case PressureUnits.KPa:
                    return pressureInKPa;
                case PressureUnits.Psi:
                    return pressureInKPa/6.894757;
                case PressureUnits.Bar:
                    return pressureInKPa/100.0;
                case PressureUnits.mBar:
                    return pressureInKPa*10.0;
                case PressureUnits.Pa:
                    return pressureInKPa*1000.0;
                default:
                    throw new ArgumentOutOfRangeException("to", to, null);
            }
        }
    }
}
