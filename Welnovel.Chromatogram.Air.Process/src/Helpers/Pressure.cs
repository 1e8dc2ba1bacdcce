/*
 * Conversion table for pressure with kPa as the unified unit. A mmHg value is multiplied by
 * 0.133322, so 760 mmHg becomes about 101.32 kPa.
 */
using System;
using System.Collections.Generic;
using Welnovel.Chromatogram.Air.Process.Properties;

namespace Welnovel.Chromatogram.Air.Process.Helpers
{
    [Serializable]
    public class Pressure : ConvertionValue<double>
    {
        public static readonly ConvertionRules<double> Rules = new ConvertionRules<double>(Resources.Pressure_kiloPascal)
        {
            {Resources.Pressure_millimeterOfMercury, d => d*0.133322, d => d/0.133322},
        };

        public static IEnumerable<string> Units
        {
            get { return Rules.Units; }
        }

        public Pressure()
            : base(Rules)
        {
        }
    }
}
