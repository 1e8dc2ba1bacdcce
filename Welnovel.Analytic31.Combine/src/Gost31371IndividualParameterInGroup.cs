/*
 * Holds one individual component's list of standards and picks the standard whose value lies
 * closest to a given concentration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Gost31371IndividualParameterInGroup
    {
        public string IndividualName { get; set; }
        public string StandardName { get; set; }
        public List<DeltaValue> Standards { get; set; }
        public bool IsNullConcentration { get; set; }

        public Gost31371IndividualParameterInGroup(string name)
        {
            IndividualName = name;
            StandardName = "";
            Standards = new List<DeltaValue>();
            IsNullConcentration = false;
        }

        /// <summary>
        /// Ties go to the standard that comes first in the list. An empty list, or a NaN
        /// concentration, where no distance equals the NaN minimum, yields a DeltaValue of 0 ± 0
        /// rather than null.
        /// </summary>
        public DeltaValue GetNearestStandard(double conc)
        {
            var res = new DeltaValue {Value = 0, Delta = 0};
            if (Standards.Count < 1)
                return res;
            var min = Standards.Min(s => Math.Abs(conc - s.Value));
            return Standards.FirstOrDefault(s => Math.Abs(conc - s.Value) == min) ?? res;
        }
    }
}
