/*
 * Holds report-wide text fields such as the component base and calculated peak count, plus a
 * dictionary of doubles keyed by string.
 */
using System.Collections.Generic;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class CommonInformation
    {
        public string ComponentBase { get; set; }

        public string CalculatedPeaksCount { get; set; }

        public string Comments { get; set; }

        public string ConcMassInternalStandard { get; set; }

        public Dictionary<string, double> ConcMassInternalStandard315Col { get; set; }
    }
}
