/*
 * Drives a sample-preparation autosampler. It checks run settings, compiles a method into program
 * elements, plays that program to the instrument through a connection object and reports the
 * result of each panel stage. Incoming channel bytes pass through Wrapper to the connection, and
 * outgoing frames leave through Wrapper to the channel. The connection's events for errors, state
 * frames, hardware config, analysis start and injection reset feed back into this class. Execute
 * and ExecuteSamplePreparation share one lazily created Player and one SequenceCompiler. Main and
 * sub status texts, each with format parameters, are merged into three bound properties, and a
 * per-second timer feeds the sub text while a delayed second injection is pending.
 */
using System;
using HSError = Welnovel.Periphery.AS3DU.AS3DUError;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Panel.Common;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Periphery.AS2M;
using Welnovel.Periphery.AS2M24;
using Welnovel.Periphery.AS3DU;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.ASHS;
using Welnovel.Periphery.ASService;
using Welnovel.Periphery.Connection;
using Welnovel.Periphery.SequencePlayer;
using Welnovel.PeripheryPlugin.Common;
using Utils = Welnovel.Analytic31.CommonClasses.Utils;

namespace Welnovel.Periphery.AS3DU2
{
    /// <summary>
    /// Устройство пробоподготовки АС3ДУ2 (УДРВ)     
    /// </summary>
    public class AS3DUDevice : SettingsExportPeripheryDeviceBase<AS3DUMethod, Welnovel.Periphery.AS3DU.AS3DUSamplePreparation, Welnovel.Periphery.AS3DU.AS3DUConfig>, IPeripheralBusyDevice, IPeripheralBusyDeviceWithStateParams
    {
        /// <summary>
        /// Shared by CompileMethod and CompileSamplePreparation. Each call re-initialises its
        /// converters and then takes the finished program from FinishProgram, so it builds one
        /// program at a time. It also supplies the carriage-up command to every Player created by
        /// CreatePlayer.
        /// </summary>
        private readonly SequenceCompiler seqCompiler;

        /// <summary>
        /// Сервисные функции.
        /// </summary>
        public ASServiceModel ServiceModel { get; }

        /// <summary>
        /// Блокировка устройства в стенде в случае, если основное ПО занято работой с прибором
        /// </summary>        
        private bool _isBusy;

        /// <summary>
        /// Блокировка устройства в стенде в случае, если основное ПО занято работой с прибором
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                // Set from PlayerPropertyChanged to follow Player.IsPlaying. Execute waits while
                // it is true, and ExecuteSamplePreparation treats a true value as a request to
                // stop.
                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        /// <summary>
        /// Вывод состояния пробоподготовки на форму "Работа" для пробоподготовки с помощью АС3ДУ
        /// </summary>
        private string _deviceState;


        /// <summary>
        /// Состояние устройства.
        /// </summary>
        public string DeviceState
        {
            get => _deviceState;
            set
            {
                _deviceState = value;
                OnPropertyChanged(nameof(DeviceState));
            }
        }

        /// <summary>
        /// Main and sub texts are format strings with {n} placeholders. The constructor and
        /// ClearDeviceState keep them as empty strings rather than null, so the empty check in
        /// UpdateDeviceState applies.
        /// </summary>
        private string _mainDeviceState;
        private string _subDeviceState;
        /// <summary>
        /// Turns CompilerStages values into display text taken from the AS2M resource set;
        /// PlayerOnStageUpdated uses it for the stage label.
        /// </summary>
        private readonly SimpleEnumConverter _stageConverter;

        /// <summary>
        /// Отобразить состояние сразу со значениями параметров. Для внутреннего использования (UI, база).
        /// </summary>
        public const string DeviceStateWithParamsPropertyName = "DeviceStateWithParams";

        /// <summary>
        /// Состояние устройства с подстановкой в него параметров.
        /// </summary>
        public string DeviceStateWithParams { get => _deviceStateWithParams; set { _deviceStateWithParams = value; OnPropertyChanged(DeviceStateWithParamsPropertyName); } }

        /// <summary>
        /// Параметры состояния устройства для использования в отчетах.
        /// </summary>
        public const string DeviceStateParamsPropertyName = "DeviceStateParams";

        private string _deviceStateWithParams;

        /// <summary>
        /// Holds the values for the placeholders of DeviceStateWithParams, with the main parameters
        /// first and the sub parameters after them, as built by UpdateDeviceState.
        /// </summary>
        public string[] DeviceStateParams { get => _deviceStateParams; set { _deviceStateParams = value; OnPropertyChanged(DeviceStateParamsPropertyName); } }
        private string[] _deviceStateParams;
        /// <summary>
        /// A null or empty array means the matching text is used as it is, without string.Format.
        /// </summary>
        private string[] _mainDeviceStateParams;
        private string[] _subDeviceStateParams;

