using System;
using System.Collections.ObjectModel;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Holds one settings document. ConvergenceRanges is never created here, so it stays null until
    /// a caller assigns a collection. It is observable, so bound views see ranges being added or
    /// removed.
    /// </summary>
    public class ConvergenceDocument
    {
        /// <summary>
        /// 文档
        /// </summary>
        public String Document { get; set; }
        /// <summary>
        /// 轮校
        /// </summary>
        public String Round { get; set; }

        /// <summary>
        ///  范围条目类型
        /// </summary>
        public String ConvergenceRangeType { get; set; }

        /// <summary>
        /// 超高浓度处理方式
        /// </summary>
        public ConvergenceConcOutOfRange ShowConcOutOfRange { get; set; }

        /// <summary>
        /// 范围条目
        /// </summary>
        public ObservableCollection<ConvergenceRange> ConvergenceRanges { get; set; }

        /// <summary>
        /// 控制参数项标题
        /// </summary>
        public String ControlParameterHeader { get; set; }
        
        /// <summary>
        /// 系数项描述
        /// </summary>
        public String NormHeader { get; set; }
    }
}
