/*
 * Runs a queue of analyses on a background thread and drives a liquid autosampler through every
 * vial and cycle of each active analysis. For each vial-cycle, Work rebuilds a device model from
 * the autosampler's live data, the configuration and the analysis mode. It sends that model and a
 * RunMethod command through the plugin master, then waits on the device's stage, state and error
 * fields and on the master's stage. StartWork resets statuses and starts the thread. Pause, Resume
 * and StopWork flip flags that the worker reads, and each sends the matching device command.
 * ModeBuilder keeps a per-vial record so that dilution and derivatization are requested at most
 * once per vial.
 */
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Common.Helpers;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData;
using LiquidAutosampler.Helpers;
using LiquidAutosampler.Properties;
using System;
using NotifyPropertyChanged = Welnovel.Panel.Common.Helpers.NotifyPropertyChanged;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;

namespace LiquidAutosampler
{
    public class SamplerWork : NotifyPropertyChanged
    {
        /// <summary>
        /// Compared with Status.DeviceStage. With CheckSampling, Work waits for this stage before
        /// sending Start, and for ReadyToAnalysisStage before asking the master to start.
        /// </summary>
        private const int BeforeSamplingStage = 1;
        private const int ReadyToAnalysisStage = 11;
        /// <summary>
        /// Status.DeviceState value the worker treats as idle. WaitForAutosamplerStart waits for
        /// the state to leave it, and the end of each run waits for the state to return to it.
        /// </summary>
        private const int ReadyForStartState = 0;

        private readonly IPeripheryPluginMaster _master;
        private readonly Settings _settings;
        private readonly SamplerPlugin _sampler;
        /// <summary>
        /// Holds the current worker. StartWork aborts it if it is still alive, so only one worker
        /// drives the device at a time.
        /// </summary>
        private Thread _thread;

        /// <summary>
        /// Rebuilt on every vial-cycle: deserialized from the device's current model, then
        /// overwritten by the builders before being sent.
        /// </summary>
        private AutoSamplerModel settingsData;
        private InstrumentStage _lastChromState;
        internal bool RunMethod;

        private bool _isBusy;
        private bool _isPaused;
        /// <summary>
        /// Run flag. Every wait in Work uses !_work as its stop predicate, so StopWork clearing it
        /// ends the queue through the outer finally.
        /// </summary>
        private bool _work;
        /// <summary>
        /// One-based index of the current cycle. It is used in log lines, including those written
        /// by ErrorHandler.
        /// </summary>
        private int cycleNumber;
        /// <summary>
        /// Set only by ModeBuilder, when any step is enabled, and reset in the inner finally after
        /// every vial-cycle. While it is false, a run is marked Missing and nothing is sent.
        /// </summary>
        private bool anyAction;
        /// <summary>
        /// Vial numbers whose run failed while dilution or derivatization was in the model. Their
        /// remaining cycles are skipped as Missing. The list is cleared when Work ends.
        /// </summary>
        private List<int> _falseAnalyses = new List<int>();
        private ChromEvent _lastChromEvent;
        private Analysis _currentAnalysis;
        /// <summary>
        /// One entry per vial number ModeBuilder has seen, recording whether dilution and
        /// derivatization were already requested for it. Work's cleanup does not clear these
        /// entries, so they carry over into later calls to StartWork.
        /// </summary>
        private List<VialPresamplingOperations> _presamplingOperations = new List<VialPresamplingOperations>();

        public SamplerWork(Settings settings, IPeripheryPluginMaster master, SamplerPlugin sampler)
        {
            _settings = settings;
            _master = master;
            _sampler = sampler;
            // Placeholder until the first vial-cycle replaces it with the device's live model.
            settingsData = new AutoSamplerModel();
        }

        /// <summary>
        /// Raised through SetProperty so bound views update. Work sets it at start and clears it in
        /// cleanup, and StopWork clears it at once, before the worker has finished.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }

            set
            {
                SetProperty(ref _isBusy, value);
            }
        }