        /// <summary>
        /// Объединение состояний и параметров основного и дополнительного состояния устройства в общий вывод.
        /// </summary>
        private void UpdateDeviceState()
        {
            // With no main text, DeviceState becomes empty and the report outputs carry only the
            // sub text with its own parameters. After ClearDeviceState all three outputs end up
            // empty.
            if (_mainDeviceState == string.Empty)
            {
                DeviceState = _mainDeviceState;
                DeviceStateWithParams = _subDeviceState;
                DeviceStateParams = _subDeviceStateParams;
                return;
            }

            // Получение состояния DeviceState с подставленными в него параметрами.
            string devState = _mainDeviceStateParams != null && _mainDeviceStateParams.Any() ? string.Format(_mainDeviceState, _mainDeviceStateParams) : _mainDeviceState;
            if (_subDeviceStateParams != null && _subDeviceStateParams.Any())
                devState += string.Format(_subDeviceState, _subDeviceStateParams);
            else if (_subDeviceState != null)
                devState += _subDeviceState;

            // Отображение. Второй тип отображения, который несет в себе состояние с параметрами.
            string devStateWithParams = string.Empty;
            // Collects one combined parameter list matching the placeholders of the joined report
            // text.
            var lstParams = new List<string>();

            if (!string.IsNullOrEmpty(_subDeviceState))
            {
                string text;

                if (_mainDeviceStateParams != null && _mainDeviceStateParams.Any())
                {
                    // номера параметров доп.состояния идут после параметров основного состояния
                    int ind = 0;
                    // Only single-digit placeholders are renumbered, so the joined text can use
                    // one parameter list. With three main parameters, " [{0}: 12 {1}]" becomes "
                    // [{3}: 12 {4}]", and the list holds the three main values followed by the two
                    // sub values.
                    text = Regex.Replace(_subDeviceState, @"\{\d\}", d => $"{{{_mainDeviceStateParams.Length + ind++}}}");
                    lstParams.AddRange(_mainDeviceStateParams);
                }
                else
                    text = _subDeviceState;

                // DeviceStateWithParams для отчетов.
                devStateWithParams = _mainDeviceState + text;

                // Параметры не меняют свой порядок, просто расширяются.
                if (_subDeviceStateParams != null && _subDeviceStateParams.Any())
                    lstParams.AddRange(_subDeviceStateParams);
            }
            else
            {
                // Для DeviceStateWithParams - только основное состояние.
                devStateWithParams = _mainDeviceState;
                // Without sub text, the report parameters are the main parameters alone.
                if (_mainDeviceStateParams != null && _mainDeviceStateParams.Any())
                    lstParams.AddRange(_mainDeviceStateParams);
            }

            DeviceState = devState;
            DeviceStateWithParams = devStateWithParams;
            DeviceStateParams = lstParams.ToArray();
        }

        /// <summary>
        /// Установить основное состояние устройства.
        /// </summary>
        /// <param name="text">Текст основного состояния устройства.</param>
        /// <param name="parameters">Параметры форматирования</param>
        protected void SetMainDeviceState(string text, params string[] parameters)
        {
            // Replaces the main text and parameters and rebuilds all three outputs at once. The
            // current sub text is kept and appended again.
            _mainDeviceState = text;
            _mainDeviceStateParams = parameters;
            UpdateDeviceState();
        }

        /// <summary>
        /// Дополнительное состояние устройства.
        /// </summary>
        protected void SetSubDeviceState(string text, params string[] parameters)
        {            
            // Replaces only the sub part; the main text and its parameters stay as they were and
            // are merged again.
            _subDeviceState = text;
            _subDeviceStateParams = parameters;
            UpdateDeviceState();
        }

        /// <summary>
        /// Очистить состояние устройства.
        /// </summary>
        protected void ClearDeviceState()
        {
            // Sets empty strings and empty arrays rather than null, so the rebuild takes the early
            // branch and blanks every output.
            _mainDeviceState = _subDeviceState = string.Empty;
            _mainDeviceStateParams = _subDeviceStateParams = new string[] { };
            UpdateDeviceState();
        }


        public Param VersionParam { get; private set; }

        public AS3DUDevice(IPeripheralCommunication communication, string deviceId, string name, IPeripheralStorage storage = null) :
            base(channel: communication, deviceId: deviceId, name: name, storage: storage)
        {
            // Starting both texts as empty keeps UpdateDeviceState on its early branch until a
            // main state is set.
            _mainDeviceState = string.Empty;
            _subDeviceState = string.Empty;
            _stageConverter = new SimpleEnumConverter(AS2M.Properties.Resources.ResourceManager);
            // Config is created before seqCompiler because the compiler is built from it.
            Config = new AS3DUConfig(AS24Config.DefaultSyringes());            
            seqCompiler = new SequenceCompiler(Config);
            // Reading the property creates the connection now, so its event handlers are attached
            // from construction on.
            var ignore = AS3DUConnection; 
            StaticLog.LogInfo($"\t=>\tCREATE AS3DU2Device");
            ServiceModel = new ASServiceModel(this, DagType.AS3DU);
        }

        private AS3DUConnection _as3duconnection;

        /// <summary>
        /// Created once, on first access, by CreateConnection.
        /// </summary>
        public AS3DUConnection AS3DUConnection => _as3duconnection ?? (_as3duconnection = CreateConnection());
        private PanelConnectionWrapper _wrapper;
        /// <summary>
        /// Lazy wrapper; outgoing frames go to the channel's SendData, and incoming bytes reach it
        /// through ChannelDataReceived.
        /// </summary>
        private PanelConnectionWrapper Wrapper => _wrapper ?? (_wrapper = CreateWrapper());

        private PanelConnectionWrapper CreateWrapper()
        {
            return new PanelConnectionWrapper(Communication.Channel.SendData);
        }

