/*
 * Exposes one start channel of a chromatograph instrument as a WCF panel service, over named-pipe
 * and TCP endpoints, to registered callback clients, and starts an external analytic program for
 * that channel. When the instrument reports a start on this session's channel, the code builds a
 * ChannelsProcessor, launches the analytic program, arms a watchdog and starts a one-second timer
 * that pushes channel snapshots to every client. A stop event, a finished data collection or an
 * explicit Stop tears these down in the reverse order and sends clients a final snapshot. Calls
 * may arrive concurrently, so most state is guarded by the shared _sync lock; channel reads and
 * recomposition also take _recomposeSync. The watchdog restarts the analytic program if GetState
 * is not called for five minutes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Analysing.Helpers;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.IPC;
using Welnovel.Panel.Session;
using Welnovel.Panel.Session.Helpers;
using Welnovel.Panel.Utils;
using Welnovel.Wcf;

namespace Welnovel.Panel.Analysing
{
	/// <summary>
	/// Single instance with Multiple concurrency means parallel WCF calls share this object, which
	/// is why almost every member locks _sync; UseSynchronizationContext = false keeps calls off
	/// any UI thread.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
	public class AnalysisProcessor : IPanel, IDisposable, IAnalysisProcessor
	{
		#region fields

		IScheduler _scheduler;
		private readonly string _profileName;
		public readonly Session.Session Session;
		private readonly IAnalysisSettings _analysisSettings;
		private readonly IAnalysisSampleInfoSource _sampleInfoSource;
		private readonly IndexedObservableCollection<string, ChromatographChannel> _channels;
		private ChannelsProcessor _channelsProcessor;
		private Process _analyticProgramProcess;
		/// <summary>
		/// Passport supplied by FillPassportInfo; while non-null it overrides the passport
		/// GetPassportInfo would otherwise build.
		/// </summary>
		private PassportInfo _dutyPassportInfo;
		private Timer _watchDog;
		private bool _isAnalyticLaunching;
		/// <summary>
		/// 300000 ms; used as a one-shot due time, re-armed by each GetState call.
		/// </summary>
		static readonly int WatchDogInterval = (int)TimeSpan.FromMinutes(5).TotalMilliseconds;
		#endregion

		public IInstrument2 Instrument { get; set; }

		#region .ctor

		/// <summary>
		/// The event subscriptions made here are removed in Dispose.
		/// </summary>
		public AnalysisProcessor(string profileName, IInstrument2 instrument, IndexedObservableCollection<string, ChromatographChannel> channels, Session.Session session, IAnalysisSettings analysisSettings, IAnalysisSampleInfoSource sampleInfoSource, bool isPermanent)
		{
			_profileName = profileName;
			Instrument = instrument;

			if (instrument != null)
			{
				Instrument.Started += InstrumentStarted;
				Instrument.Stopped += InstrumentStopped;
				GlobalFlagsManager.Instance.TroubleHappenned += InstrumentTroubleHappened;
			}
			_channels = channels;
			Session = session;
			_analysisSettings = analysisSettings;
			_sampleInfoSource = sampleInfoSource;

			// The session id names the endpoint, and the same id is passed to the analytic program
			// as WcfSessionId so it can connect back.
			_service = new WcfServer<IPanel, AnalysisProcessor>(this, session.SessionId);
			// Tries up to 1000 times, asking FreePortScaner with a starting value of 3000 + j on
			// each attempt; a failed server creation is logged and the next value is tried. If
			// every attempt throws, _serviceTcp stays null.
			for (var j = 0; j < 1000; j++)
			{
				try
				{
					 _serviceTcp = new SmartTcpWcfServer(this, FreePortScaner.GetFreePort(3000 + j), session.SessionId);
				}
				catch (Exception exception)
				{
					this.Error(exception, "{eb32bc82-df3a-4e93-a918-7c5f2e1bd0bd}");
					continue;
				}
				break;
			}
			if (Session.IsAutoStartAnalyticProgram)
			{
				CreateAnalyticProcess(Session);
			}
			IsPermanent = isPermanent;
		}

		#endregion
		/// <summary>
		/// Subscribed on the global flags manager rather than the instrument, so it is not filtered
		/// by start channel; every open client receives the reject command, e.g. "SetReject@Leak"
		/// for trouble "Leak".
		/// </summary>
		void InstrumentTroubleHappened(object sender, string trouble)
		{
			
			sender.Info("Trouble happened (" + trouble + ")");
			CallbackAllClients(c=> c.ProcessCommand("SetReject@" + trouble));
		}
	
		#region WatchDog

		/// <summary>
		/// Replaces any previous watchdog under _sync. Period 0 makes the timer fire at most once
		/// per arming, so RestartAnalytic runs only if nothing re-arms it within WatchDogInterval.
		/// </summary>
		private void CreateWatchDog()
		{
			this.Info("CreateWatchDog+");
			lock (_sync)
			{
				if (_watchDog != null)
				{
					_watchDog.Dispose();
				}
				_watchDog = new Timer(RestartAnalytic);
				_watchDog.Change(WatchDogInterval, 0);
			}
			this.Info("CreateWatchDog-");
		}

		/// <summary>
		/// Timer callback, also callable directly. Kill failures are logged and the handle is
		/// dropped either way, so StartAnalyticProcess sees no live process and launches a new one.
		/// </summary>
		public void RestartAnalytic(object state)
		{
			this.Info("Аналитик не активен в течении {0} секунд. Перезапускаю аналитик.", WatchDogInterval/1000);
			if (_analyticProgramProcess != null)
			{
				try
				{
					this.Debug("Прибиваю процесс Аналитика");
					_analyticProgramProcess.Kill();
					_analyticProgramProcess = null;
				}
				catch (Exception exception)
				{
					this.Error(exception, "{c74d9171-991e-4473-80fb-83d43f79c6c3}");
					_analyticProgramProcess = null;
				}
			}
			StartAnalyticProcess();
		}
		
		private void DestroyWatchDog()
		{
			lock (_sync)
			{
				if (_watchDog == null)
					return;
				_watchDog.Dispose();
				_watchDog = null;
			}
		}
		#endregion
		#region Properties


		public ChannelsProcessor ChannelsProcessor
		{
			get { return _channelsProcessor; }
		}

		public IScheduler Scheduler
		{
			get { return _scheduler; }
			set
			{
				_scheduler = value;
			}
		}

		public ChannelsSelectionPriority ChannelsSelectionPriority { get; set; }
		#endregion

		#region Events

		/// <summary>
		/// Instrument events carry a 1-based channel while Session.StartChannel is 0-based, so a
		/// session on channel 0 handles events with StartChannel 1.
		/// </summary>
		private void InstrumentStopped(object instrument, InstrumentMultiStartEventArgs e)
		{
			if (e.StartChannel - 1 != Session.StartChannel)
				return;
			// Without time synchronization only the processor is stopped; clients, the watchdog
			// and the processor object are left in place.
			if (!Session.IsTimeSinchronized)
			{
				if (_channelsProcessor != null)
				{
					_channelsProcessor.Stop(false);
				}
				return;
			}
			DestroyWatchDog();
			StopAllClients();
			DestroyChannelsProcessor();
		}

		/// <summary>
		/// While IsLocked is set, instrument starts are ignored entirely.
		/// </summary>
		private void InstrumentStarted(object instrument, InstrumentMultiStartEventArgs e)
		{
			this.Info("InstrumentStarted+");
			try
			{
				if (_isLocked)
				{
					this.Info("Attention! _isLocked");
					return;
				}
				if (e.StartChannel - 1 != Session.StartChannel)
				{
					this.Info("Attention! e.StartChannel - 1 != Session.StartChannel");
					return;
				}
				// The processor is created before the analytic program and clients are started, so
				// the first timer tick already has channels to report.
				CreateChannelsProcessor(true).Start();
				CreateAnalyticProcess(Session);
				CreateWatchDog();
				StartAllClients();
				if (Session.ShowAnalyticAtStartAnalysis)
				{
					CallbackAllClients(c=>c.ProcessCommand("Show"));
				}
			}
			finally
			{
				this.Info("InstrumentStarted-");
			}
		}

		/// <summary>
		/// Any existing processor is destroyed first. Channels come from the scheduler's current
		/// sample only when ChannelsSelectionPriority is Scheduler and a sample exists; otherwise
		/// the session's channel settings are used. An empty channel set is only logged, and the
		/// processor is still returned.
		/// </summary>
		private ChannelsProcessor CreateChannelsProcessor(bool isAnalysis)
		{
			DestroyChannelsProcessor();
			var scheduler = _scheduler;
			var currentSampleInfo = AnalysisPackage == null ? null : AnalysisPackage.SampleInfo;
			var channelsSettings = currentSampleInfo != null && ChannelsSelectionPriority == ChannelsSelectionPriority.Scheduler ? currentSampleInfo.Channels : Session.ChannelsSettings;
			_channelsProcessor = new ChannelsProcessor(this, channelsSettings, _analysisSettings.CorrectFrequency, _analysisSettings.CorrectFrequencyForIntegrables, scheduler, isAnalysis);
			_channelsProcessor.DataCollectionFinished += DataCollectionFinished;
			if (_channelsProcessor.AnalysisChannels == null || _channelsProcessor.AnalysisChannels.Count == 0)
				this.Info("Не выбран ни один канал для записи!!!");
			return _channelsProcessor;
		}
		
		/// <summary>
		/// Unsubscribing before Dispose keeps a late DataCollectionFinished from tearing down a
		/// processor created afterwards.
		/// </summary>
		private void DestroyChannelsProcessor()
		{
			if (_channelsProcessor == null)
				return;
			_channelsProcessor.DataCollectionFinished -= DataCollectionFinished;
			_channelsProcessor.Dispose();
			_channelsProcessor = null;
		}

		/// <summary>
		/// Raised by the processor when collection ends on its own; it follows the same order as a
		/// stop, with clients first so their final snapshot still sees the channels.
		/// </summary>
		private void DataCollectionFinished(ChannelsProcessor channelsProcessor)
		{
			StopAllClients();
			DestroyChannelsProcessor();
		}
		#endregion
		#region IPanel Members

		public int GetVersion()
		{
			lock(_sync)
				return 1;
		}

		/// <summary>
		/// Unknown stage values are reported as Analysis. StageTime is in minutes, e.g. 90 s gives
		/// 1.5. Each successful call re-arms the watchdog, which makes GetState the liveness signal
		/// for the analytic program.
		/// </summary>
		public PanelState GetState()
		{
			lock(_sync)
				try
				{
					var stage = (int) Instrument.Stage[Session.StartChannel];
					var result = new PanelState
					{
						Stage = Enum.IsDefined(typeof (PanelStage), stage) ? (PanelStage) stage : PanelStage.Analysis,
						StageTime = Instrument.Time[Session.StartChannel].TotalSeconds/60
					};
					if (_watchDog != null)
						_watchDog.Change(WatchDogInterval, 0);
					return result;
				}
				catch (Exception exception)
				{
					this.Error(exception, "{df698b0d-6151-496d-bffe-899fc102e7a1}");
					return new PanelState();
				}
		}

		/// <summary>
		/// Inserts a line with the scheduler's periphery mode before every "\0" in the mode text,
		/// so "A\0" becomes "A\r\n&lt;mode&gt;\0". On failure the exception text itself is returned
		/// as the result.
		/// </summary>
		public string GetModeText()
		{
			lock(_sync)
				try
				{
					var scheduler = _scheduler;
					var result = ModeTextHelper.GetModeText(Instrument);
					if (scheduler != null)
					{
						result = result.Replace("\0", "\r\n" + scheduler.GetPeripheryMode(this, Session.StartChannel) + "\0");
					}
					return result;
				}
				catch (Exception exception)
				{
					this.Error(exception, "{a0cb5ff3-527f-4b60-80d4-d15c7263774b}");
					return exception + "{a0cb5ff3-527f-4b60-80d4-d15c7263774b}";
				}
		}

		public string GetModeXml()
		{
			lock (_sync)
			{
				try
				{
					return Instrument.GetModeXml(Common.ModeType.All);
				}
				catch (Exception exception)
				{
					this.Error(exception, "{f13d4604-11d7-47bd-b592-27c8fcc17827}");
					return string.Empty;
				}
			}
		}

		/// <summary>
		/// Runs on a worker thread and returns at once. Every "file:" occurrence is removed. If the
		/// remainder names an existing file, it is loaded as a method package: its mode text is
		/// used and its channels are appended to the session's channel settings, skipping ones
		/// already present. Otherwise the string is sent as mode text and the remembered last
		/// method is cleared.
		/// </summary>
		public void SetModeXml(string xml, IPC.ModeType modeType)
		{
			PanelThreadHelper.QueueUserWorkItem(() =>
			{
				try
				{
					if (xml != null && xml.StartsWith("file:"))
					{
						xml = xml.Replace("file:", "");
					}
					string str;
					if (!File.Exists(xml))
					{
						str = xml;
						LastMethodHelper.Instance.LastMethod = null;
					}
					else
					{
						LastMethodHelper.Instance.LastMethod = xml;
						IList<string> channels;
						var methodPackage = MethodHelper.GetPackage(xml);
						MethodHelper.GetChannels(MethodHelper.GetMode(methodPackage, out str), out channels);
						var existChVal = ChromatographChannel.GetChannelsStr(Session.ChannelsSettings).ToList();
						foreach (var ch in channels)
						{
							if (!existChVal.Contains(ch))
							{
								existChVal.Add(ch);
							}
						}
						Session.ChannelsSettings = ChromatographChannel.ChannelsToChannelsSettings(existChVal);
					}

					Instrument.SetModeXml((Common.ModeType) modeType, str);

					// Starts the method on this session's channel (1-based) and waits up to 15 s
					// for its start signal; on timeout the mode counter is not advanced.
					var processStart = Instrument.RunMethod(Session.StartChannel + 1)[Session.StartChannel];
					if (!processStart.WaitOne(15000))
					{
						return;
					}
					// Other start channels that are stopped are started too, each given up to 3 s;
					// their outcome is not checked.
					for (var i = 0; i < Instrument.StartChannelsCount; i++)
					{
						if (i != Session.StartChannel && Instrument.Stage[i] == InstrumentStage.Stop)
						{
							var startEvent = Instrument.RunMethod(i + 1)[i];
							startEvent.WaitOne(3000);
						}

					}
					// Wraps at 65535, so the counter runs 0..65534: 65534 + 1 gives 0. The value
					// is reported as Reserved1 by GetEmergencyInfo.
					_modeCounts[Session.StartChannel] = (ushort)((_modeCounts[Session.StartChannel] + 1) % 65535);
				}
				catch (Exception exception)
				{
					this.Error(exception, "{80795e4f-d732-4c78-89ae-420bd870abbb}");
				}
			});
		}

		public void Show()
		{
			try
			{
				AppHelper.App.Show();
			}
			catch (Exception exception)
			{
				this.Error(exception, "{5f77c892-b711-4bb3-8698-67975bdd8e76}");
			}
		}

		/// <summary>
		/// With force, collection starts locally without commanding the instrument; otherwise the
		/// instrument is started and the Started event drives the rest.
		/// </summary>
		public void Start(bool force)
		{
			try
			{
				if (force)
				{
					StartDataCollection();
					return;
				}
				Instrument.Start(Session.StartChannel + 1);
			}
			catch (Exception exception)
			{
				this.Error(exception, "{db65a07f-bda8-4122-8cd4-3014a1b9e5ee}");
			}
		}

		/// <summary>
		/// When not paused, the run is torn down locally and data collection is stopped; when
		/// paused, the instrument is told to stop and InstrumentStopped does the teardown.
		/// </summary>
		public void Stop()
		{
			try
			{
				if (Instrument.Stage[Session.StartChannel] != InstrumentStage.Pause)
				{
					StopAllClients();
					DestroyChannelsProcessor();
					var collectorInstrument = Instrument as ICollectingDataSupport;
					if (collectorInstrument != null)
					{
						collectorInstrument.StopCollecting(Session.StartChannel + 1);
					}
				}
				else
				{
					Instrument.Stop(Session.StartChannel + 1);
				}
			}
			catch (Exception exception)
			{
				this.Error(exception, "{50f2313d-4eda-4ee1-96fd-2ce4ebad8970}");
			}
		}

		/// <summary>
		/// Same as Stop, except force takes the local teardown path even while paused.
		/// </summary>
		public void StopEx(bool force)
		{
			try
			{
				if (Instrument.Stage[Session.StartChannel] != InstrumentStage.Pause || force)
				{
					StopAllClients();
					DestroyChannelsProcessor();
					var collectorInstrument = Instrument as ICollectingDataSupport;
					if (collectorInstrument != null)
					{
						collectorInstrument.StopCollecting(Session.StartChannel + 1);
					}
				}
				else
				{
					Instrument.Stop(Session.StartChannel + 1);
				}
			}
			catch (Exception exception)
			{
				this.Error(exception, "{41a28a94-b94e-4f0a-b00a-f863445c11eb}");
			}
		}

		public PanelEnvironment GetEnvironment()
		{
			lock (_sync)
				try
				{
					var environmentInstrument = Instrument as IEnvironmentSupport;
					return environmentInstrument == null
							   ? new PanelEnvironment()
							   : new PanelEnvironment
							   {
								   Pressure = environmentInstrument.EnvironmentPressure,
								   Temperature = environmentInstrument.EnvironmentTemperature
							   };
				}
				catch (Exception exception)
				{
					this.Error(exception, "{311cca14-8529-4074-81e0-50eececf2b52}");
					return new PanelEnvironment();
				}
		}
		readonly object _recomposeSync = new object();
		/// <summary>
		/// Takes both locks so Recompose cannot run while a snapshot is built. ToArray copies the
		/// channel list before filtering, and channels without parameter info or device are
		/// skipped. A missing name is computed once and stored back on the channel. Any exception
		/// falls through to an empty array.
		/// </summary>
		public PanelChannel[] GetChannels()
		{
			lock (_sync)
				lock (_recomposeSync)
					try
					{
						if (_channelsProcessor == null || _channelsProcessor.AnalysisChannels.Count == 0)
							return new PanelChannel[0];
						return
							_channelsProcessor
							.AnalysisChannels
							.ToArray()
							.Where(ch => ch.Param != null && ch.Param.Info != null && ch.Device != null)
							.Select(
								ch=>new PanelChannel
								{
									Id = ch.Param.Id.ToString(),
									Name = ch.Name ?? (ch.Name = ChannelNameHelper.GetChannelName(ch)),
									Capacity = ch.Capacity,
									Count = ch.Position,
									FileName = ch.FileName,
									IsDetector = ch.Param.Info.Device.Category == DeviceCategory.Detector && ch.Integrable,
									StartTime = 0.0,
									Units = ch.Units,
									Frequency = ch.Frequency,
									DataFormat = ch.DataFormat,
									Channel3DParams = !ch.ChannelParams.Is3D ? null : new Channel3DParams
									{
										CountPerScan = ch.ChannelParams.CountPerScan,
										EndScan = ch.ChannelParams.EndScan,
										StartScan = ch.ChannelParams.StartScan,
										StartTime = ch.ChannelParams.StartTime,
										FixChannels = ch.ChannelParams.FixChannels
									}
								}
								).ToArray();
					}
					catch (Exception exception)
					{
						this.Error(exception, "{43B426C7-1674-4667-9AA5-FEB489C7E227}");
					}
			this.Info(" return new PanelChannel[0]");
			return new PanelChannel[0];
		}

		/// <summary>
		/// Returns null when the instrument lacks MSD support and an empty string on error.
		/// </summary>
		public string GetMsdFileName()
		{
			lock (_sync)
				try
				{
					var collectorInstrument = Instrument as IMsdSupport;
					return collectorInstrument == null ? null : collectorInstrument.MsdProcessor.MsdFileName;
				}
				catch (Exception exception)
				{
					this.Error(exception, "{357dba2e-2f39-4939-9315-723bbf3aaff3}");
					return string.Empty;
				}
		}

		public int GetMsdScanCount()
		{
			lock (_sync)
				try
				{
					var collectorInstrument = Instrument as IMsdSupport;
					return collectorInstrument == null ? 0 : 
						collectorInstrument.MsdProcessor == null ? 0 : collectorInstrument.MsdProcessor.MsdScanCount;
				}
				catch (Exception exception)
				{
					this.Error(exception, "{92af917e-2bd4-4507-b9aa-57b25458a4e9}");
					return 0;
				}
		}

		public string GetProfileName()
		{
			lock (_sync)
				return _profileName;
		}

		public bool GetIsMsdExists()
		{
			lock (_sync)
				try
				{

					var msdInstrument = Instrument as IMsdSupport;
					return msdInstrument != null && msdInstrument.IsMsdPresent;
				}
				catch (Exception exception)
				{
					this.Error(exception, "{19bfb508-0c4d-4093-a3fd-46d3f315c426}");
					return false;
				}
		}

		/// <summary>
		/// Elapsed minutes of the current processor's stopwatch, or 0 when no processor exists.
		/// </summary>
		public double GetAnalysisTme()
		{
			lock (_sync)
				try
				{
					return _channelsProcessor == null ? 0 : _channelsProcessor.StopWatch.Elapsed.TotalMinutes;
				}
				catch (Exception exception)
				{
					this.Error(exception, "{cf2751bf-bb2c-4f84-9764-d97b9a631b4d}");
					return 0;
				}
		}

		/// <summary>
		/// Duration as reported by the instrument for this channel, not measured locally.
		/// </summary>
		public double GetDuration()
		{
			lock (_sync)
				try
				{
					return Instrument.GetAnalysisTime(Session.StartChannel + 1);
				}
				catch (Exception exception)
				{
					this.Error(exception, "{49ca9c05-1a20-4d99-bed1-498fd370726e}");
					return 0;
				}
		}

		/// <summary>
		/// Reads the property without locking, unlike its neighbours.
		/// </summary>
		public bool GetIsAnalysis()
		{
			return ChannelsProcessor != null && ChannelsProcessor.IsAnalysis;
		}

		public bool GetIsSchedulerActive()
		{
			lock (_sync)
				return _scheduler != null;
		}

		public string GetSchedulerFileName()
		{
			lock (_sync)
				try
				{
					var scheduler = _scheduler;
					return scheduler == null ? null : scheduler.GetSchedulerFileName(this, Session.AnalyticProjectName);
				}
				catch (Exception exception)
				{
					this.Error(exception, "{74dd8874-692b-4564-91f3-20c70398cdc5}");
					return string.Empty;
				}
		}

		readonly List<IPanelClient> _clients = new List<IPanelClient>();

		/// <summary>
		/// Stores the calling client's callback channel for later broadcasts; a channel already
		/// present is not added again.
		/// </summary>
		public void Register()
		{
			lock (_sync)
				try
				{
					var cb = OperationContext.Current.GetCallbackChannel<IPanelClient>();
					if (!_clients.Contains(cb))
						_clients.Add(cb);
				}
				catch (Exception exception)
				{
					this.Error(exception, "{bf9cc87d-8cfb-43bc-ba1e-96f679be6a10}");
				}
		}

		/// <summary>
		/// A passport set by FillPassportInfo always wins and is marked for application on every
		/// call. Otherwise it is built from the sample source for the 1-based channel. A "#" in the
		/// sample name enables chromatogram renaming and is removed, e.g. "S#12" gives SampleName
		/// "S12" and ModifyChromatogramName true; a one-character name such as "#" does not enable
		/// it.
		/// </summary>
		public PassportInfo GetPassportInfo()
		{
			lock (_sync)
				try
				{
					if (_dutyPassportInfo != null)
					{
						_dutyPassportInfo.ShouldBeApplied = true;
						return _dutyPassportInfo;
					}
					var sampleInfo = _sampleInfoSource == null ? null : _sampleInfoSource.GetSampleInfo(Session.StartChannel + 1);
					if (Session == null)
						return null;
					if (sampleInfo == null)
						return new PassportInfo();
					var scheduler = _scheduler;
					// ShouldBeApplied is false whenever a scheduler is set; only the branch below
					// can turn it on.
					var result = new PassportInfo
					{
						ShouldBeApplied = _analysisSettings.IsPassportFillingActive && scheduler == null,
						ModifyChromatogramName = sampleInfo.SampleName != null && sampleInfo.SampleName.Length > 1 && sampleInfo.SampleName.Contains("#"),
						SampleName = (sampleInfo.SampleName ?? string.Empty).Replace("#", string.Empty),
						Analyst = sampleInfo.Analyst,
						SamplingDate = sampleInfo.SamplingDate,
						Purpose = (byte)sampleInfo.Purpose,
						SampleDilution = sampleInfo.Dilution,
						SampleVolume = sampleInfo.Volume,
						SamplingPlace = sampleInfo.SamplingPlace
					};
					if (scheduler == null)
						return result;
					// With a scheduler, the package's sample overrides the fields only when its
					// name contains "#", and it is applied unless its purpose is Idle. Analyst
					// keeps the value from the sample source.
					sampleInfo = AnalysisPackage == null ? null : AnalysisPackage.SampleInfo;
					if (sampleInfo == null)
						return result;
					if (sampleInfo.SampleName == null || !sampleInfo.SampleName.Contains("#"))
						return result;
					result.ModifyChromatogramName = true;
					result.SampleName = (sampleInfo.SampleName ?? string.Empty).Replace("#", string.Empty);
					result.SamplingDate = sampleInfo.SamplingDate;
					result.Purpose = (byte)sampleInfo.Purpose;
					result.ShouldBeApplied = !(sampleInfo.Purpose == AnalysisChromatogramPurpose.Idle);
					result.SampleDilution = sampleInfo.Dilution;
					result.SampleVolume = sampleInfo.Volume;
					result.SamplingPlace = sampleInfo.SamplingPlace;
					return result;
				}
				catch (Exception exception)
				{
					this.Error(exception, "{9fb27856-8077-43cc-89b6-3e2302e5f2cb}");
					return new PassportInfo();
				}
		}

		public void SetCurrentChromatogram(string chromatogramFileName)
		{
			try
			{
				this.Info("Запись хроматограммы {0}", chromatogramFileName);
				var scheduler = _scheduler;
				if (scheduler != null)
				{
					scheduler.SetCurrentChromatogram(this, chromatogramFileName);
				}
			}
			catch (Exception exception)
			{
				this.Error(exception, "{cbd315b0-81f4-46f0-92d5-1d290ffefd6a}");
			}
		}

		public int GetProcessId()
		{
			lock (_sync)
				try
				{
					return Process.GetCurrentProcess().Id;
				}
				catch (Exception exception)
				{
					this.Error(exception, "{b4e16ef8-7f42-4764-a466-9f465dad0d42}");
					return -1;
				}
		}

		/// <summary>
		/// Returns true for a handled command and false for an unknown command or an exception.
		/// Sleep passes a zero TimeSpan.
		/// </summary>
		public bool ProcessCommandEx(int command, int commandParameter)
		{
			this.Info(string.Format("ProcessCommandEx Command = {0}; CommandParameter = {1}", command, commandParameter));
			lock (_sync)
				try
				{
					switch ((PanelCommand) command)
					{
						case PanelCommand.Close:
							if (AppHelper.App != null)
							{
								AppHelper.App.Close();
							}
							break;
						case PanelCommand.Sleep:
							var powerSupport = Instrument as IPowerSupport;
							if (powerSupport != null)
							{
								powerSupport.Sleep(new TimeSpan());
							}
							break;
						case PanelCommand.ReleaseAnalytic:
							ReleaseAnalysicProcess();
							break;
						case PanelCommand.CalculationComplete:
							var sch = _scheduler;
							if (sch != null)
							{
								sch.InformCalculationComplete(this, AnalysisPackage.SampleInfo.CurrentChromatogram);
							}
							break;
						default:
							return false;
					}
					return true;
				}
				catch (Exception exception)
				{
					this.Error(exception, "{e810b945-1ac7-4e5c-ab67-c23aacbece66}");
					return false;
				}
		}

		/// <summary>
		/// Unknown queries are logged and answered with null; errors give an empty string.
		/// GraduationLevel is "0" when there is no scheduler or no sample.
		/// </summary>
		public string GetData(string query)
		{
			lock (_sync)
				try
				{
					switch (query)
					{
						case ("InstrumentInfoXml"):
							return GetInstrumentInfo(Session.StartChannel + 1);

						case ("GraduationLevel"):
							{
								var scheduler = _scheduler;
								if (scheduler == null)
								{
									return 0.ToString();
								}
								var info = AnalysisPackage == null ? null : AnalysisPackage.SampleInfo;
								return (info == null ? 0 : info.CalibrationLevel).ToString();
							}
						case ("PeripheryIcon"):
							{
								var scheduler = _scheduler;
								return scheduler == null ? null : scheduler.GetPluginIcon(this);
							}
						case ("PeripheryName"):
							{
								var scheduler = _scheduler;
								return scheduler == null ? null : scheduler.GetPluginName(this);
							}
						case ("TaskManagerProgress"):
                            return string.Empty;
						default:
							this.Info("GetData Пришёл неожиданный запрос данных \"{0}\"", query);
							return null;
					}
				}
				catch (Exception exception)
				{
					this.Error(exception, "{3e3d1fae-1e0a-4370-831b-20a9f606092b}");
					return string.Empty;
				}
		}

		/// <summary>
		/// Scheduler details (periphery, counts, vial numbers) are filled in only when the
		/// scheduler reports itself active; the result is serialized to a string.
		/// </summary>
		private string GetInstrumentInfo(int startChannel)
		{
			lock (_sync)
				try
				{
					var scheduler = _scheduler;
					var result = new Panel.InstrumentInfo.InstrumentInfo
					{

						PluginId = Instrument.PluginId,
						SerialNumber = Instrument.SerialNumber,
						Model = Instrument.Model,
						FirmwareVersion = Instrument.Version,
						StartChannel = startChannel,
						IsSchedulerActive = scheduler != null && scheduler.GetIsActive(),
						ColumnName = Instrument.GetColumnName(startChannel)
					};
					if (result.IsSchedulerActive && scheduler != null)
					{
						result.PeripheryName = scheduler.GetPluginName(this);
						result.AnalysesCount = scheduler.AnalysesCount;
						result.CurrentAnalysisNumber = scheduler.CurrentAnalysis;
						result.VialNumber = scheduler.GetVialNumber(this, startChannel);
						result.VialSampleNumber = scheduler.GetVialSampleNumber(this, startChannel, result.VialNumber);
					}
					return Welnovel.Panel.Common.Primitives.Helpers.Serializer.SerializeToStrig(result);
				}
				catch (Exception exception)
				{
					this.Error(exception, "{68240eb6-7f65-4a0e-a494-11c28c160eee}");
					return string.Empty;
				}
		}

		public Version GetPanelVersion()
		{
			lock (_sync)
				try
				{
					return System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
				}
				catch
				{
					return new Version();
				}
		}

		/// <summary>
		/// Each scheduler call copies _scheduler into a local first, so a concurrent set to null
		/// between the check and the call does not matter.
		/// </summary>
		public void StartScheduler()
		{
			var scheduler = _scheduler;
			if (scheduler == null)
				return;
			scheduler.Start(false);
		}

		public void StopScheduler(string explanation)
		{
			var scheduler = _scheduler;
			if (scheduler == null)
				return;
			scheduler.Stop();
		}

		public void PauseScheduler()
		{
			var scheduler = _scheduler;
			if (scheduler == null)
				return;
			scheduler.Pause();
		}

		/// <summary>
		/// The device's info object is updated with this channel's mode counter before being copied
		/// into the returned structure.
		/// </summary>
		public ChromatographEmergencyInfo GetEmergencyInfo()
		{
			lock(_sync)
			{
				var emergencyInfoSupport = Instrument as IEmergencyInfoSupport;
				if (emergencyInfoSupport == null)
					return new ChromatographEmergencyInfo();
				var info = emergencyInfoSupport.GetEmergencyInfo();
				info.Reserved1 = _modeCounts[StartChannel];
				return new ChromatographEmergencyInfo
					{
						DeviceError = info.DeviceError,
						Flag2 = info.Flag2,
						Flag1 = info.Flag1,
						Flag3 = info.Flag3,
						Reserved1 = info.Reserved1,
						Reserved2 = info.Reserved2
					};
			}
		}

		public ushort GetSchedulerStatus()
		{
			lock(_sync)
			{
				var scheduler = _scheduler;
				return scheduler == null ? (ushort)0 : scheduler.GetStatus();
			}
		}

		/// <summary>
		/// The passport stays in effect until another call replaces it; passing null makes
		/// GetPassportInfo build passports again.
		/// </summary>
		public bool FillPassportInfo(PassportInfo passportInfo)
		{
			lock(_sync)
			{
				_dutyPassportInfo = passportInfo;
				return true;
			}
		}
		#endregion

		public IndexedObservableCollection<string, ChromatographChannel> Channels
		{
			get { return _channels; }
		}

		public int SampleInfoIndex { get; set; }

		public IAnalysisPackage AnalysisPackage { get; set; }

		#region IDisposable Members

		/// <summary>
		/// Unsubscribes first so no new run starts during shutdown. Clients are then notified and
		/// both servers closed. Errors are logged, and the remaining steps are skipped.
		/// </summary>
		public void Dispose()
		{
			try
			{
				if(Instrument!=null)
				{
					Instrument.Started -= InstrumentStarted;
					Instrument.Stopped -= InstrumentStopped;
					GlobalFlagsManager.Instance.TroubleHappenned -= InstrumentTroubleHappened;
				}

				CallbackAllClients(c=>c.OnShutDown());
				_service.Close();
				_serviceTcp.Dispose();
				ReleaseAnalysicProcess();
			}
			catch (Exception exception)
			{
				this.Error(exception, "{01339204-23a4-4ea8-b60f-517ba85ce9a1}");
			}
		}

		#endregion

		#region analytic process

		/// <summary>
		/// Only releases the Process handle; the analytic program itself keeps running.
		/// </summary>
		public void ReleaseAnalysicProcess()
		{
			if (_analyticProgramProcess != null)
				_analyticProgramProcess.Dispose();
			_analyticProgramProcess = null;
		}

		public void StartAnalyticProcess()
		{
			CreateAnalyticProcess(Session);
		}

		private readonly object _syncAnl = new object();

		/// <summary>
		/// Queued to a worker thread and serialized by _syncAnl. Nothing happens if a live process
		/// exists or a launch is in progress. A leftover handle is killed and disposed, with errors
		/// ignored. The launch returns silently if the configured analytic program or its
		/// executable is missing.
		/// </summary>
		private void CreateAnalyticProcess(Session.Session session)
		{
			PanelThreadHelper.QueueUserWorkItem(() =>
			{
				lock (_syncAnl)
					try
					{
						this.Info(string.Format("Запрошен запуск Аналитика AnalyticProgramProcess = {0} IsAnalyticLaunching = {1}", _analyticProgramProcess, _isAnalyticLaunching));
						if (IsAnalyticActive || _isAnalyticLaunching)
						{
							this.Info("Процесс аналитика активен. Запуск нового не требуется.");
							return;
						}
						if (_analyticProgramProcess != null)
						{
							try
							{
								_analyticProgramProcess.Kill();
								_analyticProgramProcess.Dispose();
							}
							catch{}
						}
						_isAnalyticLaunching = true;

						try
						{
							var project = ProjectPathHelper.ToActualProjectPath(session.AnalyticProjectName);
							var methodFullPath = AnalyticPathHelper.MethodPath(project, session.GetAnalyticMethodName() ?? "");
							var analytic = AnalyticsManager.Analytics.FirstOrDefault(a => a.Name == session.Analytic);
							if (analytic == null || string.IsNullOrEmpty(analytic.Path) || !File.Exists(analytic.Path))
								return;
							// Prefers the method file when it exists, otherwise the resolved
							// project; if no method path was produced, the raw project name is
							// used.
							var chromatographyProjectPath = !string.IsNullOrEmpty(methodFullPath) ? File.Exists(methodFullPath) ? methodFullPath : project : session.AnalyticProjectName;
							if (string.IsNullOrEmpty(chromatographyProjectPath))
							{
								this.Debug("Проект не задан запуск Аналитика невозможен!");
								return;
							}
							// Trailing backslashes are trimmed because a path ending in "\" inside
							// quotes would escape the closing quote on the Windows command line.
							var analyticParameter = string.Format(@"WcfSessionId={0} ChromPath=""{1}"" ProjectPath=""{2}"" Suffix={3}", session.SessionId, (chromatographyProjectPath ?? "").TrimEnd(new[] { '\\' }), (project ?? "").TrimEnd(new[] { '\\' }), Flags.LogSuffix);

							analyticParameter = analyticParameter + " " + session.AnalyticCommandLineParams;
							if (GlobalFlagsManager.Instance.GodMode)
							{
								analyticParameter += " /Exp";
							}
							// This process's own arguments (skipping the executable) are
							// forwarded, each quoted.
							analyticParameter += string.Join(" ", Environment.GetCommandLineArgs().Skip(1).Select(a => string.Format(" \"{0}\"", a)));
							this.Info(string.Format("Запуск АНАЛИТИКа с параметрами {0}", analyticParameter));

							var analyticProgramInfo = new ProcessStartInfo(analytic.Path, analyticParameter) { UseShellExecute = false };
							_analyticProgramProcess = Process.Start(analyticProgramInfo);
							if (_analyticProgramProcess != null)
							{
								// Waits up to 5 s for the new program to become idle.
								_analyticProgramProcess.WaitForInputIdle(5000);
								this.Info("УРА АНАЛИТИК запущен!!!");
							}
						}

						finally
						{
							_isAnalyticLaunching = false;
						}
					}
					catch (Exception exception)
					{
						this.Error(exception, "{a97f964c-282e-4476-9159-054d456dba03}");
					}
			});
		}

		/// <summary>
		/// Reading HasExited can throw, for example on a released handle; any failure counts as not
		/// active.
		/// </summary>
		public bool IsAnalyticActive
		{
			get
			{
				try
				{
					return _analyticProgramProcess != null && !_analyticProgramProcess.HasExited;
				}
				catch
				{
					return false;
				}
			}
		}
		#endregion

		#region sync

		/// <summary>
		/// Holding both locks keeps GetChannels from building a snapshot while clients are told to
		/// recompose.
		/// </summary>
		public void Recompose(double duration)
		{
			lock (_sync)
			lock (_recomposeSync)
			{
				CallbackAllClients(c=>c.OnRecompose());
			}
		}

		private readonly object _sync = new object();
		/// <summary>
		/// Used for forced starts: requires a connected instrument, restarts any existing
		/// processor, and creates it with isAnalysis false. No watchdog is armed here.
		/// </summary>
		public void StartDataCollection()
		{
			if (Instrument==null || !Instrument.IsConnected)
				return;
			if (_channelsProcessor != null)
			{
				StopAllClients();
				DestroyChannelsProcessor();
			}
			CreateChannelsProcessor(false).Start();
			CreateAnalyticProcess(Session);
			StartAllClients();
		}

		/// <summary>
		/// The update timer fires immediately and then every 1000 ms, pushing a channel snapshot
		/// and the MSD scan count. Its callback runs on a pool thread and waits for _sync like any
		/// other caller.
		/// </summary>
		private void StartAllClients()
		{
			this.Info("StartAllClients+");
			try {
				lock (_sync)
				{
				if (_updateTimer != null)
						_updateTimer.Dispose();
					_updateTimer = new Timer(
						state => CallbackAllClients(
							c => c.OnUpdate(
								GetChannels(), GetMsdScanCount())));
					_updateTimer.Change(0, 1000);
					this.Info("Update Timer запущен.");

					CallbackAllClients(c => c.OnStart());
				}
			}
			finally {
			this.Info("StartAllClients-");
		}
		}

		/// <summary>
		/// Sends clients a final snapshot. Callers run this before DestroyChannelsProcessor,
		/// because GetChannels returns an empty array once the processor is gone.
		/// </summary>
		private void StopAllClients()
		{
			this.Info("StopAllClients+");

			lock (_sync)
			{
				if (_updateTimer != null)
					_updateTimer.Dispose();
				_updateTimer = null;
				this.Info("Update Timer уничтожен.");
				CallbackAllClients(c => c.OnStopEx(GetChannels(), GetMsdScanCount()));
			}

			this.Info("StopAllClients-");
		}

		/// <summary>
		/// Lets outside code broadcast to clients under the shared lock.
		/// </summary>
		public void ProcessAllClients(Action<IPanelClient> todo)
		{
			lock (_sync)
				CallbackAllClients(todo);
		}

		/// <summary>
		/// 0-based; it also indexes _modeCounts, which has five entries.
		/// </summary>
		public int StartChannel
		{
			get { return Session.StartChannel; }
			set { Session.StartChannel = value; }
		}

		public bool IsLocked
		{
			get
			{
				return _isLocked;
			}
			set
			{
				_isLocked = value;
				this.Debug(string.Format("IsLocked={0}", value));
			}
		}

		public bool IsPermanent { get; private set; }

		#endregion

		public string Project
		{
			get { return Session.AnalyticProjectName; }
			set { Session.AnalyticProjectName = value; }
		}

		readonly WcfServer<IPanel, AnalysisProcessor> _service;
		readonly SmartTcpWcfServer _serviceTcp;
		bool _isLocked;
		ushort[] _modeCounts = new ushort[5];
		private Timer _updateTimer;

		/// <summary>
		/// Walks the list backwards so RemoveAt does not shift entries not yet visited. Clients
		/// whose channel is not Opened are dropped, and so is a client whose callback throws, when
		/// its index is still within the list.
		/// </summary>
		private void CallbackAllClients(Action<IPanelClient> action)
		{
			lock (_sync)
				for (var i = _clients.Count - 1; i >= 0; i--)
				{
					var client = _clients[i];
					if (((ICommunicationObject) client).State == CommunicationState.Opened)
						try
						{
							action(client);
						}
						catch (Exception exception)
						{
							this.Error(exception, "{bfd1b457-7c18-42cc-9253-132eea1fbde6}");
							if (_clients.Count > i)
								_clients.RemoveAt(i);
						}
					else
						_clients.RemoveAt(i);
				}
		}
	}
}
