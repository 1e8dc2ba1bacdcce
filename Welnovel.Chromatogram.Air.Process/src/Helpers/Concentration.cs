/*
 * Conversion table for concentration with mg/m3 as the unified unit. A µg/m3 value is divided by
 * 1000 on the way in, so 500 µg/m3 becomes 0.5 mg/m3.
 */
using System;
using System.Collections.Generic;
using Welnovel.Chromatogram.Air.Process.Properties;

namespace Welnovel.Chromatogram.Air.Process.Helpers
{
    [Serializable]
    public class Concentration : ConvertionValue<double>
    {
        public static readonly ConvertionRules<double> Rules = new ConvertionRules<double>(Resources.Concentration_milliGramMeter3)
        {
            {Resources.Concentration_microGramMeter3, d => d/1000.0, d => d*1000.0},
        };

        public static IEnumerable<string> Units
        {
            get { return Rules.Units; }
        }

        public Concentration()
            : base(Rules)
        {
        }
    }
}
