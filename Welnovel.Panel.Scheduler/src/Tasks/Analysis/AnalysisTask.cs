/*
 * Drives one scheduled analysis run for an instrument channel and an optional peripheral device,
 * such as a sampler, as an ordered list of sync points. The engine executes these in order:
 * transfer the instrument mode, wait for readiness, run any peripheral stages, wait for the
 * Analysis stage to begin, then wait for it to end. Peripheral stages are read from the device and
 * inserted as extra sync points; pre-stages follow the first sync point and stages follow the
 * readiness point. Vials and cycles are stepped through GetNextCycleStep, and GetCyclesTasks can
 * instead split the work into one-vial, one-cycle clones. Engine and instrument events start,
 * stop, pause and resume the peripheral, and track whether Analysis has already begun.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Welnovel.Converter.Logger;
using Welnovel.Msd.Communication;
using Welnovel.Panel.Analysing.Helpers;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.Scheduler.Communication;
using Welnovel.Panel.Scheduler.Engines;
using Welnovel.Panel.Scheduler.Helpers;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.Scheduler.Properties;
using Welnovel.Panel.Utils;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Panel.Scheduler.Tasks.Analysis
{
	/// <summary>
	/// Задание анализа.
	/// </summary>
	[Serializable]
	public class AnalysisTask : SchedulerTask, IStartChannelDependentTask
	{
		/// <summary>
		/// Идентификатор класса задания анализа.
		/// </summary>
		public const string ID = "AnalysisTask";

		/// <summary>
		/// The readiness sync point. Plugin stages are inserted right after it, so they run between
		/// readiness and the wait for the Analysis start.
		/// </summary>
		private readonly SchedulerSyncPoint _borderSyncPoint;
		/// <summary>
		/// Set by InstrumentStageChanged once Analysis appears on this channel. EngineStarted
		/// clears it, and WaitForAnalysis reads it.
		/// </summary>
		private bool _analysisStarted;

		#region Конструкторы / Destructors

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="AnalysisTask"/>.
		/// </summary>
		public AnalysisTask()
		{
			_vialsItems = new List<Vial>();
			_vials = "1";
			ColumnPropertyName = "Column";
			_peripheralNumber = 1;
			// Stored in minutes, so 30 seconds becomes 0.5. WaitForAnalysisFinished compares this
			// against Stopwatch minutes.
			_waitCalculationFinishTime = TimeSpan.FromSeconds(30).TotalMinutes;
			_sampleInfos = new OwnedObservableCollection<AnalysisSampleInfo>();
			_startChannel = 1;
			_singleActions = new ObservableCollection<SchedulerSingleAction>();
			// A 32-digit hex id with no dashes. Non-slave clones get a new one; slaves keep the
			// one the round trip gives them.
			_taskId = Guid.NewGuid().ToString("N");
			SampleInfos.Owner = this;
			// The order of these four additions sets the run order: transfer mode, readiness,
			// Analysis start, Analysis stop.
			_internalSyncPoints.Add(
				new SchedulerSyncPoint
				{
					Id = "{ff86b2e3-d407-40f6-a1d0-99f7fad4e5bf}",
					Name = Resources.TransferMode,
					Work = RunMode,
					Icon = Resources.SendRegimeIcon,
				});
			var borderSyncPoint = new SchedulerSyncPoint
			{
				Id = "{0c8bfeee-876f-4c88-b78a-0d382b5f1e8f}",
				Name = Resources.WaitingForReady,
				Work = WaitReady,
				Icon = Resources.WaitReadyIcon,
			};
			_internalSyncPoints.Add(borderSyncPoint);
			_internalSyncPoints.Add(
				new SchedulerSyncPoint
				{
					Id = "{f0d95849-ed31-4bfa-a951-5dd1058bdbdc}",
					Name = Resources.WaitingStart,
					Work = WaitForAnalysis,
					Icon = Resources.WaitStartIcon,
				});
			_internalSyncPoints.Add(
				new SchedulerSyncPoint
				{
					Id = "{23fcf168-8352-411c-a7f3-7cabeefe29d9}",
					Name = Resources.WaitingStop,
					Work = WaitForAnalysisFinished,
					Icon = Resources.WaitStopIcon,
				});
			// Kept so FillPluginStages can find the insertion point for stages after other points
			// have been added or removed.
			_borderSyncPoint = borderSyncPoint;
			// Engine handlers are attached here and attached again in Initialize. Initialize
			// unsubscribes first, so a task built and then initialized ends up with one
			// subscription.
			SubscribeEngine();
			_singleActions.CollectionChanged += SingleActionsCollectionChenged;
		}

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="AnalysisTask"/>.
		/// </summary>
		public AnalysisTask(AnalysisTask source)
			: this()
		{
			// Each sample info is copied through its own copy constructor, so the new task's list
			// does not share items with the source.
			foreach (var analysisSampleInfo in source.SampleInfos)
			{
				SampleInfos.Add(new AnalysisSampleInfo(analysisSampleInfo));
			}

			Analyst = source.Analyst;
			Column = source.Column;
			// Copied before PeripheralSettings because the settings setter pushes this cached text
			// into the new settings object.
			PeriperalSettingsAnalysisStr = source.PeriperalSettingsAnalysisStr;
			PeripheralConnection = source.PeripheralConnection;
			PeripheralNumber = source.PeripheralNumber;
			PeripheralPluginId = source.PeripheralPluginId;
			// This replaces any settings CreatePeripheral made when PeripheralPluginId was
			// assigned above, and shares the source's settings object.
			PeripheralSettings = source.PeripheralSettings;
			// The same collection instance is assigned, not a copy, so both tasks see later
			// changes to it.
			SingleActions = source.SingleActions;
		}

		#endregion

		#region Методы

		/// <summary>
		/// Calls FillPluginStages directly on the calling thread and discards its success flag.
		/// </summary>
		private void FillPluginStagesAsync()
		{
			FillPluginStages();
		}

		/// <summary>
		/// Resolves the device for the current plugin id from the scheduler's device factory and
		/// updates PeripheralDevice, PeripheralSettings and PeripheralPlugin. It does nothing until
		/// the task has a SchedulerManager ancestor.
		/// </summary>
		private void CreatePeripheral(object state)
		{
			var plugin = PeripheralPluginManager.Instance[PeripheralPluginId];
			var scheduler = SchedulerElementHelper.GetParent<SchedulerManager>(this);

			if (scheduler == null)
			{
				return;
			}

			// Removing before adding keeps a single reset handler however many times this runs.
			scheduler.DeviceFactory.OnReset -= OnFactoryReset;
			scheduler.DeviceFactory.OnReset += OnFactoryReset;

			// Passive plugins are looked up by plugin alone, direct-connected plugins by
			// connection parameters, and all others by device number. If the result is the device
			// already held, only the stage list is refreshed.
			if (Equals(
					plugin == null ? null :
					plugin is IPassivePeripheralPlugin ? scheduler.DeviceFactory[(IPassivePeripheralPlugin)plugin] :
					plugin is IDirectConnectedPlugin ? scheduler.DeviceFactory[plugin, PeripheralConnection] :
					scheduler.DeviceFactory[plugin, PeripheralNumber],
					PeripheralDevice))
			{
				FillPluginStagesAsync();
				return;
			}

			PeripheralDevice = plugin == null ? null :
				plugin is IPassivePeripheralPlugin ? scheduler.DeviceFactory[(IPassivePeripheralPlugin)plugin] :
				plugin is IDirectConnectedPlugin ? scheduler.DeviceFactory[plugin, PeripheralConnection] :
				scheduler.DeviceFactory[plugin, PeripheralNumber];
			// The settings setter refreshes stages, so a new device gets its stage sync points
			// here. PeripheralPlugin is assigned only after that.
			PeripheralSettings = PeripheralDevice == null || plugin == null ? null : plugin.GetPeripheralSettings(PeripheralDevice);
			PeripheralPlugin = plugin;
		}

		private void OnFactoryReset(PeripheralDeviceFactory obj)
		{
			CreatePeripheral(null);
		}

		/// <summary>
		/// Runs only after RunMode has stored the preparer's finishing action. It then stops
		/// listening for instrument stage changes.
		/// </summary>
		private void EngineFinish(SchedulerTaskEngine obj)
		{
			if (_analysisFinishedAction == null)
			{
				return;
			}

			_analysisFinishedAction();
			var scheduler = SchedulerElementHelper.GetParent<SchedulerManager>(this);

			if (scheduler != null)
			{
				((IMultipleStartInstrument)scheduler.Instrument).StageChanged -= InstrumentStageChanged;
			}
		}

		/// <summary>
		/// Clears the Analysis-seen flag, starts the peripheral master and restarts vial and cycle
		/// counting. The stage handler is detached here so that WaitReady can attach it again only
		/// after readiness.
		/// </summary>
		private void EngineStarted(SchedulerTaskEngine obj)
		{
			_analysisStarted = false;
			if (PeripheralDevice != null)
			{
				((PeripheralMaster)PeripheralDevice.Communication.Master).Start();
			}
			ResetCycles();
			var scheduler = SchedulerElementHelper.GetParent<SchedulerManager>(this);

			if (scheduler != null)
			{
				((IMultipleStartInstrument)scheduler.Instrument).StageChanged -= InstrumentStageChanged;
			}
		}

		private void EngineResume(SchedulerTaskEngine obj)
		{
			if (PeripheralDevice == null)
			{
				return;
			}

			PeripheralDevice.Resume();
		}

		private void EnginePaused(SchedulerTaskEngine obj)
		{
			if (PeripheralDevice == null)
			{
				return;
			}

			PeripheralDevice.Pause();
		}

		private void EngineStopped(SchedulerTaskEngine obj)
		{
			if (PeripheralDevice == null)
			{
				return;
			}

			((PeripheralMaster)PeripheralDevice.Communication.Master).Stop();
		}

		#endregion

		#region Свойства

		public string PeripheralPluginId
		{
			get
			{
				return _peripheralPluginId;
			}

			// Even when the value is unchanged, all plugin stage points are removed and the device
			// is looked up again.
			set
			{
				// ReSharper disable ExplicitCallerInfoArgument
				SetProperty(ref _peripheralPluginId, value, "PeripheralPluginId");
				// ReSharper restore ExplicitCallerInfoArgument
				RemovePluginStages();
				CreatePeripheral();
			}
		}

		private void CreatePeripheral()
		{
			CreatePeripheral(null);
		}

		/// <summary>
		/// Открываемый датчик.
		/// </summary>
		[XmlIgnore]
		[Browsable(false)]
		public IPeripheralPlugin PeripheralPlugin
		{
			get
			{
				return _peripheralPlugin;
			}

			// Also raises IsDirectConnected, because that property is computed from the plugin.
			private set
			{
				// ReSharper disable ExplicitCallerInfoArgument
				SetProperty(ref _peripheralPlugin, value, "PeripheralPlugin", "IsDirectConnected");
				// ReSharper restore ExplicitCallerInfoArgument
			}
		}

		/// <summary>
		/// Описание режима датчика.
		/// </summary>
		[Browsable(false)]
		public string PeripheralSettingsModeStr
		{
			get
			{
				// While settings exist, each read copies their ModeState into the backing field.
				// The last text read is what a later settings object receives in the
				// PeripheralSettings setter.
				return PeripheralSettings == null ? _peripheralSettingsModeStr : _peripheralSettingsModeStr = PeripheralSettings.ModeState;
			}

			set
			{
				// ReSharper disable ExplicitCallerInfoArgument
				SetProperty(ref _peripheralSettingsModeStr, value, "PeripheralSettingsModeStr");
				// ReSharper restore ExplicitCallerInfoArgument
			}
		}

		/// <summary>
		/// Описание состояния анализа датчика.
		/// </summary>
		[Browsable(false)]
		public string PeriperalSettingsAnalysisStr
		{
			get
			{
				return PeripheralSettings == null ? _periperalSettingsAnalysisStr : _periperalSettingsAnalysisStr = PeripheralSettings.AnalysisState;
			}

			set
			{
				// ReSharper disable ExplicitCallerInfoArgument
				SetProperty(ref _periperalSettingsAnalysisStr, value, "PeriperalSettingsAnalysisStr");
				// ReSharper restore ExplicitCallerInfoArgument
			}
		}

		/// <summary>
		/// Настройки датчика.
		/// </summary>
		[XmlIgnore]
		public IPeripheralSettings PeripheralSettings
		{
			get
			{
				return _peripheralSettings;
			}

			// Moves the PropertyChanged subscription from the old settings to the new ones. Any
			// change to settings then rebuilds the stage sync points.
			set
			{
				var plugin = _peripheralSettings as INotifyPropertyChanged;
				if (plugin != null)
				{
					plugin.PropertyChanged -= SettingsChanged;
				}

				// ReSharper disable ExplicitCallerInfoArgument
				SetProperty(ref _peripheralSettings, value, "PeripheralSettings");
				// ReSharper restore ExplicitCallerInfoArgument
				plugin = _peripheralSettings as INotifyPropertyChanged;

				// The new settings receive the cached mode and analysis text and this task's
				// StartChannel. The UI therefore keeps showing the last known values, and the
				// device works on the task's channel.
				if (value != null)
				{
					value.AnalysisState = _periperalSettingsAnalysisStr;
					value.ModeState = _peripheralSettingsModeStr;
					value.StartChannel = StartChannel;
				}

				FillPluginStagesAsync();

				if (plugin != null)
				{
					plugin.PropertyChanged += SettingsChanged;
				}

				// Raised because the settings now hold the StartChannel value pushed into them
				// above.
				RaisePropertyChanged("StartChannel");
			}
		}

		public string Vials
		{
			get
			{
				return _vials;
			}

			set
			{
				// A null or empty value is stored as "1", so vial compilation always gets some
				// text.
				SetProperty(ref _vials, string.IsNullOrEmpty(value) ? "1" : value);
			}
		}

		public string Analyst
		{
			get
			{
				return _analyst;
			}

			set
			{
				// ReSharper disable ExplicitCallerInfoArgument
				SetProperty(ref _analyst, value, "Analyst");
				// ReSharper restore ExplicitCallerInfoArgument
				UpdateSampleInfos();
			}
		}

		public string Column
		{
			get
			{
				return _column;
			}

			set
			{
				// Raises the name stored in the public ColumnPropertyName field, which the
				// constructor sets to "Column".
				SetProperty(ref _column, value, ColumnPropertyName);
				UpdateSampleInfos();
			}
		}

		[XmlIgnore]
		[Browsable(false)]
		public bool IsHighPriority
		{
			get
			{
				return _isHighPriority;
			}

			set
			{
				// ReSharper disable ExplicitCallerInfoArgument
				SetProperty(ref _isHighPriority, value, "IsHighPriority");
				// ReSharper restore ExplicitCallerInfoArgument
			}
		}

		/// <summary>
		/// Asks every sample info to refresh, since analyst, column and channel values feed into
		/// them.
		/// </summary>
		private void UpdateSampleInfos()
		{
			EnumerableHelper.ProcessAll(SampleInfos, si => si.UpdateAll());
		}

		private void SettingsChanged(object sender, PropertyChangedEventArgs e)
		{
			FillPluginStagesAsync();
		}

		/// <summary>
		/// Rebuilds the peripheral stage sync points from the device and returns false when reading
		/// stages failed or no settings or device exist. An inactive task returns true without
		/// touching the points.
		/// </summary>
		private bool FillPluginStages()
		{
			var success = true;

			if ((PeripheralSettings == null) || (PeripheralDevice == null))
			{
				return false;
			}

			var preStagedDevice = PeripheralDevice as IPreStagesDevice;
			var device = PeripheralDevice;

			IPanelStage[] stages = null;
			IPanelStage[] preStages = null;

			if (!IsActive)
			{
				return true;
			}

			IPeripheralCommunication communication;

			// Reads from the device are serialized by locking the device object itself. Tasks
			// sharing one device therefore do not query it at the same time.
			lock (device)
			{
				try
				{
					// Devices without pre-stage support give null here. A null result from
					// GetPreStages becomes an empty array.
					preStages = preStagedDevice == null ? null : (preStagedDevice.GetPreStages(PeripheralSettings) ?? new IPanelStage[0]).ToArray();
				}
				catch (Exception e)
				{
					success = false;
					var peripheryException = e as PeripheryException;
					MessageHelper.PopupMessage(e.Message, peripheryException == null ? Ph.P() : peripheryException.Parameters, 0xFFFF0000u);
					this.Error(e, "{a42634bc-8a68-41d9-b17d-5b6f2f2556f3}", peripheryException == null ? Ph.P() : peripheryException.Parameters);
				}

				try
				{
					// A failure here is only logged, unlike a pre-stage failure, which is also
					// shown as a popup.
					stages = (device.GetStages(PeripheralSettings) ?? new IPanelStage[0]).ToArray();
				}
				catch (Exception e)
				{
					this.Error(e, "{4fc64f25-3c8c-445c-9b4d-3ab3c5574936}", e is PeripheryException ? ((PeripheryException)e).Parameters : Ph.P());
					success = false;
				}
			}

			// PreStageSchedulerSyncPoint is a StageSchedulerSyncPoint, since the factory below
			// returns it as one, so this count covers both kinds. If the count differs, or either
			// list is null (always the case for a device without pre-stages), every plugin point
			// is removed and then rebuilt.
			if ((stages == null) || (preStages == null) || (InternalSyncPoints.OfType<StageSchedulerSyncPoint>().Count() != stages.Count() + preStages.Count()))
			{
				RemovePluginStages();
			}

			communication = device == null ? null : device.Communication;
			var channel = communication == null ? null : communication.Channel;

			if (stages != null)
			{
				var enumerable = stages.ToArray();
				for (var i = 0; i < enumerable.Length; i++)
				{
					var stage = enumerable[i];
					// Points are matched by stage name. A matching point is updated in place, and
					// a missing one is inserted at the stage's position after the border point.
					var syncPoint = InternalSyncPoints.OfType<StageSchedulerSyncPoint>()
						.FirstOrDefault(sp => sp.Name == stage.Name);
					if (syncPoint == null)
					{
						AddStage(stage, i, channel, _borderSyncPoint, () => new StageSchedulerSyncPoint(stage, channel));
					}
					else
					{
						InitSyncPoint(syncPoint, stage, channel);
					}
				}
			}

			if (preStages != null)
			{
				var enumerable = preStages.ToArray();
				for (var i = 0; i < enumerable.Length; i++)
				{
					var stage = enumerable[i];
					var syncPoint = InternalSyncPoints.OfType<PreStageSchedulerSyncPoint>()
						.FirstOrDefault(sp => sp.Name == stage.Name);
					if (syncPoint == null)
					{
						// Pre-stages are inserted after whatever point is first in SyncPoints, so
						// they run before the readiness wait.
						AddStage(stage, i, channel, SyncPoints[0], () => new PreStageSchedulerSyncPoint(stage, channel));
					}
					else
					{
						InitSyncPoint(syncPoint, stage, channel);
					}
				}
			}

			return success;
		}

		/// <summary>
		/// Binds a sync point to a stage and channel, and gives it a Work delegate that runs the
		/// stage on the device and turns the result into a log entry and a return value.
		/// </summary>
		private void InitSyncPoint(StageSchedulerSyncPoint syncPoint, IPanelStage stage, IPeripheralChannel channel)
		{
			var scheduler = SchedulerElementHelper.GetParent<SchedulerManager>(this);
			syncPoint.Stage = stage;
			syncPoint.Name = stage.Name;
			syncPoint.PeripheralChannel = channel;
			syncPoint.Work = () =>
				{
					// Waits until the device channel reports connected, or until the plugin is
					// passive. The wait gives up when a stop is pending.
					if (!WaitHelper.Wait(
						() => (PeripheralDevice != null) &&
							  (PeripheralDevice.Communication != null) &&
							  (PeripheralDevice.Communication.Channel != null) &&
							  PeripheralDevice.Communication.Channel.IsConnected ||
							  (PeripheralPlugin is IPassivePeripheralPlugin),
						1000,
						() => Engine.StopPending))
					{
						return false;
					}

					if (Engine.StopPending)
					{
						return false;
					}
					// A plugin that describes its own vials supplies the vial text; otherwise
					// CurrentVial.Number is formatted into the resource string.
					var customVialPlugin = PeripheralPlugin as ICustomVialPlugin;
					var vialNumber = customVialPlugin == null
										 ? string.Format(Resources.Vial, CurrentVial.Number)
										 : customVialPlugin.GetCurrentVialInfo(PeripheralSettings).ToString();
					var message = string.Format(Resources.ExecutingStarge, syncPoint.Name, vialNumber);
					// Execute blocks until the device finishes the stage. The "executing" message
					// is written to the log only after it returns.
					var result = PeripheralDevice.Execute(stage);
					this.Info(message);
					switch (result.Result)
					{
						case PeripheralExecutionResult.Success:
							message = string.Format(
								Resources.StageExecutedSuccessfully,
								syncPoint.Name,
								vialNumber,
								string.Format(result.Message ?? "-", result.MessageParams));
							break;
						case PeripheralExecutionResult.AnalysisMissing:
							message = string.Format(
								Resources.StageAnalysisMissed,
								syncPoint.Name,
								vialNumber,
								string.Format(result.Message ?? "-", result.MessageParams));
							// A missing analysis counts as a trouble, while NoAnalysis gets the
							// same text but no count.
							TroublesCount++;
							break;
						case PeripheralExecutionResult.NoAnalysis:
							message = string.Format(
								Resources.StageAnalysisMissed,
								syncPoint.Name,
								vialNumber,
								string.Format(result.Message ?? "-", result.MessageParams));
							break;
						case PeripheralExecutionResult.EquipmentFailure:
							message = string.Format(
								Resources.StageEquipmentFailure,
								syncPoint.Name,
								vialNumber,
								string.Format(result.Message ?? "-", result.MessageParams));
							// An equipment failure stops the whole scheduler engine. The message
							// is then shown through the panel thread helper.
							scheduler.Scheduler.Engine.Stop();
							PanelThreadHelper.BeginInvoke(() => MessageHelper.ShowMessage(message, Ph.P()));
							break;
						case PeripheralExecutionResult.Stopped:
							message = string.Format(
								Resources.StageInterrupted,
								syncPoint.Name,
								vialNumber,
								string.Format(result.Message ?? "-", result.MessageParams));
							break;
						case PeripheralExecutionResult.NeedRestart:
							{
								// The cycle step is restarted at index 0. If that left a stop
								// pending, the message reports an interruption instead of a
								// restart.
								Engine.RestartCyceStep(0);
								message = Engine.StopPending
											  ? string.Format(
													  Resources.StageInterrupted,
													  syncPoint.Name,
													  vialNumber,
													  string.Format(result.Message ?? "-", result.MessageParams))
											  : string.Format(
													  Resources.StageRestartRequired,
													  syncPoint.Name,
													  vialNumber,
													  string.Format(result.Message ?? "-", result.MessageParams));
							}

							break;
						default:
							throw new ArgumentOutOfRangeException();
					}

					this.Info(message);

					if (scheduler != null)
					{
						// EquipmentFailure, AnalysisMissing and NeedRestart are logged as errors.
						// The source label joins the scheduler name, device name and channel name.
						scheduler.Log.NewMessage(
							message,
							result.Result == PeripheralExecutionResult.EquipmentFailure || result.Result == PeripheralExecutionResult.AnalysisMissing || result.Result == PeripheralExecutionResult.NeedRestart,
							String.Format("{0} {1} - {2}", Resources.Scheduler, PeripheralDevice.Name, (PeripheralDevice.Communication.Channel == null ? null : PeripheralDevice.Communication.Channel.Name)));
					}

					// Returns null for NoAnalysis, true for Success, and false for every other
					// result.
					if (result.Result == PeripheralExecutionResult.NoAnalysis)
					{
						return null;
					}

					return result.Result == PeripheralExecutionResult.Success;
				};
		}

		/// <summary>
		/// The points are copied to an array first so the collection can be changed while they are
		/// removed.
		/// </summary>
		private void RemovePluginStages()
		{
			InternalSyncPoints.OfType<StageSchedulerSyncPoint>()
				.Concat(InternalSyncPoints.OfType<PreStageSchedulerSyncPoint>()).ToArray()
				.ProcessAll(sp => InternalSyncPoints.Remove(sp));
		}

		/// <summary>
		/// Creates a point with the stage name as its Id and inserts it at index past the border.
		/// For example, with [Mode, Ready, Start, Stop] and stages A at 0 and B at 1, A goes to
		/// position 2 and B to 3, giving [Mode, Ready, A, B, Start, Stop].
		/// </summary>
		private void AddStage(IPanelStage stage, int index, IPeripheralChannel channel, SchedulerSyncPoint borderSyncPoint, Func<StageSchedulerSyncPoint> factory)
		{
			var brdIdx = InternalSyncPoints.IndexOf(borderSyncPoint);
			var syncPoint = factory();
			syncPoint.Id = stage.Name;
			InitSyncPoint(syncPoint, stage, channel);
			InternalSyncPoints.Insert(brdIdx + index + 1, syncPoint);
		}

		/// <summary>
		/// Датчик.
		/// </summary>
		[XmlIgnore]
		[Browsable(false)]
		public IPeripheralDevice PeripheralDevice
		{
			get
			{
				return _peripheralDevice;
			}

			// Moves the OnStagesChanged subscription from the old device to the new one, so a
			// device that reports new stages triggers a rebuild.
			set
			{
				var plugin = _peripheralDevice as IPeripheralStagesChangedNotifierDevice;
				if (plugin != null)
				{
					plugin.OnStagesChanged -= DeviceStagesChanged;
				}

				// ReSharper disable ExplicitCallerInfoArgument
				SetProperty(ref _peripheralDevice, value, "PeripheralDevice");
				// ReSharper restore ExplicitCallerInfoArgument
				plugin = _peripheralDevice as IPeripheralStagesChangedNotifierDevice;
				if (plugin != null)
				{
					plugin.OnStagesChanged += DeviceStagesChanged;
				}
			}
		}

		private void DeviceStagesChanged(IPeripheralStagesChangedNotifierDevice obj)
		{
			FillPluginStagesAsync();
		}

		/// <summary>
		/// Номер устройства
		/// </summary>
		public int PeripheralNumber
		{
			get
			{
				return _peripheralNumber;
			}
			set
			{
				// Values below 1 are clamped, so 0 or -3 becomes 1. The device is looked up again
				// only when the stored value actually changed.
				if (SetProperty(ref _peripheralNumber, Math.Max(1, value)))
				{
					CreatePeripheral();
				}
			}
		}

		public ConnectionParameters PeripheralConnection
		{
			get
			{
				return _peripheralConnection;
			}
			set
			{
				if (SetProperty(ref _peripheralConnection, value, "PeripheralConnection"))
				{
					CreatePeripheral();
				}
			}
		}

		/// <summary>
		/// Признак прямого подключения.
		/// </summary>
		[Browsable(false)]
		public bool IsDirectConnected
		{
			get
			{
				return PeripheralPlugin is IDirectConnectedPlugin;
			}
		}

		/// <summary>
		/// This waits first for the expected purge to start, if the instrument reports one, then
		/// for any purge to end, then for the channel to leave Analysis. Each step returns false on a
		/// stop request.
		/// </summary>
		private bool WaitForConditions()
		{
			var scheduler = SchedulerElementHelper.GetParent<SchedulerManager>(this);
			var blowingSupport = scheduler.Instrument as IStartUpBlowingSupport;

			if ((blowingSupport != null) && (blowingSupport.IsBlowingExpected(StartChannel)))
			{
				this.Info("Выставлен флаг продувки IB.");
				if (!WaitBlowingStart(scheduler))
				{
					return false;
				}
			}

			if (!WaitBlowing(scheduler))
			{
				return false;
			}

			// The instrument's Stage array is indexed from zero while StartChannel counts from
			// one, hence the subtraction.
			if (!WaitHelper.Wait(() => ((IMultipleStartInstrument)scheduler.Instrument).Stage[PeripheralSettings.StartChannel - 1] != InstrumentStage.Analysis, 1000, () => Engine.StopPending))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// The transfer-mode sync point. It publishes the sample info for the channel, waits,
		/// prepares the instrument, and runs the method unless PreRunMethod already did. It then
		/// points the peripheral channels at this task's start channel. It returns false on any
		/// failure or stop.
		/// </summary>
		private bool? RunMode()
		{
			// SampleInfos must hold at least one item; the first one is the sample for the whole
			// task.
			SampleInfoCache.SetSampleInfo(StartChannel - 1, SampleInfos[0]);
			Thread.Sleep(3000);

			if (PeripheralSettings == null)
			{
				return false;
			}

			var scheduler = SchedulerElementHelper.GetParent<SchedulerManager>(this);

			// DelayBeforeTaskStart is divided by 60 before it is passed to WaitForTime.
			if (!WaitHelper.WaitForTime(scheduler.Scheduler.Settings.DelayBeforeTaskStart / 60, () => Engine.StopPending))
			{
				return false;
			}

			if (!WaitForConditions())
			{
				return false;
			}

			// The returned action is run by EngineFinish when the engine finishes.
			_analysisFinishedAction = scheduler.AnalysisPreparer.PrepareAnalysis(PeripheralSettings.StartChannel, this);
			// The instrument's analysis time is only raised to the sample's time, never lowered.
			if (((IMultipleStopSource)scheduler.Instrument).GetAnalysisTime(PeripheralSettings.StartChannel) < SampleInfos[0].AnalysisTime)
			{
				((IMultipleStopSource)scheduler.Instrument).SetAnalysisTime(PeripheralSettings.StartChannel, SampleInfos[0].AnalysisTime);
			}
			// The method is run again when no earlier PreRunMethod succeeded, or when single
			// actions exist.
			if (!_methodRunning || (SingleActions.Count > 0))
			{
				try
				{
					var errMessage = RunMethod(false);
					if (errMessage != null && !Engine.StopPending)
					{
						scheduler.Log.NewMessage(Resources.AnalysisTask_RunMode_Error + "\r\n" + errMessage, true, ID);
						scheduler.Stop();
						return false;
					}
				}
				catch (Exception ex)
				{
					scheduler.Log.NewMessage(ex.Message);
					return false;
				}
			}

			// Cleared so that the next RunMode runs the method again.
			_methodRunning = false;
			var channel = PeripheralDevice.Communication.Channel as InstrumentPeripheralChannel;
			if (channel != null)
			{
				channel.SetStartChannel(StartChannel);
			}
			// For a passive plugin, every scheduler device channel still set to this start
			// channel, or to int.MaxValue, is reset to 0. Failures are logged for each channel.
			if (PeripheralPlugin is IPassivePeripheralPlugin)
			{
				scheduler.Devices.Select(d => d.Device.Communication.Channel)
					.OfType<InstrumentPeripheralChannel>()
					.Where(ch => (ch.GetStartChannel() == StartChannel) || (ch.GetStartChannel() == int.MaxValue)).ProcessAll(ch => ch.SetStartChannel(0), ex => "SetStartChannel".Error(ex, "{b82cb41f-641a-42ba-badd-10316c01b5fc}"));
			}
			// The purge wait runs again after the method start, which can itself start a purge.
			if (!WaitBlowing(scheduler))
			{
				return false;
			}

			return Engine.StopPending == false;
		}

		/// <summary>
		/// Запускает метод
		/// </summary>
		public void PreRunMethod(bool allChannels)
		{
			// Returns early without running anything if a stop arrives while conditions are
			// awaited.
			if (!WaitForConditions())
			{
				return;
			}
			Engine.ResetStopPending();
			// The flag is set only when RunMethod reports no error. A successful pre-run makes
			// RunMode skip its own run.
			_methodRunning = RunMethod(allChannels) == null;
		}

		/// <summary>
		/// Запускает метод на заданном канале
		/// </summary>
		private string RunMethod(bool allChannels)
		{
			// Makes up to five attempts. It returns null on the first attempt that passes the mode
			// check, or right away when the check is disabled, and otherwise returns the last
			// check message.
			const int runCount = 5;
			var scheduler = SchedulerElementHelper.GetParent<SchedulerManager>(this);
			string message = null;
			// Each attempt sends the instrument mode again before it starts the method.
			for (int i = 0; i < runCount; i++)
			{
				scheduler.AnalysisPreparer.SetInstrumentMode(SampleInfos[0], this);
				ManualResetEvent[] events;
				do
				{
					if (Engine.StopPending)
					{
						break;
					}

					// Channel 0 means all channels. The returned events are indexed by that same
					// channel number, and the call is repeated until its event is signalled within
					// 10000 ms.
					events = ((IMultipleStartInstrument)scheduler.Instrument).RunMethod(allChannels ? 0 : PeripheralSettings.StartChannel);
				}
				while (!events[allChannels ? 0 : PeripheralSettings.StartChannel].WaitOne(10000));

				if (Engine.StopPending)
				{
					break;
				}

				// Waits five seconds before the check; the first attempt uses a different popup
				// color from the retries.
				WaitTime(5, i == 0 ? 0x550000FFu : 0x55FF0000u);
				bool checkMode;
				// A missing or unparsable CheckMode value turns the check off.
				if (!bool.TryParse(GlobalStorage.Instance["CheckMode"], out checkMode))
				{
					checkMode = false;
				}

				// A null result from CheckMode means the mode matched, and the method is done.
				message = !checkMode
								  ? null
								  : ((IInstrument)scheduler.Instrument).CheckMode(
									  ModeType.Analyasys,
									  SchedulerAnalysisPreparer.GetInstrumentMode(SampleInfos[0], this),
									  allChannels ? 0 : PeripheralSettings.StartChannel);
				if (message == null)
				{
					return null;
				}
			}
			return message;
		}

		public override void Reset()
		{
			base.Reset();
		}

		private bool WaitBlowingStart(SchedulerManager scheduler)
		{
			this.Info("Ожидание начала продувки.");
			if (!WaitHelper.Wait(() => IsBlowing(scheduler), 100, () => Engine.StopPending))
			{
				return false;
			}

			this.Info("Продувка началась");
			return true;
		}

		/// <summary>
		/// If the channel is purging, this waits until the purge ends; otherwise it returns true at
		/// once.
		/// </summary>
		private bool WaitBlowing(SchedulerManager scheduler)
		{
			if (IsBlowing(scheduler))
			{
				this.Info("Ожидание завершения продувки.");
				if (!WaitHelper.Wait(() => !IsBlowing(scheduler), 100, () => Engine.StopPending))
				{
					return false;
				}
				this.Info("Продувка завершилась");
			}

			return true;
		}

		/// <summary>
		/// SelfBlowing and Blowing both count as purging.
		/// </summary>
		private bool IsBlowing(SchedulerManager scheduler)
		{
			return ((IMultipleStartInstrument)scheduler.Instrument).Stage[PeripheralSettings.StartChannel - 1] == InstrumentStage.SelfBlowing || ((IMultipleStartInstrument)scheduler.Instrument).Stage[PeripheralSettings.StartChannel - 1] == InstrumentStage.Blowing;
		}

		/// <summary>
		/// True only when the setting allows sending the mode again, the channel is not Ready, and
		/// the channel's elapsed time exceeds RunModeInterval minutes. With an interval of 10 and
		/// 12.5 minutes elapsed, a non-Ready channel is over time.
		/// </summary>
		private bool IsOverTime(int startChannel)
		{
			var scheduler = SchedulerElementHelper.GetParent<Model.Scheduler>(this);
			var schedulerManager = SchedulerElementHelper.GetParent<SchedulerManager>(this);

			if ((scheduler == null) || (schedulerManager == null))
			{
				return false;
			}

			if (!scheduler.Settings.RunModeAgainIfInstrumentNotReady)
			{
				return false;
			}

			return ((IMultipleStartInstrument)schedulerManager.Instrument).Stage[startChannel] != InstrumentStage.Ready &&
				   ((IMultipleStopSource)schedulerManager.Instrument).Time[startChannel].TotalMinutes > scheduler.Settings.RunModeInterval;
		}

		private bool IsInstrumentConnected()
		{
			var scheduler = SchedulerElementHelper.GetParent<SchedulerManager>(this);

			if (scheduler == null)
			{
				return false;
			}

			return ((IInstrument)scheduler.Instrument).IsConnected && ((IInstrument)scheduler.Instrument).IsAllParamsLoaded;
		}

		/// <summary>
		/// Ожидает готовности
		/// </summary>
		private bool? WaitReady()
		{
			// The readiness sync point.
			var scheduler = SchedulerElementHelper.GetParent<SchedulerManager>(this);

			if (scheduler == null)
			{
				return false;
			}

			// The skip flag makes the task wait RepeatDelayTime first. The finally block clears
			// the flag even when a stop ends the wait.
			if (GlobalFlagsManager.Instance.IsSkippingTask)
			{
				try
				{
					var text = $"Ожидаем {scheduler.Scheduler.Settings.RepeatDelayTime} мин. по настройке.";
					MessageHelper.PopupMessage(text, Ph.P(), 0xFFFF0000u);
					this.Info(text);
					if (!WaitHelper.WaitForTime(scheduler.Scheduler.Settings.RepeatDelayTime, () => Engine.StopPending))
					{
						return false;
					}
				}
				finally
				{
					GlobalFlagsManager.Instance.IsSkippingTask = false;
				}
			}

			var schedulerManager = SchedulerElementHelper.GetParent<SchedulerManager>(this);
			var startChannel = PeripheralSettings.StartChannel - 1;
			// CheckReady returns null after it has sent the mode again or issued Start, and the
			// loop then checks again. After a Ready result, a five-second pause and a second check
			// confirm readiness. The loop ends once the channel stage is Ready or a stop is
			// pending.
			do
			{
				var returnValue = CheckReady();
				if(returnValue.HasValue)
				{
					if(!returnValue.Value)
					{
						return false;
					}

					if (Engine.StopPending)
					{
						return false;
					}
					WaitTime(5, 0xFF33FF33u);
					this.Info("Проверяем готовность.");
					returnValue = CheckReady();
					if (returnValue.HasValue && !returnValue.Value)
					{
						return false;
					}
				}
			}
			while ((((IMultipleStartInstrument)schedulerManager.Instrument).Stage[startChannel] != InstrumentStage.Ready) && !Engine.StopPending);
			// The stage handler is attached only after readiness, so an Analysis seen from then on sets
			// _analysisStarted. Removing it first avoids a double subscription.
			if (schedulerManager != null)
			{
				((IMultipleStartInstrument)schedulerManager.Instrument).StageChanged -= InstrumentStageChanged;
				((IMultipleStartInstrument)schedulerManager.Instrument).StageChanged += InstrumentStageChanged;
			}

			return true;
		}

		/// <summary>
		/// Waits for Ready, Stand or an over-time state. It returns true for Ready, and null after
		/// sending the mode again or starting a channel in Stand so the caller polls again. It
		/// returns false on stop or failure.
		/// </summary>
		private bool? CheckReady()
		{
			var scheduler = SchedulerElementHelper.GetParent<SchedulerManager>(this);
			var startChannel = PeripheralSettings.StartChannel - 1;

			this.Info("Ожидаем готовность или ожидание.");
			if (!WaitHelper.Wait(
					() => ((IMultipleStartInstrument)scheduler.Instrument).Stage[startChannel] == InstrumentStage.Ready ||
									((IMultipleStartInstrument)scheduler.Instrument).Stage[startChannel] == InstrumentStage.Stand ||
									IsOverTime(startChannel),
					500,
					() => Engine.StopPending))
			{
				return false;
			}

			if (IsOverTime(PeripheralSettings.StartChannel - 1))
			{
				this.Info("Превышено время ожидания готовности {0} минут. Режим будет передан ещё раз.", scheduler.Scheduler.Settings.RunModeInterval);
				scheduler.Log.NewMessage(String.Format(Resources.ReadyWaitingTimeExpired, scheduler.Scheduler.Settings.RunModeInterval));
				// Sending the mode again goes through the full transfer-mode step, including its
				// delays and the method run.
				var result = RunMode();
				if (result == false)
				{
					return false;
				}

				return null;
			}

			// A channel in Stand is started after a three-second wait, followed by five more
			// seconds for the stage to move on.
			if ((((IMultipleStartInstrument)scheduler.Instrument).Stage[startChannel] == InstrumentStage.Stand))
			{
				this.Info("Прибор на этапе Ожидание");
				WaitTime(3, 0xFF33FF33u);
				this.Info("Выводим прибор из ожидания. Даём команду Старт");
				((IMultipleStartInstrument)scheduler.Instrument).Start(PeripheralSettings.StartChannel);
				WaitTime(5, 0xFF33FF33u);
				return null;
			}
			return true;
		}

		/// <summary>
		/// Counts down once per second in the popup, stops early on a stop request, and clears the
		/// popup at the end.
		/// </summary>
		private void WaitTime(int time, uint color)
		{
			this.Info("Ожидаем {0} секунд.", time);
			for (var i = 0; i < time; ++i)
			{
				MessageHelper.PopupMessage((time - i).ToString(), Ph.P(), color);
				Thread.Sleep(1000);
				if (Engine.StopPending)
				{
					break;
				}
			}

			MessageHelper.PopupMessage(String.Empty, Ph.P(), 0xFFFF0000u);
		}

		/// <summary>
		/// The Analysis-start sync point. It also returns true when the instrument is disconnected
		/// or has not loaded all its parameters, so the run does not hang on a lost connection.
		/// </summary>
		private bool? WaitForAnalysis()
		{
			if (PeripheralSettings == null)
			{
				return false;
			}

			// If the Analysis stage was already seen during the ready wait, polling is skipped so a
			// short run is not missed.
			if (_analysisStarted) return true;

			var scheduler = SchedulerElementHelper.GetParent<SchedulerManager>(this);
			return WaitHelper.Wait(
				() => ((IMultipleStartInstrument)scheduler.Instrument).Stage[PeripheralSettings.StartChannel - 1] == InstrumentStage.Analysis ||
							  !IsInstrumentConnected(),
				1000,
				() => Engine.StopPending);
		}

		/// <summary>
		/// The Analysis-stop sync point. It waits for the channel to leave Analysis, or for the
		/// connection to drop, then optionally waits for the chromatograms to finish calculating.
		/// </summary>
		private bool? WaitForAnalysisFinished()
		{
			if (PeripheralSettings == null)
			{
				return false;
			}

			var scheduler = SchedulerElementHelper.GetParent<SchedulerManager>(this);
			if (!WaitHelper.Wait(
				() => ((IMultipleStartInstrument)scheduler.Instrument).Stage[PeripheralSettings.StartChannel - 1] != InstrumentStage.Analysis ||
							  !IsInstrumentConnected(), 1000,
				() => Engine.StopPending))
			{
				return false;
			}

			if (WaitCalculationFinishTime > 0)
			{
				var sw = new Stopwatch();
				sw.Start();
				// Ends when the time limit passes or when no sample's current chromatogram is
				// still being recorded. The popup shows the remaining minutes, for example 0.3
				// after 12 seconds of a 0.5 limit.
				if (!WaitHelper.Wait(
					() =>
						{
							if (sw.Elapsed.TotalMinutes > WaitCalculationFinishTime)
							{
								return true;
							}

							MessageHelper.PopupMessage(Resources.WaitingChromatogramCalculationComplete, Ph.P(Math.Round(WaitCalculationFinishTime - sw.Elapsed.TotalMinutes, 2)), 0xFF0000FFu);
							return SampleInfos.All(si => !scheduler.RecordingChromatograms.Contains(si.CurrentChromatogram));
						}, 1000,
					() => Engine.StopPending))
				{
					return false;
				}

				MessageHelper.PopupMessage(Resources.ChromatogramCalculationCompleted, Ph.P(Math.Round(sw.Elapsed.TotalMinutes, 2)), 0xFF0000FFu);
			}

			return true;
		}

		public double WaitCalculationFinishTime
		{
			get
			{
				return _waitCalculationFinishTime;
			}

			set
			{
				SetProperty(ref _waitCalculationFinishTime, value, WaitCalculationFinishTimePropertyName);
			}
		}

		public OwnedObservableCollection<AnalysisSampleInfo> SampleInfos
		{
			get
			{
				return _sampleInfos;
			}

			set
			{
				SetProperty(ref _sampleInfos, value);
			}
		}

		public override string Id
		{
			get
			{
				return ID;
			}
		}

		public override string Name
		{
			get
			{
				return Resources.Analysis;
			}
		}

		[Browsable(false)]
		protected override ObservableCollection<SchedulerSyncPoint> InternalSyncPoints
		{
			get
			{
				return _internalSyncPoints;
			}
		}

		/// <summary>
		/// Moves to the next vial and returns false when every cycle is done. For Cycles = 2 and
		/// vials [1, 2], successive calls select 1, 2, 1, 2 and then return false.
		/// </summary>
		public override bool GetNextCycleStep()
		{
			if (CyclesCompleted >= Cycles)
			{
				return false;
			}

			var vial = _vialsItems.FirstOrDefault(v => !v.Completed);

			// A pass is complete when no vial is left unmarked. The list is compiled again and the
			// cycle count advances.
			if (vial == null)
			{
				_vialsItems = Vial.Compile(Vials);
				CyclesCompleted++;

				if (CyclesCompleted == Cycles)
				{
					return false;
				}

				vial = _vialsItems.FirstOrDefault();
			}

			CurrentVial = vial;
			CurrentVialIndex = _vialsItems.IndexOf(vial);

			if (vial == null)
			{
				return false;
			}

			// The chosen vial and the first sample's analysis time are passed to the device
			// settings before the stages are rebuilt.
			PeripheralSettings.VialNumber = vial.Number;
			PeripheralSettings.AnalysisTime = SampleInfos[0].AnalysisTime;
			var result = FillPluginStages();
			vial.Completed = true;
			// The vial is marked done even if reading stages failed, and in that case the next
			// vial is tried at once.
			return result || GetNextCycleStep();
		}

		/// <summary>
		/// Sets up only the first vial, without changing CurrentVial or marking it done.
		/// </summary>
		public void PrepareAnalysis()
		{
			_vialsItems = Vial.Compile(Vials);
			var vial = _vialsItems?.FirstOrDefault();

			if (vial == null)
			{
				return;
			}

			PeripheralSettings.VialNumber = vial.Number;
			PeripheralSettings.AnalysisTime = SampleInfos[0].AnalysisTime;
			FillPluginStages();
		}

		/// <summary>
		/// Splits the task into one task for each vial and cycle. The first slot reuses this task,
		/// changed to its vial with Cycles = 1, and is not yielded; every later slot is yielded as
		/// a slave clone. Because this is an iterator, none of it runs until the result is
		/// enumerated.
		/// </summary>
		public IEnumerable<AnalysisTask> GetCyclesTasks()
		{
			_vialsItems = Vial.Compile(Vials) ?? new List<Vial>();
			AnalysisTask clone = null;
			var vialsCount = Cycles;
			foreach (var vial in _vialsItems)
			{
				for (var i = 0; i < vialsCount; i++)
				{
					// Clones are made from this task after its own Vials and Cycles have been
					// changed, so each clone starts with Cycles = 1.
					clone = clone == null ? this : Clone(true);
					clone.Vials = vial.Number.ToString() ?? String.Empty;
					clone.Cycles = 1;
					if (clone != this)
					{
						yield return clone;
					}
				}
			}
		}

		/// <summary>
		/// Clears every sample's chromatograms so the next run starts empty.
		/// </summary>
		public override void PrepareToNextAnalysis(SchedulerEvent @event)
		{
			SampleInfos.ProcessAll(si => si.Chromatograms.Clear());
		}

		/// <summary>
		/// Looks up the device and re-attaches engine handlers. Removing them first leaves a single
		/// subscription.
		/// </summary>
		public override void Initialize()
		{
			CreatePeripheral(null);
			UnsubscribeEngine();
			SubscribeEngine();
		}

		private void SubscribeEngine()
		{
			Engine.OnStart += EngineStarted;
			Engine.OnStop += EngineStopped;
			Engine.OnPause += EnginePaused;
			Engine.OnResume += EngineResume;
			Engine.OnFinish += EngineFinish;
		}

		private void UnsubscribeEngine()
		{
			Engine.OnStart -= EngineStarted;
			Engine.OnStop -= EngineStopped;
			Engine.OnPause -= EnginePaused;
			Engine.OnResume -= EngineResume;
			Engine.OnFinish -= EngineFinish;
		}

		/// <summary>
		/// The new task has one sample info, because the run code reads SampleInfos[0]. It uses the
		/// first passive plugin found, if any.
		/// </summary>
		public override SchedulerTask CreateInstance()
		{
			var task = new AnalysisTask();
			var analysisSampleInfo = new AnalysisSampleInfo
			{
				SamplingDate = DateTime.Now,
				Volume = 1,
			};
			task.SampleInfos.Add(analysisSampleInfo);

			var plugin = PeripheralPluginManager.Instance.Plugins.OfType<IPassivePeripheralPlugin>().FirstOrDefault();
			if (plugin != null)
			{
				task.PeripheralPluginId = plugin.Id;
			}

			return task;
		}

		/// <summary>
		/// Detaches engine, device stage and instrument stage handlers so the task no longer reacts
		/// to them.
		/// </summary>
		public override void Dispose()
		{
			UnsubscribeEngine();
			var plugin = _peripheralDevice as IPeripheralStagesChangedNotifierDevice;
			if (plugin != null)
			{
				plugin.OnStagesChanged -= DeviceStagesChanged;
			}
			var scheduler = SchedulerElementHelper.GetParent<SchedulerManager>(this);
			if (scheduler != null)
			{
				((IMultipleStartInstrument)scheduler.Instrument).StageChanged -= InstrumentStageChanged;
			}
		}

		[XmlIgnore]
		[Browsable(false)]
		public Vial CurrentVial
		{
			get
			{
				return _currentVial;
			}

			set
			{
				SetProperty(ref _currentVial, value);
			}
		}

		[XmlIgnore]
		[Browsable(false)]
		public int CurrentVialIndex
		{
			get
			{
				return _currentVialIndex;
			}

			set
			{
				SetProperty(ref _currentVialIndex, value);
			}
		}

		/// <summary>
		/// Сбрасывает выполнение циклов анализа
		/// </summary>
		private void ResetCycles()
		{
			// Restarts counting with an uncompleted vial list, as called when the engine starts.
			CyclesCompleted = 0;
			_vialsItems = Vial.Compile(Vials);
		}

		/// <summary>
		/// Канал запуска
		/// </summary>
		public int StartChannel
		{
			get
			{
				return _startChannel;
			}
			// No equality check: every assignment pushes the value into the settings, raises the
			// change and refreshes the sample infos.
			set
			{
				if (PeripheralSettings != null)
				{
					PeripheralSettings.StartChannel = value;
				}

				// ReSharper disable ExplicitCallerInfoArgument
				_startChannel = value;
				RaisePropertyChanged("StartChannel");
				// ReSharper restore ExplicitCallerInfoArgument
				EnumerableHelper.ProcessAll(SampleInfos, si => si.UpdateAll());
			}
		}

		public string GetPeripheralModeText()
		{
			return PeripheralSettings == null ? null : PeripheralSettings.ToString();
		}

		/// <summary>
		/// Одиночные операции.
		/// </summary>
		[Browsable(false)]
		public ObservableCollection<SchedulerSingleAction> SingleActions
		{
			get
			{
				return _singleActions;
			}
			// Moves the CollectionChanged handler from the old collection to the new one.
			set
			{
				if (_singleActions != null)
				{
					_singleActions.CollectionChanged -= SingleActionsCollectionChenged;
				}

				SetProperty(ref _singleActions, value);

				if (_singleActions != null)
				{
					_singleActions.CollectionChanged += SingleActionsCollectionChenged;
				}
			}
		}

		private void SingleActionsCollectionChenged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			var oldItems = e.OldItems;
			var newItems = e.NewItems;
		}

		/// <summary>
		/// Идентификатор задания
		/// </summary>
		public string TaskId
		{
			get
			{
				return _taskId;
			}
			set
			{
				SetProperty(ref _taskId, value, TaskIdPropertyName);
			}
		}

		/// <summary>
		/// Является ли задание ведомым (клонированным)
		/// </summary>
		[XmlIgnore]
		public bool IsSlave
		{
			get
			{
				return _isSlave;
			}
			set
			{
				SetProperty(ref _isSlave, value, IsSlavePropertyName);
			}
		}

		/// <summary>
		/// Копирует задание
		/// </summary> 
		public AnalysisTask Clone(bool isSlave)
		{
			// A serialization round trip produces the copy. Parent is set afterwards by hand.
			var clone = SchedulerSerializer.Deserialize<AnalysisTask>(SchedulerSerializer.Serialize(this));
			clone.Parent = Parent;
			clone.IsSlave = isSlave;
			if (!isSlave)
			{
				clone.TaskId = Guid.NewGuid().ToString("N");
			}
			return clone;
		}

		/// <summary>
		/// Произвольные данные
		/// </summary>
		[Browsable(false)]
		[XmlIgnore]
		public object Tag
		{
			get
			{
				return _tag;
			}
			set
			{
				SetProperty(ref _tag, value, TagPropertyName);
			}
		}

		protected override void ParentChanged(SchedulerElement old, SchedulerElement @new)
		{
			
		}

		/// <summary>
		/// Attached by WaitReady and detached by EngineStarted, EngineFinish and Dispose.
		/// </summary>
		private void InstrumentStageChanged(IInstrument sender, StageChangedEventArgs e)
		{
			// Only a transition to Analysis on this task's start channel counts as the analysis starting.
			if (e.StartChannel == StartChannel && e.NewStage == InstrumentStage.Analysis)
			{
				_analysisStarted = true;
			}
		}

		#endregion

		#region Константы / Static Fields

		public const string WaitCalculationFinishTimePropertyName = "WaitCalculationFinishTime";
		public const string TaskIdPropertyName = "TaskId";
		public const string IsSlavePropertyName = "IsSlave";
		public const string TagPropertyName = "Tag";
		public const string SingleActionsPropertyName = "SingleActions";

		#endregion

		#region Поля / Fields

		// Made before the base constructor, which subscribes to it to mirror the points into SyncPoints.
		private readonly ObservableCollection<SchedulerSyncPoint> _internalSyncPoints = new ObservableCollection<SchedulerSyncPoint>();
		/// <summary>
		/// Set by RunMode from the analysis preparer and run by EngineFinish.
		/// </summary>
		private Action _analysisFinishedAction;
		/// <summary>
		/// The compiled vials of the current pass. GetNextCycleStep marks each one Completed as it
		/// is used.
		/// </summary>
		private IList<Vial> _vialsItems;
		private Timer _settingsChangedTimer;
		private string _peripheralPluginId;
		private IPeripheralPlugin _peripheralPlugin;
		private string _peripheralSettingsModeStr;
		private string _periperalSettingsAnalysisStr;
		private IPeripheralSettings _peripheralSettings;
		private string _vials;
		private string _analyst;

		/// <summary>
		/// Holds the property name raised by the Column setter.
		/// </summary>
		public string ColumnPropertyName;

		private string _column;
		private bool _isHighPriority;
		private IPeripheralDevice _peripheralDevice;
		private int _peripheralNumber;
		private ConnectionParameters _peripheralConnection;
		/// <summary>
		/// True after a successful PreRunMethod. RunMode then skips its own method run, unless
		/// single actions exist, and clears the flag.
		/// </summary>
		private bool _methodRunning;

		private double _waitCalculationFinishTime;

		private OwnedObservableCollection<AnalysisSampleInfo> _sampleInfos;

		private Vial _currentVial;

		private int _currentVialIndex;
		private int _startChannel;
		private ObservableCollection<SchedulerSingleAction> _singleActions;
		private string _taskId;
		private bool _isSlave;
		private object _tag;

		#endregion
	}
}
