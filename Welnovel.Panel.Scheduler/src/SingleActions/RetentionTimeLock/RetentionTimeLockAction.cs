/*
 * Runs a sample five times with the configured inlet's isothermal pressure set to 80, 90, 100, 110
 * and 120 percent of the value in the sample's instrument method. Before each cycle,
 * CycleStepPreview points the first sample at a temporary method file written with the scaled
 * pressure. After the cycle, CycleStepFinished restores the sample's method names and deletes that
 * file. The loaded method package, temporary file name and original pressure are read on the first
 * preview and reused until Initialize clears them.
 */
using System;
using System.IO;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Project;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Analysing.Helpers;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Scheduler.Helpers;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.Scheduler.Tasks.Analysis;
using DataFormat = Welnovel.Chromatogram.Model.DataFormat;
using Math = System.Math;
using Params = Welnovel.Panel.Common.Params;
using Resources = Welnovel.Panel.Scheduler.Properties.Resources;

namespace Welnovel.Panel.Scheduler.SingleActions.RetentionTimeLock
{
	public class RetentionTimeLockAction : SchedulerSingleAction
	{
		public static string NAME = Resources.RetentionTimeLockAction_Name;
		public const string ID = "Welnovel.Panel.Scheduler.SingleActions.RetentionTimeLock";

		#region Settings

		public const string SettingsPropertyName = "Settings";

		private RetentionTimeLockSettings _settings = new RetentionTimeLockSettings();

		public RetentionTimeLockSettings Settings
		{
			get { return _settings; }
			set { SetProperty(ref _settings, value, () => Settings); }
		}

		#endregion

		#region SchedulerSingleAction Implementation

		public override string Id
		{
			get { return ID; }
		}

		public override string Name
		{
			get { return NAME; }
		}

		public override string Icon
		{
			get { return Resources.RetentionTimeLockIcon; }
		}

		/// <summary>
		/// Five cycles, one for each case of the switch in CycleStepPreview; other step indexes
		/// write no method.
		/// </summary>
		public override int CyclesCount
		{
			get { return 5; }
		}

		public override SchedulerSingleAction CreateInstance()
		{
			return new RetentionTimeLockAction();
		}

		/// <summary>
		/// Clearing the package makes the next preview reload the method, pick a new temporary file
		/// name and read the pressure again.
		/// </summary>
		public override void Initialize()
		{
			_methodPack = null;
			_tempMethodFileName = null;
		}

		/// <summary>
		/// Returns null on success, or an error message when the method file is absent or its
		/// pressure can't be read.
		/// </summary>
		public override string CycleStepPreview(int stepIndex, AnalysisTask anlTask)
		{
			var sampleInfo = anlTask.SampleInfos[0];

			_instrumentMethod = sampleInfo.InstrumentMethod;
			_method = sampleInfo.Method;

			if (_methodPack == null)
			{
				var methodFileName = MethodHelper.GetInstrumentMethodFileName(sampleInfo);

				if (!File.Exists(methodFileName))
					return string.Format(Resources.MethodNotSelected, NAME);

				_methodPack = MethodHelper.GetPackage(methodFileName);
				// The "N" format gives a GUID without dashes, so the file name is unique within
				// the project.
				_tempMethodFileName = Project.GetMethodFullName(sampleInfo.Project, "RTL_TempMethod_" + Guid.NewGuid().ToString("N") + ".mthx");
				_initialPresFlow = GetInletPressFlow(_methodPack.Chromatogram.InstrumentXml, anlTask);

				if (double.IsNaN(_initialPresFlow))
					return string.Format(Resources.CanNotDetermineOriginalPressure, Settings.Inlet, NAME);
			}

			// Only the file name is stored, so the sample refers to the temporary method by name.
			sampleInfo.InstrumentMethod = Path.GetFileName(_tempMethodFileName);

			switch (stepIndex)
			{
				case 0:
					CreateTempMethod(-20, anlTask);
					break;

				case 1:
					CreateTempMethod(-10, anlTask);
					break;

				case 2:
					CreateTempMethod(0, anlTask);
					break;

				case 3:
					CreateTempMethod(+10, anlTask);
					break;

				case 4:
					CreateTempMethod(+20, anlTask);
					break;
			}

			return null;
		}