        public void StartWork()
        {
            // Serialises concurrent StartWork calls. The worker itself never takes this lock.
            lock (this)
            {
                _isPaused = false;
                _work = true;
                // All is used only for its side effect. The lambda always returns true, so every
                // analysis is visited and reset to Waiting.
                _settings.Analyses.All(a =>
                {
                    a.Status = AnalysisStatus.Waiting;
                    return true;
                });
                CurrentAnalysis = _settings.Analyses.FirstOrDefault();

                if (_thread != null && _thread.IsAlive)
                {
                    _thread.Abort();
                }

                // A background thread, so it does not keep the process alive. It is named after
                // the sampler plugin.
                _thread = new Thread(Work) { IsBackground = true, Name = _sampler.Name };
                _thread.Start();
            }
        }

        /// <summary>
        /// Worker loop. Every return path ends in the outer finally, which stops sequences and
        /// clears the busy flags. A false result from a wait means the stop predicate fired, and
        /// the loop abandons the queue.
        /// </summary>
        private void Work()
        {
            try
            {
                // Counts vial-cycle attempts. It is incremented in the inner finally, so skipped
                // and failed cycles are counted too.
                CurrentAnalysisNumber = 0;
                IsBusy = true;
                _settings.IsBusy = true;

                Analysis analysis;
                var analysisIndex = 0;

                while ((analysis = GetNextAnalysis(analysisIndex)) != null)
                {
                    // Checked once per analysis. Returning here happens before the inner try, so
                    // it goes straight to the outer cleanup.
                    if (!_work)
                    {
                        analysis.Status = AnalysisStatus.Finished;
                        return;
                    }

                    try
                    {
                        // Continue still runs the finally below, which sets Finished or
                        // Interrupted on the inactive analysis and advances the index.
                        if (!analysis.IsActive)
                        {
                            continue;
                        }

                        // Vial groups are flattened in order, and each vial runs Cycles times.
                        // Groups {3,4} and {7} with Cycles 2 give runs on vials 3,3,4,4,7,7.
                        var vials = analysis.Vials.SelectMany(v => v.Vials).ToArray();

                        analysis.CurrentVial = 0;

                        foreach (var vial in vials)
                        {
                            for (var j = 0; j < analysis.Cycles; j++)
                            {
                                cycleNumber = j + 1;

                                try
                                {
                                    // Pause is only seen at the start of a vial-cycle, so a pause
                                    // sent during a run takes effect before the next one.
                                    if (_isPaused)
                                    {
                                        analysis.Status = AnalysisStatus.Paused;
                                        if (!WaitHelper.Wait(() => !_isPaused, 1000, () => !_work))
                                        {
                                            return;
                                        }
                                    }

                                    analysis.CurrentVial = vial;

                                    // Once a vial has failed with dilution or derivatization, its
                                    // remaining cycles are logged at Info level with Missing
                                    // status and not run.
                                    if (_falseAnalyses.Contains(analysis.CurrentVial))
                                    {
                                        analysis.Status = AnalysisStatus.Missing;
                                        LogMessage(analysis, cycleNumber, analysis.CurrentVial, PeripheryLogMessageType.Info);
                                        continue;
                                    }

                                    // Starting from the device's own model keeps every field the
                                    // builders do not set at its live value.
                                    settingsData.Deserialize(_sampler.OperativeAutosampler.Serialize());

                                    CurrentAnalysis = analysis;

                                    var sampleInfo = _master.GetSampleInfo(analysis.Sample, null);
                                    // Scaled by 60 and cast to ushort, so 2.5 becomes 150.
                                    settingsData.Mode.AnalysisTime = (ushort)(sampleInfo.AnalysisTime * 60);

                                    // ModeBuilder must run after anyAction was reset in the
                                    // previous finally, because it only ever sets that flag.
                                    settingsData = ConfigurationBuilder(settingsData);

                                    settingsData = analysis.AnalysisMode != null
                                        ? ModeBuilder(settingsData, vial, analysis.AnalysisMode)
                                        : ModeBuilder(settingsData, vial);

                                    settingsData = ServiceParamsBuilder(settingsData);

                                    // No enabled step leaves the device nothing to do. The run is
                                    // skipped before any data or command is sent.
                                    if (!anyAction)
                                    {
                                        analysis.Status = AnalysisStatus.Missing;
                                        continue;
                                    }

                                    // Every write to the master is done under lock(_master), so
                                    // Pause, Resume and StopWork on other threads cannot
                                    // interleave with the worker's writes.
                                    lock (_master)
                                    {
                                        // Serialize yields Base64 text, which is decoded to raw
                                        // bytes for the periphery.
                                        _master.DataToPeriphery(_sampler, Convert.FromBase64String(settingsData.Serialize()));
                                    }

                                    if (analysis.AnalysisMode != null)
                                    {
                                        analysis.SampleInfo.SampleVolume = analysis.AnalysisMode.SampleVolume;
                                    }

                                    // A false result ends the whole queue, not just this
                                    // vial-cycle.
                                    if (!_master.PrepareAnalysis(_sampler, analysis.SampleInfo, 1, new VialInfo { Number = analysis.CurrentVial.ToString() }, true, null))
                                    {
                                        return;
                                    }

                                    analysis.Status = AnalysisStatus.RunMethod;
                                    lock (_master)
                                    {
                                        _master.DataToPeriphery(_sampler, CommandHelper.CommandEncoder(CommandId.RunMethod));
                                    }

                                    // Confirms the device accepted RunMethod by waiting for
                                    // DeviceState to leave ReadyForStartState.
                                    if (!WaitForAutosamplerStart())
                                    {
                                        return;
                                    }

                                    // Same precedence as ModeBuilder: the analysis's own mode if
                                    // set, otherwise the global mode.
                                    var mode = analysis.AnalysisMode ?? _settings.Mode;

                                    // With CheckSampling the worker steps the device through
                                    // stages and starts the master itself. Without it, the worker
                                    // only waits for the device to become idle again.
                                    if (mode.CheckSampling)
                                    {
                                        if (!WaitHelper.Wait(() => _sampler.OperativeAutosampler.Status.DeviceStage == BeforeSamplingStage ||
                                            IsAnyError(_sampler.OperativeAutosampler.Status.DeviceError),
                                            1000, () => !_work))
                                        {
                                            return;
                                        }

                                        analysis.Status = AnalysisStatus.Sampling;
                                    }

                                    // The stage wait above also ends on an error, so the error is
                                    // checked here. ErrorHandler returning true moves on to the
                                    // next cycle, and false ends the queue.
                                    if (IsAnyError(_sampler.OperativeAutosampler.Status.DeviceError))
                                    {
                                        if (!ErrorHandler(_sampler, analysis))
                                        {
                                            return;
                                        }
                                        continue;
                                    }

                                    if (mode.CheckSampling)
                                    {
                                        lock (_master)
                                        {
                                            _master.DataToPeriphery(_sampler, CommandHelper.CommandEncoder(CommandId.Start));
                                        }

                                        if (!WaitHelper.Wait(() => _sampler.OperativeAutosampler.Status.DeviceStage == ReadyToAnalysisStage ||
                                            IsAnyError(_sampler.OperativeAutosampler.Status.DeviceError),
                                            100, () => !_work))
                                        {
                                            return;
                                        }

                                        // The master is started only when stage
                                        // ReadyToAnalysisStage was reached without an error. It
                                        // uses index 1, the same index that GetStage(1) polls.
                                        if (!IsAnyError(_sampler.OperativeAutosampler.Status.DeviceError))
                                        {
                                            _master.TryStart(_sampler, 1);
                                            analysis.Status = AnalysisStatus.Analysis;

                                            if (!WaitHelper.Wait(() => _master.GetStage(1) == InstrumentStage.Analysis ||
                                                IsAnyError(_sampler.OperativeAutosampler.Status.DeviceError),
                                                100, () => !_work))
                                            {
                                                return;
                                            }
                                        }
                                    }

                                    // Catches an error that ended either stage wait above.
                                    if (IsAnyError(_sampler.OperativeAutosampler.Status.DeviceError))
                                    {
                                        if (!ErrorHandler(_sampler, analysis))
                                        {
                                            return;
                                        }
                                        continue;
                                    }

                                    // Waits for the chromatograph to leave Analysis. Without
                                    // CheckSampling it may never have entered Analysis, so this wait
                                    // can pass at once.
                                    if (!WaitHelper.Wait(() => !(_master.GetStage(1) == InstrumentStage.Analysis),
                                        100, () => !_work))
                                    {
                                        return;
                                    }

                                    // The device must return to ReadyForStartState before the next
                                    // RunMethod. Otherwise WaitForAutosamplerStart could pass at
                                    // once on the old state.
                                    if (!WaitHelper.Wait(() => _sampler.OperativeAutosampler.Status.DeviceState == ReadyForStartState ||
                                        IsAnyError(_sampler.OperativeAutosampler.Status.DeviceError),
                                        100, () => !_work))
                                    {
                                        return;
                                    }

                                    if (IsAnyError(_sampler.OperativeAutosampler.Status.DeviceError))
                                    {
                                        if (!ErrorHandler(_sampler, analysis))
                                        {
                                            return;
                                        }
                                        continue;
                                    }

                                    analysis.Status = _work ? AnalysisStatus.Finished : AnalysisStatus.Interrupted;
                                    LogMessage(analysis, cycleNumber, analysis.CurrentVial);
                                }
                                finally
                                {
                                    // Runs on every exit from a vial-cycle, including continue and
                                    // return. Resetting anyAction here is required because
                                    // ModeBuilder never clears it.
                                    CurrentAnalysisNumber++;
                                    anyAction = false;
                                }
                            }
                        }
                    }
                    finally
                    {
                        // Missing is kept so skipped analyses stay visible. Any other outcome
                        // becomes Finished, or Interrupted after a stop.
                        if (analysis.Status != AnalysisStatus.Missing)
                        {
                            analysis.Status = _work ? AnalysisStatus.Finished : AnalysisStatus.Interrupted;
                        }
                        // After a stop, the interrupted analysis is logged with its last cycle and
                        // vial.
                        if (!_work)
                        {
                            LogMessage(analysis, cycleNumber, analysis.CurrentVial);
                        }
                        // Advances by the analysis's current position in the list. If it is no
                        // longer in the list, IndexOf gives -1 and the walk restarts at index 0.
                        analysisIndex = _settings.Analyses.IndexOf(analysis) + 1;
                    }
                }
            }
            finally
            {
                // Runs however Work exits. It stops the master's sequences, clears both busy flags
                // and asks WPF to re-query command CanExecute so bound buttons update.
                _master.StopSequences();
                IsBusy = false;
                _settings.IsBusy = false;
                CommandManager.InvalidateRequerySuggested();
                CurrentAnalysisNumber = 0;
                _falseAnalyses.Clear();
            }
        }

