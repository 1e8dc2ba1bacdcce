/*
 * Nests report data in three levels. A named entry with a time and peak count holds MassVolMolInfo
 * rows, one per date, number and group. Each row holds MassVolMolValues with mass, volume and
 * molar amounts as strings.
 */
using System.Collections.Generic;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class MassVolMolCommon
    {
        public string Name { get; set; }

        public string Time { get; set; }

        public List<MassVolMolInfo> Info { get; set; }

        public int PeaksCount { get; set; }
    }

    public class MassVolMolInfo
    {
        public string Date { get; set; }

        public string Number { get; set; }

        public string Group { get; set; }

        public string Time { get; set; }

        public bool IsUnique { get; set; }

        public List<MassVolMolValues> Values { get; set; }
    }

    public class MassVolMolValues
    {
        public string Mass { get; set; }

        public string Vol { get; set; }

        public string Mol { get; set; }
    }
}
