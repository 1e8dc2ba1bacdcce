/*
 * Conversion table for mass with mg as the unified unit. A µg value is divided by 1000 and a ng
 * value by 1,000,000, so 2000 ng becomes 0.002 mg.
 */
using System;
using System.Collections.Generic;
using Welnovel.Chromatogram.Air.Process.Properties;

namespace Welnovel.Chromatogram.Air.Process.Helpers
{
    [Serializable]
    public class Mass : ConvertionValue<double>
    {
        public static readonly ConvertionRules<double> Rules = new ConvertionRules<double>(Resources.Mass_milliGram)
        {
            {Resources.Mass_microGram, d => d/1000.0, d => d*1000.0},
            {Resources.Mass_nanoGram, d => d/1000000.0, d => d*1000000.0},
        };

        public static IEnumerable<string> Units
        {
            get { return Rules.Units; }
        }

        public Mass()
            : base(Rules)
        {
        }
    }
}
