/*
 * Extends the peak result record with peak amplitude, its percentage, and the number of repeated
 * measurements. Each new value is stored through SetProperty under an internal name constant, and
 * all inherited properties work unchanged.
 */
using System;
using System.Runtime.Serialization;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>
    /// 组份的色谱计算参数（含峰振幅与测量次数）
    /// </summary>
    [Serializable, DataContract]
    public class PeakCalculation2 : PeakCalculation
    {
        /// <summary>
        /// Amplitude的相关描述
        /// </summary>
        internal const String AmplitudeProp = "Amplitude";
        /// <summary>
        /// 组份的峰的峰振幅（计数）
        /// </summary>
        [DataMember]
        private Double _amplitude;
        /// <summary>
        /// 组份的峰的峰振幅（计数）
        /// </summary>
        public Double Amplitude
        {
            // Kept beside the inherited Height as a separate value; neither is derived from the
            // other here.
            get { return _amplitude; }

            set { this.SetProperty(ref _amplitude, value, AmplitudeProp); }
        }
        /// <summary>
        /// AmplitudePercent的相关描述
        /// </summary>
        internal const String AmplitudePercentProp = "AmplitudePercent";
        /// <summary>
        /// 组份的峰的峰振幅相对百分比：最大峰高=100%（%）
        /// </summary>
        [DataMember]
        private Double _amplitudePercent;
        /// <summary>
        /// 组份的峰的峰振幅相对百分比：最大峰高=100%（%）
        /// </summary>
        public Double AmplitudePercent
        {
            get { return _amplitudePercent; }

            set { this.SetProperty(ref _amplitudePercent, value, AmplitudePercentProp); }
        }
        /// <summary>
        /// Count的相关描述
        /// </summary>
        internal const String CountProp = "Count";
        /// <summary>
        /// 多次测量次数
        /// </summary>
        [DataMember]
        private Int32 _count;
        /// <summary>
        /// 多次测量次数
        /// </summary>
        public Int32 Count
        {
            // Defaults to 0; if passed as the count argument of
            // PolynomialCalibrationFunction.ResponseToQuantity, 0 turns 1.0/count into positive
            // infinity.
            get { return _count; }

            set { this.SetProperty(ref _count, value, CountProp); }
        }
    }
}
