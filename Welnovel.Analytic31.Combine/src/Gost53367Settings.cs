/*
 * Serializable settings: a base class with number format, reference set path, concentration unit,
 * pressure and temperature, and a derived class adding calculation switches, the zero-chromatogram
 * id, section display flags and a logging flag.
 */
using System;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// 每个浓度点计算并报出 B, I, в - 目前已无用处
    /// </summary>
    [Serializable]
    public class Gost53367GradCheckSettings
    {

        /// <summary>
        /// 显示结果数字格式"F12"
        /// </summary>
        public string Round { get; set; }

        /// <summary>
        /// 参考标识集
        /// </summary>
        public string ReferenceSetPath { get; set; }

        public string ConcentracionUnit { get; set; }

        public Double
            Pressure
        { get; set; }

        public Gost53367TemperatureToken Temperature { get; set; }
    }

    /// <summary>
    /// 是否显示内容等都放在这里
    /// </summary>
    [Serializable]
    public class Gost53367Settings : Gost53367GradCheckSettings
    {

        /// <summary>
        /// Each IsNeedCalc flag is a separate switch, and all of them are false when unset.
        /// </summary>
        public bool IsNeedCalcAccuracy { get; set; }

        public bool IsNeedCalcTry { get; set; }

        public bool IsNeedCalcLimit { get; set; }

        public bool IsNeedCalcResolution { get; set; }

        /// <summary>
        /// 计算时用到的0色谱图的编号
        /// </summary>
        public string ZeroChrom { get; set; }

        /// <summary>
        /// Display flags for report sections, false by default like the other booleans.
        /// </summary>
        public bool StandardSampleInfoShow { get; set; }
        public bool CheckingTheAcceptabilityOfGraduationShow { get; set; }
        public bool TypeCalibrationDependenciesShow { get; set; }
        public bool SulfarsTableShow { get; set; }

        public bool NeedLog { get; set; }

    }
}
