/*
 * A named peak group holds per-measurement value rows, and each row carries concentration,
 * chromatogram details, coefficients, response, volume, height, pair values and metrological
 * tables.
 */
using System;
using System.Collections.Generic;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class PeakWrapper2_1
    {
        public string Name { get; set; }
        public List<PeakWrapper2Values_1> Values { get; set; }
        public List<string> ConcLessList { get; set; }
        public bool InHandBook { get; set; }
        public bool NeedShow { get; set; }
    }

    public class PeakWrapper2Values_1
    {
        public string Name { get; set; }
        public bool IsLinearDetector { get; set; }
        public double Conc { get; set; }
        public string Chrom { get; set; }
        public DateTime ChromDate { get; set; }
        public string ChromNum { get; set; }
        public List<double> K { get; set; }
        public double Resp { get; set; }
        public double Vol { get; set; }
        public double Height { get; set; }
        public int ConcCount { get; set; }
        public double ValuePairRkj { get; set; }
        public double ValuePairRkjNorm { get; set; }
        public bool InHandBook { get; set; }
        public List<List<List<double>>> MetrologicalChMassConcTemp { get; set; }
        public List<List<List<double>>> MetrologicalChUoTemp { get; set; }
        /// <summary>
        /// Unlike the list properties, these three are public fields initialized to empty lists, so
        /// they are never null on a new instance and can be appended to at once, while K and the
        /// nested metrological lists start null.
        /// </summary>
        public List<double> RespCol = new List<double>();
        public List<double> ConcCol = new List<double>();
        public List<double> VolCol = new List<double>();
    }
}