        private AS3DUConnection InitConnection()
        {
            var connection = new AS3DUConnection(Wrapper.Send, (AS3DUConfig)Config);
            // The wrapper's OnData passes received data to the connection's frame check, which
            // completes the inbound path from ChannelDataReceived.
            Wrapper.OnData += connection.ConnectionCheckCadr;
            return connection;
        }

        private string _lastStateCadr;

        private AS3DUConnection CreateConnection()
        {
            var conn = InitConnection();
            conn.OnStartAnalyse += OnStartAnalyse;
            conn.PropertyChanged += AS3DUConnectionPropertyChanged;
            // Raw incoming and outgoing frames are logged as short hex strings.
            conn.RawData += bytes => LogInfo2File($"in<={Utils.ToHexShort(bytes)}");
            conn.DataSend += bytes => LogInfo2File($"out=>{Utils.ToHexShort(bytes)}");
            conn.OnStateCadr += (cadr, bytes) =>
            {
                string cadrHexStr = Utils.ToHexShort(bytes);
                // Identical state frames in a row are collapsed in the log. _lastStateCadr is
                // updated after each frame, so every frame is compared with the one just before
                // it.
                Log2FileCollapsedByCondition(
                    "state AS3DU2",
                    () => cadrHexStr == _lastStateCadr, // сворачивать только если данные не менялись с последнего раза
                    "Info*",
                    "in<={0} Data:{1}",
                    cadr.ToLogString(),
                    cadrHexStr);
                _lastStateCadr = cadrHexStr;
            };
            conn.OnHardConfigChanged += config =>
            {
                // A null hardware config leaves Config and the parameters untouched.
                if (config == null) { return; }

                // Copies the vial counts and PP3/PP4 into Config. The converter lambdas given to
                // seqCompiler read PP3 and PP4 when they run, so later compilations use these
                // values.
                Config.MaxVialNumber = (int)config.CountVials;
                Config.CountWashVials = (int)config.CountSolventVials;
                Config.PP3 = config.PP3;
                Config.PP4 = config.PP4;
                var _ = config.SyringeVolume;

                // Adds the Version info parameter, filled from the firmware version in this
                // config.
                CreateParams(config);
            };
            conn.OnLog += s => LogInfo2File(s);
            conn.OnCheckReady += ConnectionCheckReady;
            conn.OnResetInjection += ConnectionResetInjection;
            return conn;
        }

        private void ConnectionResetInjection()
        {
            // Execute reads this flag to report a cancelled injection instead of a missing
            // hardware start.
            _injectionCancelled = true;
            if (!IsReady(StartChannel))
            {
                Log(AS3DU2.Properties.Resources.Channel_0_not_ready, isFatal: true, StartChannel);
            }
            // Playback is stopped and the connection reset whether or not the channel is ready;
            // the readiness check only adds a fatal log entry.
            Player.Stop(false);
            AS3DUConnection.Reset();
        }

        private bool ConnectionCheckReady()
        {
            // Readiness of the channel that the last Execute stored in StartChannel.
            return IsReady(StartChannel);
        }

        /// <summary>
        /// Set at the start of Execute and cleared in its finally block. The stage label, the
        /// double-injection timer and error logging read it, and each checks for null.
        /// </summary>
        protected AS3DU2Stage CurrentStage { get; set; }
        private int StartChannel { get; set; }

        private void OnStartAnalyse()
        {
            // If the channel is not ready when the instrument reports the start, playback stops,
            // the connection is reset and no analysis start is requested, so Execute later reports
            // a failed start.
            if (!IsReady(StartChannel))
            {
                Log(AS3DU2.Properties.Resources.Channel_0_not_ready, isFatal: true, StartChannel);
                LogError2File(AS3DU2.Properties.Resources.Channel_0_not_ready, StartChannel);
                Player.Stop(false);
                AS3DUConnection.Reset();
                return;
            }

            // Marks that a software start was attempted. The result of StartAnalysis goes to
            // _isStartStarted, which Execute checks for stages without a hardware start.
            _isStartCalled = true;
            LogInfo2File("OnStartAnalyse: старт анализа на канале {0} ('{1}')", StartChannel, Id);
            _isStartStarted = Communication.Master.StartAnalysis(StartChannel, this);
            if (_isAnalysisStarted)
            {
                LogInfo2File("OnStartAnalyse: старт на канале {0} выполнен", StartChannel);
                return;
            }
            LogError2File("OnStartAnalyse: старт на канале {0} не выполнен", StartChannel);
        }

        /// <summary>
        /// Показывает что старт анализа на канале StartChannel уже был запущен
        /// </summary>
        private bool _isStartStarted;

        /// <summary>
        /// Показывает что был вызван старт анализа для канала StartChannel
        /// </summary>
        private bool _isStartCalled;

        /// <summary>
        /// Запущен ли анализ на канале StartChannel
        /// </summary>
        private bool _isAnalysisStarted;

        private Player _player;

        /// <summary>
        /// Created on demand. It is set to null after a blocking error so that the next access
        /// builds a fresh Player with its handlers.
        /// </summary>
        private Player Player => _player ?? (_player = CreatePlayer());

        private Player CreatePlayer()
        {
            // Each new Player gets the compiler's carriage-up command and the two handlers below.
            var player = new Player { Command_MoveCarretUp = seqCompiler.Command_MoveCarretUp };
            player.PropertyChanged += PlayerPropertyChanged;
            player.OnStageUpdated += PlayerOnStageUpdated;
            return player;
        }

