/*
 * Connects a liquid autosampler's data manager to a peripheral channel and drives the device
 * through the washing, injection and post-injection stages. Queued command frames from the command
 * processor go out on the channel, and incoming bytes are split into frames and logged along with
 * the model's status. A watchdog worker resets the channel after 20 s without data and pings every
 * 5 s while no method runs. Each connect starts a loop that sends Init until the device is
 * initialized, and initialization then pushes Reset, the configuration and the parameters. Execute
 * sends commands through the device and polls the shared model status, and _work, _stopped and
 * _paused cancel or hold its waits.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Periphery.Common;
using Welnovel.PeripheryPlugin.Common;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData;
using System.ComponentModel;
using DataManager = Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.DataManager;

namespace Welnovel.Periphery.LAS2
{
    /// <summary>
    /// Owns one watchdog worker for its whole life and at most one config worker at a time; Dispose
    /// ends the watchdog loop and detaches every handler the constructor attaches.
    /// </summary>
    public class LASCommunication : IDisposable
    {
        /// <summary>
        /// Raised by Log2Journal with a resource message and its parameters when Execute enters the
        /// washing, pre-injection or post-injection phase.
        /// </summary>
        public event Action<string, string[]> OnJournalMessage;

        /// <summary>
        /// Loop flag of the watchdog worker; once Dispose clears it, BgDoWork exits after at most
        /// one 100 ms sleep.
        /// </summary>
        private bool _isWorking = true;
        private readonly IPeripheralCommunication _communication;
        /// <summary>
        /// Taken only by SetStart while it clears _falseAnalyses.
        /// </summary>
        private readonly object _lockerObj = new object();

        /// <summary>
        /// Hex text of the previous received batch, used to route repeated identical status lines
        /// to the collapsed log.
        /// </summary>
        private string _lastFrame = string.Empty;
        /// <summary>
        /// Set by SetStop and cleared by SetStart; aborts the free-device, pause and washing waits
        /// and makes Execute's finally release the device flags.
        /// </summary>
        private bool _stopped;
        /// <summary>
        /// Set by SetPause and cleared by SetResume, SetStart and SetStop; Execute blocks on it
        /// before starting a phase.
        /// </summary>
        private bool _paused;

        private DataManager _manager;
        private LASSettings _settings;
        private IAutosamplerModel _model;
        private readonly LASDevice _device;

        /// <summary>
        /// Vial numbers whose derivatization or dilution ended in a device error;
        /// StandardModeExecute skips analysis for them until SetStart clears the list.
        /// </summary>
        internal readonly List<int> _falseAnalyses = new List<int>();
        /// <summary>
        /// Set when a programmable method ends without reaching Ready, so Execute's finally
        /// releases the work and busy flags; that finally then resets it.
        /// </summary>
        private bool _progModeNoAnalysis;

        /// <summary>
        /// Non-null while the init loop runs, which keeps RequestConfig from starting a second
        /// loop.
        /// </summary>
        private BackgroundWorker _configBg;

        /// <summary>
        /// Runs BgDoWork for the lifetime of this object.
        /// </summary>
        private readonly BackgroundWorker _bgWatchDog;
        private readonly Stopwatch _watchDogTimer;//секундомер, который смотрит: сколько время ничего не слали от дозатора

        #region Ctors

        public LASCommunication(LASDevice device, DataManager manager, IPeripheralCommunication communication)
        {
            _device = device;
            _communication = communication;
            _manager = manager;
            // Cached here; later status reads and mode assignments all go through this model.
            _model = manager.CommandProcessor.Processing.AutoSamplerModel;
            _manager.CommandProcessor.OnCommand += GetCommandToSend;
            _communication.Channel.DataReceived += ParseDataFromPeriphery;
            communication.Channel.ConnectedStateChanged += ConnectedStateChanged;
            _manager.CommandProcessor.Processing.AutoSamplerModel.Configuration.PropertyChanged += Configuration_PropertyChanged;
            _manager.CommandProcessor.Processing.OnInitialized += Processing_OnInitialized;
            _device.Logger.Info("LAS::LASCommunication::Channel: " + _communication.Channel);

            // Created but not started, so ElapsedMilliseconds stays 0 and no reset can happen
            // until the first received data restarts it.
            _watchDogTimer = new Stopwatch();
            _bgWatchDog = new BackgroundWorker();
            _bgWatchDog.DoWork += BgDoWork;
            _bgWatchDog.RunWorkerAsync();
        }
        //=====================================
        protected void BgDoWork(object sender, DoWorkEventArgs e)
        {
            // Paces pings independently of the watchdog check.
            var pingTimer = Stopwatch.StartNew();
            while (_isWorking)
            {
                //если от дозатора нет сообщений больше 20 сек - переподключаемся.
                try
                {
                    lock (_watchDogTimer)
                    {
                        if (_watchDogTimer.ElapsedMilliseconds > 20000) //20 секунд
                        {
                            // Restarted before the reset, so the next reset comes only after
                            // another 20 s of silence.
                            _watchDogTimer.Restart();
                            _device.Logger.Info("RESET (Нет данных от дозатора больше 20 секунд. Переподключение.)");
                            _communication.Channel.Reset();
                        }
                    }
                }
                catch (Exception)
                {
                }

                if (pingTimer.ElapsedMilliseconds > 5000)
                {
                    pingTimer.Restart();
                    // Pings are sent only while no method is running (_work false).
                    if (!_work)
                    {
                        try
                        {
                            SendPing();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                // Both checks run about ten times per second.
                System.Threading.Thread.Sleep(100);
            }
        }

        public void SendPing()
        {
            // Builds a frame around a one-byte zero payload through the processing layer.
            _communication.Channel.SendData(_manager.CommandProcessor.Processing.BuildFrame(new List<byte>(new byte[1])));
            _device.Logger.Info("LAS::LASCommunication::SendPing: [0]");
        }
        #endregion

        #region Config
        private void Log2Journal(string message, params string[] messageParams)
        {
            OnJournalMessage?.Invoke(message, messageParams);
        }

        public void RequestConfig()
        {
            // Returns at once while a loop is already running.
            if (_configBg != null)
                return;
            // Clears the initialized flag first, otherwise a stale flag would end the loop before
            // the device answered.
            _manager.CommandProcessor.Processing.ResetDeviceInitialization();
            _configBg = new BackgroundWorker();
            _configBg.DoWork += (sender, args) =>
            {
                // Sends Init and then waits up to 5 s for initialization before sending it again;
                // a device that answers after 7 s gets Init twice.
                while (!_manager.CommandProcessor.Processing.IsDeviceInitialized())
                {
                    _device.CommandToManager(CommandId.Init);
                    var timerGetConfig = Stopwatch.StartNew();
                    while (timerGetConfig.ElapsedMilliseconds < 5000 && !_manager.CommandProcessor.Processing.IsDeviceInitialized())
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                }
                // Cleared so the next connect can start a new loop.
                _configBg = null;
            };
            _configBg.RunWorkerAsync();
        }

        private void Configuration_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only syringe volume or scale length changes push a new configuration to the device.
            if (e.PropertyName == "DeviceSyringeVolume" || e.PropertyName == "DeviceSyringeScaleLength")
                SetDeviceConfig();
        }

        private void Processing_OnInitialized()
        {
            // Does nothing for a device that LASDevice reports as not correct.
            if (!_device.IsCorrectDevice)
                return;
            // Order matters: Reset first, then the configuration, then the parameters built over
            // this communication.
            _device.CommandToManager(CommandId.Reset);
            SetDeviceConfig();
            _device.CreateParams(_communication);
        }

        private void ConnectedStateChanged(IPeripheralChannel channel, bool isConnected)
        {
            _device.Logger.Info("LAS::LASCommunication::ConnectedStateChanged: " + isConnected);
            // Each connect starts the init loop; a disconnect is only logged.
            if (isConnected)
                RequestConfig();
        }

        /// <summary>
        /// Установка конфигурации устройства
        /// </summary>
        private void SetDeviceConfig()
        {
            _device.CommandToManager(CommandId.UpdateConfig);
        }
        #endregion


        /// <summary>
        /// Proxy to the device's Work flag, so LASDevice shares this state; the ping check and
        /// every WaitHelper cancel condition based on !_work read it.
        /// </summary>
        private bool _work
        {
            get => _device.Work;
            set => _device.Work = value;
        }


        public void ParseDataFromPeriphery(byte[] data)
        {
            // Restarts the watchdog before parsing, so even bytes that yield no complete frame
            // count as activity.
            lock (this)
            {
                lock (_watchDogTimer)
                {
                    _watchDogTimer.Restart();
                }

                List<List<byte>> frames = _manager.CommandProcessor.Processing.ParseDataFromBuffer(data);
                if (frames == null || frames.Count == 0)
                    return;
                // Several frames are joined into one hex string, e.g. frames 01 02 and 03 give
                // "01-02-03".
                var frame = frames.Count > 1
                    ? BitConverter.ToString(frames.Aggregate((x, y) => x.ToArray().Concat(y.ToArray()).ToList()).ToArray())
                    : BitConverter.ToString(frames[0].ToArray());
                var info = $"LAS::ParseDataFromPeriphery::InputData => {frame} /// " +
                    $"Stage: {Enum.GetName(typeof(MethodStage), _model.Status.DeviceStage)} // " +
                    $"State: {Enum.GetName(typeof(SamplerStateId), _model.Status.DeviceState)} // " +
                    $"OperationFlag: {_model.Status.OperationFlag} // " +
                    $"OperationStatus: {_model.Status.OperationStatus} //" +
                    $"Error: {ErrorConverter.Convert(_model.Status.DeviceError)}";

                // Compared without case; an identical batch goes to the collapsed "las state" log
                // instead of a new Info line.
                if (_lastFrame.Equals(frame, StringComparison.OrdinalIgnoreCase))
                    _device.Log2FileCollapsed("las state", "Info*", info);
                else
                    _device.Logger.Info(info);
                _lastFrame = frame;
            }
        }

        #region Get settings
        private LASMode GetLasMode()
        {
            // Looks up the mode whose MethodId matches the stage settings and gives null when none
            // matches; needs _settings to be set.
            return _device.Modes.FirstOrDefault(m => m.MethodId == _settings.LasModeState.Mode);
        }

        private LasProgMode GetLasUserMode()
        {
            // Same lookup for the programmable mode named in the settings.
            return _device.ProgModes.FirstOrDefault(m => m.MethodId == _settings.LasModeState.ProgMode);
        }

        private LasProgMode GetLasUserModeById(string methodId)
        {
            // Lookup by an explicit id, used by StartExecute.
            return _device.ProgModes.FirstOrDefault(m => m.MethodId == methodId);
        }

        private bool GetModeType()
        {
            // Tells the standard path whether the settings select a programmable method.
            return _settings.LasModeState.IsProgMode;
        }
        #endregion

        #region Controls

        /// <summary>
        /// Команда "Запуск методов"
        /// </summary>
        public void SetStart()
        {
            // Begins a new run: clears pause and stop, marks work, and forgets vials that failed
            // in the previous run.
            _paused = false;
            _stopped = false;
            _work = true;
            lock (_lockerObj)
            {
                _falseAnalyses.Clear();
            }
        }

        /// <summary>
        /// Команда "Продолжить"
        /// </summary>
        public void SetResume()
        {
            _paused = false;
            // Sends Resume after clearing the flag, which releases an Execute waiting on _paused.
            _device.CommandToManager(CommandId.Resume);
        }

        /// <summary>
        /// Команда "Пауза"
        /// </summary>
        public void SetPause()
        {
            _paused = true;
            // Blocks only Execute calls that reach the pause check; a phase already running is not
            // waited on here.
            _device.CommandToManager(CommandId.Pause);
        }

        /// <summary>
        /// Команда "Отменить методы"
        /// </summary>
        public void SetStop()
        {
            _stopped = true;//говорит методу execute прекратить выполнение
            _paused = false;
            // Clearing _work cancels every wait whose cancel condition is !_work before Stop is
            // sent.
            _work = false;
            _device.CommandToManager(CommandId.Stop);
        }

        /// <summary>
        /// В какой мы сейчас программе - "Стандартная программа (используем методы)" или "Программируемая программа"
        /// определяет то, какие команды надо отправлять дозатору при запуске процада
        /// </summary>
        public bool IsProgMode { get; set; }

        /// <summary>
        /// Handler for OnCommand; takes at most one command per event and does nothing when the
        /// queue is empty.
        /// </summary>
        private void GetCommandToSend()
        {
            if (_manager.CommandProcessor._commandQueue1.TryDequeue(out var command))
                SendToDevice(command);
        }

        /// <summary>
        /// Команда "отправка команды в устройство"
        /// </summary>
        /// <param name="command">комманда</param>
        private void SendToDevice(CommandStructure command)
        {
            // Sends the command bytes unchanged and logs them as hex with the command's name.
            _communication.Channel.SendData(command.Command);
            _device.Logger.Info("LAS::SendToDevice::data => {0} // {1}", BitConverter.ToString(command.Command), command.Name);
        }

        public void StartExecute(string methodId)
        {
            // Runs a programmable method by id without a stage; isProg true makes Execute's
            // finally clear IsProgModeOn again.
            _device.IsProgModeOn = true;
            Execute(null, true, methodId);
        }

        /// <summary>
        /// Stage type picks the branch: Washing runs PreSamplingExecute, Injection or no stage
        /// starts the method, and any other type waits for the post-injection end; the result
        /// message comes from Result.
        /// </summary>
        public PeripheralStageExecutionResult Execute(IPanelStage stage = null, bool isProg = false, string methodId = "")
        {
            var loutputStage = stage as Helpers.LASStage;
            try
            {
                if (loutputStage?.StageType == Helpers.LASStageTypes.Washing)
                {
                    // Washing waits until the previous stage releases IsBusy, polling every 500
                    // ms, and gives up on stop.
                    if (!WaitForFreeDevice() || _stopped)
                        return Result(AnalysisStatus.Interrupted);
                }
                // Null when the stage is not a LASStage, as on the StartExecute path.
                _settings = loutputStage?.Settings;
                _device.SubscribeToStatus(true);
                _device.IsBusy = true;

                if (!isProg)
                {
                    _model.Mode = GetLasMode();
                    _model.ProgMode = GetLasUserMode();
                    IsProgMode = GetModeType();
                    // Minutes are stored as seconds, e.g. 2.5 gives 150.
                    _model.Mode.AnalysisTime = (ushort)(_settings.AnalysisTime * 60);
                    _model.Mode.VialNumber = (byte)_settings.VialNumber;
                }
                else if (methodId != "")
                    _model.ProgMode = GetLasUserModeById(methodId);
                var mod = isProg || IsProgMode;
                // Service mode ends the stage as an equipment failure before any command is sent.
                if (!_device.WorkMode)
                {
                    return new PeripheralStageExecutionResult { Message = Properties.Resources.AutoSampler_ServiceMode, Result = PeripheralExecutionResult.EquipmentFailure };
                }
                // Waits out a pause in 100 ms steps and is abandoned on stop.
                if (_paused && !WaitHelper.Wait(() => !_paused, 100, () => _stopped))
                    return Result(AnalysisStatus.Interrupted);

                // Set before any phase so its waits run and the watchdog stops pinging.
                _work = true;

                if (loutputStage?.StageType == Helpers.LASStageTypes.Washing)
                {
                    Log2Journal(Properties.Resources.Stage_Washing);
                    var method = _settings.Method;
                    // The washing phase runs only when at least one of the three before-dose
                    // washes is enabled.
                    if (method.CheckSolventWashingInVialBeforeDose || method.CheckWashingInjectionPortBeforeDose || method.CheckWashingPortBeforeDose)
                    {
                        return PreSamplingExecute();
                    }
                    EventsLogger.Info(this, "Промывок перед отбором нет. Завершаем этап.");
                    return Result(AnalysisStatus.Finished);
                }

                if (loutputStage?.StageType == Helpers.LASStageTypes.Injection || stage == null)
                {
                    EventsLogger.Info(this, "Старт выполнения метода до анализа");
                    if (mod)
                    {
                        // The validator gives a resource key; a non-empty key is shown to the user
                        // and ends the stage as NoAnalysis.
                        var error = ModeValidator.Validate(_model.ProgMode);
                        if (!string.IsNullOrEmpty(error))
                        {
                            var msg = Properties.Resources.ResourceManager.GetString(error);
                            MessageHelper.ShowMessage(msg, null);
                            return Result(AnalysisStatus.NoAnalysis, msg);
                        }
                        return ProgModeExecute();
                    }
                    Log2Journal(Properties.Resources.Stage_Sample_PreInjection);
                    return StandardModeExecute();
                }
                {
                    EventsLogger.Info(this, "Ожидаем завершения работы дозатора");
                    Log2Journal(Properties.Resources.Stage_Sample_PostInjection);
                    WaitForAutosamplerStop();
                    EventsLogger.Info(this, "Дозатор завершил работу");

                    // Without the preparation option it also waits for the instrument channel to
                    // leave Analysis before reporting.
                    if (!_model.Configuration.Preparation)
                        WaitForInstrumentStage(s => s != InstrumentStage.Analysis);
                    return CheckErrorResult(AnalysisStatus.Finished);
                }
            }
            catch (Exception ex)
            {
                // Any exception in a phase ends the stage as NotExecuted.
                EventsLogger.Info(this, "Ошибка при выполнении метода: {0}", ex.Message);
                return Result(AnalysisStatus.NotExecuted);
            }
            finally
            {
                // Releases work, prog mode and busy for programmable runs, post-injection stages,
                // injection stages of methods without analysis, programmable runs without
                // analysis, and stops; a standard injection with analysis keeps them set for the
                // post-injection stage.
                if (isProg || loutputStage?.StageType == Helpers.LASStageTypes.PostInjection || (stage as Helpers.LASStage)?.StageType == Helpers.LASStageTypes.Injection && !_model.Mode.IsAnalysisMethod() || _progModeNoAnalysis || IsProgMode || _stopped)
                {
                    _work = false;
                    _device.IsProgModeOn = false;
                    _progModeNoAnalysis = false;
                    _device.IsBusy = false;
                }
                _device.SubscribeToStatus(false);
                // An injection stage that ends with device state 0 frees the device even when the
                // flags above stay set.
                if (_model.Status.DeviceState == 0 && (stage as Helpers.LASStage)?.StageType == Helpers.LASStageTypes.Injection)
                    _device.IsBusy = false;
                _device.ClearDeviceState();
            }
        }

        private PeripheralStageExecutionResult CheckErrorResult(AnalysisStatus status)
        {
            // A pending device error turns any status into Missing with the error's text as
            // message.
            return IsAnyError() ? Result(AnalysisStatus.Missing, Helpers.ConverterHelper.ErrorIdToStringConverter(_model.Status.DeviceError)) : Result(status);
        }

        private PeripheralStageExecutionResult Result(AnalysisStatus status, string description = null, string[] descriptionParams = null)
        {
            // Statuses not listed below keep this Success with an empty message.
            var result = new PeripheralStageExecutionResult { Message = "", Result = PeripheralExecutionResult.Success };

            if (status == AnalysisStatus.Finished)
            {
                result.Result = PeripheralExecutionResult.Success;
                result.Message = Properties.Resources.Result_Done;
            }
            else if (status == AnalysisStatus.Interrupted)
            {
                result.Result = PeripheralExecutionResult.EquipmentFailure;
                result.Message = Properties.Resources.Result_StopedByUser;
            }
            else if (status == AnalysisStatus.Error)
            {
                result.Result = PeripheralExecutionResult.EquipmentFailure;
                result.Message = Properties.Resources.Result_TechnicalMalfunction;
            }
            else if (status == AnalysisStatus.Missing)
            {
                result.Result = PeripheralExecutionResult.AnalysisMissing;
                result.Message = Properties.Resources.Result_AnalysisSkipped;
            }
            else if (status == AnalysisStatus.NoAnalysis)
            {
                result.Result = PeripheralExecutionResult.NoAnalysis;
                result.Message = Properties.Resources.Result_NoAnalysis;
            }
            else if (status == AnalysisStatus.NotExecuted)
            {
                result.Result = PeripheralExecutionResult.AnalysisMissing;
                result.Message = Properties.Resources.Result_MethodExecutingError;
            }
            // A non-empty description replaces the default message for the status.
            if (!string.IsNullOrEmpty(description))
                result.Message = description;
            if (descriptionParams != null)
                result.MessageParams = descriptionParams;
            return result;
        }


        private PeripheralStageExecutionResult CheckExecutionError(int? currentVial = null)
        {
            // Gives null when there is no error, so callers can chain it with ??.
            if (IsAnyError())
            {
                var error = Helpers.ConverterHelper.ErrorIdToStringConverter(_model.Status.DeviceError);
                EventsLogger.Error(this, null, "Ошибка дозатора: {0}", error);
                // The vial is recorded only when the mode derives or dilutes, so later analyses of
                // that vial are skipped.
                if (currentVial != null && (_model.Mode.Derivatization || _model.Mode.Dilution))
                {
                    _falseAnalyses.Add((int)currentVial);
                }

                EventsLogger.Info(this, "Ждем остановки дозатора");
                // Waits with checkError false because the error is still set and would end the
                // wait at once; only a real stop (state 0) counts.
                if (!WaitForAutosamplerStop(false))
                {
                    // A cancelled wait reports Interrupted, a completed one Missing, both carrying
                    // the error text.
                    return Result(AnalysisStatus.Interrupted, error);
                }
                return Result(AnalysisStatus.Missing, error);
            }
            return null;
        }

        private PeripheralStageExecutionResult StandardModeExecute()
        {
            try
            {
                bool isAnalysis = _model.Mode.IsAnalysisMethod();
                var analysistext = isAnalysis ? "с анализом" : "без анализа";
                EventsLogger.Info(this, "Старт выполнения стандартного метода " + analysistext);

                int vialNumber = _settings.VialNumber;
                EventsLogger.Info(this, "Текущая виала {0}.", vialNumber);
                // A vial listed in _falseAnalyses ends as Missing with the vial number as message
                // parameter.
                if (_falseAnalyses.Contains(vialNumber))
                {
                    EventsLogger.Info(this, "Дериватизация и/или разбавление завершились аварийно с текущей виалой => пропускаем анализ (он бесполезен)");
                    return Result(AnalysisStatus.Missing, Properties.Resources.AnalysisStatus_DilutionErrorForVial, new[] { vialNumber.ToString() });
                }
                // An empty method sends nothing and falls through to the stop wait, ending as
                // NoAnalysis unless an error is set.
                if (_model.Mode.IsEmptyMethod(_model.Configuration.Preparation))
                {
                    EventsLogger.Info(this, "Метод не содержит выполняемых команд!");
                }
                else
                {
                    EventsLogger.Info(this, "Отправляем команду на выполнение метода");
                    _device.CommandToManager(CommandId.RunMethod);//Запуск выполнения метода

                    EventsLogger.Info(this, "Ждем старта дозатора");
                    if (!WaitForAutosamplerStart())//Ждем когда дозатор перейдет в статус 1
                        return Result(AnalysisStatus.Interrupted);

                    // Analysis sequence: wait for Ready, send Start, wait for Injected, start the
                    // instrument on the settings' channel, then wait for its Analysis stage.
                    if (isAnalysis)
                    {
                        PeripheralStageExecutionResult errorStatus = null;
                        EventsLogger.Info(this, "Ждем готовности дозатора");
                        if (
                            !WaitHelper.Wait(() => _model.Status.DeviceStage == (byte)MethodStage.Ready || IsAnyError(),
                                             100, () => !_work))
                            return Result(AnalysisStatus.Interrupted);
                        errorStatus = CheckExecutionError(vialNumber);
                        if (errorStatus != null)
                            return errorStatus;

                        EventsLogger.Info(this, "Отправляем команду ввода");
                        _device.CommandToManager(CommandId.Start);

                        EventsLogger.Info(this, "Ждем ввода пробы");
                        if (
                            !WaitHelper.Wait(() => _model.Status.DeviceStage == (byte)MethodStage.Injected || IsAnyError(),
                                             100, () => !_work))
                            return Result(AnalysisStatus.Interrupted);
                        errorStatus = CheckExecutionError(vialNumber);
                        if (errorStatus != null)
                            return errorStatus;

                        EventsLogger.Info(this, "Стартуем анализ");
                        _communication.Master.StartAnalysis(_settings.StartChannel, _device);

                        EventsLogger.Info(this, "Ожидаем статус Анализ");
                        if (!WaitForInstrumentStage(s => s == InstrumentStage.Analysis))
                            return Result(AnalysisStatus.Interrupted);
                        return Result(AnalysisStatus.Finished);
                    }


                }
                // Methods without analysis wait until the device goes idle and report NoAnalysis
                // unless an error occurred.
                if (!WaitForAutosamplerStop())
                    return Result(AnalysisStatus.Interrupted);
                return CheckExecutionError(vialNumber) ?? Result(AnalysisStatus.NoAnalysis);

            }
            finally
            {
                EventsLogger.Info(this, "Завершаем выполнение стандартного метода");
            }
        }

        private PeripheralStageExecutionResult ProgModeExecute()
        {
            try
            {
                EventsLogger.Info(this, "Старт выполнения программируемого метода");
                _device.CommandToManager(CommandId.RunProgMethod);//запуск выполнения программируемого метода
                EventsLogger.Info(this, "Ждем старта дозатора");
                if (!WaitForAutosamplerStart())//Ждем когда дозатор перейдет в статус 1
                    return Result(AnalysisStatus.Interrupted);
                PeripheralStageExecutionResult result;
                EventsLogger.Info(this, "Ждем завершения или готовности ввода пробы для анализа");

                // The result of this wait is not checked; the error check and the stage test below
                // decide the path.
                WaitHelper.Wait(() => _model.Status.DeviceStage == (byte)MethodStage.Ready || _model.Status.DeviceState == 0 || IsAnyError(), 100,
                                () => !_work);
                result = CheckExecutionError();
                if (result != null)
                    return result;
                // Ready means the programmable method wants an injection; otherwise it runs to its
                // end without analysis.
                if (_model.Status.DeviceStage == (byte)MethodStage.Ready)
                {
                    EventsLogger.Info(this, "Режим с анализом");

                    EventsLogger.Info(this, "Отправляем команду ввода");
                    _device.CommandToManager(CommandId.Start);//команда отправить пробу

                    EventsLogger.Info(this, "Ждем ввода пробы");
                    if (!WaitHelper.Wait(() => _model.Status.DeviceStage == (byte)MethodStage.Injected || IsAnyError(), 100,
                                         () => !_work)) return Result(AnalysisStatus.Interrupted);
                    result = CheckExecutionError();
                    if (result != null)
                        return result;
                    EventsLogger.Info(this, "Стартуем хроматограф");
                    // Channel 1 is used when there are no stage settings, as on the StartExecute
                    // path.
                    _communication.Master.StartAnalysis(_settings?.StartChannel ?? 1, _device);//запус хроматографа

                    EventsLogger.Info(this, "Ожидаем статуса Анализа");
                    if (!WaitForInstrumentStage(s => s == InstrumentStage.Analysis))
                        return Result(AnalysisStatus.Interrupted);
                    return Result(AnalysisStatus.Finished);
                }
                if (!WaitForAutosamplerStop())
                    return Result(AnalysisStatus.Interrupted);
                result = CheckExecutionError();
                if (result != null)
                    return result;
                _progModeNoAnalysis = true;
                return Result(AnalysisStatus.NoAnalysis);
            }
            finally
            {
                EventsLogger.Info(this, "Завершаем выполнение программируемого метода");
            }
        }

        private PeripheralStageExecutionResult PreSamplingExecute()
        {
            try
            {
                EventsLogger.Info(this, "Старт выполнения этапа промывок");
                // First waits for the device to go idle, ignoring errors so a pending error does
                // not end the wait early.
                if (WaitForAutosamplerStop(false))
                {
                    EventsLogger.Info(this, "Ожидаем время начала промывок");
                    // Holds the washing until the running analysis is close enough to its end.
                    WaitTimeToEndAnalyse(_settings.StartChannel);
                    if (_stopped)
                    {
                        return Result(AnalysisStatus.Interrupted);
                    }
                    EventsLogger.Info(this, "Отправляем команду на выполнение промывок");
                    _device.CommandToManager(CommandId.Washing);

                    EventsLogger.Info(this, "Ждем старта дозатора");
                    if (!WaitForAutosamplerStart())
                        return Result(AnalysisStatus.Interrupted);

                    EventsLogger.Info(this, "Ждем готовности дозатора");
                    // The washing phase counts as done once the device reports the Waiting stage.
                    if (!WaitHelper.Wait(() => _model.Status.DeviceStage == (byte)MethodStage.Waiting || IsAnyError(), 100,
                                         () => !_work))
                        return Result(AnalysisStatus.Interrupted);
                    PeripheralStageExecutionResult result = CheckExecutionError();
                    if (result != null)
                    {
                        // On error the device is freed here, since the washing stage is not in the
                        // finally's release list.
                        _device.IsBusy = false;
                        return result;
                    }
                    return Result(AnalysisStatus.Finished);
                }
                // If the idle wait was cancelled, an error result is returned when present, else
                // an equipment failure with no message.
                return CheckExecutionError() ?? new PeripheralStageExecutionResult { Result = PeripheralExecutionResult.EquipmentFailure };
            }
            finally
            {
                EventsLogger.Info(this, "Завершаем выполнение этапа промывок");
            }
        }

        private void WaitTimeToEndAnalyse(int startChannel)
        {
            // Remaining analysis time must drop below this washing time, computed from the model,
            // before washing starts.
            double time = Helpers.MethodHelper.CalculateWashingTime(_model);
            WaitHelper.Wait(() =>
            {
                // Polled every second: ends when the channel is out of Analysis or when analysis
                // time minus stage time is below the washing time, e.g. 600 - 550 = 50 < 60 ends
                // the wait.
                if (_device.GetStage(startChannel) != ChannelStage.Analysis) return true;
                var analysistime = _device.GetAnalysisTime(startChannel);
                var stagetime = _device.GetStageTime(startChannel);
                return analysistime - stagetime < time;
            }, 1000, () => !_work);
        }

        private bool IsAnyError()
        {
            // Codes strictly between 0x00 and 0x32 count as errors, e.g. 0x05 does and 0x32 does
            // not.
            return _model.Status.DeviceError > 0x00 && _model.Status.DeviceError < 0x32;
        }




        private bool WaitForFreeDevice()
        {
            // Polled every 500 ms and cancelled only by stop, not by _work.
            return WaitHelper.Wait(() => !_device.IsBusy, 500, () => _stopped);
        }

        private bool WaitForInstrumentStage(Func<InstrumentStage, bool> stage)
        {
            // Reads the master's stage for the settings' start channel (1 without settings) and
            // passes it to the predicate every 100 ms.
            return WaitHelper.Wait(() => stage((InstrumentStage)_communication.Master.GetStage(_settings?.StartChannel ?? 1)), 100,
                                   () => !_work);
        }
        private bool WaitForAutosamplerStart()
        {
            // States 0 and 0x14 both count as not started yet.
            return WaitHelper.Wait(() => _model.Status.DeviceState != 0 && _model.Status.DeviceState != 0x14, 500, () => !_work);
        }


        private bool WaitForAutosamplerStop(bool checkError = true)
        {
            // Ends on state 0, or on any error when checkError is true; cancelled when _work is
            // cleared.
            return WaitHelper.Wait(() => _model.Status.DeviceState == 0 || (checkError ? IsAnyError() : false), 500, () => !_work);
        }

        #endregion



        public void Dispose()
        {
            // Ends the watchdog loop; the handlers are then detached in the same pairs the
            // constructor attached.
            _isWorking = false;
            _manager.CommandProcessor.OnCommand -= GetCommandToSend;
            _communication.Channel.DataReceived -= ParseDataFromPeriphery;
            _communication.Channel.ConnectedStateChanged -= ConnectedStateChanged;
            _manager.CommandProcessor.Processing.AutoSamplerModel.Configuration.PropertyChanged -= Configuration_PropertyChanged;
            _manager.CommandProcessor.Processing.OnInitialized -= Processing_OnInitialized;
        }
    }
}
