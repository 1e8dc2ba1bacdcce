/*
 * Runs a sequence on its own worker thread. Start marks every analysis Waiting and launches Work,
 * which walks the analyses in list order and, for each active one, each cycle and each vial
 * number, configures the analysis mode, has the master prepare and start an injection on channel
 * 1, and follows the instrument stage until the run ends. Stop, Pause and Resume only set flags
 * that Work polls, so they take effect at its next check. Statuses are written onto the shared
 * Analysis objects and reported through log entries updated in place.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Common.Helpers;
using NotifyPropertyChanged = Welnovel.Panel.Periphery.Common.NotifyPropertyChanged;

namespace AS2MOld
{
    public class Engine : NotifyPropertyChanged
    {
        public Engine(Settings settings, IPeripheryPluginMaster master, AS2MOldPlugin plugin)
        {
            _settings = settings;
            _master = master;
            _plugin = plugin;
        }

        public void Start()
        {
            lock (this)
            {
                _master.LogMessage(PeripheryLogMessageType.Info, "Старт серии");
                // Flags are cleared before the thread starts, so a Stop or Pause left from a
                // previous run does not affect this one.
                _isPaused = false;
                _stopPending = false;
                _settings.Analyses.All(a =>
                {
                    a.Status = AnalysisStatus.Waiting;
                    return true;
                });

                CurrentAnalysis = _settings.Analyses.FirstOrDefault();

                // A still-running previous worker is aborted before the new one is created.
                if (_workThread != null && _workThread.IsAlive)
                {
                    _workThread.Abort();
                }

                _workThread = PanelThreadHelper.StartThread(Work, _plugin.Name);
            }
        }

        public void Stop()
        {
            // Work checks this before each analysis and through the cancel predicate of its waits,
            // so a stop lands at the next such check.
            _stopPending = true;
        }

        public void Pause()
        {
            _isPaused = true;
        }

        public void Resume()
        {
            _isPaused = false;
        }

        public Analysis CurrentAnalysis
        {
            get
            {
                return _currentAnalysis;
            }

            set
            {
                SetProperty(ref _currentAnalysis, value, "CurrentAnalysis");
            }
        }
        
        public void Inform(ChromEvent chromEvent)
        {
            _lastChromEvent = chromEvent;
        }

        private void Work()
        {
            // The outer catch logs any exception as an error message so it does not escape the
            // worker thread.
            try
            {
                try
                {
                    CurrentAnalysisNumber = 0;
                    IsBusy = true;
                    _settings.IsBusy = true;
                    Analysis analysis;
                    Int32 index = 0;
                    // One log entry per vial: the first StatusMessage of each vial passes null to
                    // create it, and later calls overwrite it with the newer status.
                    IPeripheryLogEntry logEntry = null;
                    Int32 currentVial = 1;
                    // The loop advances by index, which the finally below sets to the position
                    // after the current analysis; that is also what moves past inactive rows
                    // skipped with continue.
                    while ((analysis = GetNextAnalysis(index)) != null)
                    {
                        if (_stopPending)
                        {
                            break;
                        }

                        try
                        {
                            if (!analysis.IsActive)
                            {
                                continue;
                            }

                            // Vial items are expanded once per analysis, for example 1;4-2 becomes
                            // 1, 4, 3, 2, and the same list is replayed for each cycle.
                            var vials =
                                analysis.Vials
                                    .SelectMany(v => v.Vials)
                                    .ToArray();

                            for (Int32 cycle = 0; cycle < analysis.Cycles; cycle++)
                            {
                                analysis.CurrentVial = 0;
                                foreach (var vial in vials)
                                {
                                    try
                                    {
                                        currentVial = vial;

                                        // Fixed five-second delay before each vial; a pause is
                                        // only noticed after it.
                                        Thread.Sleep(5000);
                                        if (_isPaused)
                                        {
                                            analysis.Status = AnalysisStatus.Paused;
                                            // When the wait reports failure Work returns at once;
                                            // the finally blocks below still run.
                                            if (
                                              !WaitHelper.Wait(() => _isPaused == false,
                                                                        1000, () => _stopPending))
                                            {
                                                return;
                                            }
                                        }

                                        analysis.Status = AnalysisStatus.RunMethod;
                                        logEntry = StatusMessage(null, analysis, currentVial);
                                        // The mode is looked up by the analysis's ModeId and
                                        // narrowed to this single vial with one injection, then
                                        // sent serialized to the periphery through the callback
                                        // PrepareAnalysis receives.
                                        var mode = _settings.Modes[analysis.ModeId];
                                        mode.FirstVial = currentVial;
                                        mode.LastVial = currentVial;
                                        mode.InjectionsCount = 1;
                                        mode.Volume = analysis.SampleInfo.SampleVolume;

                                        // A false result from PrepareAnalysis ends the whole
                                        // sequence, not just this vial.
                                        if (
                                            !_master.PrepareAnalysis(_plugin, analysis.SampleInfo, 1,
                                                                     new VialInfo {Number = currentVial + String.Empty}, true,
                                                                     () => _master.DataToPeriphery(_plugin, Serializer.SerializeToByteArray(mode))))
                                        {
                                            return;
                                        }

                                        analysis.Status = AnalysisStatus.Sampling;
                                        StatusMessage(logEntry, analysis, currentVial);
                                        CurrentAnalysis = analysis;
                                        _master.TryStart(_plugin, 1);
                                        // Waits for stage 1 to reach the value 9 after TryStart,
                                        // then below for it to leave that value, polling with an
                                        // interval of 100.
                                        if (
                                            !WaitHelper.Wait(() => _master.GetStage(1) == (InstrumentStage) 9, 100,
                                                             () => _stopPending))
                                        {
                                            return;
                                        }

                                        analysis.Status = AnalysisStatus.Analysis;
                                        StatusMessage(logEntry, analysis, currentVial);
                                        analysis.Status = AnalysisStatus.Analysis;
                                        StatusMessage(logEntry, analysis, currentVial);

                                        if (
                                            !WaitHelper.Wait(() => _master.GetStage(1) != (InstrumentStage)9, 100,
                                                             () => _stopPending))
                                        {
                                            return;
                                        }

                                        analysis.Status = AnalysisStatus.Finished;
                                        StatusMessage(logEntry, analysis, currentVial);
                                    }
                                    finally
                                    {
                                        // Runs even when the vial ends early, so the overall and
                                        // per-analysis vial counters advance for every vial
                                        // attempted.
                                        CurrentAnalysisNumber++;
                                        analysis.CurrentVial++;
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // A stop requested at any point marks the analysis Interrupted, which
                            // StatusMessage logs as an error; inactive rows leave no log line.
                            if (_stopPending)
                            {
                                analysis.Status = AnalysisStatus.Interrupted;
                            }

                            index = _settings.Analyses.IndexOf(analysis) + 1;
                            if (analysis.Status != AnalysisStatus.NotActive)
                            {
                                StatusMessage(logEntry, analysis, currentVial);
                            }
                        }
                    }
                }
                finally
                {
                    // Runs on every exit, including the early returns: stops the master's
                    // sequences, clears both busy flags and refreshes command states.
                    _master.StopSequences();
                    IsBusy = false;
                    _settings.IsBusy = false;
                    CommandManager.InvalidateRequerySuggested();
                    CurrentAnalysisNumber = 0;
                }
            }
            catch (Exception ex)
            {
                _master.LogMessage(PeripheryLogMessageType.Error, ex.Message);
            }
        }

        internal int CurrentAnalysisNumber { get; private set; }

        private IPeripheryLogEntry StatusMessage(IPeripheryLogEntry logEntry, Analysis analysis, Int32 vialNumber)
        {
            // Missing and Interrupted are logged as errors, everything else as info; vial 3 while
            // sampling gives "3 - " followed by the converter text for Sampling.
            var type = analysis.Status == AnalysisStatus.Missing || analysis.Status == AnalysisStatus.Interrupted
                ? PeripheryLogMessageType.Error
                : PeripheryLogMessageType.Info;
            var message =
                String.Format("{0} - {1}", vialNumber,
                              ConvertToString(analysis.Status));
            // A new entry is logged only when none is given; otherwise the existing entry is
            // rewritten with the current time, type and text.
            if (logEntry == null)
            {
                logEntry = _master.LogMessage (type, message);
            }
            else
            {
                logEntry.Time = DateTime.Now;
                logEntry.Type = type;
                logEntry.Message = message;
            }
            return logEntry;
        }

        private static string ConvertToString(Object source)
        {
            // Goes through the type's TypeConverter, so the status text comes from whatever
            // converter is registered for the enum.
            return TypeDescriptor.GetConverter(source.GetType()).ConvertToString(source);
        }

        private Analysis GetNextAnalysis(int index)
        {
            // Returns null past the end, which ends the loop in Work.
            return index >= _settings.Analyses.Count ? null : _settings.Analyses[index];
        }

        private readonly AS2MOldPlugin _plugin;
        private Boolean _stopPending;
        private Boolean _isBusy;
        private ChromEvent _lastChromEvent;
        private Analysis _currentAnalysis;
        private Thread _workThread;
        private readonly Settings _settings;
        private readonly IPeripheryPluginMaster _master;

        public Boolean IsBusy
        {
            get { return _isBusy; }

            set { SetProperty(ref _isBusy, value, "IsBusy"); }
        }

        public Settings Settings
        {
            get
            {
                return _settings;
            }
        }

        public string GetState()
        {
            return Serializer.SerializeToStrig(_settings);
        }

        private Boolean _isPaused;
    }
}
