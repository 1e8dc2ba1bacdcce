/*
 * Conversion table for volume with microliters as the unified unit. Values in ml, l and m3 are
 * multiplied by 1000, 1,000,000 and 1,000,000,000, so 2 l becomes 2,000,000 µl. Unit names are
 * resource strings, so lookups match the localized text.
 */
using System;
using System.Collections.Generic;
using Welnovel.Chromatogram.Air.Process.Properties;

namespace Welnovel.Chromatogram.Air.Process.Helpers
{
    [Serializable]
    public class Volume : ConvertionValue<double>
    {
        public static readonly ConvertionRules<double> Rules = new ConvertionRules<double>(Resources.Volume_microLiter)
        {
            {Resources.Volume_milliLiter, d => d*1000.0, d => d/1000.0},
            {Resources.Volume_Liter, d => d*1000000.0, d => d/1000000.0},
            {Resources.Volume_Meter3, d => d*1000000000.0, d => d/1000000000.0},
        };

        public static IEnumerable<string> Units
        {
            get { return Rules.Units; }
        }

        public Volume()
            : base(Rules)
        {
        }
    }
}
