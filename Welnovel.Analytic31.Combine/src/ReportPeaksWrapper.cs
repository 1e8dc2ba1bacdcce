/*
 * Report-ready rows: a named group with handbook and show flags holds inner rows whose
 * concentration, uncertainties, volume, area and acceptability are all stored as text.
 */
using System.Collections.Generic;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class ReportPeaksWrapper_1
    {
        public string Name { get; set; }
        public List<ReportPeaksWrapperInside_1> Values { get; set; }
        public bool InHandBook { get; set; }
        public bool NeedShow { get; set; }
    }

    public class ReportPeaksWrapperInside_1
    {
        public string Name { get; set; }
        public bool isLinear { get; set; }
        public bool notInRangeForLinears { get; set; }
        /// <summary>
        /// Because these are strings, consumers get no numeric value back from these fields.
        /// </summary>
        public string Conc { get; set; }
        public string Uabs { get; set; }
        public string Uotn { get; set; }
        public string Unorm { get; set; }
        public string Vol { get; set; }
        public string Area { get; set; }
        public string Acceptability { get; set; }
    }

}
