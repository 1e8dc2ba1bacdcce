/*
 * Holds the statistics of a calibration fit: degrees of freedom, coefficient of determination,
 * standard, residual and relative deviations, average quantity, correlation, a degree status, an
 * averaging flag and the relative perturbation of the first parameter. Every value is stored
 * through SetProperty under its name constant and none is computed in this class, so the values
 * reflect only what was last written to them. The one piece of logic is ToString(String), which
 * turns the sign of Degree into a message from the resources and returns null for every other
 * property name.
 */
using System;
using System.Runtime.Serialization;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>
    /// 标定统计量
    /// </summary>
    [Serializable, DataContract]
    public class CalibrationStatistics : Item
    {
        /// <summary>
        /// Freedom的相关描述
        /// </summary>
        internal const String FreedomProp = "Freedom";
        /// <summary>
        /// 自由度
        /// </summary>
        [DataMember]
        private Int32 _freedom;
        /// <summary>
        /// 自由度
        /// </summary>
        public Int32 Freedom
        {
            // The setter hands the value to SetProperty with no range check of its own, so a
            // negative Freedom or a Determination outside 0 to 1 is kept as given.
            get { return _freedom; }

            set { this.SetProperty(ref _freedom, value, FreedomProp); }
        }
        /// <summary>
        /// Determination的相关描述
        /// </summary>
        internal const String DeterminationProp = "Determination";
        /// <summary>
        /// 确定系数
        /// </summary>
        [DataMember]
        private Double _determination;
        /// <summary>
        /// 确定系数
        /// </summary>
        public Double Determination
        {
            get { return _determination; }

            set { this.SetProperty(ref _determination, value, DeterminationProp); }
        }
        /// <summary>
        /// StandardDeviation的相关描述
        /// </summary>
        internal const String StandardDeviationProp = "StandardDeviation";
        /// <summary>
        /// 标准偏差
        /// </summary>
        [DataMember]
        private Double _standardDeviation;
        /// <summary>
        /// 标准偏差
        /// </summary>
        public Double StandardDeviation
        {
            get { return _standardDeviation; }

            set { this.SetProperty(ref _standardDeviation, value, StandardDeviationProp); }
        }
        /// <summary>
        /// ResidualStandardDeviation的相关描述
        /// </summary>
        internal const String ResidualStandardDeviationProp = "ResidualStandardDeviation";
        /// <summary>
        /// 残余标准偏差
        /// </summary>
        [DataMember]
        private Double _residualStandardDeviation;
        /// <summary>
        /// 残余标准偏差
        /// </summary>
        public Double ResidualStandardDeviation
        {
            get { return _residualStandardDeviation; }

            set { this.SetProperty(ref _residualStandardDeviation, value, ResidualStandardDeviationProp); }
        }
        /// <summary>
        /// RelativeStandardDeviation的相关描述
        /// </summary>
        internal const String RelativeStandardDeviationProp = "RelativeStandardDeviation";
        /// <summary>
        /// 相对标准偏差
        /// </summary>
        [DataMember]
        private Double _relativeStandardDeviation;
        /// <summary>
        /// 相对标准偏差
        /// </summary>
        public Double RelativeStandardDeviation
        {
            get { return _relativeStandardDeviation; }

            set { this.SetProperty(ref _relativeStandardDeviation, value, RelativeStandardDeviationProp); }
        }
        /// <summary>
        /// AverageQuantity的相关描述
        /// </summary>
        internal const String AverageQuantityProp = "AverageQuantity";
        /// <summary>
        /// 平均量
        /// </summary>
        [DataMember]
        private Double _averageQuantity;
        /// <summary>
        /// 平均量
        /// </summary>
        public Double AverageQuantity
        {
            get { return _averageQuantity; }

            set { this.SetProperty(ref _averageQuantity, value, AverageQuantityProp); }
        }
        /// <summary>
        /// Correlation的相关描述
        /// </summary>
        internal const String CorrelationProp = "Correlation";
        /// <summary>
        /// 相关系数
        /// </summary>
        [DataMember]
        private Double _correlation;
        /// <summary>
        /// 相关系数
        /// </summary>
        public Double Correlation
        {
            // Correlation and Determination are stored separately; setting one does not update the
            // other.
            get { return _correlation; }

            set { this.SetProperty(ref _correlation, value, CorrelationProp); }
        }
        /// <summary>
        /// Degree的相关描述
        /// </summary>
        public const String DegreeProp = "Degree";
        /// <summary>
        /// 状态
        /// </summary>
        [DataMember]
        private Int32 _degree;
        /// <summary>
        /// 状态
        /// </summary>
        public Int32 Degree
        {
            // ToString(String) reads Degree as a status: its sign, not its size, picks the
            // message, and the public DegreeProp constant is the name callers pass to get that
            // text.
            get { return _degree; }

            set { this.SetProperty(ref _degree, value, DegreeProp); }
        }
        /// <summary>
        /// IsAveraged的相关描述
        /// </summary>
        internal const String IsAveragedProp = "IsAveraged";
        /// <summary>
        /// 计算平均量
        /// </summary>
        [DataMember]
        private Boolean _isAveraged;
        /// <summary>
        /// 计算平均量
        /// </summary>
        public Boolean IsAveraged
        {
            get { return _isAveraged; }

            set { this.SetProperty(ref _isAveraged, value, IsAveragedProp); }
        }
        /// <summary>
        /// RelativeDeltaK1的相关描述
        /// </summary>
        internal const String RelativeDeltaK1Prop = "RelativeDeltaK1";
        /// <summary>
        /// 标定参数1的扰动率
        /// </summary>
        [DataMember]
        private Double _relativeDeltaK1;
        /// <summary>
        /// 标定参数1的扰动率
        /// </summary>
        public Double RelativeDeltaK1
        {
            get { return _relativeDeltaK1; }

            set { this.SetProperty(ref _relativeDeltaK1, value, RelativeDeltaK1Prop); }
        }

        /// <summary>
        /// 获取指定属性的描述文本
        /// </summary>
        /// <param name="property">属性名称</param>
        public String ToString(String property)
        {
            // An overload, not an override, so object.ToString() is unaffected; names are matched
            // exactly and case-sensitively against the constants, so only "Degree" produces text.
            switch (property)
            {
                case DegreeProp:
                    // Math.Sign of an Int32 returns only -1, 0 or +1, so the default branch is
                    // never taken.
                    switch (Math.Sign(Degree))
                    {
                        // A positive Degree is passed as the format argument, e.g. Degree 3 is
                        // inserted wherever the resource text places {0}.
                        case +1: return string.Format(Properties.Resources.CalibrationStatistics_Degree_GT0, Degree);
                        // Zero and negative degrees use fixed texts that do not include the
                        // number.
                        case 0: return Properties.Resources.CalibrationStatistics_Degree_EQ0;
                        case -1: return Properties.Resources.CalibrationStatistics_Degree_LT0;
                        default: break;
                    }
                    break;
                default: break;
            }

            // Reached for any property other than "Degree", including null, since a switch on a
            // null string falls to default; callers must accept a null description.
            return null;
        }
    }
}
