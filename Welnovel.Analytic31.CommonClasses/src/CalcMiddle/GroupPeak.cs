/*
 * Pairs one group result peak with the result peaks GetGroupPeaks returns for it.
 */
namespace Welnovel.Analytic31.CommonClasses.CalcMiddle
{
    using System.Collections.Generic;

    public class GroupPeak
    {
        public ResultPeak Peak { get; set; }

        public IEnumerable<ResultPeak> PeaksTuple { get; set; }
    }
}
