/*
 * Base peak element, named "peak" in the element tree. It records retention times, responses,
 * area, height, their percentages and concentration as nullable doubles, so an absent value stays
 * distinct from zero. A format-specific part comes from GetPeakSpecific and is linked back to the
 * peak.
 */
using System;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Converter.CommonTypes
{
	public abstract class PeakBase : NativeElementBase
	{
		#region Private fields

		private SpecificBase _specific;

		#endregion

		#region Properties

		protected override string ClassName { get { return "peak"; } }
		
		[WritableAs("id")]
        public string Id { get; set; }

		[Writable("component_idref", "string")]
        public string ComponentIdRef { get; set; }

		[Writable("is_hand", "boolean")]
        public bool IsHand { get; set; }

		[Writable("is_negative", "boolean")]
        public bool IsNegative { get; set; }

		[Writable("begin_time", "r8")]
        public double? BeginTime { get; set; }

		[Writable("top_time", "r8")]
        public double? TopTime { get; set; }

		[Writable("end_time", "r8")]
        public double? EndTime { get; set; }

		[Writable("begin_response", "r8")]
        public double? BeginResponse { get; set; }

		[Writable("top_response", "r8")]
        public double? TopResponse { get; set; }

		[Writable("end_response", "r8")]
        public double? EndResponse { get; set; }

		[Writable("line_index", "r8")]
        public double? LineIndex { get; set; }

		[Writable("log_index", "r8")]
        public double? LogIndex { get; set; }

		[Writable("area", "r8")]
        public double? Area { get; set; }

		[Writable("height", "r8")]
        public double? Height { get; set; }

		[Writable("area_percent", "r8")]
        public double? AreaPercent { get; set; }

		[Writable("height_percent", "r8")]
        public double? HeightPercent { get; set; }

		[Writable("concentration", "r8")]
        public double? Concentration { get; set; }

		/// <summary>
		/// A subclass may return null from GetPeakSpecific. Nothing is cached in that case, so
		/// every read calls GetPeakSpecific again until it returns an instance.
		/// </summary>
		[WritableClass]
		public SpecificBase Specific
		{
			get
			{
				if (_specific != null)
					return _specific;

				_specific = GetPeakSpecific();
				if (_specific == null)
					return null;

				// The back-link lets the specific part reach its peak. NativeElementBase skips
				// "Parent" when walking, so this link does not cause recursion.
				_specific.Parent = this;
				return _specific;
			}
		}

		#endregion

		#region Protected methods

		protected abstract SpecificBase GetPeakSpecific();

		#endregion
	}
}
