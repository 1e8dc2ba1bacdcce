/*
 * Scales inputs for the flow formulas: length × 100, diameter ÷ 10, temperature + 273.15 and
 * pressure × 10⁴. For example, 30 → 3000, 0.25 → 0.025, 100 → 373.15 and 150 → 1,500,000.
 */
using System;

namespace GasCalculator2.Model
{
    public static class UnitsConverter
    {
        public static double GetLengthSm(double columnLength)
        {
            return columnLength*100;
        }

        public static double GetDiameterSm(double columnDiameter)
        {
            return columnDiameter/10;
        }

        public static double GetTemperatureKelvin(double columnTemperature)
        {
            return columnTemperature + 273.15;
        }

        public static double KpaToDinPressureConverter(double kpaPressure)
        {
            return kpaPressure*Math.Pow(10, 4);
        }
    }
}
