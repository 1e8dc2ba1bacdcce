/*
 * Holds peak attributes specific to Analytic 3.x, each marked with a Writable name and type code.
 * Only Plates and FormulaResult are moved between this object and the model peak; the other
 * Writable properties are not touched by the conversion methods. GetId returns the same identifier
 * as the passport-specific class.
 */
using Welnovel.Chromatogram.Model;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.Analytic3Plugin.DataClasses
{
    public class Analytic3PeakSpecific : SpecificBase
    {
        [Writable("plates", "r8")]
        public double? Plates { get; set; }
        [Writable("plates_per_meter", "r8")]
        public double? PlatesPerMeter { get; set; }
        [Writable("asymmetry", "r8")]
        public double? Asymmetry { get; set; }
        [Writable("resolution", "r8")]
        public double? Resolution { get; set; }
        [Writable("width_50", "r8")]
        public double? Width50 { get; set; }
        [Writable("retention_coeff", "r8")]
        public double? RetentionCoeff { get; set; }
        /// <summary>
        /// Starts as a new instance, so FormulaResult is non-null before SelfFromNative assigns the
        /// model's value.
        /// </summary>
        public TenValues<double> FormulaResult { get; set; } = new TenValues<double>();
        protected override object SelfToNative(object target, object parentResult)
        {
            var peak = (Peak) parentResult;
            // A null Plates is written to the model as 0.
            peak.Calculation.Plates = Plates.HasValue ? Plates.Value : 0;
            peak.FormulaResult = FormulaResult;
            return parentResult;
        }
        protected override object SelfFromNative(object source, object parentResult)
        {
            var peak = (Peak) parentResult;
            Plates = peak.Calculation.Plates;
            FormulaResult = peak.FormulaResult;
            return parentResult;
        }
        protected override string GetId()
        {
            return "Analytic 3.x";
        }
    }
}
