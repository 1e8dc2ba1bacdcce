/*
 * Data holders with no logic of their own: one object carries the inputs and results for
 * processing a single peak (sample data, grouped peak wrappers, coefficients, concentration bounds
 * and uncertainty values), and a second carries the peaks and detection-limit figures for one
 * name.
 */
using System.Collections.Generic;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// 单峰的处理用这个
    /// </summary>
    public class Gost53367PeakObject
    {
        /// <summary>
        /// 弃用
        /// </summary>
        public double K { get; set; }

        public string Name1 { get; set; }
        public string Name2 { get; set; }

        public Chromatogram.Model.Samples SamplesData{get;set;}

        /// <summary>
        /// 共用硫共用顶替至此
        /// </summary>
        public List<List<Base.PeakWrapper>> PeaksWrappers { get; set; }

        /// <summary>
        /// Like the other lists here it has no initializer, so it stays null until a caller assigns
        /// it.
        /// </summary>
        public List<double> Koeffs { get; set; }

        /// <summary>
        /// 主要用与检出限
        /// </summary>
        public List<Base.PeakWrapper> PeaksWrappers2 { get; set; }

        public double Resolution { get; set; }

        /// <summary>
        /// 共用硫,唯一从页面拿过来的字段
        /// </summary>
        public bool IsSulfur { get; set; }

        /// <summary>
        /// 是否航在手册
        /// </summary>
        public bool IsMercaptan { get; set; }
        public double Cmid { get; set; }
        public double Cmax { get; set; }
        public double Cmin { get; set; }
        public double CmidMerc { get; set; }
        public double CommonSulfar { get; set; }

        /// <summary>
        /// 峰名1/2 分别计算 
        /// </summary>
        public double Urel { get; set; }
        public double Uabs { get; set; }
        public double Rc { get; set; }
        public double Rlim { get; set; }

        public ReportHelper.DeltaValueRounded CommonMercaptanSulfur123 { get; set; }

        public double sUrelM { get; set; }
        public double sUrel { get; set; }
        public double sUabsM { get; set; }
        public double sUabs { get; set; }
        public double Kmid { get; set; }

        /// <summary>
        ///含硫化合物的平均分子量增量
        /// </summary>
        public double MolarMassSulfar{ get; set; }

        public bool InHandBook { get; set; }
        public double Conc { get; set; }



        /// <summary>
        /// Two-level list with no initializer; a caller must assign the outer list and each inner
        /// list before adding values.
        /// </summary>
        public List<List<double>>
            MetrologicalChMassConcTemp
        { get; set; }

        public List<List<double>>
            MetrologicalChUoTemp
        { get; set; }

        /// <summary>
        /// Stored as text rather than as a flag, so it holds whatever string the caller writes.
        /// </summary>
        public string Acceptability { get; set; }
    }

    /// <summary>
    /// Collects the peak wrappers used for a detection limit under one name, together with the
    /// summed, result and normative limit values.
    /// </summary>
    public class DetectLimitPeaks53367
    {
        public string Name { get; set; }

        public List<Welnovel.Analytic31.Combine.Base.PeakWrapper> Peaks { get; set; }

        public double
            DetectLimitSum
        { get; set; }


        public double DetectLimitResult { get; set; }

        public double DetectLimitNormative { get; set; }
    }
}
