/*
 * Base for a calibration or identification component. Its scalar settings are exposed through
 * Writable attributes for serialization, and an optional subclass-specific section is created
 * lazily by GetSpecific.
 */
using System.Diagnostics.Contracts;

namespace Welnovel.Converter.CommonTypes
{
    public abstract class ComponentBase : NativeElementBase
    {
        protected override string ClassName
        {
            get
            {
                return "component";
            }
        }

        private SpecificBase _specific;

        protected abstract SpecificBase GetSpecific();

		/// <summary>
		/// Coefficient array serialized as a list of r8 values.
		/// </summary>
		[WritableDoubleArray("k", "r8")]
		public double[] K { get; set; }
	
		[WritableAs("id")]
        public string Id { get; set; }

        [Writable("name", "string")]
        public string Name { get; set; }

        [Writable("group", "string")]
        public string Group { get; set; }

        [Writable("time", "r8")]
        public double? Time { get; set; }

        [Writable("time_window", "r8")]
        public double? TimeWindow { get; set; }


        [Writable("line-index", "r8")]
        public double? LineIndex { get; set; }

        [Writable("log_index", "r8")]
        public double? LogIndex { get; set; }

        [Writable("index_window", "r8")]
        public double? IndexWindow { get; set; }

		[Writable("calc_func_type", "i4")]
		public int CalcFuncType { get; set; }

		[Writable("response_type", "i4")]
		public int ResponseType { get; set; }

		[Writable("indentify_type", "i4")]
		public int IdentifyType { get; set; }

		[Writable("rms", "r8")]
        public double? Rms { get; set; }

        [Writable("standard_idref", "string")]
        public string StandardIdRef { get; set; }

        [Writable("standard_name", "string")]
        public string StandardName { get; set; }

        [Writable("detector_idref", "string")]
        public string DetectorIdRef { get; set; }

        [Writable("concentration", "r8")]
        public double? Concentration { get; set; }

        [Writable("concentration_unit", "string")]
        public string ConcentrationUnit { get; set; }

        [Writable("multiplier", "r8")]
        public double? Multiplier { get; set; }

        [WritableClass]
        public SpecificBase Specific {
            get
            {
                // A non-null section is cached and given this component as its parent. A null
                // result is not cached, so GetSpecific is called again on the next read.
                if (_specific != null)
                    return _specific;
                _specific = GetSpecific();
                if(_specific != null)
				    _specific.Parent = this;
                return _specific;
            }
        }

        [Writable("abs_std_error", "r8")]
        public double? AbsStdError { get; set; }
    }
}
