using System.Linq;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Scheduler.AnalyticUtils;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.Scheduler.Properties;
using Welnovel.Panel.Scheduler.Tasks.Analysis;

namespace Welnovel.Panel.Scheduler.GroupActions.Universal
{
	/// <summary>
	/// Групповое действие: после анализов группы запускает выбранное расширение Аналитики (консоль Analytic31)
	/// с его файлом настроек на хроматограммах группы.
	/// </summary>
	public class UniversalGroupAction : SchedulerGroupAction
	{
		public const string ID = "UniversalGroupAction";

		public static string ActionName = "Analytic extension";

		private UniversalGroupActionSettings _settings = new UniversalGroupActionSettings();

		public override string ActionId => ID;

		public override uint ColorId => 4278233600u;

		public override string Name => ActionName;

		public override string Icon => Resources.UniversalGroupActionIcon;

		public override string DisabledIcon => Resources.UniversalGroupActionIcon;

		public UniversalGroupActionSettings Settings
		{
			get { return _settings; }
			set { SetProperty(ref _settings, value, "Settings"); }
		}

		/// <summary>
		/// A fresh instance starts with empty settings. The current settings are not copied.
		/// </summary>
		public override SchedulerGroupAction CreateInstance()
		{
			return new UniversalGroupAction();
		}

		/// <summary>
		/// Starts nothing; the extension runs in ConfirmCompletion.
		/// </summary>
		public override SchedulerGroupAction Run()
		{
			return this;
		}

		public override SchedulerGropActionCalcResult ConfirmCompletion()
		{
			// Collects the chromatograms of every analysis task in the group, in task order. Other
			// kinds of task add none, and an empty group passes an empty array.
			var chromatograms = Tasks.OfType<AnalysisTask>().SelectMany(t => t.SampleInfos).SelectMany(si => si.Chromatograms).ToArray();
			var result = AnalyticExtensionManager.RunExtension(Settings.AnalyticExtensionId, Settings.ExtensionSettings, chromatograms);
			// Result code 0 means success. Any other code stops the group.
			return new SchedulerGropActionCalcResult
			{
				ExecutionResult = result.ExecutionResult == 0 ? SchedulerGroupActionResult.Success : SchedulerGroupActionResult.Stop
			};
		}
	}

	public class UniversalGroupActionSettings : NotifyPropertyChanged
	{
		private string _analyticExtensionId;
		private string _extensionSettings;

		public string AnalyticExtensionId
		{
			get { return _analyticExtensionId; }
			set { SetProperty(ref _analyticExtensionId, value, "AnalyticExtensionId"); }
		}

		public string ExtensionSettings
		{
			get { return _extensionSettings; }
			set { SetProperty(ref _extensionSettings, value, "ExtensionSettings"); }
		}
	}
}
