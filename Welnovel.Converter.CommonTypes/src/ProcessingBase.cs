/*
 * Processing element holding four data sections: calc, report, processes and processlist. Each is
 * created on first read under its section name. Assigning null makes the next read create a fresh
 * empty section, so these getters never return null.
 */
namespace Welnovel.Converter.CommonTypes
{
	public abstract class ProcessingBase : NativeElementBase
	{
		#region PrivateFields

		private CData _calc;
		private CData _report;
		private CData _processes;
		private CData _processList;

		#endregion

		#region Properties

		protected override string ClassName { get { return "processing"; } }

		[WritableClass]
		public CData Calc { get { return _calc ?? (_calc = new CData("calc")); } set { _calc = value; } }

		[WritableClass]
		public CData Report { get { return _report ?? (_report = new CData("report")); } set { _report = value; } }

		[WritableClass]
		public CData Processes { get { return _processes ?? (_processes = new CData("processes")); } set { _processes = value; } }

		[WritableClass]
		public CData ProcessList { get { return _processList ?? (_processList = new CData("processlist")); } set { _processList = value; } }

		#endregion
	}
}
