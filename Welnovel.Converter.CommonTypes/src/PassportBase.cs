/*
 * Base passport element, named "passport" in the element tree. Most members carry a Writable
 * attribute pairing them with an external field name and type tag ("i4", "r8", "string",
 * "dateTime", "boolean"). Nullable doubles let a missing value stay distinct from zero. Subclasses
 * supply the format-specific part and extra list items.
 */
using System;
using System.Collections.Generic;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.General;


namespace Welnovel.Converter.CommonTypes
{
	public abstract class PassportBase : NativeElementBase
	{
		#region Private fields

		private SpecificBase _specific;

		private CData _comment;

		#endregion

		#region Properties

		protected override string ClassName { get { return "passport"; } }

		[WritableAs("id")]
		public string Id { get; set; }

		[WritableAs("chid")]
		public string ChromatogramId { get; set; }

		[Writable("project_version", "i4")]
		public int ProjectVersion { get; set; }

		[Writable("name", "string")]
		public string Name { get; set; }

		[Writable("analyst", "string")]
		public string Analyst { get; set; }

		[Writable("volume", "r8")]
		public double? Volume { get; set; }

		[Writable("sample", "string")]
		public string Sample { get; set; }

		[Writable("column", "string")]
		public string Column { get; set; }
		
		/// <summary>
		/// Created on first read with the section name "comment"; assigning null makes the next
		/// read create a fresh one.
		/// </summary>
		[WritableClass]
		public CData Comment { get { return _comment ?? (_comment = new CData("comment")); } set { _comment = value; } }

		[Writable("date_time", "dateTime")]
		public DateTime Date { get; set; }

		[Writable("number", "i4")]
		public int Number { get; set; }

		[Writable("subnumber", "i4")]
		public int SubNumber { get; set; }

		[Writable("dilution", "r8")]
		public double? Dilution { get; set; }

		[Writable("vial", "string")]
		public string Vial { get; set; }

		[Writable("dead_time", "r8")]
		public double? DeadTime { get; set; }

		[Writable("purpose", "i4")]
		public int Purpose { get; set; }

		[Writable("props", "string")]
		public string Props { get; set; }

		[Writable("isreject", "boolean")]
		public bool IsReject { get; set; }

		/// <summary>
		/// Read-only and built once through GetPassportSpecificInstance, then cached in _specific
		/// for later reads and the tree walk.
		/// </summary>
		[WritableClass]
		public SpecificBase Specific { get { return _specific ?? (_specific = GetPassportSpecificInstance()); } }

		/// <summary>
		/// Not cached: GetAdditionalItems runs on every read.
		/// </summary>
		public IEnumerable<ListItem> Additional { get { return GetAdditionalItems(); } }

		public bool IsCalcExecuted { get { return _isCalcExecuted; } protected set { _isCalcExecuted = value; } }

		#endregion

		public abstract SpecificBase GetPassportSpecificInstance();

		protected abstract IEnumerable<ListItem> GetAdditionalItems();

		#region PrivateVoids

		/// <summary>
		/// Starts as true, so a passport counts as calculated unless a subclass clears it.
		/// </summary>
		private bool _isCalcExecuted = true;

		#endregion
	}
}
