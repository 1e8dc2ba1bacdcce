/*
 * Serializable settings in two levels: a base class holding rounding, unit, pressure, temperature
 * and current calculation text, and a derived class adding flags for calculations, table display,
 * rounding and logging, plus a ZeroChrom string.
 */
using System;

namespace Welnovel.Analytic31.Combine.Calculations
{
    [Serializable]
    public class GostP53367GradCheckSettings_1
    {
        public string Round { get; set; }
        public string ConcentracionUnit { get; set; }
        public double Pressure { get; set; }
        public string Temperature { get; set; }
        public string CurrentCalcString { get; set; }
    }

    /// <summary>
    /// The attribute is repeated here because SerializableAttribute is not inherited by derived
    /// classes.
    /// </summary>
    [Serializable]
    public class GostP53367Settings_1 : GostP53367GradCheckSettings_1
    {
        public bool IsNeedCalcTry { get; set; }
        public bool IsNeedCalcResolution { get; set; }
        public string ZeroChrom { get; set; }
        public bool StandardSampleInfoShow { get; set; }
        public bool CheckingTheAcceptabilityOfGraduationShow { get; set; }
        public bool TypeCalibrationDependenciesShow { get; set; }
        public bool SulfarsTableShow { get; set; }
        public bool CompositionAdditionalTableShow { get; set; }
        public bool RoundD { get; set; }
        public bool NeedLog { get; set; }
    }
}
