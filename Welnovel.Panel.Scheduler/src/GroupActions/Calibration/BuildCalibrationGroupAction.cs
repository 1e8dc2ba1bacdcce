/*
 * Turns the group's analysis tasks into a calibration run and then judges the result. Run aligns
 * every task's sample entries with the first task's, marks them as calibration samples, remembers
 * the scheduler's calibrations and starts a new calibration through the engine. ConfirmCompletion
 * can hand all gathered chromatograms to an analytic extension and drop the ones it rejects. It
 * then maps the extension's result code through CheckResult to stop, repeat or success, and on
 * success writes a method file from each active calibration's last chromatogram.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Project;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Analysing.Helpers;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Scheduler.AnalyticUtils;
using Welnovel.Panel.Scheduler.Engines;
using Welnovel.Panel.Scheduler.Helpers;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.Scheduler.Properties;
using Welnovel.Panel.Scheduler.Tasks.Analysis;

namespace Welnovel.Panel.Scheduler.GroupActions.Calibration
{
	public class BuildCalibrationGroupAction : SchedulerGroupAction
	{
		public const string ID = "BuildCalibrationGroupAction";

        public static string ActionName = Resources.BuildCalibration; 

		private CalibrationActionSettings _settings = new CalibrationActionSettings();

		private const uint ColId = 4278212095u;

		/// <summary>
		/// Set by Repeat and cleared by Run, so RepeatOnce allows one repeat per Run.
		/// </summary>
		private bool _isRepeat;

		/// <summary>
		/// The scheduler calibrations seen at Run time; CheckResult puts them back on the scheduler
		/// before it chooses an outcome.
		/// </summary>
		private Calibrations _lastCalibrations;

		public override string ActionId
		{
			get
			{
				return "BuildCalibrationGroupAction";
			}
		}

		public override uint ColorId
		{
			get
			{
				return 4278212095u;
			}
		}

		public override string Name
		{
			get
			{
				return ActionName;
			}
		}

		public override string Icon
		{
			get
			{
				return Resources.BuildCalibrationIcon;
			}
		}

		public override string DisabledIcon
		{
			get
			{
				return Resources.BuildCalibrationDisabledIcon;
			}
		}

		public CalibrationActionSettings Settings
		{
			get
			{
				return _settings;
			}
			set
			{
				SetProperty(ref _settings, value, "Settings");
			}
		}

		public override SchedulerGroupAction CreateInstance()
		{
			return new BuildCalibrationGroupAction();
		}

		public override SchedulerGroupAction Run()
		{
			_isRepeat = false;
			global::Welnovel.Panel.Scheduler.Model.Scheduler parent = SchedulerElementHelper.GetParent<global::Welnovel.Panel.Scheduler.Model.Scheduler>(this);
			// Without a scheduler nothing is changed, and null is returned instead of this action.
			if (parent == null)
			{
				return null;
			}
			AnalysisTask[] analysisTasks = base.Tasks.OfType<AnalysisTask>().ToArray();
			string[] firstMethods = null;
			string[] firstProjects = null;
			for (int i = 0; i < analysisTasks.Length; i++)
			{
				// Sample entries are matched by position. With a first task of [A, B] and a second
				// task of three samples, the second task's first two samples get A and B, and its
				// third keeps its own method and project.
				if (i == 0)
				{
					firstMethods = analysisTasks[i].SampleInfos.Select((AnalysisSampleInfo si) => si.Method).ToArray();
					firstProjects = analysisTasks[i].SampleInfos.Select((AnalysisSampleInfo si) => si.Project).ToArray();
				}
				AnalysisTask analysisTask = analysisTasks[i];
				for (int j = 0; j < analysisTask.SampleInfos.Count; j++)
				{
					if (firstMethods.Length > j)
					{
						analysisTask.SampleInfos[j].Method = firstMethods[j];
					}
					if (firstProjects.Length > j)
					{
						analysisTask.SampleInfos[j].Project = firstProjects[j];
					}
				}
				analysisTask.SampleInfos.ProcessAll(delegate(AnalysisSampleInfo si)
				{
					si.Purpose = AnalysisChromatogramPurpose.Calibration;
				});
				analysisTask.SampleInfos.ProcessAll(delegate(AnalysisSampleInfo si)
				{
					si.IsLastDateMethod = true;
				});
			}
			_lastCalibrations = parent.Calibrations;
			// Calibrations are bound only after the method and project rewrite, so the lookup keys
			// use the first task's values.
			parent.Calibrations.Engine.BeginNewCalibration(base.Tasks.OfType<AnalysisTask>(), Settings.ContinueCalibration);
			return this;
		}

		public override SchedulerGropActionCalcResult ConfirmCompletion()
		{
			SchedulerGropActionCalcResult schedulerGropActionCalcResult = new SchedulerGropActionCalcResult
			{
				ExecutionResult = SchedulerGroupActionResult.Success
			};
			global::Welnovel.Panel.Scheduler.Model.Scheduler scheduler = SchedulerElementHelper.GetParent<global::Welnovel.Panel.Scheduler.Model.Scheduler>(this);
			if (scheduler == null)
			{
				return schedulerGropActionCalcResult;
			}
			if (Settings.GraduationControl)
			{
				// One calibration is looked up per task through its first sample entry. Distinct
				// below stops a calibration shared by several tasks from sending its files twice.
				Engines.Calibration[] calibrations = (from schedulerTask in base.Tasks.OfType<AnalysisTask>()
				select scheduler.Calibrations[schedulerTask, schedulerTask.SampleInfos[0]]).ToArray();
				ExtensionRunResult extensionResult = AnalyticExtensionManager.RunExtension(Settings.AnalyticExtensionId, Settings.ExtensionSettings, (from c in calibrations.Distinct()
				select c.Chromatograms).SelectMany((IEnumerable<string> c) => c).ToArray());
				List<AnalysisTask> unacceptedTasks = new List<AnalysisTask>();
				foreach (AnalysisTask item in base.Tasks.OfType<AnalysisTask>())
				{
					foreach (AnalysisSampleInfo sampleInfo in item.SampleInfos)
					{
						// Only the first matching chromatogram of each sample is removed, compared
						// without case. No list (the console missing, failed or timed out) fails none.
						string failedChromatogram = sampleInfo.Chromatograms.FirstOrDefault((string ch) => (extensionResult.Chromatograms ?? new string[0]).Any((string chrom) => string.Equals(chrom, ch, StringComparison.InvariantCultureIgnoreCase)));
						if (failedChromatogram == null)
						{
							continue;
						}
						sampleInfo.Chromatograms.Remove(failedChromatogram);
						Engines.Calibration calibration = scheduler.Calibrations[item, sampleInfo];
						if (calibration != null)
						{
							calibration.Chromatograms.Remove(failedChromatogram);
							// A task is added once per rejected sample; Repeat counts tasks with
							// Distinct.
							unacceptedTasks.Add(item);
						}
					}
				}
				// Both the default branch and the listed codes use CalculationErrorAction. The
				// listed codes pass no tasks, so none is singled out for repeat.
				switch (extensionResult.ExecutionResult)
				{
				default:
					schedulerGropActionCalcResult = CheckResult(Settings.CalculationErrorAction, unacceptedTasks.ToArray());
					break;
				// Zero means the extension accepted everything, so the result stays Success.
				case 0:
					break;
				case -80:
				case -92:
				case -91:
				case -90:
				case -101:
				case -100:
				case int.MinValue:
				case int.MinValue + 1:
				case int.MinValue + 2:
					schedulerGropActionCalcResult = CheckResult(Settings.CalculationErrorAction, new AnalysisTask[0]);
					break;
				}
			}
			// UseLastAcceptedCalibration also yields Success, so method files are written in that
			// case too. Only calibrations still linked to tasks get a method, and Method becomes
			// null when a calibration has no chromatograms.
			if (schedulerGropActionCalcResult.ExecutionResult == SchedulerGroupActionResult.Success)
			{
				scheduler.Calibrations.Items.Where((Engines.Calibration c) => c.Analyses.Any()).ProcessAll(delegate(Engines.Calibration calibration)
				{
					calibration.Method = CreateMethod(calibration, calibration.SampleInfos.FirstOrDefault());
				});
			}
			// Whatever the outcome, the calibration for the first task's first sample, found on
			// that task's StartChannel, is marked finished.
			AnalysisSampleInfo analysisSampleInfo = this.Tasks.OfType<AnalysisTask>().First().SampleInfos[0];
			scheduler.Calibrations[analysisSampleInfo.Project, analysisSampleInfo.Method, this.Tasks.OfType<AnalysisTask>().First().StartChannel].IsFinished = true;
			return schedulerGropActionCalcResult;
		}

		/// <summary>
		/// Builds the method from the newest chromatogram. Its package is written as full XML with
		/// normal compression to a path derived from the sample's method and project, and that path
		/// is returned.
		/// </summary>
		private string CreateMethod(Engines.Calibration calibration, IAnalysisSampleInfo sampleInfo)
		{
			string lastChromatogram = calibration.Chromatograms.LastOrDefault();
			if (lastChromatogram == null)
			{
				return null;
			}
			ChromatogramPackage package = MethodHelper.GetPackage(lastChromatogram);
			string fileName = CreateFileName(sampleInfo);
			ChromatogramPackageSerializer.Serialize(package, fileName, DataFormat.Xml, ChromatogramPackageDepth.FullPackage, CompressionOption.Normal);
			return fileName;
		}

		private string CreateFileName(IAnalysisSampleInfo sampleInfo)
		{
			// Path.GetFileNameWithoutExtension strips any extension from the sample's method name,
			// which is then resolved within its project before .mthx is appended.
			return DalreLia.BuildNewMethodNameFromFilePath(Project.GetMethodFullName(sampleInfo.Project, Path.GetFileNameWithoutExtension(sampleInfo.GetMethodName()) ?? "")) + ".mthx";
		}

		/// <summary>
		/// Starts from Stop and, when a scheduler is found, restores the calibrations saved by Run
		/// before choosing. RepeatOnce repeats only while _isRepeat is false; RepeatUntilAccepted
		/// repeats each time; UseLastAcceptedCalibration reports Success; an unknown value throws.
		/// </summary>
		private SchedulerGropActionCalcResult CheckResult(CalibrationUnacceptableActions action, AnalysisTask[] tasks)
		{
			SchedulerGropActionCalcResult schedulerGropActionCalcResult = new SchedulerGropActionCalcResult
			{
				ExecutionResult = SchedulerGroupActionResult.Stop
			};
			global::Welnovel.Panel.Scheduler.Model.Scheduler parent = SchedulerElementHelper.GetParent<global::Welnovel.Panel.Scheduler.Model.Scheduler>(this);
			if (parent == null)
			{
				return schedulerGropActionCalcResult;
			}
			parent.Calibrations = _lastCalibrations;
			switch (action)
			{
			case CalibrationUnacceptableActions.StopSequence:
				return schedulerGropActionCalcResult;
			case CalibrationUnacceptableActions.RepeatOnce:
				if (_isRepeat)
				{
					return schedulerGropActionCalcResult;
				}
				Repeat(parent, tasks);
				schedulerGropActionCalcResult.TasksToRepeat = tasks;
				schedulerGropActionCalcResult.ExecutionResult = SchedulerGroupActionResult.Repeat;
				return schedulerGropActionCalcResult;
			case CalibrationUnacceptableActions.RepeatUntilAccepted:
				Repeat(parent, tasks);
				schedulerGropActionCalcResult.TasksToRepeat = tasks;
				schedulerGropActionCalcResult.ExecutionResult = SchedulerGroupActionResult.Repeat;
				return schedulerGropActionCalcResult;
			case CalibrationUnacceptableActions.UseLastAcceptedCalibration:
				schedulerGropActionCalcResult.ExecutionResult = SchedulerGroupActionResult.Success;
				return schedulerGropActionCalcResult;
			default:
				throw new ArgumentOutOfRangeException("action", action, null);
			}
		}

		/// <summary>
		/// A new calibration is begun only when every task is repeated.
		/// </summary>
		private void Repeat(global::Welnovel.Panel.Scheduler.Model.Scheduler scheduler, AnalysisTask[] tasks)
		{
			_isRepeat = true;
			// Tasks.Count counts every task in the group. An empty array from an error code
			// therefore matches only a group with no tasks, so an error code starts a new
			// calibration only in that case.
			if (tasks.Distinct().Count() == base.Tasks.Count)
			{
				scheduler.Calibrations.Engine.BeginNewCalibration(base.Tasks.OfType<AnalysisTask>(), Settings.ContinueCalibration);
			}
		}
	}
}
