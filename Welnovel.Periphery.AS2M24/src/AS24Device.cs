/*
 * Drives a vial-and-syringe sampling device for a panel scheduler. GetStages and GetPreStages
 * compile the selected method into program elements with one shared SequenceCompiler, then split
 * them into panel stages at the first EnterProbe. Execute plays a stage's elements through a
 * lazily created Player that sends through AS24Connection, then turns the hardware error, the
 * player state and the start flags into a PeripheralStageExecutionResult. Connection property
 * changes for Error and PauseFlag become logs, popups and scheduler pause or resume calls, which
 * run on a single AsyncRuner. Device state text is built from a main part and a sub part, and each
 * change is announced through property-change notifications.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Periphery.AS2M;
using Welnovel.Periphery.AS2M24.Properties;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.ASCommon.Helpers;
using Welnovel.Periphery.ASService;
using Welnovel.Periphery.Connection;
using Welnovel.Periphery.SequencePlayer;
using Welnovel.PeripheryPlugin.Common;
using Utils = Welnovel.Analytic31.CommonClasses.Utils;
using AS24Resources = Welnovel.Periphery.AS2M24.Properties.Resources;
using AS2Resources = Welnovel.Periphery.AS2M.Properties.Resources;


namespace Welnovel.Periphery.AS2M24
{
    public partial class AS24Device : SettingsExportPeripheryDeviceBase<AS24Method, AS24SamplePreparation, AS24Config>, IPreStagesDevice,
        IPeripheralBusyDevice, IPeripheralStagesChangedNotifierDevice, IParallelAnalysesDevice, IPeripheralFirmwareRequestingDevice, IPeripheralBusyDeviceWithStateParams
    {
        /// <summary>
        /// Turns CompilerStages values into display text using the AS2M resource manager;
        /// PlayerOnStageUpdated uses it to fill the sub device state.
        /// </summary>
        readonly SimpleEnumConverter _stageConverter = new SimpleEnumConverter(Welnovel.Periphery.AS2M.Properties.Resources.ResourceManager);
        /// <summary>
        /// Formatted text of the last nonzero hardware error; while the scheduler is busy, a repeat
        /// of the same text is not written to the scheduler log again.
        /// </summary>
        string _lastErrorText = string.Empty;
        /// <summary>
        /// Restarted whenever an error popup is shown; a repeat of the same error shows no popup
        /// until more than 5000 ms have elapsed.
        /// </summary>
        Stopwatch _sw = new Stopwatch();

        #region [ ctor ]

        public const int DeviceNumber = 8;

        /// <summary>
        /// Creates the soft configuration and the sequence compiler, and creates the connection
        /// during construction instead of on first use.
        /// </summary>
        public AS24Device(IPeripheralCommunication communication, string deviceId, string name, IPeripheralStorage storage = null)
            : base(communication, deviceId, name, storage)
        {
            // Config must exist before seqCompiler is built, because the compiler is constructed
            // with this Config instance.
            Config = new AS24Config(AS24Config.DefaultSyringes());

            seqCompiler = new SequenceCompiler(Config);

            // Reading the property runs its lazy getter, so CreateConnection runs here; LoadStatus
            // later writes to the backing field directly and depends on this.
            var connection = AS24Connection;

            StaticLog.LogInfo("\t=>\tCREATE AS24Device");

            ServiceModel = new ASServiceModel(this, DagType.As24);
        }

        #endregion

        /// <summary>
        /// Backs ServiceRun and UpdateData; built once in the constructor.
        /// </summary>
        public ASServiceModel ServiceModel { get; }

        #region [ Params ]

        /// <summary>
        /// Stays null until CreateParams receives a non-null hardware configuration.
        /// </summary>
        public Param VersionParam { get; private set; }

        /// <summary>
        /// Called from CallConfigChanged; with no hardware configuration it returns early, so
        /// VersionParam keeps whatever value it already had.
        /// </summary>
        void CreateParams(IPeripheralCommunication communication, AS24ConfigCadr hardConfig)
        {
            if (hardConfig == null)
            {
                return;
            }

            VersionParam = CreateParam(AS24Resources.AS24Device_CreateParams_ДАЖ_24, "Version", "Version", ParamCategory.Info, 1);
            VersionParam.Measured = hardConfig.VersionStr();
        }

        #endregion

        /// <summary>
        /// On connect, asks the device for its configuration. On disconnect, drops the stored
        /// configuration and stops a running player, which ends the IsPlaying polling loops in
        /// Execute and ExecuteSamplePreparation.
        /// </summary>
        protected override void ChannelConnected(IPeripheralChannel channel, bool isConnected)
        {
            LogInfo2File("ChannelConnected: channel = {0}; connected = {1}", channel.Name, isConnected);
            if (isConnected)
            {
                AS24Connection.AscConfig();
                return;
            }
            AS24Connection.ResetConfig();
            if (Player.IsPlaying) Player.Stop(false);
        }

        /// <summary>
        /// Configuration read from the device. It can be null before one arrives or after
        /// ResetConfig, and the callers here either check for null or pass it to Merge.
        /// </summary>
        public AS24ConfigCadr HardConfig => AS24Connection.Config;


        /// <summary>
        /// Revalidates stored methods and sample preparations after a configuration change; each
        /// storage is corrected only if it implements IMethodStorage.
        /// </summary>
        void CheckAllMethods()
        {
            var validator = MethodStorage as IMethodStorage;
            validator?.CheckAllAndCorrect();
            validator = SamplePreparationStorage as IMethodStorage;
            validator?.CheckAllAndCorrect();
        }


        /// <summary>
        /// Last hardware ConfigNum that was seen; null until the first non-null configuration, so
        /// the first configuration never counts as a change.
        /// </summary>
        internal byte? ConfigType { set; get; }

        /// <summary>
        /// Runs when the device reports its configuration: copies hardware values into Config,
        /// corrects them, revalidates methods, raises HardConfig, rebuilds params, and may stop the
        /// scheduler. ConfigType is updated last so the comparison sees the previous number.
        /// </summary>
        void CallConfigChanged()
        {
            var hardConfig = HardConfig;
            if (hardConfig != null)
            {
                // Copy hard to soft
                AS24Config.CopyProperties(hardConfig, Config);
            }

            //Correct Values
            Config.CorrectValues();
            Config.CorrectVialLoadingPositions();

            //Log
            var log = hardConfig != null && ConfigType.HasValue && hardConfig.ConfigNum != ConfigType;
            // Example: ConfigType 2 and a new ConfigNum 5 gives log true, so the change is logged
            // and a busy scheduler is stopped; with ConfigType still null, log is false.
            if (log)
            {
                Log(AS24Resources.AS24Device_CallConfigChanged_Изменилась_конфигурация_дозатора, true);
            }

            //check methods and samplepreparations
            CheckAllMethods();

            //call ConfigChanged
            OnPropertyChanged("HardConfig");

            CreateParams(Communication, HardConfig);

            // A busy scheduler is stopped only on a real configuration-number change, because its
            // stages were compiled against the configuration that came before.
            if (Communication.Master.Scheduler.IsBusy)
            {
                if (log)
                {
                    Communication.Master.Scheduler.Stop();
                }
            }

            if (hardConfig != null)
            {
                ConfigType = hardConfig.ConfigNum;
            }
        }


        /// <summary>
        /// Persists five config values under string keys. Each setter unboxes the stored object
        /// with a direct cast, so the stored value must have exactly that type (bool, double,
        /// int[], byte), or an InvalidCastException is thrown.
        /// </summary>
        protected override void RegisterConfig(AS24Config config)
        {
            Storage.Register("HardwareStart", () => config.HardwareStart, a => config.HardwareStart = (bool)a);
            Storage.Register("PrepareAnalysis", () => config.PrepareAnalysis, a => config.PrepareAnalysis = (bool)a);
            Storage.Register("PrepareAnalysisTimeMin", () => config.PrepareAnalysisTimeMin, a => config.PrepareAnalysisTimeMin = (double)a);

            Storage.Register("VialLoadingPositions", () => config.VialLoadingPositions, a => config.VialLoadingPositions = (int[])a);
            Storage.Register("LoadingSamplerNumber", () => config.LoadingSamplerNumber, a => config.LoadingSamplerNumber = (byte)a);
        }

        /// <summary>
        /// Registers int[] with the storage so VialLoadingPositions can be saved and restored.
        /// </summary>
        protected override void AddCustomTypes()
        {
            Storage.AddArrayType(typeof(int[]));
        }

        #region [ Player ]

        /// <summary>
        /// One instance shared by Compile and CompileSamplePreparation. Each call re-Inits it and
        /// takes the result with FinishProgram, so two compilations must not overlap.
        /// </summary>
        readonly SequenceCompiler seqCompiler;

        Player _player;

        /// <summary>
        /// Created on first use, so the player's handlers are wired before any Enqueue or Play.
        /// </summary>
        Player Player => _player ?? (_player = CreatePlayer());

        /// <summary>
        /// The player takes seqCompiler's move-carriage-up command and forwards stage and IsPlaying
        /// changes to this device.
        /// </summary>
        private Player CreatePlayer()
        {
            var player = new Player
            {
                Command_MoveCarretUp = seqCompiler.Command_MoveCarretUp
            };

            player.PropertyChanged += PlayerPropertyChanged;
            player.OnStageUpdated += PlayerOnStageUpdated;
            return player;
        }

        /// <summary>
        /// Ignores integers that are not defined CompilerStages values. None clears the sub state;
        /// any other stage shows its converted name.
        /// </summary>
        void PlayerOnStageUpdated(int stage)
        {
            if (!Utils.IsTrueEnum<CompilerStages>(stage)) return;
            if (stage == (int)CompilerStages.None)
            {
                SetSubDeviceState("");
                return;
            }
            SetSubDeviceState(_stageConverter.ConvertToString((CompilerStages)stage));
        }

        /// <summary>
        /// Only IsPlaying matters: it is mirrored into IsBusy, which ExecuteSamplePreparation reads
        /// to decide whether to send a stop.
        /// </summary>
        void PlayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsPlaying")
            {
                IsBusy = ((Player)sender).IsPlaying;
            }
        }

        #endregion

        #region [ AS24Connection ]

        PanelConnectionWrapper _wrapper;
        /// <summary>
        /// Created on first use; ChannelDataReceived passes every incoming byte block to it.
        /// </summary>
        PanelConnectionWrapper Wrapper => _wrapper ?? (_wrapper = CreateWrapper());

        AS24Connection _as24connection;


        public AS24Connection AS24Connection => _as24connection ?? (_as24connection = CreateConnection());

        /// <summary>
        /// Hex text of the previous state frame, used to collapse identical consecutive state logs.
        /// </summary>
        string lastStateCadr;

        /// <summary>
        /// Example: IsBusy true, no pause and error EmptyVial gives "IsBusy=True IsPause=False
        /// ASER=EmptyVial"; with error None, the third slot is empty.
        /// </summary>
        private string StateToString(AS24StateCadr cadr)
        {
            return string.Format("IsBusy={0} {1}  {2}",
                cadr.IsBusy,
                "IsPause=" + cadr.PauseFlag,
                (cadr.Error == AS24StateError.None) ? string.Empty : string.Format("ASER={0}", cadr.Error));
        }

        #endregion

        #region [ AsyncRuner ]

        /// <summary>
        /// Cleared and disposed in OnDispose.
        /// </summary>
        AsyncRuner _asyncRuner;

        public AsyncRuner AsyncRuner => _asyncRuner ?? (_asyncRuner = CreateAsyncRunner());

        private AsyncRuner CreateAsyncRunner()
        {
            return new AsyncRuner(AsyncProc, false, 1);
        }

        /// <summary>
        /// Only Action values are run; any other queued object is ignored.
        /// </summary>
        void AsyncProc(object value)
        {
            var action = value as Action;
            if (action == null) return;
            action();
        }

        #endregion

        #region [+]EVENT AS24ConnectionPropertyChanged +[EVENT AS24ConnectionPropertyChanged]

        /// <summary>
        /// Previous Error value. It is updated on every Error change, including None, so an error
        /// that clears and then returns counts as new.
        /// </summary>
        AS24StateError _lastError;

        /// <summary>
        /// Error changes produce logs and popups; PauseFlag changes mirror a pause raised on the
        /// hardware into the scheduler.
        /// </summary>
        private void AS24ConnectionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Error":
                    {
                        var connection = sender as AS24Connection;
                        if (connection == null) break;

                        var error = connection.Error;
                        // An error of None shows nothing and only updates _lastError below.
                        if (error != AS24StateError.None)
                        {
                            var text = AS24DeviceHelper.ConvertToString(error);

                            var lastErrorText = string.Format(AS24Resources.AS24Device_Execute_Ошибка__0_1, text, (int)error);
                            // A busy scheduler gets the error in its own log, unless the text
                            // repeats. An idle scheduler gets a panel error message, unless the
                            // error value repeats.
                            if (Communication.Master.Scheduler.IsBusy)
                            {
                                if (lastErrorText != _lastErrorText)
                                {
                                    Log(AS24Resources.AS24Device_Execute_Ошибка__0_1, true, (int)error, text);
                                }
                            }
                            else
                            {
                                if (error != _lastError)
                                {
                                    PanelLog.ErrorMessage("{0}: {1}", null, Name, text);
                                }
                            }

                            // Every nonzero error is written to the file log, repeated or not.
                            LogError2File(lastErrorText);

                            // Example: the same error reported 1 s and 3 s after a popup shows
                            // nothing; reported again 6 s after it, a popup appears and the
                            // stopwatch restarts.
                            if (error != _lastError || _sw.ElapsedMilliseconds > 5000)
                            {
                                _sw = Stopwatch.StartNew();
                                MessageHelper.PopupMessage("{0}: {1} [{2}]", new[] { Name, text, ((int)error).ToString() }, 0xFFFF0000);
                            }

                            _lastErrorText = lastErrorText;
                        }
                        _lastError = error;
                        break;
                    }
                case "PauseFlag":
                    {
                        var s = Communication.Master.Scheduler;
                        // Scheduler calls are queued on AsyncRuner so they run outside this
                        // property-changed handler; file logs mark when each call begins and ends.
                        if (s.IsBusy)
                        {
                            if (AS24Connection.PauseFlag)
                            {
                                LogInfo2File("<PAUSE HARD...");
                                AsyncRuner.AsyncExecute(() =>
                                {
                                    s.Pause();
                                    LogInfo2File("PAUSE HARD/>");
                                });
                            }
                            else
                            {
                                LogInfo2File("<RESUME HARD...");
                                AsyncRuner.AsyncExecute(() =>
                                {
                                    s.Resume();
                                    LogInfo2File("RESUME HARD/>");
                                });
                            }
                        }
                        else if (AS24Connection.PauseFlag)
                        {
                            LogInfo2File("<PAUSE FAIL...");
                            AsyncRuner.AsyncExecute(() =>
                            {
                                AS24Connection.SetPauseFlag(false);
                                LogInfo2File("PAUSE FAIL/>");
                            });
                        }


                        break;
                    }
            }
        }

        #endregion

        #region [ StartAnalyse ]

        /// <summary>
        /// Set when StartAnalysis has been attempted from the connection and the master accepted
        /// it; cleared at the start of each Execute.
        /// </summary>
        bool _isStartStarted;
        /// <summary>
        /// Set when the connection asked to start an analysis, whether or not the start succeeded.
        /// </summary>
        bool _isStartCalled;
        /// <summary>
        /// Set by OnStartAnalysis; Execute uses it to confirm that a hardware start took place.
        /// </summary>
        bool _isAnalysisStarted;

        protected override void OnStartAnalysis(int startChannel)
        {
            LogInfo2File("Анализ запущен на канале {0}", startChannel);
            _isAnalysisStarted = true;
            base.OnStartAnalysis(startChannel);
        }


        /// <summary>
        /// Start request from the connection: records the call and whether the master started an
        /// analysis on the StartChannel that Execute stored before playing.
        /// </summary>
        private void AS24ConnectionOnStartAnalyse()
        {
            _isStartCalled = true;
            LogInfo2File("StartAnalyse StartChannel='{0}' ('{1}')", StartChannel, Id);
            _isStartStarted = Communication.Master.StartAnalysis(StartChannel, this);
        }

        #endregion

        #region  [+] Method +Check

        /// <summary>
        /// Throws a PeripheryException at the first failed check: device type, configuration
        /// validity, vial range, volume, then presence of a method, and finally the method's own
        /// rules.
        /// </summary>
        public void Check(IPeripheralSettings settings, AS24Config config)
        {
            if (!AS24Connection.IsCorrectDevice)
            {
                throw new PeripheryException(AS2Resources.AS2DeviceBase_Check_Несоответствующий_тип_устройства);
            }

            if (config == null || config.IsInvalid)
            {
                throw new PeripheryException(AS24Resources.AS24Device_GetStages_Некомпилируемая_последовательность__отсутсвует_конфигурация_прибора);
            }

            // The range check is skipped when the device's own Config has VialLoader set. Example:
            // with limits 1 to 24, vial 25 throws with parameter "25".
            if (!Config.VialLoader)
            {
                if (settings.VialNumber < config.MinVialNumber || settings.VialNumber > config.MaxVialNumber)
                {
                    throw new PeripheryException(AS24Resources.AS24Device_Check_Плохой_номер_виалы__0_)
                    {
                        Parameters = new[] { settings.VialNumber.ToString() }
                    };
                }
            }

            // Only the upper bound is checked, against the syringe's MaxVolume.
            if (settings.Volume > config.Syringe.MaxVolume)
            {
                throw new PeripheryException(AS24Resources.AS24Device_Check_Плохой_объём_пробы__0_)
                {
                    Parameters = new[] { settings.Volume.ToString() }
                };
            }

            //Check method
            var method = Welnovel.Analytic31.CommonClasses.Common.GetValue(settings, "Method") as BasePeripheryMethod;
            if (method == null)
            {
                throw new PeripheryException(AS24Resources.AS24Device_Check_Не_выбран_метод_работы_у_виалы__0_)
                {
                    Parameters = new[] { settings.VialNumber.ToString() }
                };
            }

            // The method comes from a property named "Method" on the settings object, looked up by
            // name, and must be a BasePeripheryMethod.
            method.CheckRules();
        }

        #endregion

        #region IPeripheralDevice

        /// <summary>
        /// When the scheduler is busy, validates against Config merged with HardConfig; otherwise
        /// compiles with the soft Config and skips Check. Elements before the first EnterProbe form
        /// the Sampling stage; that EnterProbe and everything after it form the Injecting stage.
        /// Returns null when no method is selected.
        /// </summary>
        public override IEnumerable<IPanelStage> GetStages(IPeripheralSettings settings)
        {
            var isTrueStages = Communication.Master.Scheduler.IsBusy;
            var config = AS24Config.Merge(Config, HardConfig);
            LogInfo2File("GetStages settings='{0}' ('{1}') (IsTrueStages={2}) config.isInvalid={3}", settings, Id, isTrueStages,
                config.IsInvalid);
            if (isTrueStages)
            {
                Check(settings, config);
            }
            else
            {
                config = Config;
            }

            var settings24 = (AS24Settings)settings;
            // Runs after Check, so in a real run Check has already thrown for a missing method.
            if (settings24.Method == null) return null;
            var comriledResult = Compile(settings24, config, true);
            var es = comriledResult.Elements.ToArray();

            var stages = new List<Panel24Stage>();

            //Analysis preparation
            var stage = new Panel24Stage(PanelStageType.Sampling)
            {
                IsSamplePreparation = false,
                IsReset = true,
                NeedCheckReady = false,
                Name = AS24Resources.AS24Device_GetStages_Отбор_пробы,
                StartChannel = settings.StartChannel,
                VialNumber = settings.VialNumber,
                Settings = settings24
            };
            stages.Add(stage);
            var program = new List<ProgramElement>();
            // The list is placed in SendQueue while still empty; the loop below appends to the
            // same list object.
            stage.SendQueue.Add(new CompileResult24
            {
                Name = comriledResult.Name,
                Elements = program
            });

            // Example: elements [A, B, EnterProbe1, C, EnterProbe2, D] give Sampling {A, B} and
            // Injecting {EnterProbe1, C, EnterProbe2, D}. With no EnterProbe, only the Sampling
            // stage is returned.
            for (var index = 0; index < es.Length; index++)
            {
                var e = es[index];
                if (e is EnterProbe)
                {
                    var enterProbe = (EnterProbe)e;
                    // Only the first EnterProbe opens the start stage and takes its hardware-start
                    // setting from config.
                    if (stages.Count == 1)
                    {
                        var enterProbeHardwareStart = config.HardwareStart;
                        enterProbe.HardwareStart = enterProbeHardwareStart;
                        //Analysis
                        stage = new Panel24Stage(PanelStageType.Injecting)
                        {
                            IsReset = false,
                            NeedCheckReady = true,
                            IsStartStage = true,
                            IsHardwareStart = enterProbeHardwareStart,
                            Name = AS24Resources.AS24Device_GetStages_Ввод_пробы,
                            StartChannel = settings.StartChannel,
                            VialNumber = settings.VialNumber,
                            Settings = settings24
                        };
                        program = new List<ProgramElement>();
                        stage.SendQueue.Add(new CompileResult24
                        {
                            Name = comriledResult.Name,
                            Elements = program
                        });
                        stages.Add(stage);
                    }
                    else
                    {
                        // Any later EnterProbe has its soft start blocked and its hardware start
                        // off, so one run starts analysis only once.
                        enterProbe.BlockSoftStart = true;
                        enterProbe.HardwareStart = false;
                    }
                }
                // Added after the possible switch, so the first EnterProbe goes into the new
                // Injecting stage's program.
                program.Add(e);
            }
            return stages;
        }

        /// <summary>
        /// Returns one Preparing stage only when Config.PrepareAnalysis is set; it is compiled with
        /// analyse false, which selects the leading stages through GetPrepareStage.
        /// </summary>
        public IEnumerable<IPanelStage> GetPreStages(IPeripheralSettings settings)
        {
            var isTrueStages = Communication.Master.Scheduler.IsBusy;
            LogInfo2File("GetStages settings='{0}' ('{1}') (IsTrueStages={2})", settings, Id, isTrueStages);
            var config = AS24Config.Merge(Config, HardConfig);
            if (isTrueStages)
            {
                Check(settings, config);
            }
            else
            {
                config = Config;
            }

            if (Config.PrepareAnalysis)
            {
                var stage = new Panel24Stage(PanelStageType.Preparing)
                {
                    IsSamplePreparation = false,
                    IsReset = true,
                    IsHardwareStart = false,
                    IsStartStage = false,
                    IsPrepareStage = true,
                    StartChannel = settings.StartChannel,
                    VialNumber = settings.VialNumber,
                    Name = AS24Resources.AS24Device_GetPreStages_Очистка
                };
                stage.SendQueue.Add(Compile(settings, config, false));
                return new[] { stage };
            }
            return Enumerable.Empty<IPanelStage>();
        }

        #endregion

        #region [+] Execute [EXEC]

        /// <summary>
        /// Options value of the last matching move element; 0 before any run.
        /// </summary>
        long _lastTopWashingDrainVial;

        /// <summary>
        /// Channel of the stage being executed; set before play and read by the start callback.
        /// </summary>
        int StartChannel { get; set; }

        protected PanelStage CurrentStage { get; set; }

        /// <summary>
        /// The predicate holds only while the channel is in Analysis and its analysis time minus
        /// its stage time is above PrepareAnalysisTimeMin. Example: 30 - 25 = 5 &gt; 3 holds; 30 -
        /// 27.5 = 2.5 does not.
        /// </summary>
        private void WaitTimeToEndAnalyse(int channelStart)
        {
            WaitWhile(() =>
            {
                if (GetStage(channelStart) != ChannelStage.Analysis)
                {
                    return false;
                }
                var at = GetAnalysisTime(channelStart);
                var st = GetStageTime(channelStart);
                return (at - st) > Config.PrepareAnalysisTimeMin;
            });
        }


        /// <summary>
        /// Plays one compiled stage and reports the outcome. Stopped, not-ready and start-failure
        /// paths return from inside try. Clean completion returns Success; every other path falls
        /// through, resets the device and reports the failure.
        /// </summary>
        public override PeripheralStageExecutionResult Execute(IPanelStage stage)
        {
            LogInfo2File("Execute stage='{0}' ('{1}')", stage, Id);

            var panelStage = stage as Panel24Stage;
            var setting = panelStage.Settings as AS24Settings;
            CurrentStage = panelStage;

            // Clears a stop left over from an earlier run so it does not abort this stage.
            IsStoped = false;

            if (panelStage == null)
            {
                throw new PeripheryException(String.Format("Подсунули другой класс {0}", stage));
            }

            SetRunningMethod<AS24Method>(setting?.Method, panelStage.VialNumber);

            // Preparation stages take the device and wait until the running analysis on their
            // channel is close to its end, so they do not disturb it. If the device cannot be
            // obtained, the stage reports Stopped.
            if (panelStage.IsSamplePreparation || panelStage.IsPrepareStage)
            {
                if (WaitFreeDevice(panelStage.Id))
                {
                    TakeDevice();
                    WaitTimeToEndAnalyse(panelStage.StartChannel);

                    if (IsStoped)
                    {
                        FreeDevice();
                        return new PeripheralStageExecutionResult
                        {
                            Result = PeripheralExecutionResult.Stopped
                        };
                    }
                }
                else
                {
                    return new PeripheralStageExecutionResult
                    {
                        Result = PeripheralExecutionResult.Stopped
                    };
                }
            }

            string error = null;
            var executeResult = PeripheralExecutionResult.Success;
            AS24StateError hardError = AS24StateError.None;

            try
            {
                CombinedLog(AS2Resources.AS2DeviceBase_Execute_Log_этап_виала__0_, false, panelStage.Name, panelStage.VialNumber);
                // The start flags are reset here so the checks after play see only what happened
                // during this stage.
                _isStartStarted = false;
                _isStartCalled = false;
                _isAnalysisStarted = false;
                if (panelStage.NeedCheckReady) LogInfo2File("Execute Проверка готовности по каналу='{0}'... ('{1}')", panelStage.StartChannel, Id);
                // Only the Injecting stage sets NeedCheckReady. When it is not ready, the device
                // is reset and NoAnalysis is returned, and the finally block still frees the
                // device because this is a start stage.
                if (panelStage.NeedCheckReady && !IsReady(panelStage.StartChannel))
                {
                    LogError2File("Execute Прибор по каналу='{0}' - не готов. ('{1}')", panelStage.StartChannel, Id);
                    AS24Connection.Reset();
                    Log(AS24Resources.AS24Device_Execute_Прибор_не_готов_по_каналу__0_, true, panelStage.StartChannel);
                    return new PeripheralStageExecutionResult()
                    {
                        Message = AS24Resources.AS24Device_Execute_Прибор_не_готов_по_каналу__0_,
                        MessageParams = new[] { panelStage.StartChannel.ToString() },
                        Result = PeripheralExecutionResult.NoAnalysis
                    };
                }
                LogInfo2File("Execute Начало проигрывание метода... ('{0}')", Id);
                StartChannel = panelStage.StartChannel;

                // Stops any earlier sequence before a new one is queued.
                Player.Stop(false);

                // GetStages and GetPreStages each put exactly one CompileResult24 into SendQueue.
                var compiled = (CompileResult24)panelStage.SendQueue[0];

                var topWashingDrainVial = compiled.Elements.FirstOrDefault(e =>
                    (e.Command == ASCommands.MoveCassete) && (e.Stage == 3 || e.Stage == 20));
                // Example: if the compiled value is 252 on the first run, it is kept and stored;
                // the next run gets 253, and the one after that gets 252 again.
                if (topWashingDrainVial != null)
                {
                    if (_lastTopWashingDrainVial != 0)
                    {
                        topWashingDrainVial.Options = (_lastTopWashingDrainVial == 252) ? 253 : 252;
                        _lastTopWashingDrainVial = topWashingDrainVial.Options;
                    }
                    _lastTopWashingDrainVial = topWashingDrainVial.Options;
                }

                var fnBreak = false;

                SetMainDeviceState("{0}: \"{1}\"; "
                    , panelStage.IsSamplePreparation ? AS24Resources.AS24Device_Execute_Пробоподготовка : AS24Resources.AS24Device_Execute_Отбор, compiled.Name);


                // The player sends elements with AS24Connection.Send and uses IsFree to decide
                // when the next one can go.
                Player.Enqueue(compiled.Elements.Cast<SeqObject>().ToArray(), true);
                Player.Init(AS24Connection.Send, AS24Connection.IsFree);

                if (!fnBreak)
                {
                    // Only IsReset stages, which are the Sampling and Preparing stages, call
                    // Start; the Injecting stage plays without it. The pause flag is cleared in
                    // every case.
                    if (panelStage.IsReset) AS24Connection.Start(Player);
                    //Сброс паузы перед стартом.
                    AS24Connection.SetPauseFlag(false);
                }

                // A stop that arrives during setup returns before play starts; finally still runs.
                if (IsStoped)
                {
                    return new PeripheralStageExecutionResult()
                    {
                        Result = PeripheralExecutionResult.Stopped
                    };
                }

                Player.Play();

                // Polls every 50 ms; the loop ends when the sequence finishes or when OnStop or a
                // disconnect stops the player.
                while (Player.IsPlaying)
                {
                    Thread.Sleep(50);
                }

                if (panelStage.IsSamplePreparation)
                {
                    SetSubDeviceState(AS24Resources.AS24Device_Execute_Ожидание_окончания_анализа);
                    WaitWhile(() =>
                    {
                        return GetStage(panelStage.StartChannel) == ChannelStage.Analysis;
                    });
                }

                if (IsStoped)
                {
                    return new PeripheralStageExecutionResult()
                    {
                        Result = PeripheralExecutionResult.Stopped
                    };
                }

                // Captured once, so the start checks and the final message use the same error
                // value.
                hardError = AS24Connection.Error;
                // Soft start expected: the connection's start request must have reached the master
                // and been accepted. The message tells whether the request never came or was
                // refused.
                if (hardError == AS24StateError.None && panelStage.IsStartStage && !panelStage.IsHardwareStart && !_isStartStarted)
                {
                    LogError2File(_isStartCalled ? "Старт не прошёл" : "Старт не давался");
                    error = _isStartCalled ? AS24Resources.AS24Device_Execute_Старт_не_прошёл : AS24Resources.AS24Device_Execute_Старт_не_давался;
                    Log(error, false);
                    return new PeripheralStageExecutionResult()
                    {
                        Message = error,
                        Result = PeripheralExecutionResult.EquipmentFailure
                    };
                }

                // Hardware start expected: OnStartAnalysis must have been called during play.
                if (hardError == AS24StateError.None && panelStage.IsStartStage && panelStage.IsHardwareStart && !_isAnalysisStarted)
                {
                    LogError2File("Аппаратный старт не прошёл");
                    return new PeripheralStageExecutionResult()
                    {
                        Message = AS2Resources.AS2DeviceBase_Execute_Аппаратный_старт_не_прошел,
                        Result = PeripheralExecutionResult.EquipmentFailure
                    };
                }

                LogInfo2File("Execute Проигрывание метода завершено. Player.State='{0}' ('{1}')", Player.State, Id);

                // Success needs both a finished player and no hardware error; anything else falls
                // through to the reset below.
                if (Player.State == PlayerState.Done &&
                    hardError == AS24StateError.None)
                {
                    return new PeripheralStageExecutionResult
                    {
                        Result = PeripheralExecutionResult.Success
                    };
                }

                LogInfo2File("Execute AS24Connection.Error='{0}' ('{1}')", AS24Connection.Error, Id);
                // Reads the current connection error. EmptyVial turns into NoAnalysis, and every
                // other case, including a stopped player with no error, into EquipmentFailure.
                executeResult = AS24Connection.Error == AS24StateError.EmptyVial
                    ? PeripheralExecutionResult.NoAnalysis
                    : PeripheralExecutionResult.EquipmentFailure;

                // Setting error selects the vial-specific message in the final result; the
                // scheduler log entry is flagged only for EquipmentFailure.
                if (hardError != AS24StateError.None)
                {
                    error = string.Format(AS24Resources.AS24Device_Execute_Ошибка__0_1, AS24DeviceHelper.ConvertToString(hardError), (int)hardError);
                    Log(AS24Resources.AS24Device_Execute_Ошибка__0_1, executeResult == PeripheralExecutionResult.EquipmentFailure, (int)hardError, AS24DeviceHelper.ConvertToString(hardError));
                }
            }
            catch (Exception ex)
            {
                LogError2File(ex);
                // error stays null here, so the result below carries no error text.
                executeResult = PeripheralExecutionResult.EquipmentFailure;
            }
            finally
            {
                // Returns from inside try pass through here as well. The device is freed only for
                // start stages or NoAnalysis results.
                ClearAllDeviceState();

                if (panelStage.IsStartStage || executeResult == PeripheralExecutionResult.NoAnalysis)
                {
                    FreeDevice();
                }
            }

            // Reached on errors and exceptions; the device is reset before reporting. An exception
            // reports an equipment failure with no message.
            AS24Connection.Reset();
            // With no error text, the message is empty while the channel is connected and reports
            // a lost connection otherwise. With error text, it names the error and the vial.
            return string.IsNullOrEmpty(error)
                ? new PeripheralStageExecutionResult
                {
                    Result = executeResult,
                    Message = Communication.Channel.IsConnected ? "" : AS24Resources.AS24Device_Execute_Lost_connection
                }
                : new PeripheralStageExecutionResult
                {
                    Message = AS24Resources.AS24Device_Execute_Ошибка__0_vial_1,
                    MessageParams = new[] { AS24DeviceHelper.ConvertToString(hardError), panelStage.VialNumber.ToString() },
                    Result = executeResult
                };
        }


        /// <summary>
        /// Manual sample-preparation run outside the scheduler. A wrong device type reports
        /// completion and throws. While the scheduler is busy, the call does nothing; while the
        /// player is busy, the call acts as a stop.
        /// </summary>
        public override void ExecuteSamplePreparation(object samplePreparation)
        {
            if (!AS24Connection.IsCorrectDevice)
            {
                CallOnSamplePreparationExecuted();
                throw new PeripheryException(AS2Resources.AS2DeviceBase_Check_Несоответствующий_тип_устройства);
            }

            if (Communication.Master.Scheduler.IsBusy) return;

            var busyDevice = this as IPeripheralBusyDevice;
            if (busyDevice == null) return;

            if (busyDevice.IsBusy)
            {
                LogInfo2File("Устройство занято - шлём стоп");
                OnStop();
                return;
            }

            if (InternalDeviceBusy)
            {
                LogInfo2File("Устройство уже используется плагином");
                return;
            }

            // Everything after TakeDevice, early returns included, goes through finally, which
            // frees the device, clears the state and reports completion.
            TakeDevice();
            try
            {
                var compiled = CompileSamplePreparation(samplePreparation);
                // A null result means samplePreparation was not a BasePeripheryMethod; an empty
                // program also ends the run without playing.
                if (compiled == null) return;
                var elements = compiled.Elements;
                if (elements == null || !elements.Any()) return;

                {
                    Player.Stop(false);

                    SetMainDeviceState("{0}: \"{1}\"; "
                    , AS24Resources.AS24Device_Execute_Пробоподготовка, compiled.Name);


                    Player.Enqueue(compiled.Elements.Cast<SeqObject>().ToArray(), true);
                    Player.Init(AS24Connection.Send, AS24Connection.IsFree);

                    // Unlike Execute, this path always calls Start before play.
                    AS24Connection.Start(Player);
                    //Сброс паузы перед стартом.
                    AS24Connection.SetPauseFlag(false);

                    Player.Play();

                    while (Player.IsPlaying)
                    {
                        Thread.Sleep(50);
                    }
                }
            }
            catch (Exception ex)
            {
                LogError2File(ex);
            }
            finally
            {
                FreeDevice();
                ClearAllDeviceState();
                CallOnSamplePreparationExecuted();
            }
        }

        #endregion

        protected override void ChannelDataReceived(byte[] data)
        {
            // Raw incoming bytes go straight to the connection wrapper.
            Wrapper.Recive(data, -1);
        }

        /// <summary>
        /// Stopping the player ends the polling loops in Execute and ExecuteSamplePreparation; the
        /// pause flag is cleared so the next run does not start paused.
        /// </summary>
        protected override void OnStop()
        {
            Player.Stop(Communication.Channel.IsConnected);
            AS24Connection.SetPauseFlag(false);
        }

        /// <summary>
        /// The device pause flag is set before the player pauses.
        /// </summary>
        protected override void OnPause()
        {
            AS24Connection.SetPauseFlag(true);
            Player.PauseSmart(Communication.Channel.IsConnected);
        }

        /// <summary>
        /// Clears the device pause flag, then continues playing the queued sequence.
        /// </summary>
        protected override void OnResume()
        {
            AS24Connection.SetPauseFlag(false);
            Player.Play();
        }

        protected override void OnDispose()
        {
            base.OnDispose();

            // The field is cleared before Dispose runs, so the disposed runner is no longer
            // referenced by this device.
            var runner = _asyncRuner;
            _asyncRuner = null;

            runner?.Dispose();

            var connection = AS24Connection;
            connection?.Dispose();
        }

        #region [+] Compiler

        /// <summary>
        /// Initialises seqCompiler with converters bound to config. The first divides by PP4 and
        /// rounds half away from zero, so 7 / 2 = 3.5 becomes 4. With PrepareAnalysis on, analyse
        /// picks the analysis part and otherwise the preparation part. With it off, only analyse
        /// compiles, using all stages, and other requests throw.
        /// </summary>
        public CompileResult24 Compile(IPeripheralSettings settings, AS24Config config, bool analyse)
        {
            var stngs = (AS24Settings)settings;
            var compiler = new AS24Compiler();

            seqCompiler.Init(
                d => (ushort)Math.Round(d / config.PP4, MidpointRounding.AwayFromZero),
                d => config.Syringe.VolumeToSteps(d, config.PP3),
                x => config.Syringe.SpeedTo(x, config.PP3));

            IEnumerable<Stage> steps = null;
            if (config.PrepareAnalysis)
                steps = analyse ? GetAnalysisStage(stngs.Method?.Stages) : GetPrepareStage(stngs.Method?.Stages);
            else
            {
                if (analyse) steps = stngs.Method.Stages;
            }

            if (steps == null) throw new Exception("AS24 Невозможно найти компилируемый этап");

            compiler.Compile(
                steps,
                config,
                seqCompiler,
                1,
                (ushort)stngs.VialNumber,
                settings.Volume
            );

            return new CompileResult24
            {
                Name = stngs.Method.Name,
                Elements = seqCompiler.FinishProgram()
            };
        }

        /// <summary>
        /// Yields active stages from the start while they are Host, Sampling or Dynamic, and ends
        /// at the first active stage that is none of these. Example: [Host, Sampling, Injection,
        /// Dynamic] yields Host and Sampling.
        /// </summary>
        protected IEnumerable<Stage> GetPrepareStage(IEnumerable<Stage> stages)
        {
            foreach (var s in stages)
            {
                if (!s.IsActive) continue;
                if (s.StageType.HasFlag(StageType.Host) || s.StageType.HasFlag(StageType.Sampling) || s.StageType.HasFlag(StageType.Dynamic))
                {
                    yield return s;
                }
                else
                {
                    yield break;
                }
            }
        }

        /// <summary>
        /// Before the first active Injection stage, yields only Dynamic stages; from that Injection
        /// onward, yields every active stage. Example: [Host, Dynamic, Injection, Sampling] yields
        /// Dynamic, Injection, Sampling, so a leading Dynamic stage is compiled in both parts.
        /// </summary>
        protected IEnumerable<Stage> GetAnalysisStage(IEnumerable<Stage> stages)
        {
            bool isInjectionStage = false;
            foreach (var stage in stages)
            {
                if (!stage.IsActive) continue;
                if (isInjectionStage)
                {
                    yield return stage;
                    continue;
                }

                if (stage.StageType.HasFlag(StageType.Dynamic))
                {
                    yield return stage;
                }
                else if (stage.StageType.HasFlag(StageType.Injection))
                {
                    isInjectionStage = true;
                    yield return stage;
                }
            }
        }

        /// <summary>
        /// Returns null for anything that is not a BasePeripheryMethod. Uses only the soft Config
        /// and passes fixed zeros where Compile passes the vial and volume.
        /// </summary>
        protected virtual CompileResult24 CompileSamplePreparation(object samplePreparation)
        {
            var compiler = new AS24Compiler();
            var sp = samplePreparation as BasePeripheryMethod;

            if (sp == null) return null;

            var config = Config;

            seqCompiler.Init(
                d => (ushort)Math.Round(d / config.PP4, MidpointRounding.AwayFromZero),
                d => config.Syringe.VolumeToSteps(d, config.PP3),
                x => config.Syringe.SpeedTo(x, config.PP3));
            compiler.Compile(
                sp.Stages,
                Config,
                seqCompiler,
                1,
                0,
                0,
                0,
                0
            );

            return new CompileResult24
            {
                Name = sp.Name,
                Elements = seqCompiler.FinishProgram()
            };
        }


        /// <summary>
        /// Returns an empty collection for null or for the preparation with Id "default"; otherwise
        /// returns that preparation's own Stages collection.
        /// </summary>
        protected ObservableCollection<Stage> GetSamplePreparationStage(ISamplePreparationBase samplePreparation)
        {
            if (samplePreparation == null) return new ObservableCollection<Stage>();
            return samplePreparation.Id == "default" ? new ObservableCollection<Stage>() : samplePreparation.Stages;
        }

        #endregion

        #region [ IsBusy, DeviceState ]

        string _deviceState;

        bool _isBusy;
        /// <summary>
        /// Set only from the player's IsPlaying changes, and raises a notification on every
        /// assignment.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            private set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        public string DeviceState
        {
            get { return _deviceState; }
            set
            {
                _deviceState = value;
                OnPropertyChanged("DeviceState");
            }
        }

        string _mainDeviceState;

        string[] _mainDeviceStateParams;

        string _subDevcieState;

        /// <summary>
        /// Builds the main state on the first line, formatted when it has parameters, and the sub
        /// state on the second. Example: main "{0}: \"{1}\"; " with [Sampling, M1] and sub "S"
        /// gives "Sampling: \"M1\"; " plus a newline plus "S", and params [Sampling, M1, S].
        /// </summary>
        private void CombineDeviceState()
        {
            var sb = new StringBuilder();
            sb.AppendLine(_mainDeviceStateParams?.Length > 0 ? string.Format(_mainDeviceState, _mainDeviceStateParams) : _mainDeviceState);
            sb.Append(_subDevcieState);

            var s = sb.ToString();

            DeviceState = DeviceStateWithParams = s;
            // Parameters are published only when the main state has a parameter array; after
            // ClearAllDeviceState they are null.
            DeviceStateParams = _mainDeviceStateParams != null ? _mainDeviceStateParams.Concat(new[] { _subDevcieState }).ToArray() : null;
        }

        /// <summary>
        /// The params array is never null when called normally, so the sub state is still added to
        /// DeviceStateParams even with no parameters.
        /// </summary>
        protected void SetMainDeviceState(string text, params string[] parameters)
        {
            _mainDeviceState = text;
            _mainDeviceStateParams = parameters;

            CombineDeviceState();
        }

        protected void SetSubDeviceState(string text)
        {
            _subDevcieState = text;
            CombineDeviceState();
        }

        /// <summary>
        /// After clearing, DeviceState is just a newline, because the empty main state is written
        /// with AppendLine.
        /// </summary>
        protected void ClearAllDeviceState()
        {
            _mainDeviceState = _subDevcieState = string.Empty;
            _mainDeviceStateParams = null;
            CombineDeviceState();
        }


        public const string DeviceStateWithParamsPropertyName = "DeviceStateWithParams";
        string _deviceStateWithParams;

        public string DeviceStateWithParams
        {
            set
            {
                _deviceStateWithParams = value;
                OnPropertyChanged(DeviceStateWithParamsPropertyName);
            }
            get
            {
                return _deviceStateWithParams;
            }
        }


        public const string DeviceStateParamsPropertyName = "DeviceStateParams";

        string[] _deviceStateParams;

        public string[] DeviceStateParams
        {
            set
            {
                _deviceStateParams = value;
                OnPropertyChanged(DeviceStateParamsPropertyName);
            }
            get
            {
                return _deviceStateParams;
            }
        }

        #endregion

        #region [+] Config

        /// <summary>
        /// Only PrepareAnalysis and MaxVialNumber changes notify listeners that the stages changed;
        /// PrepareAnalysis decides whether GetPreStages returns a stage and sets MaxParallelsCount.
        /// </summary>
        protected override void OnConfigChanged(AS24Config config, PropertyChangedEventArgs e)
        {
            if (config == null || e == null) return;
            if (e.PropertyName == "PrepareAnalysis" || e.PropertyName == "MaxVialNumber") CallOnStagesChanged();
       }

        #endregion

        #region IPeripheralStagesChangedNotifierDevice

        public event Action<IPeripheralStagesChangedNotifierDevice> OnStagesChanged;

        protected void CallOnStagesChanged()
        {
            // Copied to a local first, so an unsubscribe between the null check and the call
            // cannot leave a null delegate to invoke.
            var ev = OnStagesChanged;
            if (ev != null) ev(this);
        }

        #endregion

        #region IPeripheralParallelsDevice

        /// <summary>
        /// Preparation of the next sample can overlap the running analysis only when
        /// PrepareAnalysis is on.
        /// </summary>
        public int MaxParallelsCount => Config.PrepareAnalysis ? 2 : 1;

        public bool NeedFirmwareUpgrade => false;

        public override string GetSettings()
        {
            return null;
        }

        public override void DataFromUI(string data)
        {
        }

        #endregion


        void UpdateData()
        {
            // Serialises the service model's sensor parameters and service mode to JSON and pushes
            // them to the UI.
            DataToUI(UiSerializer.ToJSONString(new ASUIData
            {
                Id = ASUICommand.Service,
                Data = new ASUIServiceData<ServiceCheckParameter[], object>()
                {
                    Sensors = ServiceModel.Parameters,
                    ServiceMode = ServiceModel.ServiceMode
                }
            }));
        }

        /// <summary>
        /// Detaches UpdateData from ServiceModel after base disposal.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            ServiceModel.OnUpdateData -= UpdateData;
        }


        /// <summary>
        /// Casts Parameter to the type that each part expects; a parameter of the wrong type throws
        /// InvalidCastException for Motor and Valve. Position accepts either position enum and does
        /// nothing for any other value, and unlisted parts are ignored.
        /// </summary>
        public void ServiceRun(AsUIServiceCommand data)
        {
            var param = data.Parameter;
            switch (data.Part)
            {
                case ServicePart.GetPositions:
                    ServiceModel.GetPositions(null);
                    break;
                case ServicePart.ResetPositions:
                    ServiceModel.ResetPositions();
                    break;
                case ServicePart.Motor:
                    ServiceModel.TestEngine((EngineTest)param);
                    break;
                case ServicePart.Position:
                    if (param is PosType)
                        ServiceModel.MoveCalibrationPos((PosType)param);
                    else if (param is Pos24Type)
                        ServiceModel.MoveCalibrationPos((Pos24Type)param);
                    break;
                case ServicePart.Valve:
                    ServiceModel.TestClapan((ClapanTest)param);
                    break;
            }
        }


        #region [Modes]

        protected override IEnumerable<Param> GetModeParameters()
        {
            return base.GetModeParameters().ToList();
        }

        /// <summary>
        /// Builds the property list from Config's runtime type, adding the loader properties only
        /// when Config.VialLoader is set, and reads values from Config merged with HardConfig.
        /// GetProperty returns null for a name that does not exist on that type.
        /// </summary>
        protected override IEnumerable<Param> GetConfigParameters<TSyringe>(Func<List<ModeConfPropertyDescription>> propInfoFunc, BaseASConfig config = null, bool isSyringe = true)
        {
            return base.GetConfigParameters<AS24Syringe>(() =>
            {
                var proppertyType = Config.GetType();
                var list = new List<ModeConfPropertyDescription>
                {
                    new ModeConfPropertyDescription(proppertyType.GetProperty("MaxVialNumber"),null),
                    new ModeConfPropertyDescription(proppertyType.GetProperty("SlivVialDepth"),null),
                    new ModeConfPropertyDescription(proppertyType.GetProperty("SolventVialDepth"),null),
                    new ModeConfPropertyDescription(proppertyType.GetProperty("HardwareStart"),null),
                    new ModeConfPropertyDescription(proppertyType.GetProperty("PrepareAnalysis"),null),
                    new ModeConfPropertyDescription(proppertyType.GetProperty("PrepareAnalysisTimeMin"),null),
                };
                if (Config.VialLoader)
                {
                    var props = new List<ModeConfPropertyDescription>
                    {
                        new ModeConfPropertyDescription(proppertyType.GetProperty("VialLoader"),null),
                        new ModeConfPropertyDescription(proppertyType.GetProperty("VialLoadingPositions"),null),
                        new ModeConfPropertyDescription(proppertyType.GetProperty("LoadingSamplerNumber"),null),
                        new ModeConfPropertyDescription(proppertyType.GetProperty("LoadingVialPositionCount"),null),
                        new ModeConfPropertyDescription(proppertyType.GetProperty("ThermoTray"),null)
                    };
                    list.AddRange(props);
                }
                return list;
            }, AS24Config.Merge(Config, HardConfig));
        }

        #endregion

        public byte[] GetFirmwareBytes()
        {
            return null;
        }

        /// <summary>
        /// Null until the device has sent a configuration.
        /// </summary>
        public string Version => HardConfig?.VersionStr();

        public void LoadStatus(bool flag)
        {
            // Writes the backing field directly; the constructor has already created the
            // connection through the AS24Connection getter.
            _as24connection.IsLoading = flag;
        }

        #region [ Logs ]

        /// <summary>
        /// Incoming frames are written to the file log as short hex.
        /// </summary>
        private void AS24Connection_OnLogIn(byte[] bytes)
        {
            LogInfo2File("in<={0}", Utils.ToHexShort(bytes));
        }

        private void AS24Connection_OnLogOut(byte[] bytes)
        {
            LogInfo2File("out=>{0}", Utils.ToHexShort(bytes));
        }

        /// <summary>
        /// A state frame with the same hex as the previous one goes to a collapsed "state24" log
        /// entry, which keeps repeated polling from filling the file; a changed frame is logged in
        /// full.
        /// </summary>
        private void AS24Connection_OnLogState(AS24StateCadr cadr, byte[] bytes)
        {
            var t = Utils.ToHexShort(bytes);

            if (lastStateCadr == t)
            {
                Log2FileCollapsed("state24", "Info*", "in<={0} {1}", StateToString(cadr), t);
            }
            else
            {
                LogInfo2File("in<={0} {1}", StateToString(cadr), t);
            }

            lastStateCadr = t;
        }

        /// <summary>
        /// Every configuration frame from the device goes through CallConfigChanged.
        /// </summary>
        private void AS24Connection_ConfigChanged(AS24ConfigCadr config)
        {
            CallConfigChanged();
        }

        private void PostLogInfoFile(string s)
        {
            LogInfo2File(s);
        }

        #endregion
    }
}