		/// <summary>
		/// The percentage always applies to the pressure read once at the start, not to the
		/// previous step's value, so offsets don't add up. For example, with 100 stored, step 3
		/// writes 110.
		/// </summary>
		private void CreateTempMethod(double percents, AnalysisTask anlTask)
		{
			var pars = GetModeParams(_methodPack.Chromatogram.InstrumentXml, anlTask);
			var isoPressParam = GetIsoPressParam(pars);

			// Without the pressure parameter, the method stays unchanged and nothing is written.
			if (isoPressParam == null)
				return;

			isoPressParam.Assigned = new[] { _initialPresFlow + _initialPresFlow * percents / 100 };
			// The edited parameters replace the package's instrument XML, and the next step parses
			// them again from there.
			_methodPack.Chromatogram.InstrumentXml = ModeHelper.GetModeXml(ModeType.All, type => pars, "RTL", "RTL");

			ChromatogramPackageSerializer.Serialize(
				_methodPack,
				_tempMethodFileName,
				DataFormat.Auto,
				ChromatogramPackageDepth.MainChromatogram | ChromatogramPackageDepth.ChanneslProperties,
				System.IO.Packaging.CompressionOption.Normal);
		}

		/// <summary>
		/// Errors are logged and not rethrown, so finishing a cycle doesn't fail on a locked or
		/// missing file.
		/// </summary>
		private void DeleteTempMethod()
		{
			try
			{
				if (File.Exists(_tempMethodFileName))
					File.Delete(_tempMethodFileName);
			}
			catch (Exception exc)
			{
				EventsLogger.Error(this, exc, "{d30032a4-21f3-4fa5-b2f9-ab692231634f}");
			}
		}

		public override void CycleStepFinished(int stepIndex, AnalysisTask anlTask)
		{
			var sampleInfo = anlTask.SampleInfos[0];

			sampleInfo.InstrumentMethod = _instrumentMethod;
			sampleInfo.Method = _method;

			DeleteTempMethod();
		}

		/// <summary>
		/// Returns NaN when no scheduler manager owns the task or the inlet has no pressure
		/// parameter.
		/// </summary>
		private double GetInletPressFlow(string methodXml, AnalysisTask anlTask)
		{
			var pars = GetModeParams(methodXml, anlTask);
			var isoPressParam = GetIsoPressParam(pars);

			if (isoPressParam == null)
				return double.NaN;

			return ParamValueHelper.GetValue<double>(isoPressParam, p => p.Assigned);
		}

		private Param GetIsoPressParam(Params pars)
		{
			// The "GCAIsoPress" key is tried first, and "IsoPress" only when the first lookup
			// returns null.
			return pars == null ? null : (pars["P", Settings.Inlet, "GCAIsoPress"] ?? pars["P", Settings.Inlet, "IsoPress"]);
		}

		private Params GetModeParams(string methodXml, AnalysisTask anlTask)
		{
			// Without a parent SchedulerManager there is no instrument to interpret the XML, so
			// null is returned.
			var manager = SchedulerElementHelper.GetParent<SchedulerManager>(anlTask);

			if (manager == null)
				return null;

			var engine = new ParamInfoEngine(manager.Instrument);

			return ModeHelper.RestoreParams(methodXml, infos => { }, engine, manager.Instrument);
		}

		#endregion

		#region Data

		private string _tempMethodFileName;
		private string _instrumentMethod;
		private string _method;
		private ChromatogramPackage _methodPack;
		private double _initialPresFlow;

		#endregion
	}
}
