using System;
using System.Collections.Generic;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// 表格
    /// </summary>
    public class Gost53367GradKoeffsWrapper
    {
        /// <summary>
        /// Peak or component name that heads the calibration table.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 是否在手册中
        /// </summary>
        public bool InHandbook { get; set; }

        /// <summary>
        /// One entry per calibration point; every entry keeps its chromatogram and detector so
        /// points can be grouped per detector.
        /// </summary>
        public List<Gost53367GradKoeffsValuesWrapper> Values { get; set; }

        /// <summary>
        /// 检测器均不相同
        /// </summary>
        public bool
            DetectorsAreNotEqual
        { get; set; }

        /// <summary>
        /// 所有检测器的所有拟合方程是否全部为线性
        /// </summary>
        public bool
            DetectorsAreAllLinear
        { get; set; }

        /// <summary>
        /// 系数
        /// </summary>
        public List<double> Koeffs { get; set; }

        /// <summary>
        /// 方程
        /// </summary>
        public List<string> Equation { get; set; }
    }

    /// <summary>
    /// One calibration point: concentration, response and volume taken from one chromatogram on one
    /// detector.
    /// </summary>
    public class Gost53367GradKoeffsValuesWrapper
    {
        public string Name { get; set; }
        public double Conc { get; set; }
        public double Resp { get; set; }
        public double Vol { get; set; }
        public string ChromId { get; set; }
        public string Detector { get; set; }
    }


    /// <summary>
    /// 单峰表格 - 点
    /// </summary>
    public class Gost53367ReportPeaksWrapperForTable
    {
        /// <summary>
        /// The fields are preformatted strings so the table shows the same rounding as the report.
        /// </summary>
        public string Conc { get; set; }
        public string Uotn { get; set; }
        public string Unorm { get; set; }
        public string Uabs { get; set; }

        /// <summary>
        /// 体积|峰面
        /// </summary>
        public List<Gost53367ReportPeaksWrapperForTableAV> AV { get; set; }
    }

    /// <summary>
    /// 体积|峰面
    /// </summary>
    public class Gost53367ReportPeaksWrapperForTableAV
    {
        /// <summary>
        /// Volume and area for one injection at this point, both already formatted as text.
        /// </summary>
        public string Vol { get; set; }
        public string Area { get; set; }
    }


    /// <summary>
    /// 表格 - 主要适合单峰
    /// </summary>
    public class Gost53367ReportPeaksWrapper
    {
        /// <summary>
        /// 峰名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 浓度点
        /// </summary>
        public List<Gost53367ReportPeaksWrapperInside> Values { get; set; }
        /// <summary>
        /// InHandBook marks a peak found in the handbook, InRange one inside the calibrated range,
        /// and NeedShow whether the peak is printed.
        /// </summary>
        public bool InHandBook { get; set; }
        public bool InRange { get; set; }
        public bool NeedShow { get; set; }
    }

    /// <summary>
    /// 单元格内容 - 适合单峰
    /// </summary>
    public class Gost53367ReportPeaksWrapperInside
    {

        /// <summary>
        /// 浓度
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Concentration text for this point; Name above holds the label.
        /// </summary>
        public string Conc { get; set; }

        /// <summary>
        /// 标准不确定度（U ABS ）
        /// </summary>
        public string Uabs { get; set; }
        /// <summary>
        /// 标准相对不确定度（U отн）
        /// </summary>
        public string Uotn { get; set; }
        /// <summary>
        /// 标准相对不确定度 (U норм) 合格评定
        /// </summary>
        public string Unorm { get; set; }


        /// <summary>
        ///体积
        /// </summary>
        public string Vol { get; set; }

        /// <summary>
        ///峰面
        /// </summary>
        public string Area { get; set; }

        /// <summary>
        /// Text result of the acceptability check for this point.
        /// </summary>
        public string Acceptability { get; set; }
    }

    /// <summary>
    /// 表格 - 多峰 
    /// </summary>
    public class Gost53367ReportPeaksWrapperR
    {
        public string Name { get; set; }
        public bool InHandbook { get; set; }
        public bool InRange { get; set; }

        /// <summary>
        /// Concentration column headers in display order; they are expected to match the order of
        /// Concs.
        /// </summary>
        public List<string> ConcsStr { get; set; }

        public List<Gost53367ReportPeaksWrapperConc> Concs { get; set; }
    }

    /// <summary>
    /// 表头(一列)浓度
    /// </summary>
    public class Gost53367ReportPeaksWrapperConc
    {
        /// <summary>
        /// 浓度
        /// </summary>
        public string Conc { get; set; }

        /// <summary>
        /// One entry per chromatogram under this concentration column.
        /// </summary>
        public List<Gost53367ReportPeaksWrapperValues> Values { get; set; }
    }
    /// <summary>
    /// 浓度(一列)下的体积
    /// </summary>
    public class Gost53367ReportPeaksWrapperValues
    {


        /// <summary>
        /// 浓度
        /// </summary>
        public string Conc { get; set; }
        public string Acceptability { get; set; }

        /// <summary>
        /// 标准相对不确定度（U отн）
        /// </summary>
        public string Uotn { get; set; }
        /// <summary>
        /// 标准相对不确定度 (U норм) 合格评定
        /// </summary>
        public string Unorm { get; set; }

        /// <summary>
        /// 标准不确定度（U ABS ）
        /// </summary>
        public string Uabs { get; set; }


        /// <summary>
        /// 当前色谱图名称
        /// </summary>
        public string Chrom { get; set; }

        /// <summary>
        /// Raw numbers kept next to the formatted strings; Range and Normative hold the measured
        /// value and the limit it is checked against.
        /// </summary>
        public double Volume { get; set; }
        public double Area { get; set; }
        public double Range { get; set; }
        public double Normative { get; set; }
    }


}
