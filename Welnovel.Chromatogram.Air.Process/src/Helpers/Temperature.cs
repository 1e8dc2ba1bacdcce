/*
 * Conversion table for temperature with kelvin as the unified unit. Celsius is offset by exactly
 * 273, so 20 °C becomes 293 K.
 */
using System;
using System.Collections.Generic;
using Welnovel.Chromatogram.Air.Process.Properties;

namespace Welnovel.Chromatogram.Air.Process.Helpers
{
    [Serializable]
    public class Temperature : ConvertionValue<double>
    {
        public static readonly ConvertionRules<double> Rules = new ConvertionRules<double>(Resources.Temperature_Kelvin)
        {
            {Resources.Temperature_Celsius, d => d + 273, d => d - 273},
        };

        public static IEnumerable<string> Units
        {
            get { return Rules.Units; }
        }

        public Temperature()
            : base(Rules)
        {
        }
    }
}
