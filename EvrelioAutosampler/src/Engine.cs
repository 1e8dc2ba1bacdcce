/*
 * Runs the analysis sequence from Settings on a background thread, driving the autosampler through
 * the periphery master one vial at a time and updating each Analysis status and a log entry. Start
 * resets every status to Waiting and launches Work, while Stop, Pause and Resume only set flags
 * that the worker checks between steps and passes to its waits. For each active analysis, each
 * cycle and each vial, Work prepares the run, copies the operative autosampler configuration,
 * overwrites the sequence and program fields, waits for the axes to home, sends the configuration,
 * starts the instrument and follows it through injection, analysis and stop. However Work exits,
 * its outer finally stops the sequences and clears the busy flags.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Common.Helpers;
using Welnovel.VirtualChromatograph.Welratra.Autosampler;
using EvrelioAutosampler.Properties;
using EvrelioAutosampler.Helpers;
using NotifyPropertyChanged = Welnovel.Panel.Common.Helpers.NotifyPropertyChanged;

namespace EvrelioAutosampler
{
    /// <summary>
    /// Inner calculation engine
    /// </summary>
    public class Engine : NotifyPropertyChanged
    {
        private readonly Settings _settings;
        private readonly IPeripheryPluginMaster _master;
        private readonly Plugin _plugin;
        /// <summary>
        /// Set from other threads. It is checked before each analysis and passed as the abort
        /// condition to the waits, so a stop takes effect at the next check rather than at once.
        /// </summary>
        private bool _stopPending;
        private ChromEvent _lastChromEvent;
        private Analysis _currentAnalysis;

        /// <summary>
        /// Creates new instance
        /// </summary>
        /// <param name="settings">Settings</param>
        /// <param name="master">Periphery master</param>
        /// <param name="plugin">Plugin</param>
        public Engine(Settings settings, IPeripheryPluginMaster master, Plugin plugin)
        {
            _settings = settings;
            _master = master;
            _plugin = plugin;
        }

        /// <summary>
        /// Starts work
        /// </summary>
        public void Start()
        {
            // The lock serializes concurrent Start calls.
            lock (this)
            {
                _master.LogMessage(PeripheryLogMessageType.Info, Resources.Engine_Start);
                _isPaused = false;
                _stopPending = false;
                // All with a predicate that always returns true is used only to visit every
                // analysis. Inactive ones still read NotActive through the Status getter.
                _settings.Analyses.All(a =>
                    {
                        a.Status = AnalysisStatus.Waiting;
                        return true;
                    });
                CurrentAnalysis = _settings.Analyses.FirstOrDefault();
                // An earlier worker that is still alive is aborted first, so the new thread does
                // not run the sequence alongside it.
                if (_workThread != null && _workThread.IsAlive)
                {
                    _workThread.Abort();
                }
                // A background thread does not keep the process alive. It is named after the
                // plugin.
                _workThread = new Thread(Work) { IsBackground = true, Name = _plugin.Name };
                _workThread.Start();
            }
        }

        /// <summary>
        /// Stops work
        /// </summary>
        public void Stop()
        {
            // This only sets the flag; Work notices it at its next check or wait and then runs its
            // cleanup.
            _stopPending = true;
        }

        /// <summary>
        /// Paused work
        /// </summary>
        public void Pause()
        {
            _isPaused = true;
        }

        /// <summary>
        /// Resumes paused work
        /// </summary>
        public void Resume()
        {
            _isPaused = false;
        }

        /// <summary>
        /// Gets/sets current analysis
        /// </summary>
        public Analysis CurrentAnalysis
        {
            get { return _currentAnalysis; }
            set { SetProperty(ref _currentAnalysis, value, () => CurrentAnalysis); }
        }

        /// <summary>
        /// Informs engine about chromatogram events
        /// </summary>
        /// <param name="chromEvent"></param>
        public void Inform(ChromEvent chromEvent)
        {
            _lastChromEvent = chromEvent;
        }

        private void Work()
        {
            try
            {
                // Counts the vials handled in this run. It is incremented in the inner finally
                // even when a vial is missing or the run returns.
                CurrentAnalysisNumber = 0;
                IsBusy = true;
                _settings.IsBusy = true;
                Analysis analysis;
                // The position of the next analysis. After each analysis it is recomputed from
                // IndexOf, so it follows the collection if that changes during the run; a removed
                // analysis gives -1, and the run restarts at 0.
                var index = 0;
                // Keeps the last vial number for the final status message written after the
                // analysis.
                var vial = 1;
                IPeripheryLogEntry logEntry = null;
                for (analysis = GetNextAnalysis(index); analysis != null; analysis = GetNextAnalysis(index))
                {
                    // Returning here passes through the outer finally, which cleans up.
                    if (_stopPending)
                    {
                        return;
                    }
                    try
                    {
                        // continue still runs the finally below, which advances the index. The
                        // NotActive status suppresses its log line.
                        if (!analysis.IsActive)
                            continue;

                        // Flattens the vial items into numbers: ConcreteVial 5 and DiapasonVial
                        // 3-1 give 5, 3, 2, 1.
                        var vials = analysis.Vials.SelectMany(v => v.Vials).ToArray();
                        for (var cycle = 0; cycle < analysis.Cycles; cycle++)
                        {
                            analysis.CurrentVial = 0;
                            foreach (int v in vials)
                            {
                                try
                                {
                                    vial = v;
                                    // Pause is checked only when a vial starts. If the wait
                                    // returns false, the whole run ends.
                                    if (_isPaused)
                                    {
                                        analysis.Status = AnalysisStatus.Paused;
                                        if (!WaitHelper.Wait(() => !_isPaused, 1000, () => _stopPending))
                                        {
                                            return;
                                        }
                                    }

                                    analysis.Status = AnalysisStatus.RunMethod;
                                    // Passing null makes a new log entry for this vial, and later
                                    // calls update that same entry in place.
                                    logEntry = StatusMessage(null, analysis, vial);
                                    // The vial number reported here is the rack number that this
                                    // injection takes.
                                    if (!_master.PrepareAnalysis(_plugin, analysis.SampleInfo, 1, new VialInfo { Number = vial + "" }, true, null))
                                    {
                                        // A refusal ends the whole sequence, not just this vial.
                                        return;
                                    }
                                    // Starts from the autosampler's current configuration, so any
                                    // field not overwritten below is sent back unchanged.
                                    var serializeModel = new AutosamplerModel();
                                    serializeModel.Deserialize(_plugin.OperativeAutosampler.Serialize(), null);
                                    analysis.Status = AnalysisStatus.Sampling;
                                    StatusMessage(logEntry, analysis, vial);
                                    CurrentAnalysis = analysis;
                                    // Injection volume and analysis time come from this analysis's
                                    // sample string, reparsed by the master.
                                    var sampleInfo = _master.GetSampleInfo(analysis.Sample, null);
                                    var mode = _settings.Mode;
                                    // The Settings.Mode getter creates a Mode when none is set, so
                                    // this block runs with default wash counts of zero.
                                    if (mode != null)
                                    {
                                        // Limits the instrument's sequence to this single vial
                                        // with one injection. The ushort cast wraps vial numbers
                                        // above 65535.
                                        serializeModel.SampleSequence.StartVial = (ushort)vial;
                                        serializeModel.SampleSequence.EndVial = (ushort)vial;
                                        serializeModel.SampleSequence.NumberOfInjectionsForEachVial = 1;
                                        serializeModel.AnalysisProgram.InjectionVolume = (float)sampleInfo.SampleVolume;
                                        serializeModel.AnalysisProgram.AnalysisTime = (float)sampleInfo.AnalysisTime;
                                        serializeModel.AnalysisProgram.InjectionPortWashesAfterInjection = mode.InjectionPortWashesAfterInjection;
                                        serializeModel.AnalysisProgram.InjectionPortWashesBeforeInjection = mode.InjectionPortWashesBeforeInjection;
                                        serializeModel.AnalysisProgram.WashPortWashesAfterInjection = mode.WashPortWashesAfterInjection;
                                        serializeModel.AnalysisProgram.WashPortWashesBeforeInjection = mode.WashPortWashesBeforeInjection;
                                    }
                                    // Both X and Y motor positions must read below 1 before the
                                    // new configuration is sent.
                                    if (!WaitForAutosamplerZeroPositions())
                                    {
                                        return;
                                    }
                                    // Serialize yields Base64 text, which is decoded here into the
                                    // raw bytes sent to the device.
                                    _master.DataToPeriphery(_plugin, Convert.FromBase64String(serializeModel.Serialize()));
                                    // A fixed 3-second pause before the sequence state is polled.
                                    Thread.Sleep(3000);
                                    if (!WaitHelper.WaitWhile(() => _plugin.OperativeAutosampler.ProgramStatus.CurrentStateOfAnalysisSequence == 1, 1000, 30,
                                                              () => _master.TryStart(_plugin, 1), () => _stopPending))
                                    {
                                        return;
                                    }

                                    var tmpVialNumber = vial;
                                    // Ends when stage 1 reaches Begin or the autosampler reports a
                                    // vial error for this vial number. The local copy is what the
                                    // lambda captures.
                                    if (!WaitHelper.Wait(() => _master.GetStage(1) == InstrumentStage.Begin || _plugin.OperativeAutosampler.Status.VialError == tmpVialNumber, 100, () => _stopPending))
                                    {
                                        return;
                                    }

                                    // A vial error marks the vial Missing. Work waits for the
                                    // autosampler to return to state 0, then continues with the
                                    // next vial, and the finally still advances the counters.
                                    if (_plugin.OperativeAutosampler.Status.VialError == vial)
                                    {
                                        analysis.Status = AnalysisStatus.Missing;
                                        StatusMessage(logEntry, analysis, vial);
                                        if (!WaitForAutosamplerStop())
                                        {
                                            return;
                                        }
                                        continue;
                                    }

                                    analysis.Status = AnalysisStatus.Analysis;
                                    StatusMessage(logEntry, analysis, vial);
                                    // The analysis lasts until stage 1 leaves Begin. After that
                                    // the autosampler must return to sequence state 0 before the
                                    // vial counts as done.
                                    if (!WaitHelper.Wait(() => _master.GetStage(1) != InstrumentStage.Begin, 100, () => _stopPending))
                                    {
                                        return;
                                    }
                                    if (!WaitForAutosamplerStop())
                                    {
                                        return;
                                    }

                                    if (analysis.Status != AnalysisStatus.Missing)
                                    {
                                        analysis.Status = AnalysisStatus.Finished;
                                    }

                                    StatusMessage(logEntry, analysis, vial);


                                }
                                finally
                                {
                                    // Both counters advance whether the vial finished, was missing
                                    // or the run returned.
                                    CurrentAnalysisNumber++;
                                    analysis.CurrentVial++;
                                }
                            }
                        }
                    }
                    finally
                    {
                        // A stop seen when an analysis ends marks it Interrupted. The index is
                        // advanced in every case.
                        if (_stopPending)
                        {
                            analysis.Status = AnalysisStatus.Interrupted;
                        }
                        index = _settings.Analyses.IndexOf(analysis) + 1;
                        // Inactive analyses get no final log line.
                        if (analysis.Status != AnalysisStatus.NotActive)
                            StatusMessage(logEntry, analysis, vial);
                    }
                }
            }
            finally
            {
                // Runs on every exit from Work: normal end, stop, refused preparation, failed wait
                // or exception.
                _master.StopSequences();
                IsBusy = false;
                _settings.IsBusy = false;
                // Busy has changed, so command availability is recomputed.
                CommandInvalidator.Raise();
                CurrentAnalysisNumber = 0;
            }
        }

        /// <summary>
        /// Reset to 0 at both the start and the end of Work.
        /// </summary>
        internal int CurrentAnalysisNumber { get; private set; }

        /// <summary>
        /// Missing and Interrupted are logged as warnings, all other statuses as info. A null entry
        /// makes a new log line through the master; otherwise the existing entry's time, type and
        /// message are overwritten, so each vial keeps one line that tracks its progress. The entry
        /// is returned for reuse.
        /// </summary>
        private IPeripheryLogEntry StatusMessage(IPeripheryLogEntry logEntry, Analysis analysis, int vialNumber)
        {
            var logMessageType = analysis.Status == AnalysisStatus.Missing || analysis.Status == AnalysisStatus.Interrupted
                                         ? PeripheryLogMessageType.Warning
                                         : PeripheryLogMessageType.Info;
            var message = string.Format(Resources.Engine_Vial, vialNumber, ConvertToString(analysis.Status));
            if (logEntry == null)
            {
                logEntry = _master.LogMessage(logMessageType, message);
            }
            else
            {
                logEntry.Time = DateTime.Now;
                logEntry.Type = logMessageType;
                logEntry.Message = message;
            }
            return logEntry;
        }

        private static string ConvertToString(object source)
        {
            // Uses the converter for the value's runtime type, so the status enum is rendered
            // through its TypeDescriptor converter.
            return TypeDescriptor.GetConverter(source.GetType()).ConvertToString(source);
        }

        private bool _isBusy;
        private bool _isPaused;
        private Thread _workThread;

        /// <summary>
        /// Gets busy value
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value, () => IsBusy); }
        }

        private Analysis GetNextAnalysis(int index)
        {
            // Returns null past the end of the collection, which ends the loop in Work.
            return index < _settings.Analyses.Count ? _settings.Analyses[index] : null;
        }

        private bool WaitForAutosamplerStop()
        {
            // Polls until CurrentStateOfAnalysisSequence reads 0; Work treats that as the
            // autosampler having stopped.
            return WaitHelper.Wait(() => _plugin.OperativeAutosampler.ProgramStatus.CurrentStateOfAnalysisSequence == 0, 500, () => _stopPending);
        }

        private bool WaitForAutosamplerZeroPositions()
        {
            return WaitHelper.Wait(() => _plugin.OperativeAutosampler.MotorPositions.XAxisMotorPosition < 1 && _plugin.OperativeAutosampler.MotorPositions.YAxisMotorPosition < 1, 500, () => _stopPending);
        }

        private bool WaitForAutosamplerStart()
        {
            return WaitHelper.Wait(() => _plugin.OperativeAutosampler.ProgramStatus.CurrentStateOfAnalysisSequence == 1, 500, () => _stopPending);
        }

        /// <summary>
        /// Gets settings
        /// </summary>
        public Settings Settings
        {
            get { return _settings; }
        }

        /// <summary>
        /// Gets plugin state in string representation
        /// </summary>
        /// <returns></returns>
        public string GetState()
        {
            // Serializes the whole Settings, including its analyses and mode, with the same
            // Serializer used for copying analyses.
            return Serializer.SerializeToStrig(_settings, null);
        }

    }
}
