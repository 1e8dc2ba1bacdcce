/*
 * Stores the baseline figures of a sample run: the time window the baseline is measured over,
 * noise and drift each kept separately for voltage and current, and an original noise value kept
 * with deep copies. Every property is a plain Double stored through SetProperty under an internal
 * name constant, and the class calculates nothing itself.
 */
using System;
using System.Runtime.Serialization;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>
    /// 样本计算参数
    /// </summary>
    [Serializable, DataContract]
    public class SamplesCalculation : Item
    {
        /// <summary>
        /// StartTime的相关描述
        /// </summary>
        internal const String StartTimeProp = "StartTime";
        /// <summary>
        /// 基线计算起始时间（分钟）
        /// </summary>
        [DataMember]
        private Double _startTime;
        /// <summary>
        /// 基线计算起始时间（分钟）
        /// </summary>
        public Double StartTime
        {
            // Nothing enforces StartTime before EndTime; a window from 2 to 5 minutes spans 3
            // minutes, or 180 seconds.
            get { return _startTime; }

            set { this.SetProperty(ref _startTime, value, StartTimeProp); }
        }
        /// <summary>
        /// EndTime的相关描述
        /// </summary>
        internal const String EndTimeProp = "EndTime";
        /// <summary>
        /// 基线计算结束时间（分钟）
        /// </summary>
        [DataMember]
        private Double _endTime;
        /// <summary>
        /// 基线计算结束时间（分钟）
        /// </summary>
        public Double EndTime
        {
            get { return _endTime; }

            set { this.SetProperty(ref _endTime, value, EndTimeProp); }
        }
        /// <summary>
        /// NoiseInMillivoltsOriginal的相关描述
        /// </summary>
        internal const String NoiseInMillivoltsOriginalProp = "NoiseInMillivoltsOriginal";
        /// <summary>
        /// 深拷贝时原基线噪音
        /// </summary>
        [DataMember]
        private Double _noiseInMillivoltsOriginal;
        /// <summary>
        /// 深拷贝时原基线噪音
        /// </summary>
        public Double NoiseInMillivoltsOriginal
        {
            // Held apart from NoiseVoltage; setting either leaves the other unchanged.
            get { return _noiseInMillivoltsOriginal; }

            set { this.SetProperty(ref _noiseInMillivoltsOriginal, value, NoiseInMillivoltsOriginalProp); }
        }
        /// <summary>
        /// NoiseVoltage的相关描述
        /// </summary>
        internal const String NoiseVoltageProp = "NoiseVoltage";
        /// <summary>
        /// 基线噪音电压（0.0mv）
        /// </summary>
        [DataMember]
        private Double _noiseVoltage;
        /// <summary>
        /// 基线噪音电压（0.0mv）
        /// </summary>
        public Double NoiseVoltage
        {
            get { return _noiseVoltage; }

            set { this.SetProperty(ref _noiseVoltage, value, NoiseVoltageProp); }
        }
        /// <summary>
        /// NoiseAmperage的相关描述
        /// </summary>
        internal const String NoiseAmperageProp = "NoiseAmperage";
        /// <summary>
        /// 基线噪音电流
        /// </summary>
        [DataMember]
        private Double _noiseAmperage;
        /// <summary>
        /// 基线噪音电流
        /// </summary>
        public Double NoiseAmperage
        {
            get { return _noiseAmperage; }

            set { this.SetProperty(ref _noiseAmperage, value, NoiseAmperageProp); }
        }
        /// <summary>
        /// DriftVoltage的相关描述
        /// </summary>
        internal const String DriftVoltageProp = "DriftVoltage";
        /// <summary>
        /// 基线漂移度电压（mv/hour）
        /// </summary>
        [DataMember]
        private Double _driftVoltage;
        /// <summary>
        /// 基线漂移度电压（mv/hour）
        /// </summary>
        public Double DriftVoltage
        {
            // Drift is a rate per hour, so a shift of 0.5 mV over a 30-minute window corresponds
            // to 1 mV/hour.
            get { return _driftVoltage; }

            set { this.SetProperty(ref _driftVoltage, value, DriftVoltageProp); }
        }
        /// <summary>
        /// DriftAmperage的相关描述
        /// </summary>
        internal const String DriftAmperageProp = "DriftAmperage";
        /// <summary>
        /// 基线漂移度电流（0.0/hour）
        /// </summary>
        [DataMember]
        private Double _driftAmperage;
        /// <summary>
        /// 基线漂移度电流（0.0/hour）
        /// </summary>
        public Double DriftAmperage
        {
            // Uses the same per-hour rate as DriftVoltage, but is stored independently of it.
            get { return _driftAmperage; }

            set { this.SetProperty(ref _driftAmperage, value, DriftAmperageProp); }
        }
    }
}
