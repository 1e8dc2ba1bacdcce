/*
 * Builds one scheduler from a settings string or its saved file, wires it to the instrument and
 * its peripheral devices, and serves the analysis side's queries about running tasks, vials and
 * chromatograms. The constructor deserializes the scheduler, runs InitScheduler, and then, if an
 * instrument is given, creates the instrument, direct and passive peripheral managers and
 * subscribes to instrument start/stop. Instrument start/stop events fan out to every connected
 * device. Calibrations are kept apart from the scheduler file: they go to peripheral storage when
 * settings are stored and are read back on every init or Load. Dispose undoes the handler
 * subscriptions made by the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Analysing.Helpers;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.Scheduler.Communication;
using Welnovel.Panel.Scheduler.Engines;
using Welnovel.Panel.Scheduler.Helpers;
using Welnovel.Panel.Scheduler.Log;
using Welnovel.Panel.Scheduler.Tasks.Analysis;
using Welnovel.Panel.Session;



using Serializer = Welnovel.Panel.Common.Primitives.Helpers.Serializer;

namespace Welnovel.Panel.Scheduler.Model
{


    public class SchedulerManager : SchedulerElement, IDisposable, IScheduler, IPeripheralSchedulerControl
    {
        private readonly IPeripheralSupport _instrument;
        

        private readonly AnalysisProcessorManager _analysisProcessorManager;

        private readonly string _profileFileName;
        private readonly string _profileName;

        private readonly IPeripheralStorage _storage;
        /// <summary>
        /// Replaced by Load, so callers should read the Scheduler property each time instead of
        /// caching the instance.
        /// </summary>
        private Scheduler _scheduler;

        private readonly InstrumentPeripheralManager _instrumentPeripheralManager;
        private readonly DirectPeripheralManager _directPeripheralManager;
        private readonly PassivePeripheralManager _passivePeripheralManager;
        private readonly SchedulerAnalysisPreparer _analysisPreparer;
        private readonly PeripheralDeviceFactory _deviceFactory;

        private SchedulerLogWriter _log;

        /// <summary>
        /// Chromatogram files added in SetCurrentChromatogram and removed again in
        /// InformCalculationComplete, so it holds those still awaiting calculation.
        /// </summary>
        private readonly List<string> _recordingChromatograms = new List<string>();

        public SchedulerManager(IPeripheralSupport instrument, 
            AnalysisProcessorManager analysisProcessorManager, 
            ObservableCollection<ConnectionParameters> connections,
            string schedulerSettings, 
            string profileFileName, 
            string profileName, 
            IPeripheralStorage storage,
            object profile)
        {

            GlobalEvents.OnEvent += OnGlobalEvent;
            StoreManager.SettingsStored += StoreManagerSettingsStored;

            _deviceFactory = new PeripheralDeviceFactory(storage, this);
            _deviceFactory.DevicesCollectionChanged += FactoryDevicesCollectionChanged;
            _instrument = instrument;
            _analysisProcessorManager = analysisProcessorManager;
            _profileFileName = profileFileName;
            _profileName = profileName;
            _storage = storage;
            Profile = profile;
            // The settings string is parsed first; if it names an existing file, the file's
            // contents replace it below.
            _scheduler = SchedulerSerializer.Deserialize<Scheduler>(schedulerSettings);
            StoreManager.NeedStoreSettings += o =>
            {
                // Calibrations are written under this storage key, and InitScheduler reads them
                // back from the same key, so both places must use the same literal.
                storage["SchedulerCalibrations_{2E117029-3FA9-43D0-9816-75506E6666D4}"] = Serializer.SerializeToStrig(_scheduler.Calibrations);
            };
            var btnFileName = _scheduler.FileName;
            if (File.Exists(btnFileName))
            {
                try
                {
                    _scheduler = SchedulerSerializer.DeserializeF<Scheduler>(btnFileName);
                    // The file's copy gets FileName set from the path it was actually read from,
                    // so a later store saves back to that path.
                    _scheduler.FileName = btnFileName;
                }
                catch (Exception ex)
                {
                    EventsLogger.Error(this, ex, "{364E11C3-9B4F-40F1-A4D6-5F13B8B0D67D}");
                }
            }
            else
            {
                // "Default" marks a scheduler with no file; StoreManagerSettingsStored skips
                // saving it.
                _scheduler.FileName = "Default";
            }
            _scheduler = InitScheduler(_scheduler, storage);
            // Guarantees at least one event exists for code that works on the event list.
            if (_scheduler.Events.Count == 0)
                _scheduler.Events.Add(new SchedulerEvent());

            // With no instrument the peripheral managers and the analysis preparer stay null.
            // ConnectedDevices and the instrument callbacks use them, so they cannot be used in
            // that case.
            if (instrument == null)
                return;
            _instrumentPeripheralManager = new InstrumentPeripheralManager(instrument, _deviceFactory);
            _instrumentPeripheralManager.DevicesCollectionChanged += DevicesCollectionChanged;
            

            _directPeripheralManager = new DirectPeripheralManager(connections, instrument, _deviceFactory);
            _directPeripheralManager.DevicesCollectionChanged += DevicesCollectionChanged;
            

            _passivePeripheralManager = new PassivePeripheralManager(instrument,  _deviceFactory);
            
            _analysisPreparer = new SchedulerAnalysisPreparer(this, _instrument, _analysisProcessorManager);

            
            if (_instrument != null)
            {
                _instrument.Started += InstrumentStarted;
                _instrument.Stopped += InstrumentStopped;
            }
        }

        public object Profile { get; }

        private void InstrumentStopped(object instrument, InstrumentMultiStartEventArgs e)
        {
            // The array snapshot lets devices change their collections while being informed; the
            // second delegate logs each failure reported by ProcessAll.
            ConnectedDevices.ToArray().ProcessAll(
                d => d.Key.InformEvent(GCEvents.StopAnalysis, e.StartChannel),
                exception => EventsLogger.Error(this, exception, "{06DE7FF2-F273-4B81-9C2F-4464100F8FBC}"));
            // While the scheduler runs, the channel's sample info is kept for the tasks still
            // using it; otherwise it is cleared. Channels are 1-based and cache slots 0-based, so
            // channel 1 clears slot 0.
            if (IsBusy)
                return;
            SampleInfoCache.SetSampleInfo(e.StartChannel - 1, null);
        }

        private void InstrumentStarted(object instrument, InstrumentMultiStartEventArgs e)
        {
            EventsLogger.Debug(this, "InstrumentStarted+");
            ConnectedDevices.ToArray().ProcessAll(
                d => d.Key.InformEvent(GCEvents.StartAnalysis, e.StartChannel),
                exception => EventsLogger.Error(this, exception, "{E6C24DEF-2A34-40C2-A801-7CE686847288}"));
            EventsLogger.Debug(this, "InstrumentStarted-");
        }

        private void FactoryDevicesCollectionChanged()
        {
            RaisePropertyChanged(DevicesProperty);
        }


        public const string ConnectedDevicesProperty = "ConnectedDevices";

        public const string DevicesProperty = "Devices";

        private void DevicesCollectionChanged(IPeripheralDeviceManager obj)
        {
            RaisePropertyChanged(ConnectedDevicesProperty);
        }

        public void CreateNewLog()
        {
            
            // The writer is built on the panel thread, and the property change is raised only
            // after Invoke returns.
            PanelThreadHelper.Invoke(() =>
            {
                _log = new SchedulerLogWriter(_profileName, _profileFileName, _profileName, "", _instrument.SerialNumber);
            });
            RaisePropertyChanged("Log");
            ConnectedDevices.ToArray()
                .ProcessAll(d =>
                    {
                        // Removing before adding keeps one subscription per device when
                        // CreateNewLog is called repeatedly.
                        d.Key.OnMessage -= OnDeviceMessage;
                        d.Key.OnMessage += OnDeviceMessage;
                    }, null);
        }

        private void OnDeviceMessage(IPeripheralDevice peripheralDevice, bool isError, string message)
        {
            // Device messages arriving before CreateNewLog has run are dropped.
            if (_log == null)
                return;
            _log.NewMessage(
                message,
                isError,
                $"{peripheralDevice.Name} - {peripheralDevice.Communication.Channel?.Name}");
        }

        public SchedulerLogWriter Log => _log;

        /// <summary>
        /// Sets this manager as parent, restores stored calibrations, expands analysis-task cycles
        /// into separate tasks and initializes every task, returning the same instance. Used by
        /// both the constructor and Load.
        /// </summary>
        private Scheduler InitScheduler(Scheduler scheduler, IPeripheralStorage storage)
        {
            scheduler.Parent = this;
            //передаем в сериализованные объекты общие настройки планировщика
            try
            {
                // A null deserialization result keeps the calibrations that came with the
                // scheduler; a thrown error is logged and also keeps them.
                scheduler.Calibrations = Serializer.DeserializeFromString<Calibrations>(storage["SchedulerCalibrations_{2E117029-3FA9-43D0-9816-75506E6666D4}"]) ?? scheduler.Calibrations;

            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{C19D679B-8213-43FC-A4B3-17F04D50C3D8}");
            }
            foreach (var e in scheduler.Events)
            {
                // ToArray snapshots the analysis tasks, because the loop inserts into e.Tasks
                // while it runs.
                foreach (var t in e.Tasks.OfType<AnalysisTask>().ToArray())
                {
                    var tasks = t.GetCyclesTasks().ToArray();
                    if (tasks.Length == 0)
                        continue;
                    for (int i = 0; i < tasks.Length; i++)
                    {
                        // Each cycle task goes right after its parent, in order: a task at index 2
                        // with three cycle tasks puts them at 3, 4 and 5. IndexOf is re-read each
                        // pass because inserts before the parent shift it.
                        var pos = e.Tasks.IndexOf(t) + i + 1;
                        // Copies for the closure, so the delegate uses this pass's index and
                        // event.
                        var i1 = i;
                        var e1 = e;
                        PanelThreadHelper.Invoke(() =>
                        {
                            e1.Tasks.Insert(pos, tasks[i1]);
                        });
                        Thread.Sleep(1);
                    }
                }
            }
            // Runs after the cycle expansion so the inserted tasks are initialized too.
            scheduler.Events.SelectMany(e => e.Tasks).ProcessAll(t => t.Initialize(), exception => EventsLogger.Error(this, exception, "{31acf4b1-a7ac-4b63-a07d-354e63e1d4a1}"));
            return scheduler;
        }

        public PeripheralDeviceFactory DeviceFactory => _deviceFactory;
        

        public DirectPeripheralManager DirectPeripheralManager => _directPeripheralManager;
        

        public InstrumentPeripheralManager InstrumentPeripheralManager => _instrumentPeripheralManager;
       
        public Scheduler Scheduler => _scheduler;

        public void Dispose()
        {
            // Without an instrument the peripheral managers were never made; only the store and
            // global handlers are removed.
            if (_instrument != null)
            {
                _instrumentPeripheralManager.Dispose();
                _instrumentPeripheralManager.DevicesCollectionChanged -= DevicesCollectionChanged;
                _directPeripheralManager.Dispose();
                _directPeripheralManager.DevicesCollectionChanged -= DevicesCollectionChanged;
                _passivePeripheralManager.Dispose();
                _instrument.Started -= InstrumentStarted;
                _instrument.Stopped -= InstrumentStopped;
            }
            StoreManager.SettingsStored -= StoreManagerSettingsStored;
            GlobalEvents.OnEvent -= OnGlobalEvent;
        }

        private void OnGlobalEvent(string id, object arg2)
        {
            // Only these two ids act; any other id is ignored.
            if (id == "StopScheduler")
            {
                EventsLogger.Info(this, $"Остановка планировщика по глобальному событию StopScheduler от {arg2}");
                Stop();
            }
            if (id == "PauseScheduler")
            {
                EventsLogger.Info(this, $"Пауза планировщика по глобальному событию PauseScheduler от {arg2}");
                Pause();
            }
        }

        private void StoreManagerSettingsStored(object obj)
        {
            if (_scheduler.FileName != "Default")
                Save(_scheduler.FileName);
        }

        /// <summary>
        /// Получить инструмент
        /// </summary>
        public IPeripheralSupport Instrument => _instrument;

        internal SchedulerAnalysisPreparer AnalysisPreparer => _analysisPreparer;

        internal AnalysisProcessorManager AnalysisProcessorManager => _analysisProcessorManager;

        string IScheduler.GetSchedulerFileName(IAnalysisProcessor sender, string project)
        {
            // Without a current event there is no scheduler file to report, so null is returned.
            if (Scheduler.CurrentEvent == null)
                return null;
            return AnalysisPreparer.GetSchedulerFileName(sender, project);
        }

        public void Start(bool isRestart = false) => Start();

        public void Start()
        {
            EventsLogger.Info(this, "Старт планировщика по внешней команде");
            Scheduler.Engine.Start(true);
        }

        public void Resume()
        {
            EventsLogger.Info(this, "Resume планировщика по внешней команде");
            // Acts only on a scheduler that is both running and paused; otherwise the call only
            // logs.
            if (Scheduler.IsBusy && Scheduler.IsPaused)
                Scheduler.Engine.Start(true);
        }

        public void Stop()
        {
            EventsLogger.Info(this, "Стоп планировщика по внешней команде");
            Scheduler.Engine.Stop(false);
        }

        /// <summary>
        /// False before a scheduler exists.
        /// </summary>
        public bool IsBusy => _scheduler != null && _scheduler.IsBusy;

        public void LogMessage(string message, bool isError, string messageOwner)
        {
            Log.NewMessage(message, isError, messageOwner);
        }

        public void Pause()
        {
            EventsLogger.Info(this, "Пауза планировщика по внешней команде");
            Scheduler.Engine.Pause();
        }

        /// <summary>
        /// Status code: 0 idle, 1 running, 2 running but paused.
        /// </summary>
        ushort IScheduler.GetStatus()
        {
            if (IsBusy)
                return (ushort)(Scheduler.IsPaused ? 2 : 1);
            return 0;
        }

        /// <summary>
        /// 1 only when the first processing analysis task of the current event has its restart flag
        /// set; no current event or no processing task gives 0.
        /// </summary>
        public ushort GetIsCurrentTaskRepeat() =>
            (ushort)((_scheduler?.CurrentEvent?.Tasks.OfType<AnalysisTask>()
                .FirstOrDefault(t => t.Status == SchedulerTaskStatus.Processing))?.Engine.RestartFlag == true ? 1 : 0);

        /// <summary>
        /// 1 while the current event's engine holds a task being skipped, else 0.
        /// </summary>
        public ushort GetIsSkipNext() => (ushort)(_scheduler?.CurrentEvent?.Engine.SkippingTask == null ? 0 : 1);


        void IScheduler.SetCurrentChromatogram(IAnalysisProcessor processor, string chromatogramFileName)
        {
            // Added before the package checks, so the name is tracked even when the processor
            // carries no AnalysisPackage.
            _recordingChromatograms.Add(chromatogramFileName);
            var package = processor.AnalysisPackage as AnalysisPackage;
            if (package == null)
                return;
            var task = package.AnalysisTask;
            var info = package.SampleInfo as AnalysisSampleInfo;
            if (info != null)
            {
                info.CurrentChromatogram = chromatogramFileName;
                info.Chromatograms.Add(chromatogramFileName);
                // Parent was set to this manager in InitScheduler, so the chromatogram goes to the
                // log of the manager owning the scheduler.
                var parent = _scheduler.GetParent<SchedulerManager>();
                parent?.Log.NewChromatogram(chromatogramFileName, info.LogEvent);
            }
            // Calibrations are told of each new chromatogram with its task and sample info, before
            // the record-started event is raised.
            Scheduler.Calibrations.Engine.InformNewChromatogram(chromatogramFileName, task, package.SampleInfo);
            RaiseChromatogramRecordStarted(info, task.StartChannel, chromatogramFileName);
        }

        internal List<string> RecordingChromatograms => _recordingChromatograms;

        bool IScheduler.GetIsActive() => Scheduler.IsBusy;

        string IScheduler.GetPluginName(IAnalysisProcessor processor)
        {
            var package = processor.AnalysisPackage as AnalysisPackage;
            if (package == null)
                return null;
            var task = package.AnalysisTask;
            return task?.PeripheralPlugin?.Name;
        }

        string IScheduler.GetPluginIcon(IAnalysisProcessor processor)
        {
            var package = processor.AnalysisPackage as AnalysisPackage;
            if (package == null)
                return null;
            var task = package.AnalysisTask;
            return task?.PeripheralPlugin?.Icon;
        }

        int IScheduler.AnalysesCount => 0;

        int IScheduler.CurrentAnalysis => 0;


        public int GetVialSampleNumber(IAnalysisProcessor processor, int startChannel, string vialNumber)
        {
            return 0;
        }

        public string GetVialNumber(IAnalysisProcessor processor, int startChannel)
        {
            var package = processor.AnalysisPackage as AnalysisPackage;
            if (package == null)
                return null;
            var task = package.AnalysisTask;
            if (task?.PeripheralPlugin == null)
                return null;
            return task.CurrentVial.Number.ToString() ?? "";
        }

        public string GetPeripheryMode(IAnalysisProcessor processor, int startChannel)
        {
            var package = processor.AnalysisPackage as AnalysisPackage;
            if (package == null)
                return null;
            var task = package.AnalysisTask;
            if (task?.PeripheralPlugin == null)
                return null;
            return task.GetPeripheralModeText();
        }

        /// <summary>
        /// Returns true only when the scheduler is busy, has a current event and a processing
        /// analysis task on that start channel; that task's cycle step restarts after the
        /// configured repeat delay.
        /// </summary>
        public bool RepeatCurrentTask(int startChannel)
        {
            if (Scheduler == null || !Scheduler.IsBusy)
                return false;
            var e = Scheduler.CurrentEvent;
            if (e == null)
                return false;
            var task = e.Tasks.OfType<AnalysisTask>()
                .FirstOrDefault(t => t.Status == SchedulerTaskStatus.Processing && t.StartChannel == startChannel);
            if (task == null)
                return false;
            task.Engine.RestartCyceStep(Scheduler.Settings.RepeatDelayTime);
            return true;
        }

        /// <summary>
        /// Same lookup as RepeatCurrentTask; the result is whatever the task engine's Interrupt
        /// reports.
        /// </summary>
        public bool SkipCurrentTask(int startChannel)
        {
            if (Scheduler == null || !Scheduler.IsBusy)
                return false;
            var e = Scheduler.CurrentEvent;
            if (e == null)
                return false;
            var task = e.Tasks.OfType<AnalysisTask>()
                .FirstOrDefault(t => t.Status == SchedulerTaskStatus.Processing && t.StartChannel == startChannel);
            if (task == null)
                return false;
            return task.Engine.Interrupt();
        }

        public IAnalysisSampleInfo GetCurrentSampleInfo(IAnalysisProcessor processor, int startChannel)
        {
            // Start channels are 1-based, cache slots 0-based.
            return SampleInfoCache.GetSampleInfo(startChannel - 1);
        }

        /// <summary>
        /// Сохраняем планировщик в файл
        /// </summary>
        public void Save(string fileName)
        {
            // FileName is updated only after the file is written, and on failure the error is
            // logged and FileName stays as it was.
            try
            {
                SchedulerSerializer.Serialize(Scheduler, fileName);
                Scheduler.FileName = fileName;
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{95CE6F77-A665-4208-BE5B-6BB1D49C4847}");
            }
        }

        /// <summary>
        /// Загружаем планировщик из файла
        /// </summary>
        public bool Load(string fileName)
        {
            // The running scheduler is stopped before loading. If loading then fails, the old
            // instance stays in place but stopped, and false is returned.
            _scheduler?.Engine.Stop(false);
            try
            {
                _scheduler = InitScheduler(SchedulerSerializer.DeserializeF<Scheduler>(fileName), _storage);
                RaisePropertyChanged("Scheduler");
                _scheduler.FileName = fileName;
                return true;
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{b4fbbf12-473b-47d3-b9db-d4e733a96121}");
                return false;
            }
        }

        public string SchedulerFileName => _scheduler?.FileName;

        [XmlIgnore]
        public object SchedulerSettings => _scheduler.Settings;

        public void InformCalculationComplete(IAnalysisProcessor processor, string chromatogram)
        {
            _recordingChromatograms.Remove(chromatogram);
        }

        [XmlIgnore, Browsable(false)]
        public IEnumerable<KeyValuePair<IPeripheralDevice, IPeripheralPlugin>> ConnectedDevices => _passivePeripheralManager.Devices
                .Concat(_instrumentPeripheralManager.Devices)
                .Concat(_directPeripheralManager.Devices.Where(d => d.Key.Communication.Channel.IsConnected));

        [XmlIgnore, Browsable(false)]
        public IEnumerable<DeviceBundle> Devices => _deviceFactory.DeveicePluginBundles;

        public event Action<IAnalysisSampleInfo, int, string> ChromatogramRecordStarted;

        protected virtual void RaiseChromatogramRecordStarted(IAnalysisSampleInfo arg1, int arg2, string arg3)
        {
            var handler = ChromatogramRecordStarted;
            if (handler != null) handler(arg1, arg2, arg3);
        }
    }
}
