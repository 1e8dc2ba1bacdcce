/*
 * Carries the output of MiddleCalc.CalcMiddleResult: the package, the flat and time-ordered group
 * result peaks, and lazily built report lines for each.
 */
namespace Welnovel.Analytic31.CommonClasses.CalcMiddle
{
    using Chromatogram.Model;
    using System.Collections.Generic;

    public class CalcMiddleResult
    {
        public ResultPeak[] CalcMidle { get; set; }

        public ResultPeak[] CalcGroup { get; set; }

        public ChromatogramPackage Package { get; set; }

        public IEnumerable<GroupPeak> ReportLineGroups { get; set; }

        public IEnumerable<ClassicPeak> ReportLine { get; set; }
    }
}
