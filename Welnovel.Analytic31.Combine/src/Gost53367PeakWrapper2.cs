/*
 * Plain containers for per-peak calibration data: a named peak holds a list of concentration
 * points, each point keeping its chromatogram reference, response, volume and height with
 * sensitivity ratios and summary figures, while the ForTable classes flatten a point into a row
 * with its volume and response pairs.
 */
using System;
using System.Collections.Generic;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Gost53367PeakWrapper2ForTable
    {
        public double Conc
        {
            get;
            set;
        }

        public double AverArea
        {
            get;
            set;
        }
        public double ValuePairRkj
        {
            get;
            set;
        }
        public double ValuePairRkjNorm
        {
            get;
            set;
        }
        /// <summary>
        /// Each entry pairs a chromatogram number with its volume and response; the list is null
        /// until assigned.
        /// </summary>
        public List<Gost53367PeakWrapper2ForTableAV>
            AV
        { get; set; }
    }

    public class Gost53367PeakWrapper2ForTableAV
    {
        public string ChromNum { get; set; }
        public double Vol { get; set; }

        public double Resp { get; set; }
    }

    public class Gost53367PeakWrapper2
    {
        /// <summary>
        /// 峰名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 浓度点
        /// </summary>
        public List<Gost53367PeakWrapper2Values> Values { get; set; }

        /// <summary>
        /// 浓度点小于6的浓度
        /// </summary>
        public List<string> ConcLessList { get; set; }

        /// <summary>
        /// 浓度点小于6的浓度
        /// </summary>
        public List<string> ConcLess6List { get; set; }

        /// <summary>
        /// 浓度小于6的提示信息
        /// </summary>
        public string ConcLessMessage { get; set; }

        /// <summary>
        /// 浓度点小于6提示信息
        /// </summary>
        public string ConcLess6Message { get; set; }

        public bool InHandBook { get; set; }
        /// <summary>
        /// Display flag for the peak, kept separate from InHandBook.
        /// </summary>
        public bool NeedShow { get; set; }
    }

    public class Gost53367PeakWrapper2Values
    {
        public string Name { get; set; }

        #region 额外加的

        /// <summary>
        /// A public field rather than a property, and the only member given a value at
        /// construction, so it starts as an empty list while every other reference member starts
        /// null.
        /// </summary>
        public List<Double> RespCol = new List<Double>();


        public DateTime ChromDate { get; set; }//峰的导入色谱图时间

        #endregion

        /// <summary>
        /// 浓度
        /// </summary>
        public double Conc { get; set; }

        /// <summary>
        /// 导入色谱图路径
        /// </summary>
        public string Chrom { get; set; }

        public string ChromNum { get; set; }

        /// <summary>
        ///灵敏度(体积|峰高)比
        /// </summary>
        public List<double> K { get; set; }

        /// <summary>
        ///灵敏度(体积|峰面)比
        /// </summary>
        public List<double> Kh { get; set; }

        public double Resp { get; set; }

        public double Vol { get; set; }

        public double Height { get; set; }

        /// <summary>
        /// Summary figures for the point; nothing here derives them, so they hold whatever the
        /// caller last stored.
        /// </summary>
        public double Kmid { get; set; }
        public double KHmid { get; set; }
        public double Kmax { get; set; }
        public double Kmin { get; set; }
        public int ConcCount { get; set; }
        public double ValuePairRkj { get; set; }
        public double ValuePairRkjNorm { get; set; }
        public bool InHandBook { get; set; }

        /// <summary>
        /// Two-level lists with no initializer; the outer list and each inner list must be created
        /// before use.
        /// </summary>
        public List<List<double>> MetrologicalChMassConcTemp { get; set; }
        public List<List<double>> MetrologicalChUoTemp { get; set; }
    }
}
