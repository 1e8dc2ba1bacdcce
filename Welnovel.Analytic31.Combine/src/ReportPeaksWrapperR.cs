/*
 * A three-level report structure: a named entry holds concentration groups, and each group holds
 * rows whose text fields carry display values while Volume, Area, Range and Normative stay
 * numeric.
 */
using System.Collections.Generic;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class ReportPeaksWrapperR_1
    {
        public string Name { get; set; }
        /// <summary>
        /// ConcsStr is a separate list, and nothing here ties its order or length to Concs.
        /// </summary>
        public List<string> ConcsStr { get; set; }
        public List<ReportPeaksWrapperConc_1> Concs { get; set; }
    }

    public class ReportPeaksWrapperConc_1
    {
        public string Conc { get; set; }
        /// <summary>
        /// Each group keeps its own ConcLessList alongside its rows, and the two are not linked
        /// here.
        /// </summary>
        public List<string> ConcLessList { get; set; }
        public List<ReportPeaksWrapperValues_1> Values { get; set; }
    }

    public class ReportPeaksWrapperValues_1
    {
        public string Conc { get; set; }
        public string Acceptability { get; set; }
        public bool isLinear { get; set; }
        public bool notInRangeForLinears { get; set; }
        public string Uotn { get; set; }
        public string Unorm { get; set; }
        public string Uabs { get; set; }
        public string Chrom { get; set; }
        public double Volume { get; set; }
        public double Area { get; set; }
        public double Range { get; set; }
        public double Normative { get; set; }
    }

}
