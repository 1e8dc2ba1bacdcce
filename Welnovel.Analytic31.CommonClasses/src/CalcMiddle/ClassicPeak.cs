/*
 * Pairs one flat result peak with the peak tuples gathered for its report line.
 */
namespace Welnovel.Analytic31.CommonClasses.CalcMiddle
{
    using Chromatogram.Model;
    using System.Collections.Generic;

    public class ClassicPeak
    {
        public ResultPeak Peak { get; set; }

        public IEnumerable<PeakTuple> PeaksTuple { get; set; }
    }
}
