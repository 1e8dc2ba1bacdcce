/*
 * Holds one instrument connection: the settings saved with it (members not marked XmlIgnore) and
 * the live objects built around its instrument. Assigning Id looks up the panel plugin, the Plugin
 * setter takes that plugin's instrument, and the Instrument setter disposes the previous helpers,
 * attaches event handlers and builds state, maintenance, audit, analysis processor, ModBus and
 * global error helpers. From then on, instrument events drive the profile: connection changes,
 * loading of all parameters, stage and start or stop changes, and periphery connect or loss, which
 * create or remove task managers whose state is kept as strings in TaskManagersSettings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Project;
using Welnovel.Converter.Logger;
using Welnovel.Globals.GlobalCollection;
using Welnovel.ModBus.Slave.Helpers;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Auditing;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Diagnostics;
using Welnovel.Panel.IPC;
using Welnovel.Panel.ModBus;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Common.Helpers;
using Welnovel.Panel.Periphery.Processor;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.Profile.Helpers;
using Welnovel.Panel.Profile.Properties;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.Session;
using Welnovel.Panel.TaskManager;
using Welnovel.Panel.Scheduler.Helpers;
using System.Collections.ObjectModel;
using Welnovel.Wcf.Annotations;
using Param = Welnovel.Panel.Common.Param;
using NotifyPropertyChanged = Welnovel.Panel.Common.Helpers.NotifyPropertyChanged;

namespace Welnovel.Panel.Profile
{
    public class Profile : NotifyPropertyChanged, IAnalysisSettings, IAnalysisSampleInfoSource, IProfileStorage
    {
        /// <summary>
        /// Set when a headspace-type task manager is created and cleared when one is removed;
        /// XmlIgnore keeps it out of XML serialization.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public bool NeedOldScheduler
        {
            get => _needOldScheduler;
            set => SetProperty(ref _needOldScheduler, value);
        }

        private IPlugin _plugin;
        private string _id = string.Empty;
        private string _name = Resources.Profile__NewConnection;
        private Sessions _sessions;
        private string _profileId;
        private IInstrument2 _instrument;
        private ConnectionParameters _connection = new ConnectionParameters();
        private ChromatographState<Profile> _state;
        private Diagnostics _diagnostics = new Diagnostics();
        /// <summary>
        /// The channel collection goes by reference to ChromatographState, the analysis processor
        /// manager and every task manager; the field is readonly, so only its content ever changes.
        /// </summary>
        private readonly IndexedObservableCollection<string, ChromatographChannel> _channels = new IndexedObservableCollection<string, ChromatographChannel>();
        private readonly UnitVersions _unitVersions = new UnitVersions();
        private bool _isSelected;
        private DiagnosticLog _diagnosticLog;
        private InstrumentSettings _instrumentSettings = new InstrumentSettings();
        private readonly SampleInfos _sampleInfos = new SampleInfos();
        private string _passivePeripheryId = "SamplingValve";
        private string _autoLoadModeFile;
        private bool _autoLoadMode;
        private bool _taskManagerAutoStart;
        private bool _correctFrequency = true;
        private bool _correctFrequencyForIntegrables;
        private bool _needOldScheduler;
        private bool _isFirstLaunch;
        private double _shutdownTimeOut;
        /// <summary>
        /// Holds each task manager's serialized state under its plugin id and the scheduler's under
        /// "Scheduler"; SchedulerManager reads that key when it is first created.
        /// </summary>
        private SerializableDictionary<string, string> _taskManagersSettings = new SerializableDictionary<string, string>();
        private SerializableDictionary<string, string> _commonSettings = new SerializableDictionary<string, string>();
        private ModBusEngine _modBusEngine;
        private Maintenance _maintenance;
        /// <summary>
        /// Used only by ChangeAnalysisTime.
        /// </summary>
        private readonly object _recomposeSync = new object();
        /// <summary>
        /// Keyed by periphery plugin: CreateTaskManager adds an entry and RemoveTaskManager takes
        /// it out, while a busy one whose periphery is lost stays with IsLost set.
        /// </summary>
        private readonly IndexedObservableCollection<IPeripheryPlugin, TaskManager.TaskManager> _taskManagers = new IndexedObservableCollection<IPeripheryPlugin, TaskManager.TaskManager>();
        public const string GlobalErrorPropertyName = "GlobalError";
        private Welnovel.Panel.Diagnostics.GlobalError _globalError;
        private AuditManager _audit;
        private AnalysisProcessorManager _analysisProcessorManager;
        private SchedulerManager _schedulerManager;
        private PassiveDevicesManager _passiveDeviceManager;
        /// <summary>
        /// Eight passports indexed by start channel minus one; Passports exposes this same array,
        /// so callers edit these instances in place.
        /// </summary>
        private readonly Passport.Passport[] _passports = new[] { new Passport.Passport(), new Passport.Passport(), new Passport.Passport(), new Passport.Passport(), new Passport.Passport(), new Passport.Passport(), new Passport.Passport(), new Passport.Passport() };
        /// <summary>
        /// Four slots indexed by start channel minus one; InstrumentStopped clears the slot of the
        /// channel that stopped.
        /// </summary>
        private readonly PassportInfo[] _passportInfos = new PassportInfo[4];
        private bool _isPassportFillingActive = Welnovel.Panel.Profile.Passport.Passport.IsEnglishVersion;
        private SchedulerType _schedulerType = SchedulerType.All;
        private ObservableCollection<ConnectionParameters> _externalConnections = new ObservableCollection<ConnectionParameters>();

        /// <summary>
        /// Every new profile gets a fresh GUID in the "B" format, which is enclosed in braces.
        /// Sessions is assigned through its setter so the session change handler is attached from
        /// the start.
        /// </summary>
        public Profile()
        {
            ProfileId = Guid.NewGuid().ToString("B");
            Sessions = new Sessions();
        }

        /// <summary>
        /// Acts only while an instrument exists and is connected. A change of Analytic or
        /// AnalyticProjectName restarts the session's analytic process; switching
        /// IsAutoStartAnalyticProgram on starts it on a worker thread, and switching it off does
        /// nothing here.
        /// </summary>
        private void SessionProjectChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is Session.Session session))
            {
                return;
            }
            if (_instrument == null)
            {
                return;
            }
            if (!_instrument.IsConnected)
            {
                return;
            }
            switch (e.PropertyName)
            {
                case nameof(session.Analytic):
                    RestartAnalytics(session);
                    break;
                case nameof(Session.Session.IsAutoStartAnalyticProgram):
                    if (session.IsAutoStartAnalyticProgram)
                    {
                        // The processor is looked up inside the work item, so the lookup happens
                        // when the item runs rather than when it is queued.
                        PanelThreadHelper.QueueUserWorkItem(() => ((AnalysisProcessor)AnalysisProcessorManager[session]).StartAnalyticProcess());
                    }
                    break;
                case nameof(session.AnalyticProjectName):
                    RestartAnalytics(session);
                    break;
            }
        }

        /// <summary>
        /// Tears the process down in order: clients get OnShutDown, then the process is released,
        /// and it is started again on a worker thread only if it was active before, so an idle
        /// session stays idle.
        /// </summary>
        private void RestartAnalytics(Session.Session session)
        {
            var analysisProcessor = (AnalysisProcessor)AnalysisProcessorManager[session];

            var wasActive = analysisProcessor.IsAnalyticActive;
            analysisProcessor.ProcessAllClients(client => client.OnShutDown());
            analysisProcessor.ReleaseAnalysicProcess();
            if (wasActive)
            {
                PanelThreadHelper.QueueUserWorkItem(() => ((AnalysisProcessor)AnalysisProcessorManager[session]).StartAnalyticProcess());
            }
        }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public Passport.Passport[] Passports
        {
            get { return _passports; }
        }

        public InstrumentSettings InstrumentSettings
        {
            get { return _instrumentSettings; }
            set
            {
                // Initialize runs on every assignment, whatever SetProperty returns, and is
                // skipped while there is no instrument; the Instrument setter applies these
                // settings again to a new instrument.
                SetProperty(ref _instrumentSettings, value);
                _instrument?.Initialize(value);
            }
        }

        [XmlIgnore]
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        public string Id
        {
            get { return _id; }
            set
            {
                // An id of "SimplePM7" is stored as "PM3".
                if (value == "SimplePM7") value = "PM3";
                SetProperty(ref _id, value);

                // Assigning Plugin can replace the whole instrument setup, so setting Id is what
                // builds or rebuilds the profile's live objects.
                Plugin = Welnovel.Panel.Common.PluginFactory.Panels[value];
                if (this.Plugin == null)
                {
                    return;
                }

                // The port always comes from the plugin defaults, but the address only when none
                // was set, so a saved address is kept.
                var parameters = ConnectionParameters.Deserialize(this.Plugin.DefaultConnectionParameters);
                Connection.Port = parameters.Port;
                if (Connection.Address == 0)
                {
                    Connection.Address = parameters.Address;
                }
            }
        }

        public string ProfileId
        {
            get { return _profileId; }
            set { SetProperty(ref _profileId, value); }
        }

        [XmlIgnore]
        public IPlugin Plugin
        {
            get { return _plugin; }
            set
            {
                // The instrument is replaced only when the plugin reference changes; a null
                // plugin, or an instrument that is not an IInstrument2, leaves Instrument null.
                if (SetProperty(ref _plugin, value))
                {
                    Instrument = (value == null) ? null : value.GetInstrument() as IInstrument2;
                }
            }
        }

        public string PassivePeripheryId
        {
            get
            {
                // A null id falls back to the first passive periphery plugin loaded; the default
                // field value is "SamplingValve".
                if (_passivePeripheryId == null)
                {
                    var passivePeriphery = PeripheryPluginManager.Instance.Plugins.OfType<IPassivePeripheryPlugin>().FirstOrDefault();
                    if (passivePeriphery != null)
                    {
                        _passivePeripheryId = passivePeriphery.Id;
                    }
                }

                return _passivePeripheryId;
            }
            set
            {
                SetProperty(ref _passivePeripheryId, value);
            }
        }

        public bool CorrectFrequency
        {
            get { return _correctFrequency; }
            set { SetProperty(ref _correctFrequency, value); }
        }

        public bool CorrectFrequencyForIntegrables
        {
            get { return _correctFrequencyForIntegrables; }
            set { SetProperty(ref _correctFrequencyForIntegrables, value); }
        }

        public ConnectionParameters Connection
        {
            get { return _connection; }
            set { SetProperty(ref _connection, value); }
        }

        public bool IsPassportFillingActive
        {
            get { return _isPassportFillingActive; }
            set { SetProperty(ref _isPassportFillingActive, value); }
        }

        public string Analytic
        {
            // Reads the first session; with no sessions First throws InvalidOperationException.
            get { return Sessions.Items.First().Analytic; }
        }

        public string ConnectionName
        {
            get { return Name; }
        }

        public string FileName
        {
            // Recomputed from the profile on every read; nothing is cached.
            get { return ProfileFileNameHelper.GetProfileFileName(this); }
        }

        public string AutoLoadModeFile
        {
            get { return _autoLoadModeFile; }
            set { SetProperty(ref _autoLoadModeFile, value); }
        }

        /// <summary>
        /// Auto-load mode and task manager autostart are mutually exclusive: enabling one clears
        /// the other before its own value is stored.
        /// </summary>
        public bool AutoLoadMode
        {
            get { return _autoLoadMode; }
            set
            {
                if (value)
                {
                    // Clearing the other flag calls its setter with false, which leaves this one
                    // alone, so the two setters never call each other in a loop.
                    TaskManagerAutoStart = false;
                }
                SetProperty(ref _autoLoadMode, value);
            }
        }

        public bool TaskManagerAutoStart
        {
            get { return _taskManagerAutoStart; }
            set
            {
                if (value)
                {
                    AutoLoadMode = false;
                }
                SetProperty(ref _taskManagerAutoStart, value);
            }
        }

        public Diagnostics Diagnostics
        {
            get { return _diagnostics; }
            set { SetProperty(ref _diagnostics, value); }
        }

        public Sessions Sessions
        {
            get { return _sessions; }
            set
            {
                // The handler moves from the old collection to the new one; a null value is
                // replaced by an empty Sessions so the handler is always attached.
                if (_sessions != null) _sessions.SessionChanged -= SessionProjectChanged;
                if (value == null) value = new Sessions();
                SetProperty(ref _sessions, value);
                if (_sessions != null) _sessions.SessionChanged += SessionProjectChanged;
            }
        }

        [XmlIgnore]
        public IndexedObservableCollection<string, ChromatographChannel> Channels
        {
            get { return _channels; }
        }

        public UnitVersions UnitVersions
        {
            get { return _unitVersions; }
        }

        public void ActivateChannels(IEnumerable<string> channels, Session.Session session)
        {
            try
            {
                // A null list leaves the session's channels as they are; null or empty names are
                // dropped before conversion, and any exception is logged, not thrown.
                if (channels == null)
                {
                    return;
                }
                // A session with a negative index is replaced by the listed session with the same
                // id, when there is one.
                if (session.Index < 0)
                {
                    session = Sessions.Items.FirstOrDefault(s => s.SessionId == session.SessionId) ?? session;
                }
                session.ChannelsSettings = ChromatographChannel.ChannelsToChannelsSettings(channels.Where(ch => !string.IsNullOrEmpty(ch)));
            }
            catch (Exception e)
            {
                EventsLogger.Error(this, e);
            }
        }

        [XmlIgnore]
        public IInstrument2 Instrument
        {
            get { return _instrument; }
            private set
            {
                // Handlers are detached and the old instrument disconnected before the swap so
                // events from the old device never reach this profile.
                if (_instrument != null)
                {
                    _instrument.ConnectedStateChanged -= InstrumentConnectedChanged;
                    _instrument.Started -= InstrumentStarted;
                    _instrument.Stopped -= InstrumentStopped;
                    _instrument.StageTimeChanged -= InstrumentStageTimeChanged;
                    _instrument.AllParametersLoaded -= AllParametersLoaded;
                    _instrument.StageChanged -= InstrumentStageChanged;
                    if (_instrument is ICollectingDataSupport collecting)
                    {
                        collecting.CollectingDataStarted -= CollectingDataStarted;
                    }
                    if (_instrument is IPeripherySupport i)
                    {
                        i.PeripheryLost -= PeripheryLost;
                        i.PeripheryConnected -= PeripheryConnected;
                    }
                    _instrument.Disconnect();
                    ModBusEngine?.Dispose();
                    Maintenance?.Dispose();
                    GlobalError?.Dispose();
                    Audit?.Dispose();
                    AnalysisProcessorManager.Dispose();
                }
                // When the instrument actually changes, every per-instrument helper is dropped so
                // none keeps references to the old device; the new ones are built below only if
                // the new value is not null.
                if (SetProperty(ref _instrument, value))
                {
                    State = null;
                    ModBusEngine = null;
                    Maintenance = null;
                    Audit = null;
                    AnalysisProcessorManager?.Dispose();
                    AnalysisProcessorManager = null;
                }
                if (_instrument != null)
                {
                    // Settings are applied before handlers are attached and before the helpers are
                    // built, so the helpers see an initialized instrument.
                    _instrument.Initialize(_instrumentSettings);
                    _instrument.Started += InstrumentStarted;
                    _instrument.Stopped += InstrumentStopped;
                    _instrument.StageTimeChanged += InstrumentStageTimeChanged;
                    _instrument.AllParametersLoaded += AllParametersLoaded;
                    _instrument.ConnectedStateChanged += InstrumentConnectedChanged;
                    _instrument.StageChanged += InstrumentStageChanged;
                    if (_instrument is ICollectingDataSupport support)
                    {
                        support.CollectingDataStarted += CollectingDataStarted;
                    }
                    if (_instrument is IPeripherySupport support2)
                    {
                        // A fresh periphery processor is assigned before the periphery events are
                        // attached, so connect events always find one in place.
                        support2.PeripheryProcessor = PeripheryPluginProcessorFactory.Create<Param>();
                        support2.PeripheryLost += PeripheryLost;
                        support2.PeripheryConnected += PeripheryConnected;
                    }
                    State = new ChromatographState<Profile>(_instrument, Channels, this);
                    Maintenance = new Maintenance(_instrument, this);
                    Audit = new AuditManager(_instrument);
                    // Sessions are passed as a getter, so the manager reads the current
                    // Sessions.Items even after the Sessions collection is replaced.
                    AnalysisProcessorManager = new AnalysisProcessorManager(Name, _instrument, _channels, () => Sessions.Items, this, this);
                    ModBusEngine = new ModBusEngine(_instrument, this);
                    // The scheduler is passed as a getter because SchedulerManager is created
                    // lazily and may not exist yet.
                    GlobalError = new Welnovel.Panel.Diagnostics.GlobalError(_instrumentSettings, Instrument, () => SchedulerManager);
                }
            }
        }

        /// <summary>
        /// Logs every stage change. Once all parameters are loaded and a start channel reaches
        /// Ready, a worker thread logs each parameter flagged Wrong with its measured and
        /// controlled values.
        /// </summary>
        private void InstrumentStageChanged(IInstrument sender, StageChangedEventArgs e)
        {
            EventsLogger.Info(sender, "Start - {0}: Stage {1} --> {2}", e.StartChannel, e.OldStage, e.NewStage);
            try
            {
                if (!_instrument.IsAllParamsLoaded)
                {
                    return;
                }
                if (e.NewStage == InstrumentStage.Ready)
                {
                    PanelThreadHelper.QueueUserWorkItem(() =>
                    {
                        var sb = new StringBuilder();
                        for (var i = 0; i < _instrument.Params.Count; i++)
                        {
                            if (i < _instrument.Params.Count)
                            {
                                var param = _instrument.Params[i];
                                if (param.Wrong)
                                {
                                    sb.AppendLine(String.Format("WRONG! {0} - {1} - {2} == {3} != {4}", param.Info.Device.Name, param.Id.DeviceNumber, param.Info.Name, param.Measured, param.Controlled));
                                }
                            }
                        }
                        EventsLogger.Info(this, sb.ToString());
                    });
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex);
            }
        }

        /// <summary>
        /// Each matching processor is started with Start(true); processors that do not implement
        /// IPanel are skipped by OfType.
        /// </summary>
        private void CollectingDataStarted(ICollectingDataSupport instrument, int startChannel)
        {
            // The event reports a 1-based start channel while sessions store a 0-based one, hence
            // the subtraction; for example, device start channel 2 matches sessions with
            // StartChannel 1.
            Sessions.Items.Where(s => s.StartChannel == startChannel - 1).Select(s => _analysisProcessorManager[s]).OfType<IPanel>().ToArray().ProcessAll(p =>
            {
                // Detaching before attaching keeps exactly one StopCollecting handler per
                // processor even when collection starts repeatedly on the same channel.
                p.Start(true);
                ((AnalysisProcessor)p).ChannelsProcessor.DataCollectionFinished -= StopCollecting;
                ((AnalysisProcessor)p).ChannelsProcessor.DataCollectionFinished += StopCollecting;
            });
        }

        /// <summary>
        /// The reverse mapping: the channels processor keeps a 0-based start channel and the
        /// instrument expects a 1-based one, so processor channel 0 stops device channel 1.
        /// </summary>
        private void StopCollecting(ChannelsProcessor channelsProcessor)
        {
            (_instrument as ICollectingDataSupport)?.StopCollecting(channelsProcessor.StartChannel + 1);
        }

        private void InstrumentStageTimeChanged(int channel, TimeSpan time)
        {
            // The handler returns at once; all checks and the progress update run later on a
            // worker thread, reading _instrument as it is at that moment.
            PanelThreadHelper.QueueUserWorkItem(() =>
            {
                // Only start channel 0 drives the progress bar, and only while it is baking.
                if (channel != 0)
                {
                    return;
                }
                if (_instrument == null)
                {
                    return;
                }
                if (_instrument.Stage[0] != InstrumentStage.Baking)
                {
                    return;
                }
                // An unlocked processor on start channel 0 is preferred; otherwise the first busy
                // task manager's processors are searched.
                var analysisProcessor = AnalysisProcessorManager.Processors.OfType<AnalysisProcessor>().FirstOrDefault(p => !p.IsLocked && p.StartChannel == 0);
                if (analysisProcessor == null)
                {
                    var taskManager = TaskManagers.FirstOrDefault(tm => tm.IsBusy);
                    if (taskManager == null)
                    {
                        return;
                    }
                    analysisProcessor = taskManager.AnalysisProcessorManager.Processors.OfType<AnalysisProcessor>().FirstOrDefault(p => !p.IsLocked && p.StartChannel == 0);
                }
                if (analysisProcessor == null)
                {
                    return;
                }
                // Without a channels processor there is no stopwatch to measure elapsed time, so
                // the progress is not updated.
                var client = analysisProcessor.ChannelsProcessor;
                if (client == null)
                {
                    return;
                }
                var analysisTime = _instrument.GetAnalysisTime(1);
                // Progress is elapsed minutes over the analysis time of start channel 1, times
                // 100; for example, 6 minutes into a 20-minute analysis gives 30. A zero analysis
                // time would give infinity or NaN.
                ProgressHelper.Percents = client.StopWatch.Elapsed.TotalMinutes / analysisTime * 100;
            });
        }

        /// <summary>
        /// Static, so disabling task managers applies to every profile at once.
        /// </summary>
        public static bool IsTaskManagerDisabled { get; set; }

        public static bool IsExpertMode { get; set; }

        private void PeripheryConnected(IPeripherySupport peripherySupport, IPeripheryPlugin peripheryPlugin, string pluginId)
        {
            // With task managers disabled, even a task manager marked lost keeps IsLost set,
            // because the lookup below is skipped.
            if (IsTaskManagerDisabled)
            {
                return;
            }
            // A task manager that already exists for this plugin only has its lost flag cleared
            // instead of being recreated.
            var taskManager = TaskManagers[peripheryPlugin];
            if (taskManager != null)
            {
                taskManager.IsLost = false;
                return;
            }
            // Creation runs on the panel thread; afterwards the task manager is read back from the
            // collection it was stored into.
            PanelThreadHelper.Invoke(() => CreateTaskManager(peripherySupport, peripheryPlugin));
            taskManager = _taskManagers[peripheryPlugin];
            // The plugin is initialized only after its task manager exists. Its master object
            // receives that task manager twice, plus the instrument cast to
            // IPeripheryPluginMasterInstrument, which is null when the instrument does not
            // implement that interface.
            peripheryPlugin.Init(new PeripheryPluginMaster(taskManager, _instrument as IPeripheryPluginMasterInstrument, taskManager), pluginId);
            if (taskManager.Events.Any())
            {
                taskManager.Events[0].IsSelected = true;
            }
        }

        private void CreateTaskManager([NotNull] IPeripherySupport peripherySupport, IPeripheryPlugin peripheryPlugin)
        {
            // Headspace-type peripheries need the old scheduler; the flag is reset when such a
            // task manager is removed.
            if (IsAsHeadspace(peripheryPlugin))
            {
                NeedOldScheduler = true;
            }
            // The task manager journal is initialized under this profile's name before the task
            // manager is built, and its errors go to the events log under "TaskManagerAudit".
            TaskManagerAudit.InitProfile(Name, exception => EventsLogger.Error("TaskManagerAudit", exception));
            // The task manager is rebuilt from the string that RemoveTaskManager or
            // StoreTaskManagers saved for this plugin id, so a reconnect resumes the saved state.
            var taskManager = TaskManager.TaskManager.Deserialize(TaskManagersSettings[peripheryPlugin.Id]);
            taskManager.Initialize(Instrument, InstrumentSettings, Channels, this, AnalysisProcessorManager);
            // Initialize gets the profile's instrument; the periphery support object is then set
            // as the task manager's own instrument, cast to IInstrument2.
            taskManager.Instrument = peripherySupport as IInstrument2;
            taskManager.Plugin = peripheryPlugin;
            taskManager.MethodPathGetter = MethodPathGetter;
            // The entry is stored before events are attached; PeripheryConnected reads it back
            // from this collection after Invoke returns.
            TaskManagers[peripheryPlugin] = taskManager;
            taskManager.SequenceStarted += TaskManagerSequenceStarted;
            taskManager.SequenceFinished += TaskManagerSequenceFinished;
            taskManager.CycleFinished += CycleFinished;
        }

        /// <summary>
        /// Raises OldSchedulerNeeded with the given profile; nothing happens when no handler is
        /// attached.
        /// </summary>
        protected virtual void RaiseOldSchedulerNeeded(Profile obj)
        {
            OldSchedulerNeeded?.Invoke(obj);
        }

        public event Action<Profile> OldSchedulerNeeded;

        private static bool IsAsHeadspace(IPeripheryPlugin peripheryPlugin)
        {
            // Ids are compared exactly and case-sensitively, so an id that differs only in letter
            // case does not count as headspace.
            return peripheryPlugin.Id == "SPME" || peripheryPlugin.Id == "Scully" || peripheryPlugin.Id == "Krycek";
        }

        private string MethodPathGetter(string project, string methodName)
        {
            // A rooted method path is used as is; otherwise the given project is tried first, then
            // every session project, returning null if none holds the file.
            if (Path.IsPathRooted(methodName ?? ""))
            {
                return methodName;
            }
            var projects = Sessions.Items.Select(s => s.AnalyticProjectName).ToArray();
            var methodPath = AnalyticPathHelper.MethodPath(project, methodName);
            if (!File.Exists(methodPath))
            {
                // Session projects are tried in session order and the first one whose method file
                // exists wins.
                return projects.Select(p => AnalyticPathHelper.MethodPath(p, methodName)).FirstOrDefault(File.Exists);
            }
            return methodPath;
        }

        private void PeripheryLost(IPeripherySupport peripherySupport, IPeripheryPlugin peripheryPlugin, bool change)
        {
            if (peripheryPlugin == null)
            {
                return;
            }
            var tm = TaskManagers[peripheryPlugin];
            if (tm == null)
            {
                return;
            }
            // A busy task manager for an active periphery is only marked lost, not removed, unless
            // the periphery is being changed, so a running sequence keeps its state.
            if (tm.IsBusy && !change && !(peripheryPlugin is IPassivePeripheryPlugin))
            {
                tm.IsLost = true;
                return;
            }
            // Removal is handed to the panel thread.
            PanelThreadHelper.Invoke(() => RemoveTaskManager(peripherySupport, peripheryPlugin, change));
        }

        private void RemoveTaskManager(IPeripherySupport peripherySupport, IPeripheryPlugin peripheryPlugin, bool change)
        {
            // The flag is cleared before the lookup, so a headspace plugin clears it even when no
            // task manager is found for it.
            if (IsAsHeadspace(peripheryPlugin))
            {
                NeedOldScheduler = false;
            }
            var taskManager = TaskManagers[peripheryPlugin];
            if (taskManager == null)
            {
                return;
            }
            if (taskManager.IsBusy)
            {
                // A busy task manager is stopped before its handlers are detached and its state is
                // serialized.
                taskManager.Stop();
            }
            taskManager.SequenceStarted -= TaskManagerSequenceStarted;
            taskManager.SequenceFinished -= TaskManagerSequenceFinished;
            taskManager.CycleFinished -= CycleFinished;
            // The task manager's state is saved into TaskManagersSettings before disposal so a
            // later reconnect of the same plugin restores it.
            TaskManagersSettings[peripheryPlugin.Id] = taskManager.Serialize();
            TaskManagers.Remove(taskManager);
            taskManager.Dispose();
            if (change)
            {
                return;
            }
            // When the last active periphery disappears and this is not a change, the passive
            // periphery is activated again.
            if (TaskManagers.Count == 0 && !(peripheryPlugin is IPassivePeripheryPlugin))
            {
                peripherySupport.ActivatePassivePeriphery(PassivePeripheryId);
            }
        }

        private void CycleFinished(object sender, EventArgs e)
        {
        }

        private void TaskManagerSequenceFinished(object sender, EventArgs e)
        {
            // Applies to every processor of the profile's manager, whichever task manager raised
            // the event.
            AnalysisProcessorManager.Processors.ProcessAll(p =>
            {
                p.Scheduler = null;
                // After a sequence, processors lose their scheduler and every processor that is
                // not permanent stays locked.
                p.IsLocked = !p.IsPermanent;
            });
        }

        private void TaskManagerSequenceStarted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Raised once per connection, when the instrument has reported its serial: its journal is
        /// named after it, so a first connect does not write to a journal with no name.
        /// </summary>
        private void AllParametersLoaded(IInstrument instrument)
        {
            InstrumentAudit.InitInstrument(instrument.SerialNumber, exception => EventsLogger.Error("InstrumentAudit", exception));
            // The connection start is written to the instrument journal before the rest of the
            // work is queued.
            InstrumentAudit.Start(Resources.InstrumentConnectedLog, Connection);
            PanelThreadHelper.QueueUserWorkItem(() =>
            {
                // Locking the profile keeps a second parameters-loaded notification from merging
                // channels or loading methods at the same time.
                lock (this)
                {
                    try
                    {
                        EventsLogger.Info(this, $"Все параметры загружены. Прибор: {Instrument.Model}; серийный номер: {Instrument.SerialNumber}; Прошивка: {Instrument.Version}");
                        UpdateVersions();
                        // Channels are merged after the versions are updated, and GetDuration is
                        // then called on each session's processor.
                        State.MergeChannels(instrument.Params, Channels);
                        Sessions.Items.ProcessAll(s => ((AnalysisProcessor)AnalysisProcessorManager[s]).GetDuration());
                        // On first launch session 0 gets all integrable channels; the flag is
                        // cleared only when that succeeds, so a failure retries on the next load.
                        if (IsFirstLaunch)
                        {
                            try
                            {
                                var integrableChannelIds = State.Channels.Where(ch => ch.Integrable).Select(ch => ch.Id).ToArray();
                                Sessions.Items[0].ChannelsSettings = ChromatographChannel.ChannelsToChannelsSettings(integrableChannelIds);
                                IsFirstLaunch = false;
                            }
                            catch (Exception ex)
                            {
                                EventsLogger.Error(this, ex);
                            }
                        }

                        // Task manager autostart and auto-load mode exclude each other; autostart
                        // is skipped when the panel was restarted.
                        if (TaskManagerAutoStart && !CommandLine.Restart)
                        {
                            ProcessAutoStartTaskManager();
                            // This return also skips the auto-loading below.
                            return;
                        }
                        if (!AutoLoadMode)
                        {
                            return;
                        }
                        // The mode file is resolved inside the first session's analytic project
                        // and loaded into this profile.
                        var path = Project.GetMethodFullName(Sessions.Items[0].AnalyticProjectName, AutoLoadModeFile);
                        MethodLoader.LoadMethod(this, path);

                        return;
                    }
                    catch (Exception ex)
                    {
                        EventsLogger.Error(this, ex);
                    }
                }
            });
        }

        public bool IsFirstLaunch
        {
            get { return _isFirstLaunch; }
            set { SetProperty(ref _isFirstLaunch, value, IsFirstLaunchPropertyName); }
        }

        private void UpdateVersions()
        {
            try
            {
                // The serial number is copied into the connection parameters, and the version list
                // is cleared before it is refilled, so old and new versions never mix. Each
                // version goes to both logs, and any failure is only logged.
                Connection.Serial = Instrument.SerialNumber;
                UnitVersions.Clear();
                UnitVersions.AddRange(Instrument.GetVersions().ToArray());
                foreach (var version in UnitVersions)
                {
                    EventsLogger.Info(this, version.ToString());
                    PanelLog.InfoMessage(version.ToString());
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex);
            }
        }

        public SchedulerType SchedulerType
        {
            get { return _schedulerType; }
            set { SetProperty(ref _schedulerType, value, SchedulerTypePropertyName); }
        }

        private void ProcessAutoStartTaskManager()
        {
            // Three hops: a worker thread, then the panel thread for the confirmation dialog,
            // then, once the user confirms, a worker thread again for the start itself.
            // SchedulerType is therefore read at confirmation time, not when autostart is queued.
            PanelThreadHelper.QueueUserWorkItem(() =>
            {
                PanelThreadHelper.Invoke(() =>
                {
                    MessageHelper.Confirm(Resources.Profile_ProcessAutoStartTaskManager, Ph.P(),
                        () =>
                        {
                            PanelThreadHelper.QueueUserWorkItem(() =>
                            {
                                // The common scheduler runs for SchedulerType.All, or for Auto
                                // when no headspace task manager is present; otherwise each idle
                                // task manager starts on its own and waits for the running
                                // analysis.
                                if (SchedulerType == SchedulerType.All || SchedulerType == SchedulerType.Auto && TaskManagers.All(tm => !IsAsHeadspace(tm.Plugin)))
                                {
                                    // Because && binds tighter than ||, this branch is taken for
                                    // All, or for Auto with no SPME, Scully or Krycek task
                                    // manager; Auto with an SPME task manager goes to the else
                                    // branch. The engine starts only when the scheduler is not
                                    // busy.
                                    if (!SchedulerManager.Scheduler.IsBusy)
                                    {
                                        SchedulerManager.Scheduler.Engine.Start(true);
                                    }
                                }
                                else
                                {
                                    // ToArray takes a snapshot of the idle task managers, so
                                    // starting one does not change the sequence being enumerated.
                                    foreach (var taskManager in TaskManagers.Where(tm => !tm.IsBusy).ToArray())
                                    {
                                        taskManager.WaitForAnalysisFinished = true;
                                        taskManager.Start(false);
                                    }
                                }
                            });
                        });
                });
            });
        }

        public SampleInfos SampleInfos
        {
            get { return _sampleInfos; }
        }

        private void InstrumentConnectedChanged(object sender, EventArgs e)
        {
            // Setting State to null and back raises change notifications twice so bindings re-read
            // the connection state with the same object.
            var state = State;
            State = null;
            State = state;
            if (Instrument.IsConnected)
            {
                // GlobalFlagsManager is a single shared instance, so with several profiles the
                // flag holds whatever the most recent connect or disconnect event set.
                GlobalFlagsManager.Instance.IsConnected = true;
                if (Instrument is IPeripherySupport peripherySupport)
                {
                    peripherySupport.ActivatePassivePeriphery(PassivePeripheryId);
                }
                PanelLog.InfoMessage(Resources.Profile_InstrumentConnected, Name, Connection);
                if (Diagnostics.SaveDiagnosticThread && Instrument is IDiagnosticLogSupport)
                {
                    OpenDiagnosticLog(Instrument);
                }
                if (_schedulerManager?.Scheduler.NeedRestart == true)
                {
                    // The flag set on disconnect is cleared before Start, so one connection loss
                    // leads to one restart.
                    _schedulerManager.Scheduler.NeedRestart = false;
                    _schedulerManager.Start();
                }
            }
            else
            {
                GlobalFlagsManager.Instance.IsConnected = false;
                // The journal is stopped, then re-initialized with no serial number and a callback
                // that drops errors; AllParametersLoaded sets the serial again on the next
                // connect.
                InstrumentAudit.Stop(Resources.InstrumentDisconnectedLog, Connection);
                InstrumentAudit.InitInstrument(null, exception => { });
                // A running scheduler is stopped on connection loss only if its settings ask for a
                // restart; NeedRestart then makes the next connect start it again.
                if (_schedulerManager != null && _schedulerManager.Scheduler.Settings.RestartSchedulerOnConnectionLost && _schedulerManager.IsBusy)
                {
                    _schedulerManager.Scheduler.NeedRestart = true;
                    _schedulerManager.Stop();
                }
                // Task manager and ModBus settings are captured on disconnect so they survive into
                // the saved profile.
                StoreTaskManagers();
                // ModBusEngine is dereferenced without a null check, so this branch assumes an
                // instrument was set and built the engine.
                this.InstrumentSettings["ModBus"] = SlaveClientSerializer.Serialize(ModBusEngine.ModBus);
                // Histories and parameter links are cleared so no values from the lost connection
                // remain; the next full parameter load merges channels again.
                foreach (var channel in Channels)
                {
                    channel.History.Clear();
                    channel.ControlledHistory.Clear();
                    channel.Param = null;
                }
                // The diagnostic log is closed on every disconnect; the next connect opens a new
                // one when diagnostics are enabled.
                CloseDiagnosticLog();
                PanelLog.InfoMessage(Resources.Profile_InstrumentDisonnected, Name, Connection);
            }
        }

        public SerializableDictionary<string, string> TaskManagersSettings
        {
            get { return _taskManagersSettings; }
            set { SetProperty(ref _taskManagersSettings, value); }
        }

        public SerializableDictionary<string, string> CommonSettings
        {
            get { return _commonSettings; }
            set { SetProperty(ref _commonSettings, value); }
        }

        public double ShutdownTimeOut
        {
            get { return _shutdownTimeOut; }
            set { SetProperty(ref _shutdownTimeOut, value, ShutdownTimeOutPropertyName); }
        }

        [XmlIgnore]
        public IndexedObservableCollection<IPeripheryPlugin, TaskManager.TaskManager> TaskManagers
        {
            get { return _taskManagers; }
        }

        public void StoreTaskManagers()
        {
            // PeripheralStorage raises its saving notification before anything is captured.
            PeripheralStorage.RaiseSaving();
            foreach (var taskManager in TaskManagers)
            {
                // Each connected task manager overwrites its saved entry, and entries for plugins
                // not connected now are left as they were.
                TaskManagersSettings[taskManager.Plugin.Id] = taskManager.Serialize();
            }
            // The field is checked instead of the property, so saving never creates a scheduler
            // that has not been used.
            if (_schedulerManager != null)
            {
                TaskManagersSettings["Scheduler"] = SchedulerSerializer.Serialize(SchedulerManager.Scheduler);
            }
        }

        private void CloseDiagnosticLog()
        {
            if (_diagnosticLog == null)
            {
                return;
            }
            // Aged is detached before closing, so the closed log no longer calls back into this
            // profile.
            _diagnosticLog.Aged -= DiagnosticLogAged;
            _diagnosticLog.Close();
        }

        private void OpenDiagnosticLog(IInstrument instrument)
        {
            // Diagnostics.StoreDays is read only when a log is opened, so a changed value applies
            // from the next rotation or connect.
            _diagnosticLog = new DiagnosticLog((IDiagnosticLogSupport)instrument, Name, "", Diagnostics.StoreDays, "");
            _diagnosticLog.Aged += DiagnosticLogAged;
        }

        /// <summary>
        /// The diagnostic log is rotated when it ages, and reopened only while the instrument is
        /// still connected.
        /// </summary>
        private void DiagnosticLogAged(DiagnosticLog obj)
        {
            CloseDiagnosticLog();
            if (Instrument != null && Instrument.IsConnected)
            {
                OpenDiagnosticLog(Instrument);
            }
        }

        public ObservableCollection<ConnectionParameters> ExternalConnections
        {
            get { return _externalConnections; }
            set { SetProperty(ref _externalConnections, value); }
        }

        [XmlIgnore]
        public ChromatographState<Profile> State
        {
            get { return _state; }
            // Only the Instrument setter and the connection handler replace State.
            private set { SetProperty(ref _state, value); }
        }

        [XmlIgnore]
        public ModBusEngine ModBusEngine
        {
            get { return _modBusEngine; }
            set
            {
                // Any engine already held is disposed before the new value is stored, so assigning
                // this property hands the engine's lifetime to the profile.
                if (_modBusEngine != null)
                {
                    _modBusEngine.Dispose();
                }
                SetProperty(ref _modBusEngine, value);
            }
        }

        [XmlIgnore]
        public Maintenance Maintenance
        {
            get { return _maintenance; }
            set { SetProperty(ref _maintenance, value); }
        }

        [XmlIgnore]
        public Welnovel.Panel.Diagnostics.GlobalError GlobalError
        {
            get { return _globalError; }
            set { SetProperty(ref _globalError, value, GlobalErrorPropertyName); }
        }

        [XmlIgnore]
        public AuditManager Audit
        {
            get { return _audit; }
            set { SetProperty(ref _audit, value); }
        }

        [XmlIgnore]
        public AnalysisProcessorManager AnalysisProcessorManager
        {
            get { return _analysisProcessorManager; }
            // Only the Instrument setter creates or drops the manager, together with the
            // instrument.
            private set { SetProperty(ref _analysisProcessorManager, value); }
        }

        [XmlIgnore]
        public object AutoConnect
        {
            // True when the user's Startup folder holds a shortcut named after the profile, such
            // as "GC-1.lnk" for a profile named GC-1, with invalid characters removed; the bool is
            // returned boxed as object.
            get
            {
                var startupPath = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
                var fileName = Name + ".lnk";
                var path = Path.Combine(startupPath, CorrectFileName(fileName));
                return File.Exists(path);
            }
        }

        public static string CorrectFileName(string fileName)
        {
            var invalidPathChars = new char[] { '\"' };
            // Removes invalid file name and path characters plus double quotes; for example, a"b:c
            // becomes abc.
            return Path.GetInvalidFileNameChars().Concat(Path.GetInvalidPathChars()).Concat(invalidPathChars).Aggregate(fileName, (current, c) => current.Replace(c.ToString(), string.Empty));
        }

        public SchedulerManager SchedulerManager
        {
            get
            {
                // Created on first access from the saved "Scheduler" settings; later changes to
                // the instrument do not rebuild it.
                return _schedulerManager ?? (_schedulerManager = new SchedulerManager(_instrument as IPeripheralSupport, _analysisProcessorManager, _externalConnections, _taskManagersSettings["Scheduler"], FileName, Name, PeripheralStorage, this));
            }
        }

        internal PassiveDevicesManager PassiveDevicesManager
        {
            // Created on first access and never reset here.
            get { return _passiveDeviceManager ?? (_passiveDeviceManager = new PassiveDevicesManager(this)); }
        }

        public void StartAnalysis(int channel)
        {
            // Start and stop do nothing without an instrument and pass the channel through
            // unchanged.
            if (Instrument == null)
            {
                return;
            }
            Instrument.Start(channel);
        }

        public void StopAnalysis(int channel)
        {
            if (Instrument == null)
            {
                return;
            }
            Instrument.Stop(channel);
        }

        private void InstrumentStopped(object sender, InstrumentMultiStartEventArgs e)
        {
            ProgressHelper.Percents = 0;
            // StartChannel is 1-based here, so start channel 1 clears slot 0; a start channel of 0
            // or above 4 throws IndexOutOfRangeException because _passportInfos has four slots.
            _passportInfos[e.StartChannel - 1] = null;
            InstrumentAudit.Stop(Resources.StopAnalysisLog, e.StartChannel);
            // IsAnalysis is recomputed from all stages through BeginInvoke, so it stays true while
            // any other start channel is still baking.
            PanelThreadHelper.BeginInvoke(()=> GlobalFlagsManager.Instance.IsAnalysis = _instrument.Stage.Any(s => s == InstrumentStage.Baking));
        }

        private void InstrumentStarted(object sender, InstrumentMultiStartEventArgs e)
        {
            // The journal records the start with the start channel the event reports.
            InstrumentAudit.Start(Resources.StartAnalysisLog, e.StartChannel);
            PanelThreadHelper.BeginInvoke(()=> GlobalFlagsManager.Instance.IsAnalysis = _instrument.Stage.Any(s => s == InstrumentStage.Baking));
        }

        public void ChangeAnalysisTime(double analysisTime, int startChannel)
        {
            lock (_recomposeSync)
            {
                // Stage is indexed from 0 while startChannel is 1-based; the time is only changed
                // while that channel is baking, under _recomposeSync so concurrent calls do not
                // interleave the check and the set.
                if (Instrument.Stage[startChannel - 1] != InstrumentStage.Baking)
                {
                    return;
                }
                // For startChannel 2 the check above reads Stage[1], while SetAnalysisTime
                // receives 2.
                Instrument.SetAnalysisTime(startChannel, analysisTime);
            }
        }

        public void StartSession(Session.Session session)
        {
            // Starting needs a connected instrument; the analytic process is started first, and
            // then every client gets the "Show" command.
            if (_instrument == null || !_instrument.IsConnected)
            {
                return;
            }
            var analysisProcessor = (AnalysisProcessor)AnalysisProcessorManager[session];
            analysisProcessor.StartAnalyticProcess();
            analysisProcessor.ProcessAllClients(client => client.ProcessCommand("Show"));
        }

        public void StartDataCollection(Session.Session session)
        {
            ((AnalysisProcessor)AnalysisProcessorManager[session]).StartDataCollection();
        }

        /// <summary>
        /// Names passed to SetProperty for change notification; as static fields they are shared by
        /// all profiles.
        /// </summary>
        public static string IsFirstLaunchPropertyName = "IsFirstLaunch";

        public static string SchedulerTypePropertyName = "SchedulerType";

        public static string ShutdownTimeOutPropertyName = "ShutdownTimeOut";

        [XmlIgnore]
        internal byte[] Hash { get; set; } = new byte[16];

        public event Action<Profile, Session.Session, PassportInfo> IpcPaasportInfoChanged;

        protected virtual void RaiseIpcPaasportInfoChanged(Profile profile, Session.Session session, PassportInfo passportInfo)
        {
            IpcPaasportInfoChanged?.Invoke(profile, session, passportInfo);
        }

        public IAnalysisSampleInfo GetSampleInfo(int startChannel)
        {
            // Start channels are 1-based and there are eight passports, so valid input is 1 to 8;
            // other values throw rather than return null.
            var passport = _passports[startChannel - 1];
            if (passport == null)
            {
                return null;
            }
            // Passport fields are copied into a new sample info, and Purpose is cast directly to
            // AnalysisChromatogramPurpose.
            return new Welnovel.Panel.Scheduler.Tasks.Analysis.AnalysisSampleInfo
            {
                Analyst = passport.Analyst,
                SampleName = passport.SampleName,
                SamplingPlace = passport.SamplingPlace,
                SamplingDate = passport.SamplingDate,
                Volume = passport.SampleVolume,
                Dilution = passport.SampleDilution,
                Purpose = (AnalysisChromatogramPurpose)passport.Purpose
            };
        }

        [XmlIgnore]
        public string this[string key]
        {
            // Profile-level key and value access reads and writes CommonSettings directly.
            get => this.CommonSettings[key];
            set => this.CommonSettings[key] = value;
        }

        public string[] Keys { get; set; }
        
        private PeripheralStorage _peripheralStorage = new PeripheralStorage();
        /// <summary>
        /// Instance field naming the PeripheralStorage property for SetProperty; the storage itself
        /// is passed to SchedulerManager when that is first created.
        /// </summary>
        public string PeripheralStoragePropertyName = nameof(PeripheralStorage);
        public PeripheralStorage PeripheralStorage
        {
            get => this._peripheralStorage;
            set => SetProperty(ref this._peripheralStorage, value, PeripheralStoragePropertyName);
        }

        public bool WatchDog
        {
            get => _watchDog;
            set => SetProperty(ref _watchDog, value, WatchDogPropertyName);
        }

        public const string WatchDogPropertyName = nameof(WatchDog);
        private bool _watchDog;

        public double WatchDogTimeout
        {
            get => _watchDogTimeout; 
            // Values below 0.2 are raised to 0.2, so 0 or a negative value becomes 0.2.
            set => SetProperty(ref _watchDogTimeout, Math.Max(0.2, value), WatchDogTimeoutPropertyName);
        }

        public const string WatchDogTimeoutPropertyName = nameof(WatchDogTimeout);
        /// <summary>
        /// The default equals the minimum that the setter enforces.
        /// </summary>
        private double _watchDogTimeout = 0.2;
    }
}