        /// <summary>
        /// Fills Resources.LogMessage with cycle, vial, status text and an error suffix. An errorId
        /// of 0 adds no suffix. messageType defaults to the enum's zero value.
        /// </summary>
        private void LogMessage(Analysis analysis, int currentCycle, int vialNumber, PeripheryLogMessageType messageType = default(PeripheryLogMessageType), int errorId = 0)
        {
            var errorIdToString = string.Empty;

            if (errorId != 0)
            {
                errorIdToString = " // " + ConverterHelper.ErrorIdToStringConverter(errorId);
            }

            var analysisStatusToString = ConverterHelper.AnalysisStatusConverter(analysis.Status);

            var logMessage = string.Format(Resources.LogMessage, currentCycle, vialNumber, analysisStatusToString, errorIdToString);

            _master.LogMessage(messageType, logMessage);
        }

        /// <summary> Wait for autosampler to be ready for start new method </summary>
        private bool WaitForAutosamplerStop()
        {
            return WaitHelper.Wait(() => _sampler.OperativeAutosampler.Status.DeviceState == ReadyForStartState, 500, () => !_work);
        }

        /// <summary>
        /// Counterpart of WaitForAutosamplerStop: it succeeds once DeviceState differs from
        /// ReadyForStartState.
        /// </summary>
        private bool WaitForAutosamplerStart()
        {
            return WaitHelper.Wait(() => _sampler.OperativeAutosampler.Status.DeviceState != ReadyForStartState, 500, () => !_work);
        }

