/*
 * Passport-specific fields shared by format-specific passports: method and standard flags,
 * calibration, sampling, column and ambient conditions. Dates are clamped so they never fall
 * before the OLE Automation zero date.
 */
using System;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.General;

namespace Welnovel.Converter.CommonTypes
{
	public abstract class PassportSpecificBase : SpecificBase
	{
		#region PrivateFields

		private DateTime _samplingDate;
		private DateTime _duration;

		private CData _props;

		#endregion

		[Writable("injection_idref", "string")]
		public string InjectionIdRef { get; set; }

		[Writable("is_method", "boolean")]
		public bool IsMethod { get; set; }

		[Writable("is_standard", "boolean")]
		public bool IsStandard { get; set; }

		[Writable("is_disabled", "boolean")]
		public bool IsDisabled { get; set; }

		[Writable("cal_group", "string")]
		public string CalGroup { get; set; }

		[Writable("calc_method", "string")]
		public string CalcMethod { get; set; }

		/// <summary>
		/// Any earlier value is replaced by DateTime.FromOADate(0). For example, default(DateTime)
		/// (year 1) is stored as that zero date, so it can still be expressed as an OLE Automation
		/// date.
		/// </summary>
		[Writable("duration", "dateTime")]
		public DateTime Duration { get { return _duration; } set { _duration = value < DateTime.FromOADate(0) ? DateTime.FromOADate(0) : value; } }

		[Writable("sampling_place", "string")]
		public string SamplingPlace { get; set; }

		/// <summary>
		/// Same clamp as Duration.
		/// </summary>
		[Writable("sampling_date", "dateTime")]
		public DateTime SamplingDate { get { return _samplingDate; } set { _samplingDate = value < DateTime.FromOADate(0) ? DateTime.FromOADate(0) : value; } }

		[Writable("column_length", "r8")]
		public double? ColumnLength { get; set; }

		[Writable("column_diameter", "r8")]
		public double? ColumnDiameter { get; set; }

		[Writable("column_name", "string")]
		public string ColumnName { get; set; }

		[Writable("ambient_pressure", "r8")]
		public double? AmbientPressure { get; set; }

		[Writable("ambient_temperature", "r8")]
		public double? AmbientTemperature { get; set; }

		/// <summary>
		/// Lazily created section named "props". Unlike the other members it has no Writable
		/// attribute.
		/// </summary>
		public CData Props { get { return _props ?? (_props = new CData("props")); } set { _props = value; } }		
	}
}
