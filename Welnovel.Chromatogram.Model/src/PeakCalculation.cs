/*
 * Holds the calculated results for one component peak: retention time and index, area and height
 * with their percentages, concentration before and after conversion, accuracy against a standard
 * and against the calibration, retention volume, plate counts, resolution, asymmetry, width,
 * signal-to-noise and retention factor. The class performs no calculation; each value is stored
 * through SetProperty under a name constant, with only the Index, Area and Height constants
 * public. The three DeltaValue properties are created lazily and their setters replace null with a
 * new DeltaValue, so they are never null. Percentages are separate fields and are not recomputed
 * when their base values change.
 */
using System;
using System.Runtime.Serialization;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>
    /// 组份的色谱计算参数
    /// </summary>
    [Serializable, DataContract]
    public class PeakCalculation : Item
    {
        /// <summary>
        /// Time的相关描述
        /// </summary>
        internal const String TimeProp = "Time";
        /// <summary>
        /// 组份的峰的保留时间（分钟）
        /// </summary>
        [DataMember]
        private Double _time;
        /// <summary>
        /// 组份的峰的保留时间（分钟）
        /// </summary>
        public Double Time
        {
            // Time is documented in minutes while Width is in seconds, so convert before combining
            // them; 1.5 minutes is 90 seconds.
            get { return _time; }

            set { this.SetProperty(ref _time, value, TimeProp); }
        }
        /// <summary>
        /// Index的相关描述
        /// </summary>
        public const String IndexProp = "Index";
        /// <summary>
        /// 组份的保留指数
        /// </summary>
        [DataMember]
        private Double _index;
        /// <summary>
        /// 组份的保留指数
        /// </summary>
        public Double Index
        {
            get { return _index; }

            set { this.SetProperty(ref _index, value, IndexProp); }
        }
        /// <summary>
        /// Area的相关描述
        /// </summary>
        public const String AreaProp = "Area";
        /// <summary>
        /// 组份峰的峰面积（计数*秒）
        /// </summary>
        [DataMember]
        private Double _area;
        /// <summary>
        /// 组份峰的峰面积（计数*秒）
        /// </summary>
        public Double Area
        {
            // Setting Area does not update AreaPercent; the code that fills these must write both,
            // e.g. an area of 250 out of a total of 1000 gives 25.
            get { return _area; }

            set { this.SetProperty(ref _area, value, AreaProp); }
        }
        /// <summary>
        /// AreaPercent的相关描述
        /// </summary>
        internal const String AreaPercentProp = "AreaPercent";
        /// <summary>
        /// 组份峰的相对峰面积：总峰面积=100%（%）
        /// </summary>
        [DataMember]
        private Double _areaPercent;
        /// <summary>
        /// 组份峰的相对峰面积：总峰面积=100%（%）
        /// </summary>
        public Double AreaPercent
        {
            // The denominator is the total area of all peaks, which this class does not hold.
            get { return _areaPercent; }

            set { this.SetProperty(ref _areaPercent, value, AreaPercentProp); }
        }
        /// <summary>
        /// Height的相关描述
        /// </summary>
        public const String HeightProp = "Height";
        /// <summary>
        /// 组份峰的峰高（计数）
        /// </summary>
        [DataMember]
        private Double _height;
        /// <summary>
        /// 组份峰的峰高（计数）
        /// </summary>
        public Double Height
        {
            get { return _height; }

            set { this.SetProperty(ref _height, value, HeightProp); }
        }
        /// <summary>
        /// HeightPercent的相关描述
        /// </summary>
        internal const String HeightPercentProp = "HeightPercent";
        /// <summary>
        /// 组份峰的峰高相对百分比：最大峰高=100%（%）
        /// </summary>
        [DataMember]
        private Double _heightPercent;
        /// <summary>
        /// 组份峰的峰高相对百分比：最大峰高=100%（%）
        /// </summary>
        public Double HeightPercent
        {
            // Relative to the largest peak height, so a height of 40 with a tallest peak of 80
            // gives 50; like AreaPercent it is not derived here.
            get { return _heightPercent; }

            set { this.SetProperty(ref _heightPercent, value, HeightPercentProp); }
        }
        /// <summary>
        /// PreConcentration的相关描述
        /// </summary>
        internal const String PreConcentrationProp = "PreConcentration";
        /// <summary>
        /// 组份峰的转换前浓度
        /// </summary>
        [DataMember]
        private DeltaValue _preConcentration;
        /// <summary>
        /// 组份峰的转换前浓度
        /// </summary>
        public DeltaValue PreConcentration
        {
            // The first read creates and keeps a new DeltaValue, so a deserialized object that
            // lacked this member still returns an instance.
            get { return _preConcentration ?? (_preConcentration = this.SetProperty(new DeltaValue())); }

            set { this.SetProperty(ref _preConcentration, value ?? new DeltaValue(), PreConcentrationProp); }
        }
        /// <summary>
        /// Concentration的相关描述
        /// </summary>
        internal const String ConcentrationProp = "Concentration";
        /// <summary>
        /// 组份峰的浓度（进样浓度、注入浓度等）
        /// </summary>
        [DataMember]
        private DeltaValue _concentration;
        /// <summary>
        /// 组份峰的浓度
        /// </summary>
        public DeltaValue Concentration
        {
            // Kept apart from PreConcentration so both the value before conversion and the
            // converted value remain available.
            get { return _concentration ?? (_concentration = this.SetProperty(new DeltaValue())); }

            set { this.SetProperty(ref _concentration, value ?? new DeltaValue(), ConcentrationProp); }
        }
        /// <summary>
        /// Accuracy的相关描述
        /// </summary>
        internal const String AccuracyProp = "Accuracy";
        /// <summary>
        /// 组份峰的浓度与标样浓度之差
        /// </summary>
        [DataMember]
        private Double _accuracy;
        /// <summary>
        /// 组份峰的浓度与标样浓度之差
        /// </summary>
        public Double Accuracy
        {
            // Accuracy and AccuracyPercent are stored independently; a change to Concentration
            // recomputes neither.
            get { return _accuracy; }

            set { this.SetProperty(ref _accuracy, value, AccuracyProp); }
        }
        /// <summary>
        /// AccuracyPercent的相关描述
        /// </summary>
        internal const String AccuracyPercentProp = "AccuracyPercent";
        /// <summary>
        /// 组份峰的浓度与标样浓度之百分比差
        /// </summary>
        [DataMember]
        private Double _accuracyPercent;
        /// <summary>
        /// 组份峰的浓度与标样浓度之百分比差
        /// </summary>
        public Double AccuracyPercent
        {
            get { return _accuracyPercent; }

            set { this.SetProperty(ref _accuracyPercent, value, AccuracyPercentProp); }
        }
        /// <summary>
        /// CalibrationAccuracy的相关描述
        /// </summary>
        internal const String CalibrationAccuracyProp = "CalibrationAccuracy";
        /// <summary>
        /// 组份峰的浓度与标定结果浓度之差
        /// </summary>
        [DataMember]
        private Double _calibrationAccuracy;
        /// <summary>
        /// 组份峰的浓度与标定结果浓度之差
        /// </summary>
        public Double CalibrationAccuracy
        {
            // Same storage pattern as Accuracy, but compared against the calibration result rather
            // than the standard concentration.
            get { return _calibrationAccuracy; }

            set { this.SetProperty(ref _calibrationAccuracy, value, CalibrationAccuracyProp); }
        }
        /// <summary>
        /// CalibrationAccuracyPercent的相关描述
        /// </summary>
        internal const String CalibrationAccuracyPercentProp = "CalibrationAccuracyPercent";
        /// <summary>
        /// 组份峰的浓度与标定结果浓度之百分比差
        /// </summary>
        [DataMember]
        private Double _calibrationAccuracyPercent;
        /// <summary>
        /// 组份峰的浓度与标定结果浓度之百分比差
        /// </summary>
        public Double CalibrationAccuracyPercent
        {
            get { return _calibrationAccuracyPercent; }

            set { this.SetProperty(ref _calibrationAccuracyPercent, value, CalibrationAccuracyPercentProp); }
        }
        /// <summary>
        /// Volume的相关描述
        /// </summary>
        internal const String VolumeProp = "Volume";
        /// <summary>
        /// 组份峰的保留体积（毫升）
        /// </summary>
        [DataMember]
        private DeltaValue _volume;
        /// <summary>
        /// 组份峰的保留体积
        /// </summary>
        public DeltaValue Volume
        {
            // A DeltaValue like the concentrations, so it carries an uncertainty beside its value
            // and is never null.
            get { return _volume ?? (_volume = this.SetProperty(new DeltaValue())); }

            set { this.SetProperty(ref _volume, value ?? new DeltaValue(), VolumeProp); }
        }
        /// <summary>
        /// Plates的相关描述
        /// </summary>
        internal const String PlatesProp = "Plates";
        /// <summary>
        /// 组份的峰的理论塔板数
        /// </summary>
        [DataMember]
        private Double _plates;
        /// <summary>
        /// 组份的峰的理论塔板数
        /// </summary>
        public Double Plates
        {
            get { return _plates; }

            set { this.SetProperty(ref _plates, value, PlatesProp); }
        }
        /// <summary>
        /// PlatesPerMeter的相关描述
        /// </summary>
        internal const String PlatesPerMeterProp = "PlatesPerMeter";
        /// <summary>
        /// 组份的峰的单米理论塔板数
        /// </summary>
        [DataMember]
        private Double _platesPerMeter;
        /// <summary>
        /// 组份的峰的单米理论塔板数
        /// </summary>
        public Double PlatesPerMeter
        {
            // Stored separately from Plates because converting to a per-meter figure needs the
            // column length, which this class does not hold.
            get { return _platesPerMeter; }

            set { this.SetProperty(ref _platesPerMeter, value, PlatesPerMeterProp); }
        }
        /// <summary>
        /// Resolution的相关描述
        /// </summary>
        internal const String ResolutionProp = "Resolution";
        /// <summary>
        /// 组份的峰的分离度
        /// </summary>
        [DataMember]
        private Double _resolution;
        /// <summary>
        /// 组份的峰的分离度
        /// </summary>
        public Double Resolution
        {
            get { return _resolution; }

            set { this.SetProperty(ref _resolution, value, ResolutionProp); }
        }
        /// <summary>
        /// Asymmetry的相关描述
        /// </summary>
        internal const String AsymmetryProp = "Asymmetry";
        /// <summary>
        /// 组份的峰的不对称系数（Asy10%=波峰右侧极点10%处的峰宽/波峰左侧极点10%处）
        /// </summary>
        [DataMember]
        private Double _asymmetry;
        /// <summary>
        /// 组份的峰的不对称系数
        /// </summary>
        public Double Asymmetry
        {
            // Since the ratio is right width over left width at 10% height, values above 1 mean
            // the right side is wider.
            get { return _asymmetry; }

            set { this.SetProperty(ref _asymmetry, value, AsymmetryProp); }
        }
        /// <summary>
        /// Width的相关描述
        /// </summary>
        internal const String WidthProp = "Width";
        /// <summary>
        /// 组份的峰的峰宽（秒）
        /// </summary>
        [DataMember]
        private Double _width;
        /// <summary>
        /// 组份的峰的峰宽
        /// </summary>
        public Double Width
        {
            get { return _width; }

            set { this.SetProperty(ref _width, value, WidthProp); }
        }
        /// <summary>
        /// SignalNoise的相关描述
        /// </summary>
        internal const String SignalNoiseProp = "SignalNoise";
        /// <summary>
        /// 组份的峰的信噪比（mv）
        /// </summary>
        [DataMember]
        private Double _signalNoise;
        /// <summary>
        /// 组份的峰的信噪比
        /// </summary>
        public Double SignalNoise
        {
            get { return _signalNoise; }

            set { this.SetProperty(ref _signalNoise, value, SignalNoiseProp); }
        }
        /// <summary>
        /// RetentionFactor的相关描述
        /// </summary>
        internal const String RetentionFactorProp = "RetentionFactor";
        /// <summary>
        /// 组份的峰的保留因子
        /// </summary>
        [DataMember]
        private Double _retentionFactor;
        /// <summary>
        /// 组份的峰的保留因子
        /// </summary>
        public Double RetentionFactor
        {
            // Like every numeric metric here it defaults to 0, which cannot be told apart from a
            // calculated 0.
            get { return _retentionFactor; }

            set { this.SetProperty(ref _retentionFactor, value, RetentionFactorProp); }
        }
    }
}
