/*
 * Runs a list of scheduled events against an instrument on a background worker, and is also the
 * scheduler that the periphery plugin and the analysis processors call back into. Start picks one
 * of two engines by IsActive. The active engine picks waiting events with GetNextEvent and runs
 * the plugin's sequence through IPeripherySupport as many times as each event's Cycles. The
 * passive engine just repeats the plugin's own sequence. While a sequence runs, the plugin calls
 * PrepareAnalysis per sample, which transfers and runs the method, waits until the channel is
 * Ready and binds an analysis processor; TryStart then sends the start. Stop only sets
 * _stopPending, which the wait loops poll, so the worker leaves through its finally block.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Project;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Analysing.Helpers;
using Welnovel.Panel.Auditing;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Periphery.Common;
using NotifyPropertyChanged = Welnovel.Panel.Common.Helpers.NotifyPropertyChanged;
using Welnovel.Panel.Scheduler.Log;
using Welnovel.Panel.TaskManager.Helpers;
using MethodHelper = Welnovel.Panel.TaskManager.Helpers.MethodHelper;
using Process = System.Diagnostics.Process;
using Welnovel.Panel.TaskManager.Properties;
using IPauseablePeripheryPlugin = Welnovel.Panel.Periphery.Common.IPauseablePeripheryPlugin;

namespace Welnovel.Panel.TaskManager
    {
    [Serializable]
    public class TaskManager : NotifyPropertyChanged, IIdentifiable<IPeripheryPlugin>, IPeripheryPluginMasterManager, IPeripheryPluginMasterLog, IScheduler, IDisposable
        {
        /// <summary>
        /// Each add or remove hooks or unhooks the item's PropertyChanged handler and renames every
        /// event by its position (see EventsCollectionChanged), so list order decides the event
        /// names.
        /// </summary>
        private readonly ObservableCollection<TaskEvent> _events = new ObservableCollection<TaskEvent>();
        private readonly TaskManagerLog _taskManagerLog = new TaskManagerLog();
        /// <summary>
        /// Sample info last prepared per start channel, keyed by the 1-based channel.
        /// PrepareAnalysisProcessor sets it, GetCurrentSampleInfo reads it, and the active engine
        /// clears it when it exits.
        /// </summary>
        private readonly ConcurrentDictionary<int, ISampleInfo> _sampleInfos = new ConcurrentDictionary<int, ISampleInfo>();
        /// <summary>
        /// Project name to the file name returned by Iterations.PrepareMethod for that project's
        /// latest sample; IScheduler.GetSchedulerFileName returns null for projects not yet
        /// prepared.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _schedulerFileNames = new ConcurrentDictionary<string, string>();
        /// <summary>
        /// Mode text from the vial info per channel, written at index startChannel - 1 by
        /// PrepareAnalysis. With four slots, a start channel above 4 throws there and
        /// PrepareAnalysis returns false from its catch.
        /// </summary>
        private readonly string[] _peripheryModes = new string[4];
        /// <summary>
        /// Per start channel: the current vial number and how many times each vial has been
        /// prepared. Cleared on every Start and filled by AddVial.
        /// </summary>
        private readonly ConcurrentDictionary<int, VialNumbersInfo> _vialInfos = new ConcurrentDictionary<int, VialNumbersInfo>();
        private TaskEvent _currentEvent;
        private bool _isActive = true;
        private bool _isBusy;
        private bool _stopPending;
        private IInstrument2 _instrument;
        /// <summary>
        /// Worker running one engine. Start returns early while it is alive, and both engines set
        /// it back to null in their finally block.
        /// </summary>
        private Thread _workThread;
        private bool _isCycled;
        private IPeripheryPlugin _plugin;
        private string _lastModeFile;
        private bool _isPaused;
        private bool _isLost;
        /// <summary>
        /// Created and loaded in Initialize. The engines and the Raise methods use it without a
        /// null check, so Initialize must run before Start.
        /// </summary>
        private Iterations _iterations;
        private AnalysisProcessorManager _analysisProcessorManager;
        private SchedulerLogWriter _logWriter;
        private bool _transferMethodAgainIfNotReady = true;
        /// <summary>
        /// Minutes, compared with the channel's Instrument.Time in IsOwerTime; the default is 60.
        /// </summary>
        private double _readyWaitingMaxTime = 60;
        private bool _switchOffChromatograph;
        private bool _switchOffComputer;
        private string _name;
        private bool _waitForAnalysisFinished;
        private TaskManagerState _state;
        private IAnalysisSettings _analysisSettings;
        /// <summary>
        /// Taken from the last EventFinishedEventArgs.IsRestarting. When true, the active engine's
        /// finally block keeps event statuses instead of resetting them.
        /// </summary>
        private bool _restart;

        /// <summary>
        /// Collection changes are hooked before any event is added, so every later event gets its
        /// PropertyChanged handler. Log messages reach the scheduler log writer only while a writer
        /// exists and has a current event; otherwise they are dropped.
        /// </summary>
        public TaskManager()
            {
            _events.CollectionChanged += EventsCollectionChanged;
            _taskManagerLog.OnLogMessage += s =>
                {
                // Reads the field once, so the null checks and the call all use the same writer
                // even if Start replaces it in between.
                var logger = _logWriter;
                if (logger == null)
                    return;
                if (logger.CurrentEvent == null)
                    return;
                logger.NewMessage(s);
                };
            }

        /// <summary>
        /// Must precede Start: the engines, PrepareAnalysis and the Raise methods use the stored
        /// iterations, settings and processor manager without null checks. The instrument and
        /// channels arguments are not kept here; Instrument is set through its property.
        /// </summary>
        public void Initialize(IInstrument2 instrument, InstrumentSettings instrumentSettings, IndexedObservableCollection<string, ChromatographChannel> channels, IAnalysisSettings analysisSettings, AnalysisProcessorManager analysisProcessorManager)
            {
            _analysisProcessorManager = analysisProcessorManager;
            _iterations = new Iterations();
            _iterations.Load(instrumentSettings);
            _analysisSettings = analysisSettings;
            }

        public AnalysisProcessorManager AnalysisProcessorManager
            {
            get { return _analysisProcessorManager; }
            }

        /// <summary>
        /// After hooking new items and unhooking removed ones, every event is renamed from its
        /// 1-based position; for example, the third event gets the resource format filled with 3.
        /// Names therefore shift whenever events are inserted or removed, and Restore matches
        /// events by these names.
        /// </summary>
        private void EventsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
            if (e.NewItems != null)
                {
                foreach (var taskEvent in e.NewItems.OfType<TaskEvent>())
                    {
                    taskEvent.PropertyChanged += EventPropertyChanged;
                    }
                }
            if (e.OldItems != null)
                {
                foreach (var taskEvent in e.OldItems.OfType<TaskEvent>())
                    {
                    taskEvent.PropertyChanged -= EventPropertyChanged;
                    }
                }
            for (var i = 0; i < Events.Count; i++)
                {
                Events[i].Name = string.Format(Resources.TaskManager_Sequence, i + 1);
                }
            }

        /// <summary>
        /// Keeps the plugin showing the settings of the selected event. When an event becomes
        /// selected, each other selected event first saves the plugin's current state into its
        /// PluginSettings and is deselected. The plugin is then loaded with the new event's
        /// settings. The second argument is true only if that event is processing and the
        /// instrument's sequence is running.
        /// </summary>
        private void EventPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
            var currentEvent = sender as TaskEvent;
            if (currentEvent == null || !currentEvent.IsSelected)
                return;
            if (e.PropertyName != "IsSelected")
                return;
            // Each deselection raises this handler again, but that call returns early because its
            // sender is no longer selected.
            foreach (var taskEvent in _events.Where(ev => ev != currentEvent && ev.IsSelected))
                {
                taskEvent.PluginSettings = Plugin.GetState();
                taskEvent.IsSelected = false;
                }
            Plugin.SetState(currentEvent.PluginSettings, currentEvent.Status == EventStatus.Processing && ((IPeripherySupport)Instrument).IsSequenceStarted);
            }

        [XmlIgnore] public IInstrument2 Instrument { get { return _instrument; } set { SetProperty(ref _instrument, value); } }

        /// <summary>
        /// When set, PrepareAnalysis uses it instead of AnalyticPathHelper to turn a project and a
        /// method name into a method path.
        /// </summary>
        [XmlIgnore] public Func<string, string, string> MethodPathGetter { get; set; }

        [XmlIgnore] public IPeripheryPlugin Plugin { get { return _plugin; } set { SetProperty(ref _plugin, value); } }

        public ObservableCollection<TaskEvent> Events { get { return _events; } }

        [XmlIgnore] public bool IsBusy { get { return _isBusy; } private set { SetProperty(ref _isBusy, value); } }

        /// <summary>
        /// Cycling and the two switch-off flags exclude each other. Enabling cycling clears both
        /// switch-off flags, and enabling either switch-off flag clears cycling.
        /// </summary>
        public bool IsCycled
            {
            get { return _isCycled; }
            set
                {
                SetProperty(ref _isCycled, value);
                if (!value)
                    return;
                SwitchOffChromatograph = false;
                SwitchOffComputer = false;
                }
            }

        /// <summary>
        /// Not written to XML, but CopyTaskManager copies it between instances.
        /// </summary>
        [XmlIgnore] public bool SwitchOffChromatograph
            {
            get { return _switchOffChromatograph; }
            set
                {
                SetProperty(ref _switchOffChromatograph, value);
                if (value)
                    IsCycled = false;
                }
            }

        [XmlIgnore] public bool SwitchOffComputer
            {
            get { return _switchOffComputer; }
            set
                {
                SetProperty(ref _switchOffComputer, value);
                if (value)
                    IsCycled = false;
                }
            }

        [XmlIgnore] public TaskEvent CurrentEvent { get { return _currentEvent; } private set { SetProperty(ref _currentEvent, value); } }

        [XmlIgnore] public bool IsActive { get { return _isActive; } set { SetProperty(ref _isActive, value); } }

        /// <summary>
        /// When the plugin supports pausing, it is paused or resumed before the flag is stored. The
        /// active engine checks the flag at the top of each loop iteration and waits there while it
        /// is set.
        /// </summary>
        [XmlIgnore]
        public bool IsPaused
            {
            get { return _isPaused; }
            set
                {
                var pluginPausable = Plugin as IPauseablePeripheryPlugin;
                if (pluginPausable != null)
                    {
                    if (value)
                        {
                        pluginPausable.Pause();
                        }
                    else
                        {
                        pluginPausable.Resume();
                        }
                    }
                SetProperty(ref _isPaused, value);
                State = TaskManagerState.Paused;
                }
            }

        /// <summary>
        /// Losing the connection pauses the plan and regaining it resumes it, both through
        /// IsPaused.
        /// </summary>
        [XmlIgnore]
        public bool IsLost
            {
            get { return _isLost; }
            set
                {
                SetProperty(ref _isLost, value);
                IsPaused = value;
                }
            }

        public string Name { get { return _name; } set { SetProperty(ref _name, value); } }

        /// <summary>
        /// When true, a channel that is not Ready after ReadyWaitingMaxTime minutes gets its method
        /// transferred and run again (see CheckReady).
        /// </summary>
        public bool TransferMethodAgainIfNotReady { get { return _transferMethodAgainIfNotReady; } set { SetProperty(ref _transferMethodAgainIfNotReady, value); } }

        public double ReadyWaitingMaxTime { get { return _readyWaitingMaxTime; } set { SetProperty(ref _readyWaitingMaxTime, value); } }

        /// <summary>
        /// Returns the file name PrepareAnalysisProcessor stored for the project, or null if there
        /// is none; the processor argument is not used.
        /// </summary>
        string IScheduler.GetSchedulerFileName(IAnalysisProcessor processor, string project)
            {
            string schedulerFileName;
            return !_schedulerFileNames.TryGetValue(project, out schedulerFileName) ? null : schedulerFileName;
            }

        /// <summary>
        /// A new log writer is created on the panel thread before the running-worker check, so a
        /// repeated Start replaces the writer even when it returns early. The writer's plan name
        /// falls back to the connection name when Name is empty. Unless isRestart is true, every
        /// event is reset first; combined with the restart flag from EventFinished, this lets a
        /// restarted plan keep its finished statuses.
        /// </summary>
        public void Start(bool isRestart = false)
            {
            PanelThreadHelper.Invoke(() =>
                _logWriter = new SchedulerLogWriter(
                    string.IsNullOrEmpty(Name) ? _analysisSettings.ConnectionName : Name,
                    _analysisSettings.FileName,
                    _analysisSettings.ConnectionName,
                    Plugin.Name,
                    _instrument.SerialNumber));
            _stopPending = false;
            _isPaused = false;

            // The stop and pause flags were already cleared above, so calling Start while a worker
            // runs cancels a pending Stop on that worker.
            if (_workThread != null && _workThread.IsAlive)
                return;
            _vialInfos.Clear();
            EventsLogger.Info(this, Resources.TaskManager_Start);
            if (!isRestart)
                {
                AllEvents(e =>
                    {
                    e.Reset();
                    });
                                                            
                }
            ThreadStart engine;
            if (IsActive)
                {
                engine = ActiveWorkEngine;
                }
            else
                {
                engine = PassiveWorkEngine;
                }
            _workThread = PanelThreadHelper.StartThread(engine, "TaskManager", true, ApartmentState.STA);
            }

        /// <summary>
        /// Only requests the stop. The worker sees _stopPending in its wait loops or at the next
        /// loop iteration, and the engine's finally block stops the plugin sequence.
        /// </summary>
        public void Stop()
            {
            State = TaskManagerState.Stopped;
            EventsLogger.Info(this, Resources.TaskManager_Stop);
            _stopPending = true;
            }

        void IScheduler.Pause()
            {
            IsPaused = true;
            }

        ushort IScheduler.GetStatus()
            {
            return (ushort)State;
            }

        public ushort GetIsCurrentTaskRepeat()
            {
            return 0;
            }

        public ushort GetIsSkipNext()
            {
            return 0;
            }

        /// <summary>
        /// Failures of the log writer are swallowed, so the chromatogram is still recorded in
        /// _iterations under the project name taken from its file name.
        /// </summary>
        void IScheduler.SetCurrentChromatogram(IAnalysisProcessor processor, string chromatogramFileName)
            {
            try
                {
                _logWriter.NewChromatogram(chromatogramFileName);
                }
            catch
                {
                }
            _iterations.AddChromatogramm(Project.GetFullProjectName(chromatogramFileName), chromatogramFileName);
            }

        /// <summary>
        /// Reports whether an engine is currently running.
        /// </summary>
        bool IScheduler.GetIsActive()
            {
            return IsBusy;
            }

        public void Abort()
            {
            State = TaskManagerState.Aborted;
            Stop();
            }

        /// <summary>
        /// When false, CheckAnalysis stops running analyses at plan start instead of waiting for
        /// them to end.
        /// </summary>
        public bool WaitForAnalysisFinished { get { return _waitForAnalysisFinished; } set { SetProperty(ref _waitForAnalysisFinished, value); } }

        /// <summary>
        /// Returns true at once if no channel is in the Analysis stage. Otherwise, when
        /// WaitForAnalysisFinished is false, it stops each analysing channel among the first
        /// StartChannelsCount; Stop takes the 1-based channel. In both cases it then polls every
        /// second until no stage is Analysis, and returns false if a stop is requested first.
        /// </summary>
        private bool CheckAnalysis()
            {
            if (_instrument.Stage.All(s => s != InstrumentStage.Analysis))
                return true;
            if (!WaitForAnalysisFinished)
                {
                for (int i = 0; i < _instrument.StartChannelsCount; i++)
                    {
                    if (_instrument.Stage[i] == InstrumentStage.Analysis)
                        {
                        EventsLogger.Info(this, "Останавливаем анализ на канале {0}", i+1);
                        _instrument.Stop(i + 1);
                        }
                    }
                }

            return WaitHelper.Wait(() => _instrument.Stage.All(s => s != InstrumentStage.Analysis), 1000, () => _stopPending);
            }

        /// <summary>
        /// Main loop of the active plan. It unbinds all processors, raises SequenceStarted (which
        /// resets iterations) and waits for running analyses. Then it repeatedly waits out a pause,
        /// waits until the instrument is connected with all parameters loaded, and takes the next
        /// event. For a timed event it waits for the event's time of day. It runs the plugin's
        /// sequence Cycles times, waiting after each run until the sequence has ended. With no next
        /// event, the loop ends unless cycling is on.
        /// </summary>
        private void ActiveWorkEngine()
            {
            EventsLogger.Info(this, "Старт активного планировщика.");
            TaskManagerAudit.Start("Старт плана {0}", Plugin.Name);
            var peripherySupport = _instrument as IPeripherySupport;
            // Without periphery support the engine returns before IsBusy is set and before the try
            // block, so no cleanup runs and SequenceFinished is not raised.
            if (peripherySupport == null)
                return;
            EventsLogger.Info(this, Resources.TaskManager_ActiveWorkEngine);
            IsBusy = true;
            LastModeFile = string.Empty;
            try
                {
                // Processors are unbound at plan start; PrepareAnalysisProcessor binds them again
                // for each sample.
                _analysisProcessorManager.Processors.ProcessAll(p =>
                    {
                    p.Scheduler = null;
                    });
                RaiseSequenceStarted();
                if (!CheckAnalysis())
                    return;
                // An exception in one iteration is logged and the loop goes on with the next pick.
                // The returns inside the loop leave through the finally block below.
                while (!_stopPending)
                    {
                    State = TaskManagerState.Working;
                    try
                        {
                        if (IsPaused)
                            {
                            EventsLogger.Info(this, "Стою на паузе.");
                            State = TaskManagerState.Paused;
                            // The third argument of each wait polls _stopPending; a failed wait
                            // ends the engine here and in the waits below.
                            if (!WaitHelper.Wait(() => !IsPaused, 1000, () => _stopPending))
                                return;
                            State = TaskManagerState.Working;
                            }
                        if (!WaitHelper.Wait(IsInstrumentConnected, 1000, () => _stopPending))
                            return;
                        CurrentEvent = GetNextEvent();
                        if (CurrentEvent == null)
                            {
                            if (!IsCycled)
                                break;
                            // With cycling on, an empty pick does not end the plan. After a
                            // one-second pause, SequenceFinished is raised, which resets iteration
                            // cycles. GetNextEvent, which resets finished events when cycling, is
                            // then asked again.
                            Thread.Sleep(1000);
                            RaiseSequenceFinished();
                            continue;
                            }
                        // Failures of the log writer are swallowed so they cannot stop the plan.
                        try
                            {
                            _logWriter.NewSequence(CurrentEvent.ToString());
                            }
                        catch
                            {
                            }
                        EventsLogger.Info(this, string.Format(Resources.TaskManager_EventStart, CurrentEvent.Name));
                        PanelLog.InfoMessage(string.Format(Resources.TaskManager_EventStart, CurrentEvent.Name));
                        TaskManagerAudit.Start(Resources.TaskManager_EventStart, CurrentEvent.Name);
                        CurrentEvent.Status = EventStatus.Processing;
                        // Selecting the event raises EventPropertyChanged, which loads the event's
                        // settings into the plugin.
                        CurrentEvent.IsSelected = true;
                        if (CurrentEvent.EventType == EventType.Time)
                            {
                            EventsLogger.Info(this, "Ожидаю заданное время {0} события.", CurrentEvent.Time);
                            // Compares the event's time of day with the current time, so a time
                            // that has already passed today goes on at once.
                            if (!WaitHelper.Wait(() => CurrentEvent.Time <= DateTime.Now.TimeOfDay, 1000, () => _stopPending))
                                return;
                            EventsLogger.Info(this, "Заданное время {0} события достигнуто.", CurrentEvent.Time);
                            }
                        // Cycles is the repeat count. Zero or a negative value runs nothing, yet
                        // the event is still marked Finished.
                        for (var i = 0; i < CurrentEvent.Cycles; i++)
                            {
                            if (!WaitHelper.Wait(IsInstrumentConnected, 1000, () => _stopPending))
                                return;
                            CurrentEvent.LastExecutingDate = DateTime.Now;
                            // Null is passed while the event is selected, so the plugin uses the
                            // state already loaded into it; otherwise the event's stored
                            // PluginSettings are passed.
                            peripherySupport.StartSequence(Plugin, CurrentEvent.IsSelected ? null : CurrentEvent.PluginSettings);
                            if (!WaitHelper.Wait(() => !peripherySupport.IsSequenceStarted, 1000, () => _stopPending))
                                return;
                            }
                        CurrentEvent.Status = EventStatus.Finished;
                        EventsLogger.Info(this, string.Format(Resources.TaskManager_EventFinished, CurrentEvent.Name));
                        PanelLog.InfoMessage(string.Format(Resources.TaskManager_EventFinished, CurrentEvent.Name));
                        TaskManagerAudit.Stop(Resources.TaskManager_EventFinished, CurrentEvent.Name);
                        // All EventFinished handlers share one args object, and it is read only
                        // after they have run. StopSequence ends the whole plan, and IsRestarting
                        // keeps the event statuses when the engine exits.
                        var args = new EventFinishedEventArgs();
                        RaiseEventFinished(args);
                        if (args.StopSequence)
                            {
                            _stopPending = true;
                            }
                        _restart = args.IsRestarting;
                        }
                    catch (Exception e)
                        {
                        EventsLogger.Error(this, e, "{2B1CB443-009D-42CD-957B-5B6557D45B81}");
                        }
                    }
                }
            finally
                {
                // Only processors still bound to this scheduler are released and lose their
                // package. Events are reset unless the last finished event asked for a restart.
                _analysisProcessorManager.Processors.Where(p => p.Scheduler == this).ProcessAll(p =>
                    {
                    p.Scheduler = null;
                    p.AnalysisPackage = null;
                    });
                IsBusy = false;
                if (!_restart)
                    {
                    AllEvents(e =>
                        {
                            e.Reset();
                            });
                    }
               
                EventsLogger.Info(this, _stopPending ? Resources.TaskManager_PlanInterrupted : Resources.TaskManager_PlanFinished);
                TaskManagerAudit.Stop(_stopPending ? Resources.TaskManager_PlanInterrupted : Resources.TaskManager_PlanFinished);
                // Cleared while this thread is still running, so from here on a Start call creates
                // a new worker instead of returning early.
                _workThread = null;
                // An interrupted plan calls StopSequence(1) on the plugin sequence. Only a plan
                // that ran out of events applies the switch-off options and reports Finished.
                if (_stopPending)
                    {
                    peripherySupport.StopSequence(1);
                    }
                else
                    {
                    if (SwitchOffChromatograph)
                        {
                        TurnOffChromatograph();
                        }
                    if (SwitchOffComputer)
                        {
                        TurnOffComputer();
                        }
                    State = TaskManagerState.Finished;
                    }
                RaiseSequenceFinished();
                EventsLogger.Info(this, "Активный планировщик завершил работу.");
                // The writer created by Start is disposed here; the next Start creates a new one.
                _logWriter.Dispose();
                _sampleInfos.Clear();                
                }
            }

        private bool WaitUseless()
            {
            return _stopPending || !IsInstrumentConnected();
            }

        /// <summary>
        /// Connected and with all parameters loaded; this is polled before each step that talks to
        /// the instrument.
        /// </summary>
        private bool IsInstrumentConnected()
            {
            return _instrument.IsConnected && _instrument.IsAllParamsLoaded;
            }

        /// <summary>
        /// Switches the instrument off when it supports power control and stops its Msd processor
        /// when present. Any failure is logged, not thrown.
        /// </summary>
        private void TurnOffChromatograph()
            {
            try
                {
                var powerSupport = _instrument as IPowerSupport;
                if (powerSupport != null)
                    powerSupport.SwitchOff(false);
                var instrumentWithDetector = _instrument as IMsdSupport;
                if (instrumentWithDetector != null)
                    {
                    instrumentWithDetector.MsdProcessor.StopMsd();
                    }
                }
            catch (Exception e)
                {
                EventsLogger.Error(this, e, "{8136534D-FBB1-4483-8FD9-BCF58E866B71}");
                }
            }

        /// <summary>
        /// Runs the Windows shutdown command, forced and with no delay; a failure to start the
        /// process is only logged.
        /// </summary>
        private void TurnOffComputer()
            {
            try
                {
                Process.Start("cmd", "/c shutdown -s -f -t 00");
                }
            catch (Exception e)
                {
                EventsLogger.Error(this, e, "{26439CC1-B693-4AE8-9DB6-92AD86F18B58}");
                }
            }

        /// <summary>
        /// Returns the resource text for "no mode loaded" until a value is set. The active engine
        /// clears it at plan start, and PrepareAnalysis sets it to the transferred method path.
        /// </summary>
        public string LastModeFile { get { return _lastModeFile ?? (_lastModeFile = Resources.TaskManager_ModeNotLoaded); } set { SetProperty(ref _lastModeFile, value); } }

        /// <summary>
        /// Repeats the plugin's sequence without using the event list. It starts the sequence,
        /// waits until it has ended, and returns after one run unless IsCycled is set. It also
        /// returns when the periphery processor has no plugins. The finally block calls
        /// StopSequence(1) after a normal end as well, and it does not reset events or raise
        /// SequenceFinished.
        /// </summary>
        private void PassiveWorkEngine()
            {
            var peripherySupport = _instrument as IPeripherySupport;
            if (peripherySupport == null)
                return;
            EventsLogger.Info(this, Resources.TaskManager_ActiveWorkEngine);
            IsBusy = true;
            try
                {
                while (!_stopPending)
                    {
                    try
                        {
                        if (peripherySupport.PeripheryProcessor.Plugins.FirstOrDefault() == null)
                            {
                            return;
                            }
                        peripherySupport.StartSequence(Plugin);
                        if (!WaitHelper.Wait(() => !peripherySupport.IsSequenceStarted, 1000, () => _stopPending))
                            {
                            return;
                            }
                        if (!IsCycled)
                            {
                            return;
                            }
                        }
                    catch (Exception e)
                        {
                        EventsLogger.Error(this, e, "{8BFE5014-C822-4146-8C5B-FD74D16377AA}");
                        }
                    }
                }
            finally
                {
                IsBusy = false;
                EventsLogger.Info(this, Resources.TaskManager_PassivePlanFinished);
                _workThread = null;
                peripherySupport.StopSequence(1);
                }
            }

        /// <summary>
        /// Picks the next event. With cycling on, it first resets all Ready events once each of
        /// them is Finished or Disabled, and likewise resets time events last run before today,
        /// raising CycleFinished each time. Then, among active Waiting events, it prefers a due
        /// timed event for today, then the first Ready event, then the earliest timed event still
        /// ahead, which the engine waits for. Errors are logged and give null, which ends a plan
        /// that is not cycled.
        /// </summary>
        private TaskEvent GetNextEvent()
            {
            try
                {
                if (IsCycled)
                    {
                    var cycledReadyEvents = Events.Where(e => e.EventType == EventType.Ready).ToArray();
                    // All() is true for an empty set, so with no Ready events CycleFinished is
                    // raised on every call in cycled mode.
                    if (cycledReadyEvents.All(re => re.Status == EventStatus.Finished || re.Status == EventStatus.Disabled))
                        {
                        RaiseCycleFinished();
                        cycledReadyEvents.ProcessAll(re =>
                            {
                                re.Reset();
                                });
                        }
                    // Only time events last run before today are considered, so a timed event that
                    // ran today stays Finished until the next day.
                    var timeEvents = Events.Where(e => e.EventType == EventType.Time && e.LastExecutingDate.Date < DateTime.Now.Date).ToArray();
                    if (timeEvents.All(e => e.Status == EventStatus.Finished || e.Status == EventStatus.Disabled))
                        {
                    RaiseCycleFinished();

                        timeEvents.ProcessAll(te =>
                            {
                                te.Reset();
                                });

                        }
                    }
                var currentTime = DateTime.Now.TimeOfDay;
                // The current time is cut to whole seconds before it is compared with event times.
                var currentTimeSpan = new TimeSpan(currentTime.Hours, currentTime.Minutes, currentTime.Seconds);
                var waiting = Events.Where(e => e.IsActive && e.Status == EventStatus.Waiting).ToArray();
                // A time event counts only on the days allowed by its DaysOfWeek.
                var orderedTimeEvents = waiting.Where(e => e.EventType == EventType.Time && DayOfWeekHelper.IsToday(e.DaysOfWeek)).OrderBy(e => e.Time).ToArray();
                var readyEvents = waiting.Where(e => e.EventType == EventType.Ready).ToArray();
                // Example: timed events at 08:00 and 14:00 plus one Ready event, all waiting, at
                // 10:00. The 08:00 event is picked first, then the Ready event, then the 14:00
                // event, which the engine waits for.
                var timeEvent = orderedTimeEvents.FirstOrDefault(e => e.Time <= currentTimeSpan);
                return timeEvent ?? readyEvents.FirstOrDefault() ?? orderedTimeEvents.FirstOrDefault();
                }
            catch (Exception e)
                {
                EventsLogger.Error(this, e, "{CC44C07F-64A7-4835-A477-FCE026E8E5E6}");
                return null;
                }
            }

        private void AllEvents(Action<TaskEvent> action)
            {
            foreach (var e in Events)
                {
                action(e);
                }
            }

        /// <summary>
        /// The plugin's current state is first saved into the selected event (or the first event),
        /// so the XML holds what the plugin shows.
        /// </summary>
        public string Serialize()
            {
            StoreCurrentEvent();
            return Helpers.Serializer.ToXmlString(this);
            }

        /// <summary>
        /// A null result gives a fresh instance, and an empty event list gets one default event, so
        /// the result always has at least one event.
        /// </summary>
        public static TaskManager Deserialize(string source)
            {
            var taskManager = Common.Primitives.Helpers.Serializer.DeserializeFromString<TaskManager>(source) ?? new TaskManager();
            if (taskManager.Events.Count == 0)
                taskManager.Events.Add(new TaskEvent());
            return taskManager;
            }

        /// <summary>
        /// Replaces this instance's events with the deserialized ones while keeping the same
        /// collection object. Each new event is added here and then removed from the temporary
        /// instance, which unhooks its handler there. The previously selected event, or the first
        /// one, is then looked up by name in the new list. The match, or else the first event, is
        /// selected, and its settings are loaded into Plugin.
        /// </summary>
        public void Restore(string source)
            {
            var stored = Deserialize(source);
            if (stored == null)
                return;

            IsCycled = stored.IsCycled;
            var events = Events.ToArray();
            var addEvents = stored.Events.ToArray();
            events.ProcessAll(e => Events.Remove(e));
            stored.Events.ProcessAll(e => Events.Add(e));
            addEvents.ProcessAll(e => stored.Events.Remove(e));
            var oldSelected = events.FirstOrDefault(e => e.IsSelected) ?? events.First();
            // Names come from positions, so this matches by position. If the second old event was
            // selected, the second new event is selected; if the new list has only one event, the
            // first is used.
            var newSelected = Events.FirstOrDefault(e => e.Name == oldSelected.Name) ?? Events.First();
            newSelected.IsSelected = true;
            Plugin.SetState(newSelected.PluginSettings, false);
            }
        /// <summary>
        /// Does nothing when there is no event or no plugin.
        /// </summary>
        private void StoreCurrentEvent()
            {
            var currentEvent = Events.FirstOrDefault(e => e.IsSelected) ?? Events.FirstOrDefault();
            if (currentEvent == null)
                return;
            if (Plugin == null)
                return;
        
            currentEvent.PluginSettings = Plugin.GetState();
            }

        /// <summary>
        /// Collects the samples that the plugin reports for the stored settings of each active
        /// event; it returns an empty array without a plugin. The selected event uses its stored
        /// PluginSettings, which can lag behind the plugin's live state until it is saved.
        /// </summary>
        public ICollection<ISample> GetAllActiveSamples()
            {
            var activePlugin = Plugin;
            return activePlugin == null
                ? new ISample[0]
                : Events.Where(e => e.IsActive).SelectMany(e => activePlugin.GetSamples(e.PluginSettings)).ToArray();
            }

        /// <summary>
        /// A plugin that is not an IActivePeripheryPlugin can always execute. Otherwise an event
        /// must be selected. If that event is active, the plugin must accept its live state (null
        /// settings), and then the stored settings of every other active event must be accepted
        /// too. The assignment inside All records each result on the event's CanExecute, but All
        /// stops at the first false, so later events keep their previous flag.
        /// </summary>
        public bool CanExecute()
            {
            var activePlugin = Plugin as IActivePeripheryPlugin;
            if (activePlugin == null)
                return true;
            if (SelectedEvent != null)
                {
                if (!SelectedEvent.IsActive || activePlugin.CanStartSequence(null))
                    {
                    return Events.Where(e => !e.IsSelected && e.IsActive).All(e => e.CanExecute = activePlugin.CanStartSequence(e.PluginSettings));
                    }
                }
            return false;
            }

        /// <summary>
        /// Null when nothing is selected, in which case CanExecute returns false for an active
        /// plugin.
        /// </summary>
        TaskEvent SelectedEvent { get { return Events.FirstOrDefault(e => e.IsSelected); } }

        public IPeripheryPlugin Id { get { return Plugin; } }

        ISampleInfo IPeripheryPluginMasterManager.NewSampleInfo()
            {
            return new SampleInfo
                {
                    AnalysisTime = Instrument.GetAnalysisTime(1)
                };
            }

        object IPeripheryPluginMasterManager.GetSampleEditor(IEnumerable<ISampleInfo> samples)
            {
            return null;
            }

        ISampleInfo IPeripheryPluginMasterManager.GetSampleInfo(string source, Action<string> setter)
            {
            return SampleInfo.Deserialize(source, setter);
            }

        /// <summary>
        /// Returns true only if the channel is prepared and no stop is pending. Any exception is
        /// logged and the result is false.
        /// </summary>
        public bool PrepareAnalysis(IPeripheryPlugin source, ISampleInfo sampleInfo, int startChannel, VialInfo vialInfo, bool runMethod = true, Action doBetweenStoreParamsAndRunMethod = null)
            {
            // For one sample, it waits for the connection, counts the vial and stores the mode
            // text. It resolves the method path, with InstrumentMethod taking priority over
            // Method, and reads the method's mode. Up to five times it transfers the mode, waits
            // out blowing, runs the plugin's callback and runs the method. It then waits until the
            // channel is Ready and binds a processor to the sample.
            try
                {
                if (!WaitHelper.Wait(IsInstrumentConnected, 1000, () => _stopPending))
                    {
                    return false;
                    }
                EventsLogger.Info(this, "Начинаем подготовку анализа по каналу {0}.", startChannel);
                if (startChannel < 1)
                    {
                    EventsLogger.Info(this, "Выходим из подготовки канал старта < 1");
                    return false;
                    }
                
                // Each preparation inside the open log event raises its repeat count.
                if (_logWriter.CurrentEvent != null)
                    {
                    _logWriter.CurrentEvent.Repeat++;
                    }
                EventsLogger.Info(this, "От плагина {0} получен Номер виалы: {2} SampleInfo: {1} ", source.Name, SampleInfoToString(sampleInfo), vialInfo.Number);
                AddVial(startChannel, vialInfo.Number);
            

                // startChannel is 1-based here, hence the offset into the four-slot array.
                _peripheryModes[startChannel - 1] = vialInfo.ModeText;
                // With no current event, preparation is refused after the vial has already been
                // counted.
                if (CurrentEvent == null)
                    return false;
                WriteSampleAuditMessage(sampleInfo, vialInfo);
                var methodName = string.IsNullOrEmpty(sampleInfo.InstrumentMethod) ? sampleInfo.Method : sampleInfo.InstrumentMethod;
                var method = MethodPathGetter == null ? AnalyticPathHelper.MethodPath(sampleInfo.Project, methodName) : MethodPathGetter(sampleInfo.Project, methodName);
                MethodHelper.GetMode(MethodHelper.GetPackage(method), out var mode);
                bool useChekMode;
                // The CheckMode global setting counts as off when it is missing or is not a valid
                // boolean.
                if (!Boolean.TryParse(GlobalStorage.Instance["CheckMode"], out useChekMode))
                    useChekMode = false;
                // Without CheckMode, a single pass is made. With it, each pass is checked and the
                // loop stops once the instrument's check returns an empty string. Example: two
                // failed checks and then a pass mean three transfers. After five failures,
                // preparation still goes on to WaitReady.
                for (var counter = 0; counter < 5; counter++)
                    {
                    TransferMethod(method, mode);
                    // A stop during blowing or syringe filling ends preparation.
                    if (!WaitBlowing(startChannel))
                        {
                        return false;
                        }
                    LastModeFile = method;
                    // The plugin's callback runs after the mode is stored in the instrument and
                    // before it is applied; its exceptions are logged and do not stop preparation.
                    if (doBetweenStoreParamsAndRunMethod != null)
                        {
                        EventsLogger.Info(this, "ВЫполняем операции плагина.");
                        try
                            {
                            doBetweenStoreParamsAndRunMethod();
                            }
                        catch (Exception e)
                            {
                            EventsLogger.Error(this, e, "{2C54AF28-640C-4EB2-8FF4-4CEFDB08D414}");
                            }
                        }
                    if (!WaitHelper.Wait(IsInstrumentConnected, 1000, () => _stopPending))
                        {
                        return false;
                        }
                    // With runMethod false, the transferred mode is not applied here.
                    if (runMethod && !RunMethod(startChannel))
                        {
                        return false;
                        }
                    if (!useChekMode) break;
                    // Waits five seconds with a countdown before asking the instrument to compare
                    // its method with the transferred mode.
                    WaitTime(5, counter == 0 ? 0x550000FFu : 0x55FF0000u);
                    EventsLogger.Info(this, "Проверка корректности метода+");
                    if (string.IsNullOrEmpty(_instrument.CheckMode(ModeType.Method, mode, startChannel)))
                    {
                        break;
                    }
                    EventsLogger.Info(this, "Проверка корректности метода-");
                };
                if (CurrentEvent == null)
                    {
                    return false;
                    }
                // A false result from WaitReady means the wait was abandoned.
                if (!WaitReady(startChannel, method))
                    {
                    EventsLogger.Info(this, "Прибор не готов. Ожидание готовности прекращено в связи с прекращением работы планировщика.");
                    return false;
                    }
                EventsLogger.Info(this, "Прибор готов. Подготовка анализа завершена.");
                PrepareAnalysisProcessor(sampleInfo, vialInfo, startChannel);
                if (!WaitHelper.Wait(IsInstrumentConnected, 1000, () => _stopPending))
                    {
                    return false;
                    }
                }
            catch (Exception e)
                {
                EventsLogger.Error(this, e, "{F51D6995-31A1-4579-9A45-754AF2528191}");
                return false;
                }
            // A stop requested during a successful preparation still turns the result into false.
            return !_stopPending;
            }

        /// <summary>
        /// Instrument.RunMethod returns wait handles indexed by channel. This waits up to 15
        /// seconds for the handle at startChannel to be signalled as confirmation.
        /// </summary>
        private bool RunMethod(int startChannel)
            {
            EventsLogger.Info(this, "Применяем режим.");
            if (!Instrument.RunMethod(startChannel)[startChannel].WaitOne(15000))
                {
                EventsLogger.Info(this, "Нет подтверждения передачи режима. Подготовка анализа обломилась.");
                return false;
                }
            EventsLogger.Info(this, "Режим применён.");
            return true;
            }

        /// <summary>
        /// Returns true at once unless the channel is blowing or filling its syringe. Otherwise it
        /// polls every 100 ms until the channel leaves both stages, and returns false on stop.
        /// </summary>
        private bool WaitBlowing(int startChannel)
            {
            if (Instrument.Stage[startChannel - 1] == InstrumentStage.Blowing || Instrument.Stage[startChannel - 1] == InstrumentStage.SyringeFilling)
                {
                EventsLogger.Info(this, "Ожидание завершения продувки.");
                if (!WaitHelper.Wait(() => Instrument.Stage[startChannel - 1] != InstrumentStage.Blowing && Instrument.Stage[startChannel - 1] != InstrumentStage.SyringeFilling, 100, () => _stopPending))
                    {
                    return false;
                    }
                EventsLogger.Info(this, "Продувка завершилась");
                }
            return true;
            }

        /// <summary>
        /// The mode is sent only when there is a current event and the method gave a non-empty
        /// mode; otherwise nothing is transferred, and PrepareAnalysis still goes on to run the
        /// method. On transfer, the file name is recorded as the last method and both audits log
        /// the method with the instrument serial number.
        /// </summary>
        private void TransferMethod(string method, string mode)
            {
            if (CurrentEvent != null)
                {
                EventsLogger.Info(this, "Засылаем метод в прибор.", method);
                if (!string.IsNullOrEmpty(mode))
                    {
                    LastMethodHelper.Instance.LastMethod = Path.GetFileName(method);
                    Instrument.SetModeXml(ModeType.Method, mode);
                    TaskManagerAudit.Start(Resources.MethodTransferredLog, method, Instrument.SerialNumber);
                    InstrumentAudit.Start(Resources.MethodTransferredLog, method, Instrument.SerialNumber);
                    }
                }
            }

        /// <summary>
        /// An Idle sample unbinds, locks and clears every processor and binds none. Otherwise the
        /// processor for the sample's project and zero-based channel is bound to this scheduler and
        /// gets the sample package. The scheduler file name for the project is then prepared
        /// through _iterations.
        /// </summary>
        private void PrepareAnalysisProcessor(ISampleInfo sampleInfo, VialInfo vialInfo, int startChannel)
            {
            if (Equals(sampleInfo.ChromatogramPurpose, SampleInfoChromatogramPurpose.Idle))
                {
                _analysisProcessorManager.Processors.ProcessAll(p =>
                    {
                    p.Scheduler = null;
                    p.IsLocked = true;
                    p.ChannelsSelectionPriority = ChannelsSelectionPriority.Session;
                    p.AnalysisPackage = null;
                    });
                return;
                }
            var proc = _analysisProcessorManager[sampleInfo.Project, startChannel - 1];
            proc.Scheduler = this;
            // A new log event is opened only when this sample object differs from the one last
            // stored for the channel, so repeats of one sample share one log event.
            // GetCurrentSampleInfo also fills comment tags in the stored sample.
            if (!ReferenceEquals(sampleInfo, GetCurrentSampleInfo(startChannel)))
                {
                FillLogEvent(_logWriter.NewEvent(), (SampleInfo)sampleInfo, vialInfo, proc);
                }
            _sampleInfos[startChannel] = sampleInfo;
            proc.Project = sampleInfo.Project;
            proc.IsLocked = false;
            proc.ChannelsSelectionPriority = ChannelsSelectionPriority.Scheduler;
            proc.AnalysisPackage = new SamplePackage
                {
                    SampleInfo = ((SampleInfo)sampleInfo).ToAnalysisSampleInfo()
                };
            _iterations.SetSampleinfo(sampleInfo.Project, (SampleInfo)sampleInfo);
            // A relative method name is resolved within the sample's project. The returned name is
            // what GetSchedulerFileName gives back for that project.
            _schedulerFileNames[sampleInfo.Project] = _iterations.PrepareMethod(Path.IsPathRooted(sampleInfo.Method) ? sampleInfo.Method : Project.GetMethodFullName(sampleInfo.Project, sampleInfo.Method), (SampleInfo)sampleInfo, package => { });
            // When the analysis is written, processors not bound to this scheduler and other
            // processors on the same channel are released, so this processor is the scheduler's
            // one on that channel. When it is not written, every processor on the channel is bound
            // and unlocked with Session priority.
            if (((SampleInfo)sampleInfo).WriteAnalysis)
                {
                _analysisProcessorManager.Processors.Where(p => p.Scheduler != this || (p.StartChannel == startChannel - 1 && p != proc)).ProcessAll(p =>
                    {
                        p.Scheduler = null;
                        p.IsLocked = true;
                        p.ChannelsSelectionPriority = ChannelsSelectionPriority.Session;
                        p.AnalysisPackage = null;
                        });
                }
            if (!((SampleInfo)sampleInfo).WriteAnalysis)
                {
                _analysisProcessorManager.Processors.Where(p => p.StartChannel == startChannel - 1).ProcessAll(p =>
                    {
                    p.Scheduler = this;
                    p.IsLocked = false;
                    p.ChannelsSelectionPriority = ChannelsSelectionPriority.Session;
                    });
                }
            }

        /// <summary>
        /// Copies sample and vial fields into the scheduler log event. Channel ids become display
        /// names for the processor, and the purpose becomes its type converter string.
        /// </summary>
        private void FillLogEvent(Event @event, SampleInfo sampleInfo, VialInfo vialInfo, IAnalysisProcessor processor)
            {
            @event.Analyst = sampleInfo.Analyst;
            @event.AsMethod = vialInfo.ModeText;
            @event.Channels = TranslateChannels(sampleInfo.Channels, processor);
            @event.Dilution = sampleInfo.SampleDilution;
            @event.IsLastCalibration = sampleInfo.IsLastDateMethod;
            @event.Level = sampleInfo.CalibrationLevel;
            @event.Project = sampleInfo.Project;
            @event.Method = sampleInfo.Method;
            @event.IsSequenceSession = sampleInfo.WriteAnalysis;
            @event.Type = TypeDescriptor.GetConverter(typeof(SampleInfoChromatogramPurpose)).ConvertToString(sampleInfo.Purpose);
            @event.RunTime = sampleInfo.AnalysisTime;
            @event.Vial = vialInfo.Number;
            @event.SampleName = sampleInfo.SampleName;
            @event.SamplingDate = sampleInfo.SamplingDate;
            @event.SamplingLocation = sampleInfo.SamplingPlace;
            @event.Volume = sampleInfo.SampleVolume;
            }

        /// <summary>
        /// Splits on "; " and keeps the processor's initialized channels whose id is listed, then
        /// joins their names. The order follows the processor's channel list, and unknown ids are
        /// dropped. For example, "B; A" with both initialized gives the names of A and B in the
        /// processor's order.
        /// </summary>
        private string TranslateChannels(string channels, IAnalysisProcessor processor)
            {
            if (channels == null)
                return null;
            var channelsList = channels.Split(new[] { "; " }, StringSplitOptions.RemoveEmptyEntries);
            var channelNames = processor.Channels.Where(ch => ch.IsInitialized && channelsList.Contains(ch.Id)).Select(ChannelNameHelper.GetChannelName);
            return string.Join("; ", channelNames);
            }

        /// <summary>
        /// Writes one "name = value" line per property declared on ISampleInfo itself, after a
        /// leading newline. Properties whose getter throws are left out, and a reflection failure
        /// returns what has been built so far.
        /// </summary>
        private string SampleInfoToString(ISampleInfo sampleInfo)
            {
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendLine();
            try
                {
                var properties = typeof(ISampleInfo).GetProperties();
                foreach (var property in properties)
                    {
                    try
                        {
                        stringBuilder.AppendLine($"{property.Name} = {property.GetValue(sampleInfo, null)}");
                        }
                    catch
                        {
                        }
                    }
                }
            catch
                {
                }
            return stringBuilder.ToString();
            }

        /// <summary>
        /// Builds the audit text as a vial line (a generic text when the vial number is empty),
        /// then channel, project and method lines, and writes it as one audit entry.
        /// </summary>
        private void WriteSampleAuditMessage(ISampleInfo sampleinfo, VialInfo vialInfo)
            {
            var messageBuilder = new StringBuilder();
            messageBuilder.AppendLine(string.IsNullOrEmpty(vialInfo.Number) ?
                Resources.AnalysisPreparation :
                string.Format(Resources.AnalysisPreparationLog, vialInfo.Number));
            messageBuilder.AppendLine(string.Format(Resources.ChannelsLog, sampleinfo.Channels));
            messageBuilder.AppendLine(string.Format(Resources.ProjectLog, sampleinfo.Project));
            messageBuilder.Append(string.Format(Resources.MethodLog, sampleinfo.Method));
            TaskManagerAudit.Start(messageBuilder.ToString());
            }

        /// <summary>
        /// Loops until the channel stage is Ready or a stop is pending. A false result from
        /// CheckReady ends the wait. A null result means it re-sent the method or started the
        /// instrument, so the loop simply checks again. A true result is confirmed after a
        /// five-second wait by a second CheckReady. If the stage fell back into Stabilization
        /// meanwhile, that second check acts and the loop repeats.
        /// </summary>
        private bool WaitReady(int startChannel, string method)
            {
                do
                {
                    var waitResult = CheckReady(startChannel, method);
                    if (waitResult != null)
                    {
                        if (!waitResult.Value)
                        {
                            return false;
                        }
                        if (_stopPending)
                        {
                            return false;
                        }
                        WaitTime(5, 0xFF33FF33);
                        EventsLogger.Info(this, "Проверяем готовность.");
                        waitResult = CheckReady(startChannel, method);
                        if (waitResult != null && !waitResult.Value)
                        {
                            return false;
                        }
                    }
                } while (Instrument.Stage[startChannel - 1] != InstrumentStage.Ready && !_stopPending);
            return true;
            }

        /// <summary>
        /// Polls every 500 ms until the channel is Ready, in Stabilization, or over the ready time
        /// limit, and returns false on stop. Over the limit, it logs the parameters out of range,
        /// re-sends and runs the method, and returns null (false if the run is not confirmed). In
        /// Stabilization, it waits three seconds, sends Start, waits five more and returns null.
        /// Otherwise the channel is Ready and it returns true.
        /// </summary>
        private bool? CheckReady(int startChannel, string method)
            {
            EventsLogger.Info(this, "Ожидаем готовность или ожидание.");
            if (!WaitHelper.Wait(() => Instrument.Stage[startChannel - 1] == InstrumentStage.Ready || Instrument.Stage[startChannel - 1] == InstrumentStage.Stabilization || IsOwerTime(startChannel), 500, () => _stopPending))
                {
                return false;
                }
            if (IsOwerTime(startChannel))
                {
                EventsLogger.Info(this, "Превышено время ожидания готовности {0} минут. Режим будет передан ещё раз.", ReadyWaitingMaxTime);
                EventsLogger.Info(this, "Параметры вне нормы: " + string.Join("; ",
                    _instrument.Params.ToArray().Where(p => p.Wrong).
                        Select(p => string.Format("{0} {1} --> {2}", p, p.Measured, p.Controlled))));
                MethodHelper.GetMode(MethodHelper.GetPackage(method), out string mode);
                TransferMethod(method, mode);
                if (!RunMethod(startChannel))
                    {
                    return false;
                    }
                return null;
                }
            if (Instrument.Stage[startChannel - 1] == InstrumentStage.Stabilization)
                {
                EventsLogger.Info(this, "Прибор на этапе Ожидание");
                WaitTime(3, 0xFF33FF33);
                EventsLogger.Info(this, "Выводим прибор из ожидания. Даём команду Старт");
                Instrument.Start(startChannel);
                WaitTime(5, 0xFF33FF33);
                return null;
                }
            return true;
            }

        /// <summary>
        /// Over time applies only while re-transfer is enabled: the channel is not Ready and its
        /// Instrument.Time is beyond ReadyWaitingMaxTime minutes. For example, 61 minutes against
        /// the default 60.
        /// </summary>
        private bool IsOwerTime(int startChannel)
            {
            if (!TransferMethodAgainIfNotReady)
                {
                return false;
                }
            return Instrument.Stage[startChannel - 1] != InstrumentStage.Ready && Instrument.Time[startChannel - 1].TotalMinutes > ReadyWaitingMaxTime;
            }

        /// <summary>
        /// Sleeps about time seconds in one-second steps and shows the remaining seconds as a popup
        /// at each step. A stop ends it after the current second, and the popup is cleared at the
        /// end.
        /// </summary>
        private void WaitTime(int time, uint color)
            {
            EventsLogger.Info(this, "Ожидаем {0} секунд.", time);
            for (var i = 0; i < time; i++)
                {
                MessageHelper.PopupMessage((time - i) + "", Ph.P(), color);
                Thread.Sleep(1000);
                if (_stopPending)
                    {
                    break;
                    }
                }
            MessageHelper.PopupMessage("", Ph.P(), 0xFFFF0000);
            }

        /// <summary>
        /// Waits until the channel is Ready, then puts one handler on both SequenceStarted and
        /// Started and sends Start. It then polls every 100 ms until the handler has seen this
        /// channel start. It gives up on stop or after 20 seconds counted from the Ready state, and
        /// the handlers are removed in every case.
        /// </summary>
        public bool TryStart(IPeripheryPlugin sender, int channel)
            {
            if (!WaitHelper.Wait(() => Instrument.Stage[channel - 1] == InstrumentStage.Ready, 500, () => _stopPending))
                {
                return false;
                }
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            bool sequenceStarted = false;
            var handler = new InstrumentMultiStartEventHandler((instrument, args) =>
                {
                // Starts reported for other channels are ignored.
                if (args.StartChannel == channel)
                    {
                    sequenceStarted = true;
                    }
                });
            try
                {
                _instrument.SequenceStarted += handler;
                _instrument.Started += handler;
                _instrument.Start(channel);
                EventsLogger.Info(this, "Передан старт по каналу {0} {1}", channel, sender.Name);
                return WaitHelper.Wait(() => sequenceStarted, 100, () => _stopPending || stopwatch.Elapsed.TotalSeconds > 20);
                }
            finally
                {
                _instrument.SequenceStarted -= handler;
                _instrument.Started -= handler;
                }
            }

        /// <summary>
        /// Goes to the log, whose OnLogMessage handler from the constructor forwards it to the
        /// scheduler log while a log event is open.
        /// </summary>
        public IPeripheryLogEntry LogMessage(PeripheryLogMessageType messageType, string message)
            {
            return _taskManagerLog.LogMessage(messageType, message);
            }

        public string GetPeripheryMode(IAnalysisProcessor processor, int startChannel)
            {
            return _peripheryModes[startChannel];
            }

        public bool RepeatCurrentTask(int startChannel)
            {
            return false;
            }

        public bool SkipCurrentTask(int startChannel)
            {
            return false;
            }
        /// <summary>
        /// Reads the whole file as UTF-8 XML and moves its events and flags into this instance
        /// through CopyTaskManager. The file is opened with shared read-write access. Exceptions
        /// such as a missing file propagate, so the result is true whenever the method returns.
        /// </summary>
        public bool Load(string fileName)
            {
            using (FileStream iterationsDictionaryFileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                byte[] bytes = new byte[iterationsDictionaryFileStream.Length];
                iterationsDictionaryFileStream.Read(bytes, 0, bytes.Length);
                CopyTaskManager(TaskManager.Deserialize(Encoding.UTF8.GetString(bytes)), this);
                }
            return true;   
            }
        public string SchedulerFileName { get; set; }
        /// <summary>
        /// Returns the sample last prepared on the channel, or null. It first fills the comment
        /// tags: the analysis number (the plugin's CurrentAnalysis + 1), the current vial, that
        /// vial's preparation count, and the port device numbers joined by " - ". The replacement
        /// changes the stored sample itself, so once filled the values stay fixed on that object.
        /// Example: vial 12 prepared a third time gives 12 and cycle 3. Failures during replacement
        /// are swallowed.
        /// </summary>
        public ISampleInfo GetCurrentSampleInfo(int startChannel)
            {
            ISampleInfo sampleInfo;
            var result = _sampleInfos.TryGetValue(startChannel, out sampleInfo) ? sampleInfo : null;
            var vial = GetVialNumber(null, startChannel);
            var cycle = GetVialSampleNumber(null, startChannel, vial);
            var analysisNumber = Plugin.CurrentAnalysis + 1;
            // Finds the J parameters named Channel that are assigned this channel, then the InPort
            // parameter with the same device number.
            var ports = _instrument.Params.ToArray().Where(p => p.Id.DeviceId == "J" && p.Id.ParamId == "Channel" && Equals(p.Assigned, startChannel))
                .Select(p => _instrument.Params["J", p.Id.DeviceNumber, "InPort"]).Where(p => p != null).ToArray();
            if (result != null)
                {
                try
                    {
                    result.Comments = result.Comments.Replace(CommentTag.AnalysisNumber.ToCommentString(), analysisNumber.ToString()).Replace(CommentTag.VialNumber.ToCommentString(), vial).Replace(CommentTag.CycleNumber.ToCommentString(), cycle.ToString()).Replace(CommentTag.PortNumber.ToCommentString(), string.Join(" - ", ports.Select(p => p.Id.DeviceNumber)));
                    }
                catch
                    {
                    }
                }
            return result;
            }

        /// <summary>
        /// Counts preparations per vial on each channel. The first sighting of a vial gives 1 and
        /// each later one adds 1, and that vial becomes the channel's current one. Empty numbers
        /// are ignored and keep the previous current vial. Example: vials 3, 3, 5 on one channel
        /// leave current vial 5 with counts 3→2 and 5→1.
        /// </summary>
        private void AddVial(int startChannel, string vialNumber)
            {
            try
                {
                if (string.IsNullOrEmpty(vialNumber))
                    return;
                VialNumbersInfo currentInfo;
                if (!_vialInfos.TryGetValue(startChannel, out currentInfo))
                    {
                    currentInfo = new VialNumbersInfo();
                    _vialInfos[startChannel] = currentInfo;
                    }
                currentInfo.CurrentVialNumber = vialNumber;
                int currentValue;
                _vialInfos[startChannel].VialSampleNumbers[vialNumber] = !currentInfo.VialSampleNumbers.TryGetValue(vialNumber, out currentValue) ? 1 : _vialInfos[startChannel].VialSampleNumbers[vialNumber] + 1;
                }
            catch (Exception e)
                {
                EventsLogger.Error(this, e, "{3b89a8a7-400e-47e0-b355-9dab90915bc8}");
                }
            }
        /// <summary>
        /// Null when the channel has no recorded vial; the processor argument is not used.
        /// </summary>
        public string GetVialNumber(IAnalysisProcessor processor, int startChannel)
            {
            VialNumbersInfo sampleInfo;
            return !_vialInfos.TryGetValue(startChannel, out sampleInfo) ? null : sampleInfo.CurrentVialNumber;
            }
        /// <summary>
        /// Returns -1 when the channel or the vial has no count; otherwise it returns how many
        /// times AddVial saw the vial on that channel.
        /// </summary>
        public int GetVialSampleNumber(IAnalysisProcessor processor, int startChannel, string vialNumber)
            {
            VialNumbersInfo result;
            if (!_vialInfos.TryGetValue(startChannel, out result))
                return -1;
            int currentValue;
            return !result.VialSampleNumbers.TryGetValue(vialNumber, out currentValue) ? -1 : currentValue;
            }

        public TaskManagerLog Log { get { return _taskManagerLog; } }

        public event EventHandler SequenceStarted;
        

        /// <summary>
        /// Resets iteration cycles and opens a new iteration sequence before notifying subscribers.
        /// </summary>
        protected virtual void RaiseSequenceStarted()
            {
            _iterations.ResetCycles();
            _iterations.StartSequence();
            var handler = SequenceStarted;
            if (handler != null)
                handler(this, EventArgs.Empty);
            }

        public event EventHandler SequenceFinished;
        /// <summary>
        /// Also resets iteration cycles. In cycled mode the active engine raises it on each empty
        /// pick, and it raises it once when it exits.
        /// </summary>
        protected virtual void RaiseSequenceFinished()
            {
            _iterations.ResetCycles();
            var handler = SequenceFinished;
            if (handler != null)
                handler(this, EventArgs.Empty);
            }
        public event Action<EventFinishedEventArgs> EventFinished;

        /// <summary>
        /// Resets iteration cycles and reports that a round of Ready or time events was completed;
        /// GetNextEvent raises it.
        /// </summary>
        protected virtual void RaiseCycleFinished()
        {
            _iterations.ResetCycles();
            var handler = CycleFinished;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
        public event EventHandler CycleFinished;
        /// <summary>
        /// Set only inside this class; IScheduler.GetStatus reports it as a ushort.
        /// </summary>
        [XmlIgnore]
        public TaskManagerState State
            {
            get { return _state; }
            private set { SetProperty(ref _state, value); }
            }
        protected virtual void RaiseEventFinished(EventFinishedEventArgs args)
            {
            var handler = EventFinished;
            if (handler == null)
                return;
            handler(args);
            }

        /// <summary>
        /// Moves the events rather than copying them: each is removed from source, which unhooks it
        /// there, and added to target, and then target's old events are removed. The flags are
        /// copied after IsCycled, so a set switch-off flag leaves target not cycled. Toggling the
        /// first event's selection raises EventPropertyChanged, which loads its settings into
        /// target's Plugin, so Plugin must be set.
        /// </summary>
        public static void CopyTaskManager(TaskManager source, TaskManager target)
            {
            var events = target.Events.ToArray();
            foreach (var taskEvent in source.Events.ToArray())
                {
  
                source.Events.Remove(taskEvent);
                target.Events.Add(taskEvent);
                }
            events.ProcessAll(@event => target.Events.Remove(@event));
            target.IsCycled = source.IsCycled;
            target.SwitchOffChromatograph = source.SwitchOffChromatograph;
            target.SwitchOffComputer = source.SwitchOffComputer;
            if (target.Events.Any())
                {
                target.Events[0].IsSelected = false;
                target.Events[0].IsSelected = true;
                }
            }
        [XmlIgnore]
        public object SchedulerSettings { get; private set; }

        public void InformCalculationComplete(IAnalysisProcessor processor, string chromatogram)
            {
            }

        public void Dispose()
            {
            }

        /// <summary>
        /// These IScheduler members forward to Plugin and need it to be set.
        /// </summary>
        string IScheduler.GetPluginName(IAnalysisProcessor processor)
            {
            return Plugin.Name;
            }

        string IScheduler.GetPluginIcon(IAnalysisProcessor processor)
            {
            return Plugin.Icon;
            }

        int IScheduler.AnalysesCount
            {
            get { return Plugin.AnalysesCount; }
            }

        int IScheduler.CurrentAnalysis
            {
            get { return Plugin.CurrentAnalysis; }
            }
        }
    }