        /// <summary>
        /// Codes 1 to 49 count as errors, and 0 or 50 and above do not. For example, 49 gives true
        /// and 50 gives false.
        /// </summary>
        private bool IsAnyError(int error)
        {
            return error > 0 && error < 50;
        }

        /// <summary>
        /// Every code except 9, 10, 15 and 16 ends the queue. These four let the worker go on to
        /// the next cycle.
        /// </summary>
        private bool IsCrucialError(int error)
        {
            return error != 10 && error != 9 && error != 15 && error != 16;
        }

        /// <summary>
        /// Marks the analysis Error and logs the device code. It then waits for the device to go
        /// idle and decides whether the queue may go on. The code is read before the wait, so the
        /// decision uses the code present when the error was seen.
        /// </summary>
        private bool ErrorHandler(SamplerPlugin sampler, Analysis analysis)
        {
            var deviceError = sampler.OperativeAutosampler.Status.DeviceError;

            analysis.Status = AnalysisStatus.Error;

            LogMessage(analysis, cycleNumber, analysis.CurrentVial, PeripheryLogMessageType.Error, sampler.OperativeAutosampler.Status.DeviceError);

            // Reads the model that was just sent. Because of ModeBuilder's once-per-vial rule,
            // these flags are set only on the run that actually requested the operation.
            if (settingsData.Mode.Derivatization || settingsData.Mode.Dilution)
            {
                _falseAnalyses.Add(analysis.CurrentVial);
            }

            // A stop during this wait ends the queue.
            if (!WaitForAutosamplerStop())
            {
                return false;
            }

            if (IsCrucialError(deviceError))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies the chosen mode onto the model. Each Check flag is assigned inside its if, which
        /// both copies the flag and sets anyAction when the flag is true.
        /// </summary>
        private AutoSamplerModel ModeBuilder(AutoSamplerModel model, int currentVial, Mode analysisMode = null)
        {
            var mode = analysisMode ?? _settings.Mode;

            model.Mode.WashingVolume = mode.WashingVolume;
            model.Mode.SolventVialNumber = mode.SolventVialNumber;

            if ((model.Mode.CheckWashingPortBeforeDose = mode.CheckWashingPortBeforeDose))
            {
                anyAction = true;
            }

            if ((model.Mode.CheckWashingInjectionPortBeforeDose = mode.CheckWashingInjectionPortBeforeDose))
            {
                anyAction = true;
            }

            if ((model.Mode.CheckSolventWashingInVialBeforeDose = mode.CheckSolventWashingInVialBeforeDose))
            {
                anyAction = true;
            }

            model.Mode.WashingPortBeforeDoseNumber = mode.WashingPortBeforeDose;
            model.Mode.WashingInjectionPortBeforeDoseNumber = mode.WashingInjectionPortBeforeDose;
            model.Mode.SolventWashingInVialBeforeDoseNumber = mode.SolventWashingInVialBeforeDose;

            // -1 means this vial has not been seen before.
            var index = _presamplingOperations.FindIndex(vialPresamplingOperations => vialPresamplingOperations.VialNumber == currentVial);

            if (index > -1)
            {
                // Example with mode Dilution true for vial 5. On the first cycle there is no
                // entry, so Dilution is true. On later cycles the entry already shows Dilution, so
                // the model gets false and dilution runs once for the vial.
                model.Mode.Dilution = !_presamplingOperations[index].Dilution && mode.Dilution;

                if (model.Mode.Dilution)
                {
                    _presamplingOperations[index].Dilution = true;
                }
            }
            else
            {
                model.Mode.Dilution = mode.Dilution;
            }
            
            if (model.Mode.Dilution)
            {
                anyAction = true;
            }

            model.Mode.EndVolume = mode.EndVolume;
            model.Mode.DilutionCoefficient = mode.DilutionCoefficient;
            model.Mode.VialANumber = mode.VialANumber;
            model.Mode.VialBNumber = mode.VialBNumber;

            // The int is narrowed to byte, so only the low 8 bits reach the model. For example,
            // vial 260 becomes 4.
            model.Mode.VialNumber = (byte)currentVial;

            if (index > -1)
            {
                model.Mode.Derivatization = !_presamplingOperations[index].Derivatization && mode.Derivatization;

                if (model.Mode.Derivatization)
                {
                    _presamplingOperations[index].Derivatization = true;
                }
            }
            else
            {
                model.Mode.Derivatization = mode.Derivatization;
            }

            if (model.Mode.Derivatization)
            {
                anyAction = true;
            }

            // The entry is added only after both flags are decided, so it records what this first
            // run requested. A false flag here still allows a later mode to enable that operation
            // once.
            if (index == -1)
            {
                _presamplingOperations.Add(new VialPresamplingOperations() { VialNumber = currentVial, Dilution = model.Mode.Dilution, Derivatization = model.Mode.Derivatization });
            }

            model.Mode.DerivatizationVolume = mode.DerivatizationVolume;
            model.Mode.ReagentVialNumber = mode.ReagentVialNumber;

            // The same CheckSampling flag also selects the stage-driven path in Work.
            if ((model.Mode.CheckSampling = mode.CheckSampling))
            {
                anyAction = true;
            }

            model.Mode.SampleVolume = mode.SampleVolume;

            model.Mode.WashingPortAfterDoseNumber = mode.WashingPortAfterDose;
            model.Mode.WashingInjectionPortAfterDoseNumber = mode.WashingInjectionPortAfterDose;
            model.Mode.SolventWashingInVialAfterDoseNumber = mode.SolventWashingInVialAfterDose;

            if ((model.Mode.CheckWashingPortAfterDose = mode.CheckWashingPortAfterDose))
            {
                anyAction = true;
            }

            if ((model.Mode.CheckWashingInjectionPortAfterDose = mode.CheckWashingInjectionPortAfterDose))
            {
                anyAction = true;
            }

            if ((model.Mode.CheckSolventWashingInVialAfterDose = mode.CheckSolventWashingInVialAfterDose))
            {
                anyAction = true;
            }

            return model;
        }

        private byte BoolToByte(bool boolValue)
        {
            return boolValue ? (byte)1 : (byte)0;
        }

        /// <summary>
        /// Overrides the device's reported configuration with the values from settings, field by
        /// field.
        /// </summary>
        private AutoSamplerModel ConfigurationBuilder(AutoSamplerModel model)
        {
            var configuration = _settings.Configuration;

            model.Configuration.DeviceSyringeVolume = configuration.DeviceSyringeVolume;
            model.Configuration.DeviceSyringeScaleLength = configuration.DeviceSyringeScaleLength;
            model.Configuration.DeviceThinNeedleTapInletDepth = configuration.DeviceThinNeedleTapInletDepth;
            model.Configuration.DeviceThickNeedleWashingPortInletDepth = configuration.DeviceThickNeedleWashingPortInletDepth;
            model.Configuration.DeviceThinNeedleWashingPortInletDepth = configuration.DeviceThinNeedleWashingPortInletDepth;
            model.Configuration.DeviceThickNeedleSampleVialInletDepth = configuration.DeviceThickNeedleSampleVialInletDepth;
            model.Configuration.DeviceThinNeedleSampleVialInletDepth = configuration.DeviceThinNeedleSampleVialInletDepth;
            model.Configuration.DeviceThickNeedleSolventVialInletDepth = configuration.DeviceThickNeedleSolventVialInletDepth;
            model.Configuration.DeviceThinNeedleSolventVialInletDepth = configuration.DeviceThinNeedleSolventVialInletDepth;
            model.Configuration.DeviceCarriageSpeed = configuration.DeviceCarriageSpeed;
            model.Configuration.DeviceNeedleSpeed = configuration.DeviceNeedleSpeed;
            model.Configuration.DeviceSyringeAnalysisSpeed = configuration.DeviceSyringeAnalysisSpeed;
            model.Configuration.DeviceSyringeWashingSpeed = configuration.DeviceSyringeWashingSpeed;
            model.Configuration.DeviceEmptyVolume = configuration.DeviceEmptyVolume;
            model.Configuration.DeviceAdditionalVolume = configuration.DeviceAdditionalVolume;
            model.Configuration.DeviceLoopVolume = configuration.DeviceLoopVolume;
            model.Configuration.DeviceAirSegment = configuration.DeviceAirSegment;
            model.Configuration.DeviceOverflowCoefficient = configuration.DeviceOverflowCoefficient;
            model.Configuration.DeviceInjectionDelay = configuration.DeviceInjectionDelay;
            model.Configuration.DeviceSelectionDelay = configuration.DeviceSelectionDelay;

            return model;
        }

        private AutoSamplerModel ServiceParamsBuilder(AutoSamplerModel model)
        {
            var calibration = _settings.Calibration;

            return model;
        }

        private double DoubleFromString(string s)
        {
            try
            {
                // Both '.' and ',' are turned into the culture's currency decimal separator before
                // parsing. Any parse failure returns NaN.
                char fractionalDivider = Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyDecimalSeparator[0];
                s = s.Replace(".", fractionalDivider.ToString()).Replace(",", fractionalDivider.ToString());
                return double.Parse(s);
            }
            catch (Exception)
            {
                return double.NaN;
            }
        }

        private byte Byte(string s)
        {
            // Scales by 100, truncates to int and keeps the first byte, which is the low byte on
            // little-endian machines. For example, "1.5" gives 150 and "3" gives 300, which
            // becomes 44.
            return BitConverter.GetBytes((int)(DoubleFromString(s) * 100))[0];
        }

        /// <summary>
        /// Null past the end of the list is what ends Work's loop.
        /// </summary>
        private Analysis GetNextAnalysis(int index)
        {
            if (index < _settings.Analyses.Count)
            {
                return _settings.Analyses[index];
            }

            return null;
        }

        /// <summary>
        /// The Pause command reaches the device at once. Work sees the flag only at the start of
        /// its next vial-cycle.
        /// </summary>
        public void Pause()
        {
            _isPaused = true;
            lock (_master)
            {
                _master.DataToPeriphery(_sampler, CommandHelper.CommandEncoder(CommandId.Pause));
            }
        }

        /// <summary>
        /// Clearing the flag lets Work's pause wait finish.
        /// </summary>
        public void Resume()
        {
            _isPaused = false;
            lock (_master)
            {
                _master.DataToPeriphery(_sampler, CommandHelper.CommandEncoder(CommandId.Resume));
            }
        }

        internal void Inform(ChromEvent chromEvent)
        {
            _lastChromEvent = chromEvent;
        }

        /// <summary>
        /// Reset to 0 by Work at start and end and by StopWork.
        /// </summary>
        internal int CurrentAnalysisNumber { get; private set; }

        internal int AnalysesNumber { get; private set; }

        public Settings Settings
        {
            get { return _settings; }
        }

        public Analysis CurrentAnalysis
        {
            get
            {
                return _currentAnalysis;
            }
            set
            {
                SetProperty(ref _currentAnalysis, value);
            }
        }

        /// <summary>
        /// May be called from another thread. Clearing _work makes every pending wait in Work
        /// return false, so the worker ends through its cleanup. Stop is then sent to the device.
        /// </summary>
        internal void StopWork()
        {
            IsBusy = false;
            _work = false;

            AnalysesNumber = 0;
            CurrentAnalysisNumber = 0;

            lock (_master)
            {
                _master.DataToPeriphery(_sampler, CommandHelper.CommandEncoder(CommandId.Stop));
            }
        }
    }
}