        private void PlayerOnStageUpdated(int stage)
        {
            // Numbers that are not defined CompilerStages values are ignored. For a valid stage,
            // braces in the method name are doubled so string.Format prints them as text; a name
            // "A{1}" is passed as "A{{1}}" and shown as "A{1}".
            if (!Analytic31.CommonClasses.Utils.IsTrueEnum<CompilerStages>(stage))
            {
                return;
            }
            // Doubled braces keep {0},{1},{2} as placeholders for the method label, stage label
            // and stage name, while the method name is inserted directly, its braces doubled.
            SetMainDeviceState($"{{0}}: \"{CurrentStage?.Settings?.Method?.Name?.Replace("{", "{{").Replace("}", "}}")}\". {{1}}: {{2}}",
                ASCommon.Properties.Resources.UpdateDeviceState_Метод,
                ASCommon.Properties.Resources.UpdateDeviceState_Этап,
                _stageConverter.ConvertToString((CompilerStages)stage)
            );
        }

        private void PlayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Player.IsPlaying))
            {
                // Only IsPlaying changes update IsBusy.
                IsBusy = ((Player)sender).IsPlaying;                
            }   
       
            // Once the device is no longer busy, a running countdown is stopped, which also clears
            // the status texts.
            if (!IsBusy && _timer != null)
            {
                StopDoubleInjectionTimer();
            }      
        }

        private Timer _timer;
        private int timerNum;

        private void StartDoubleInjectionTimer()
        {
            // Only one countdown runs at a time; a second analysis start while one is active is
            // ignored.
            if (_timer != null)
            {
                return;
            }
            
            if (CurrentStage == null) { return; }

            // Only the first double-injection stage of the method counts; if it is missing or
            // inactive, no timer starts.
            var doubleInjection = CurrentStage.Settings.Method.Stages.Where(stage => stage is AS3DU2InjectionDouble).FirstOrDefault() as AS3DU2InjectionDouble;
            if (doubleInjection != null && doubleInjection.IsActive)
            {
                // Delay is multiplied by 60 to get seconds; a Delay of 2 gives 120.
                var timeSec = doubleInjection.Delay * 60;
                if (timeSec > 0)
                {
                    TimerCallback cb = DoubleInjectionTimerCount;
                    // The cast drops any fraction. With a due time of 0 and a period of 1000 ms
                    // the first tick comes at once. The timeSec value passed as state is not read
                    // by the callback.
                    timerNum = (int)timeSec;
                    _timer = new Timer(cb, timeSec, 0, 1000);
                }
            }
        }

        private void DoubleInjectionTimerCount(object obj)
        {
            // Runs on a timer thread and counts down one per tick. From 120 the first shown value
            // is 119, and the tick that reaches 0 stops the timer instead of showing 0.
            timerNum--;
            if (timerNum > 0)
            {
                SetSubDeviceState($" [{{0}}: {timerNum.ToString()} {{1}}]", 
                    AS3DU.Properties.Resources.TimeToSecondInjection,
                    AS3DU.Properties.Resources.TimeToSecondInjection_sec); 

                return;
            }
            StopDoubleInjectionTimer();
        }

        private void StopDoubleInjectionTimer()
        {
            if (_timer != null)
            {             
                // The timer is disposed and set to null so a later analysis start can create a new
                // one. ClearDeviceState also wipes the main stage text.
                _timer.Dispose();
                timerNum = 0;
                _timer = null;
                ClearDeviceState();
            }
        }

        private bool _injectionCancelled;

        private void AS3DUConnectionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The handler reacts to changes of either property, so a single error can be logged
            // twice.
            if (e.PropertyName == nameof(AS3DUConnection.Error) || e.PropertyName == nameof(AS3DUConnection.IsBlockingError))
            {
                var conn = (AS3DUConnection)sender;
                HSError err = conn.Error;
                bool blocking = conn.IsBlockingError;
                LogError2File($"Error={err}; Blocking error={blocking}");

                if (err == HSError.NoError)
                {
                    return;
                }

                // A blocking error resets the connection, stops playback and drops the Player. A
                // non-blocking error is only logged with the vial number, and playback goes on.
                if (blocking)
                {
                    conn.Reset();

                    Player.Stop(false);
                    // для нового старта Player, иначе ошибка запуска проигрывания из-за блокировки final
                    _player = null;
                }
                else
                {
                    // The message resource key is "HSError_" followed by the enum name of the
                    // error.
                    Log(Welnovel.Periphery.ASHS.Properties.Resources.ResourceManager.GetString("HSError_" + err), isFatal: false, CurrentStage?.VialNumber);
                }

            }
        }

        public ProgramElement[] CompileMethod(IPeripheralSettings settings)
        {
            // The cast throws if the settings are of another type; a method with no stages is
            // rejected below.
            var itr = (AS3DUSettings)settings;
            var stages = itr.Method.Stages;
            if (stages == null)
            {
                throw new Exception("AS3DU2 Невозможно найти компилируемый этап");
            }

            var compiler = new AS3DUCompiler();

            Welnovel.Periphery.AS3DU.AS3DUConfig config = Config;
            // Three converters are passed in. The first divides by PP4 and rounds halves away from
            // zero, so 10 with PP4 = 4 gives 2.5 and then 3. The other two convert volume and
            // speed to syringe units using PP3.
            seqCompiler.Init(
                a => (ushort)Math.Round(a / config.PP4, MidpointRounding.AwayFromZero),
                a => config.Syringe.VolumeToSteps(a, config.PP3),
                a => config.Syringe.SpeedTo(a, config.PP3)
            );

            // Vial and evaporator numbers are cast to ushort. Passing StartChannel and the second
            // vial lets the compiled program target them.
            compiler.Compile(stages, Config, seqCompiler, itr.StartChannel, (ushort)itr.VialNumber, settings.Volume, (ushort)itr.VialNumber2, (ushort)itr.EvaporatorNumber);
            // Returns the program accumulated in the shared compiler since Init.
            var seq = seqCompiler.FinishProgram();

            return seq;
        }

        private void CreateParams(HSConfigCadr hardConfig)
        {
            if (hardConfig == null)
            {
                return;
            }

            // Creates an Info-category parameter and sets its measured value to the firmware
            // version text.
            var version = CreateParam(AS3DU.Properties.Resources.Plugin_Name_Даж_3Д___У, "Version", "Version", ParamCategory.Info, 1);
            version.Measured = hardConfig.VersionStr();
        }

        protected override void ChannelConnected(IPeripheralChannel channel, bool isConnected)
        {
            // On connect, AscConfig is called on the connection; on disconnect, its stored config
            // is reset.
            if (isConnected)
            {
                AS3DUConnection.AscConfig();
            }
            else
            {
                AS3DUConnection.ResetConfig();
            }
        }

        public override IEnumerable<IPanelStage> GetStages(IPeripheralSettings settings)
        {
            LogInfo2File($"AS3DU2Device.GetStages settings= '{settings}' ('{Id}')");
            var set = (AS3DUSettings)settings;

            // Settings are validated only while the scheduler is busy, and Check throws on the
            // first failed rule.
            if (Communication.Master.Scheduler.IsBusy)
            {
                Check((AS3DUSettings)set);
            }

            // The Method property is read by name. Settings without a BasePeripheryMethod give
            // null instead of a stage list.
            if (Analytic31.CommonClasses.Common.GetValue(settings, "Method") is BasePeripheryMethod)
            {
                // IsReset makes Execute start the connection. IsSamplePreparation false means
                // Execute does not wait for the analysis to end.
                AS3DU2Stage stage = new AS3DU2Stage(set, PanelStageType.Sampling)
                {
                    IsReset = true,
                    IsSamplePreparation = false,
                    Settings = set,
                    StartChannel = set.StartChannel,
                    VialNumber = set.VialNumber,
                    IsHardwareStart = ((AS3DUConfig)Config).IsHardwareStart
                };

                var prog = CompileMethod(settings);

                // чтобы 1 программа не пускалась дважды
                int counter = 0;
                foreach (var p in prog)
                {
                    if (p is EnterProbe)
                    {
                        var ep = (EnterProbe)p;

                        if (counter == 0)
                        {
                            counter++;
                            ep.HardwareStart = ((AS3DUConfig)Config).IsHardwareStart;
                        }
                        else
                        {
                            ep.BlockSoftStart = true;
                            ep.HardwareStart = false;
                        }
                    }
                }

                // The compiled program is the first SendQueue item, which Execute casts back to
                // ProgramElement[].
                stage.SendQueue.Add(prog);
                return new IPanelStage[] { stage };
            }
            return null;
        }

        public virtual void Check(IPeripheralSettings set)
        {
            // The device type is checked before any settings are read.
            if (!AS3DUConnection.IsCorrectDevice)
            {
                throw new PeripheryException(AS2M.Properties.Resources.AS2DeviceBase_Check_Несоответствующий_тип_устройства);
            }

            var itr = (AS3DUSettings)set;
            AS3DUMethod method;

            if ((method = itr.Method) == null)
            {
                throw new PeripheryException(AS2M.Properties.Resources.AS2DeviceBase_Check_Не_выбран_метод_работы_у_виалы__0_)
                {
                    Parameters = new[] { itr.VialNumber.ToString() }
                };
            }

            // Bounds are inclusive and come from Config; with Min 1 and Max 40, vials 1 to 40
            // pass.
            if (itr.VialNumber < Config.MinVialNumber || itr.VialNumber > Config.MaxVialNumber)
            {
                throw new PeripheryException(AS2M.Properties.Resources.AS2DeviceBase_Check_Плохой_номер_виалы__0_)
                {
                    Parameters = new[] { itr.VialNumber.ToString(), Config.MinVialNumber.ToString(), Config.MaxVialNumber.ToString() }
                };
            }

            // Only evaporators 1, 2 and 3 are accepted.
            if (itr.EvaporatorNumber < 1 || itr.EvaporatorNumber > 3)
            {
                throw new PeripheryException(AS3D.Properties.Resources.AS3DDevice_Check_Некорректный_номер_испарителя__0_)
                {
                    Parameters = new[] { itr.EvaporatorNumber.ToString() }
                };
            }

            // The sample volume must not exceed the syringe's maximum volume.
            if (itr.Volume > Config.Syringe.MaxVolume)
            {
                throw new PeripheryException(AS2M.Properties.Resources.AS2DeviceBase_Check_Плохой_объём_пробы__0_)
                {
                    Parameters = new[] { itr.Volume.ToString() }
                };
            }

            // The method's own rules are checked last, after all device-level limits.
            method.CheckRules();
        }

        public override PeripheralStageExecutionResult Execute(IPanelStage stage)
        {
            LogInfo2File($"Execute: stage='{stage}' ('{Id}')");
            // CurrentStage is assigned before the type check, so a wrong stage type still goes
            // through the throw below.
            var panelStage = CurrentStage = stage as AS3DU2Stage;
            // Clears any earlier stop so the wait loop and the result checks look at this run
            // only.
            IsStoped = false;

            if (panelStage == null)
            {
                throw new PeripheryException($"Execute: Подсунули другой класс {stage}");
            }
            SetRunningMethod(panelStage.Settings?.Method, panelStage.VialNumber);
            // Polls once a second while playback is still busy and not stopped, or while the
            // connection reports busy.
            while ((IsBusy && !IsStoped) || AS3DUConnection.IsBusy)
            {
                if (panelStage != null)
                {
                    panelStage.Status = AS3DU2.Properties.Resources.AS3DUDevice_Execute_WaitingForAS;
                }
                LogInfo2File($"Execute: Дозатор занят");
                Thread.Sleep(1000);
            }

            // Codes 1 to 20 end the stage before playback with ErrorStr. For example, code 5 fails
            // at once, while 0 or codes above 20 go on.
            if ((int)AS3DUConnection.Error > 0 &&
                (int)AS3DUConnection.Error <= 20)
            {
                return new PeripheralStageExecutionResult
                {
                    Message = ErrorStr,
                    Result = PeripheralExecutionResult.EquipmentFailure
                };
            }

            Error = ErrorCode.None;


            string exMsg = null;
            // failType stays at its default until the final failure branch, so the finally block
            // frees the device only on paths that reach it. After an exception the returned Result
            // is this default.
            PeripheralExecutionResult failType = default;

            try
            {
                // A channel that is not ready fails the stage before any flag is reset or anything
                // is played.
                if (!IsReady(panelStage.StartChannel))
                {
                    LogError2File($"Execute: Прибор по каналу='{panelStage.StartChannel}' не готов. ('{Id}')");
                    var text = string.Format(AS2M24.Properties.Resources.AS24Device_Execute_Прибор_не_готов_по_каналу__0_, panelStage.StartChannel);
                    Log(AS2M24.Properties.Resources.AS24Device_Execute_Прибор_не_готов_по_каналу__0_, isFatal: true, panelStage.StartChannel);
                    return new PeripheralStageExecutionResult
                    {
                        Message = text,
                        Result = PeripheralExecutionResult.EquipmentFailure
                    };
                }

                CombinedLog(AS2M.Properties.Resources.AS2DeviceBase_Execute_Log_этап_виала__0_, false, panelStage.Name, panelStage.VialNumber);

                // The flags are reset before playback because the connection and analysis
                // callbacks set them while the program plays.
                _isStartStarted = false;
                _isStartCalled = false;
                _isAnalysisStarted = false; 
                _injectionCancelled = false;

                LogInfo2File($"Execute: Начало выполнения метода... ('{Id}')");

                // Stored before playback so the readiness checks in the connection callbacks use
                // this stage's channel.
                StartChannel = panelStage.StartChannel;
                // Stops any previous playback, then queues this stage's program and gives the
                // Player the connection's send and free-check delegates.
                Player.Stop(false);
                var eqSeq = (ProgramElement[])panelStage.SendQueue[0];
                Player.Enqueue(eqSeq.Cast<SeqObject>().ToArray(), inEnd: true);
                Player.Init(AS3DUConnection.Send, AS3DUConnection.IsFree);

                if (panelStage.IsReset)
                {
                    // The connection is started only for stages marked IsReset, as GetStages does.
                    AS3DUConnection.Start(Player);
                }

                // Clears any pause flag left from an earlier pause so playback is not held.
                AS3DUConnection.SetPauseFlag(false);

                Player.Play();

                // Blocks, polling every 50 ms, until playback ends through completion, a stop or a
                // blocking error.
                while (Player.IsPlaying)
                {
                    Thread.Sleep(50);
                }

                if (panelStage.IsSamplePreparation)
                {
                    SetMainDeviceState(AS2M.Properties.Resources.AS2DeviceBase_Execute_Ожидаем_завершения_анализа);
                    // Only stages marked as sample preparation wait here until the channel leaves
                    // the Analysis stage.
                    WaitWhile(() => GetStage(panelStage.StartChannel) == ChannelStage.Analysis);
                }

                // A stop request ends the stage as Stopped before any start checks.
                if (IsStoped)
                {
                    return new PeripheralStageExecutionResult
                    {
                        Result = PeripheralExecutionResult.Stopped
                    };
                }

                // This one snapshot of the error is used for every check below.
                var connectionError = AS3DUConnection.Error;

                // Without a hardware start, a software start must have succeeded: a failure if it
                // was never called, or if it was called and failed.
                if (connectionError == HSError.NoError && !panelStage.IsHardwareStart && !_isStartStarted)
                {
                    LogError2File($"Execute: " + (_isStartCalled
                    ? "Старт не прошёл"
                    : "Старт не давался"));

                    var message = _isStartCalled
                    ? AS2M.Properties.Resources.AS2DeviceBase_Execute_Старт_не_прошёл
                    : AS2M.Properties.Resources.AS2DeviceBase_Execute_Старт_не_давался;

                    Log(message, false);

                    return new PeripheralStageExecutionResult
                    {
                        Message = message,
                        Result = PeripheralExecutionResult.EquipmentFailure
                    };
                }

                // With a hardware start, the analysis-start event must have arrived; a failure
                // otherwise.
                if (connectionError == HSError.NoError && panelStage.IsHardwareStart && !_isAnalysisStarted)
                {
                    LogError2File($"Execute: Аппаратный старт не прошёл");

                    var message = _injectionCancelled ? AS3DU2.Properties.Resources.Message_Injection_cancelled : AS2M.Properties.Resources.AS2DeviceBase_Execute_Аппаратный_старт_не_прошел;

                    return new PeripheralStageExecutionResult
                    {
                        Message = message,
                        Result = PeripheralExecutionResult.EquipmentFailure
                    };
                }

                LogInfo2File($"Execute: Проигрывание метода завершено. Player.State='{Player.State}' ('{Id}')");

                // Success needs the Player to reach Done with no connection error.
                if (Player.State == PlayerState.Done && connectionError == HSError.NoError)
                {
                    return new PeripheralStageExecutionResult { Result = PeripheralExecutionResult.Success, Message = "" };
                }

                LogInfo2File($"Execute: Error='{AS3DUConnection.Error}' ('{Id}')");

                // Any other end of the program, with or without an error code, is an equipment failure.
                failType = PeripheralExecutionResult.EquipmentFailure;
                // With an error code, the result carries a localised message with the vial number
                // as its parameter.
                if (connectionError != HSError.NoError)
                {
                    return new PeripheralStageExecutionResult
                    {
                        Message = Welnovel.Periphery.ASHS.Properties.Resources.ResourceManager.GetString("HSError_" + connectionError),
                        MessageParams = new[] { panelStage.VialNumber.ToString() },
                        Result = failType
                    };
                }
                return new PeripheralStageExecutionResult
                {
                    Result = failType
                };
            }
            catch (Exception ex)
            {
                LogError2File(ex);
                exMsg = ex.Message;
            }
            finally
            {
                // Runs on every path, including normal returns, so the display is cleared and
                // CurrentStage released after each stage; the device is freed only when the result
                // type is EquipmentFailure.
                ClearDeviceState();
                if (failType == PeripheralExecutionResult.EquipmentFailure)
                {
                    FreeDevice();
                }
                CurrentStage = null;
            }

            // Every path in the try block returns, so this is reached only after an exception. The
            // connection is reset before the exception result is built.
            AS3DUConnection.Reset();

            if (string.IsNullOrEmpty(exMsg))
            {
                return new PeripheralStageExecutionResult
                {
                    Result = failType
                };
            }

            return new PeripheralStageExecutionResult
            {
                Message = AS2M24.Properties.Resources.AS24Device_Execute_Ошибка__0_vial_1,
                MessageParams = new[] { AS24DeviceHelper.ConvertToString(AS3DUConnection.Error), panelStage.VialNumber.ToString() },
                Result = failType
            };
        }

        public override void ExecuteSamplePreparation(object samplePreparation)
        {
            // For a wrong device type, the completion callback is still raised before the
            // exception is thrown.
            if (!AS3DUConnection.IsCorrectDevice)
            {
                CallOnSamplePreparationExecuted();
                throw new PeripheryException(AS2M.Properties.Resources.AS2DeviceBase_Check_Несоответствующий_тип_устройства);
            }

            // While the scheduler is busy, the call returns without running anything or raising
            // the completion callback.
            if (Communication.Master.Scheduler.IsBusy) { return; }
            if (!(this is IPeripheralBusyDevice deviceWithBusyAbility))
            {
                return;
            }

            // Calling this while playback is busy acts as a stop request instead of starting a new
            // run.
            if (deviceWithBusyAbility.IsBusy)
            {
                LogInfo2File($"Устройство занято - шлём стоп");
                OnStop();
                return;
            }
            else if (InternalDeviceBusy)
            {
                LogInfo2File($"Устройство уже используется плагином");
                return;
            }

            // The device is taken before the try block and freed in finally on every path,
            // including an empty program.
            TakeDevice();

            try
            {
                var eqSeq = CompileSamplePreparation(samplePreparation);
                // Nothing to play: the method returns, and the finally block still frees the
                // device and raises the callback.
                if (eqSeq == null || !eqSeq.Any())
                {
                    return;
                }

                Player.Stop(false);
                SetMainDeviceState(AS2M.Properties.Resources.SamplePreparationStage_SamplePreparationStage_Пробоподготовка);
                Player.Enqueue(eqSeq.Cast<SeqObject>().ToArray(), inEnd: true);
                Player.Init(AS3DUConnection.Send, AS3DUConnection.IsFree);

                // Unlike Execute, the connection is always started here.
                AS3DUConnection.Start(Player);
                AS3DUConnection.SetPauseFlag(false);
                Player.Play();

                while (Player.IsPlaying)
                {
                    Thread.Sleep(50);
                }
            }
            catch (Exception e)
            {
                LogError2File(e);
            }
            finally
            {
                FreeDevice();
                ClearDeviceState();
                CallOnSamplePreparationExecuted();
            }
        }

        protected virtual ProgramElement[] CompileSamplePreparation(object samplePreparation)
        {
            // Objects that are not a BasePeripheryMethod give null, which the caller treats as
            // nothing to play.
            var compiler = new AS3DUCompiler();
            if (!(samplePreparation is BasePeripheryMethod method))
            {
                return null;
            }

            Welnovel.Periphery.AS3DU.AS3DUConfig config = Config;
            seqCompiler.Init(
                a => (ushort)Math.Round(a / config.PP4, MidpointRounding.AwayFromZero),
                a => config.Syringe.VolumeToSteps(a, config.PP3),
                a => config.Syringe.SpeedTo(a, config.PP3)
            );

            // Compiles with fixed targets: channel 1, vial 0, volume 0, second vial 0 and
            // evaporator 1.
            compiler.Compile(method.Stages, Config, seqCompiler, 1, 0, new double?(0), 0, 1);
            var seq = seqCompiler.FinishProgram();

            return seq;
        }

        public override void SetSettings(string settings)
        {
        }

        protected override IEnumerable<Param> GetConfigParameters<TSyringe>(Func<List<ModeConfPropertyDescription>> propInfoFunc, BaseASConfig config = null, bool isSyringe = true)
        {
            // Builds the config parameters from this device's own property list and Config, using
            // AS24Syringe details.
            return base.GetConfigParameters<AS24Syringe>(GetConfigAODescriptions<TSyringe>, Config, withSyringeDetails: true);
        }

        List<ModeConfPropertyDescription> GetConfigAODescriptions<TSyringe>() where TSyringe : ISyringe
        {
            var configType = Config.GetType();

            var asdu2Config = (AS3DUConfig)Config;
            return new List<ModeConfPropertyDescription>
            {
                new ModeConfPropertyDescription(configType.GetProperty(nameof(AS3DUConfig.MaxVialNumber)), null),
                new ModeConfPropertyDescription(configType.GetProperty(nameof(AS3DUConfig.SlivVialDepth)),  null),
                new ModeConfPropertyDescription(configType.GetProperty(nameof(AS3DUConfig.SolventVialDepth)), (_runningMethod.Stages.FirstOrDefault(stage => stage is CommonParameters) as CommonParameters)?.VialDepth),                
                new ModeConfPropertyDescription(configType.GetProperty(nameof(AS3DUConfig.IsHardwareStart)), null )
            };
        }

        private void CheckAllMethods()
        {
            if (MethodStorage is IMethodStorage methodStorage)
            {
                methodStorage.CheckAllAndCorrect();
            }

            if (SamplePreparationStorage is IMethodStorage spStorage)
            {
                spStorage.CheckAllAndCorrect();
            }
        }

        protected override void ChannelDataReceived(byte[] data)
        {
            // Entry point for inbound bytes, which go through the wrapper to the connection.
            Wrapper.Recive(data);
        }

        private void StopPlanner()
        {
            // Read before stopping: the connection is reset here only when nothing was playing.
            // Stop is told whether the channel is connected.
            var wasPlaying = Player.IsPlaying;

            Player.Stop(Communication.Channel.IsConnected);
            if (!wasPlaying)
            {
                AS3DUConnection.Reset();
            }
            AS3DUConnection.SetPauseFlag(false);

            // Stops any countdown. DeviceState is then blanked directly, which leaves the report
            // outputs as they were when no timer was running.
            StopDoubleInjectionTimer();
            DeviceState = "";
        }


        protected override void OnStop()
        {
            StopPlanner();
        }

        protected override void OnPause()
        {
            // The pause flag is set on the connection before the Player pauses; PauseSmart is told
            // whether the channel is connected.
            AS3DUConnection.SetPauseFlag(true);
            Player.PauseSmart(Communication.Channel.IsConnected);
        }

        protected override void OnResume()
        {
            // Resume works in reverse: the pause flag is cleared, then playback continues.
            AS3DUConnection.SetPauseFlag(false);
            Player.Play();
        }

        protected override void RegisterConfig(Welnovel.Periphery.AS3DU.AS3DUConfig config)
        {
            // Only the config type that has IsHardwareStart is registered, with a getter and
            // setter so Storage can read and restore the value.
            if (config is AS3DUConfig _config)
            {
                Storage.Register(nameof(AS3DUConfig.IsHardwareStart), () => _config.IsHardwareStart, a => _config.IsHardwareStart = (bool)a);
            }
        }

        protected override void OnStartAnalysis(int startChannel)
        {
            LogInfo2File($"Анализ запущен на канале {startChannel}!");
            // Execute reads this flag to confirm a hardware start. The countdown for a delayed
            // second injection begins at the same moment.
            _isAnalysisStarted = true;
            StartDoubleInjectionTimer();
            base.OnStartAnalysis(startChannel);
        }

        protected override void OnStopAnalysis(int startChannel)
        {
            // Analysis end is only logged; no state changes here.
            LogInfo2File($"Анализ завершен на канале {startChannel}!");
        }

        protected override void OnDispose()
        {
            // The base class is disposed first, then the connection.
            base.OnDispose();
            AS3DUConnection?.Dispose();
        }

        /// <summary>
        /// Reading this creates the connection if it does not exist yet.
        /// </summary>
        public HSConfigCadr HardConfig => AS3DUConnection.HardConfig;
    }
}
