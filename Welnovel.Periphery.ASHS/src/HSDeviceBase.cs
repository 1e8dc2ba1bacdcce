/*
 * Shared base for sampler device plugins. Incoming channel bytes go to a lazily built connection
 * wrapper. Changes to the config temperature settings start a preheat sequence on the shared
 * Player, but only while no scheduled run is active. Connection events drive vial errors,
 * start-of-analysis checks and the state parameter table. The Player is the shared resource:
 * preheat tasks lock it, its IsPlaying flag feeds IsBusy, and its stage updates feed DeviceState.
 * StateParams is built once by CreateParams from the init frame, then refreshed by the two Update
 * methods, which match each key to a property by the text after the underscore.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.AS2M;
using Welnovel.Panel.Plugin.Common;
using Welnovel.PeripheryPlugin.Common;
using Welnovel.Panel.Common;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Periphery.Connection;
using Welnovel.Periphery.SequencePlayer;
using Welnovel.Periphery.Compilers;

namespace Welnovel.Periphery.ASHS
{
    public abstract partial class HSDeviceBase<M, S, T> : SettingsExportPeripheryDeviceBase<M, S, T>, IPeripheralBusyDevice, IPeripheralBusyDeviceWithStateParams
        where M : BaseASMethod<T>, new()
        where S : BaseASMethod<T>, new()
        where T : HSConfig        
    {
        protected HSDeviceBase(IPeripheralCommunication channel, string deviceId, string name, IPeripheralStorage storage = null)
            : base(channel, deviceId, name, storage) { }        

        private PanelConnectionWrapper _wrapper;

        protected PanelConnectionWrapper Wrapper
        {
            // Built by CreateWrapper on first access and reused after that, so the derived class
            // decides what wrapper is used.
            get { return _wrapper ?? (_wrapper = CreateWrapper()); }
        }

        protected override void ChannelDataReceived(byte[] data)
        {
            // Received bytes are forwarded unchanged to the wrapper; the -1 argument is passed
            // through as is.
            Wrapper.Recive(data, -1);
        }

        protected virtual void Config_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these three config properties resend the preheat sequence; any other config
            // change is ignored here.
            if (e.PropertyName == "ThermostatTemp" || e.PropertyName == "SyringeTemp" || e.PropertyName == "Preheating")
            {
                SendTemperatureMethod();
            }
        }

        /// <summary>
        /// Each derived device supplies its own connection, and optionally its own sequence, by
        /// calling the overload below.
        /// </summary>
        protected abstract void SendTemperatureMethod();

        /// <summary>
        /// Does nothing unless Preheating is on, the connection has received its init frame, and
        /// the scheduler is idle, so preheating never interleaves with a scheduled run.
        /// </summary>
        protected virtual void SendTemperatureMethod(HSConnection connection, Func<SeqObject[]> tempFunc = null)
        {
            if (Config.Preheating && connection.Init != null && !isPlannerStarted)
            {
                if (tempFunc == null)
                {
                    // The compile is wrapped in a lambda so it runs later inside the Player lock,
                    // using the thermostat position count from the init frame.
                    tempFunc = () => new HSHiCompiler<IHSVial>(connection.Init.ThermostatPositionNum).CompilePreTemp(Config, false);
                }
                // Runs on a background task so the property-change handler that triggered it
                // returns at once.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        lock (Player)
                        {
                            // Waits for any sequence already playing to finish before this task
                            // takes over the player.
                            Player.WaitTrueFinish();
                            // The scheduler may have started while this task waited, so the idle
                            // check is repeated under the lock.
                            if (isPlannerStarted) return;
                            // Order matters: the connection is started with the player, the player
                            // is bound to the connection's send and IsFree callbacks, the sequence
                            // is queued, and only then is play called.
                            connection.Start(Player);
                            Player.Init(connection.Send, connection.IsFree);
                            Player.Enqueue(tempFunc(), true);
                            Player.Play();
                        }
                    }
                    catch (Exception exception)
                    {
                        // Failures are only written to the log file; the caller gets no signal.
                        LogError2File(exception);
                    }
                });
            }
        }

        #region StateParams

        /// <summary>
        /// Keys are parameter ids. Keys of the form Prefix_Name are matched to state-frame
        /// properties by Name.
        /// </summary>
        protected Dictionary<string, Param> StateParams;

        /// <summary>
        /// Without an init frame nothing is built and StateParams keeps its previous value. With
        /// two extra params, startPriority is 2, tray temperature gets priority 3 and the error
        /// gets 4; without a thermostabilized tray the error gets 3.
        /// </summary>
        protected void CreateParams(string pluginName, HSConfigCadr init, HSConnection connection, params Param[] _params)
        {
            if (init == null)
            {
                return;
            }

            StateParams = new Dictionary<string, Param>();

            // Version is filled once from the init frame and is not added to StateParams, so state
            // updates and RemoveParams never touch it.
            CreateParam(pluginName, "Version", "Version", ParamCategory.Info, 1).Measured = init.VersionStr();

            foreach (var p in _params)
            {
                // Dictionary.Add throws if two passed params share an id, or if one uses a key
                // added below.
                StateParams.Add(p.Id.ParamId, p);
            }
            var startPriority = _params.Count();
            if (init.ThermostabilizedTray)
            {
                var param = CreateParam(pluginName, "HSState_TrayTemp", Properties.Resources.HSState_TrayTemp, ParamCategory.Temperature, ++startPriority);
                param.Measured = connection.HSState?.TrayTemp;
                StateParams.Add("HSState_TrayTemp", param);
            }
            var error = CreateParam(pluginName, "HSState_Error", Properties.Resources.State, ParamCategory.State, startPriority + 1);
            error.Measured = GetErrorDescription(connection.HSState?.Error);
            StateParams.Add("HSState_Error", error);
        }

        /// <summary>
        /// Removes every tracked param from the device and empties the table. Calling it before
        /// CreateParams, or twice, is harmless.
        /// </summary>
        protected void RemoveParams()
        {
            if (StateParams == null)
            {
                return;
            }

            foreach (var row in StateParams)
            {
                RemoveParam(row.Value);
            }

            StateParams.Clear();
        }

        protected string GetErrorDescription(HSError? error)
        {
            if (error == null)
            {
                return null;
            }
            // Enum names come from the instrument's description of HSState_Error; the error code
            // is mapped to a position in that list.
            var enumInfo = _instrument.GetParamInfoById("HSState_Error") as EnumInfo;
            if (enumInfo != null)
            {
                int i = 0;
                int code = (int)error.Value;
                // Codes up to 6 use the code as the index. Higher codes are shifted down by 13, so
                // code 15 gives index 2 and text like "name (15)". Codes 7 to 12 give a negative
                // index and fall through to the enum name.
                if (code > 6)
                {
                    i = code - 13;
                }
                else
                {
                    i = code;
                }
                if (i >= 0)
                {
                    return enumInfo.Names.ElementAt(i).Trim() + string.Format(" ({0})", code);
                }
            }
            // Used when no enum info exists or the index is negative.
            return error.ToString();
        }

        /// <summary>
        /// Copies live values from a state frame into Measured. The lock is on StateParams itself,
        /// so the two update methods never run over the table at the same time.
        /// </summary>
        protected void UpdateStateReadParams(HSStateCadr cadr)
        {
            if (StateParams == null || cadr == null)
            {
                return;
            }
            lock (StateParams)
            {
                foreach (var p in StateParams)
                {
                    // "HSState_TrayTemp" looks up property TrayTemp. For a key with several
                    // underscores only the second segment is used.
                    var paramName = p.Key.Contains("_") ? p.Key.Split('_')[1] : p.Key;
                    if (paramName == null)
                    {
                        return;
                    }
                    var prop = cadr.GetType().GetProperty(paramName);
                    // A key with no matching property on the frame gets a null Measured value.
                    var val = prop == null ? (object)null : prop.GetValue(cadr, null);
                    if (paramName == "Error")
                    {
                        // The raw error enum is replaced by its display text before it is stored.
                        val = GetErrorDescription((HSError)val);
                    }
                    p.Value.Measured = val;
                }
            }
        }

        /// <summary>
        /// Writes setpoints into Controlled from any object. Unlike the read variant, keys with no
        /// matching property are left unchanged.
        /// </summary>
        protected void UpdateStateSetParams(object obj)
        {
            if (StateParams == null || obj == null)
            {
                return;
            }
            lock (StateParams)
            {
                foreach (var p in StateParams)
                {
                    var paramName = p.Key.Contains("_") ? p.Key.Split('_')[1] : p.Key;
                    if (paramName == null)
                    {
                        return;
                    }
                    var prop = obj.GetType().GetProperty(paramName);
                    if (prop != null)
                    {
                        var val = prop.GetValue(obj, null);
                        p.Value.Controlled = val;
                    }
                }
            }
        }

        #endregion

        #region Connection 

        /// <summary>
        /// On connect, init is requested again; on disconnect, the init state is reset after
        /// logging. The user-visible messages appear only while a scheduled run is active, because
        /// only then does a link change affect a run.
        /// </summary>
        protected void InitRequest(HSConnection connection, bool isConnected)
        {
            if (isConnected)
            {
                connection.InitRequest();

                if (isPlannerStarted)
                {
                    LogInfo2File("InitRequest: Связь восстановлена!");
                    Log(Properties.Resources.Error_RestoredConnection, false);
                }
            }
            else
            {
                if (isPlannerStarted)
                {
                    LogError2File("InitRequest: Потеря связи во время выполнения!");
                    Log(Properties.Resources.Error_LostConnection, true);
                }
                connection.InitReset();
            }
        }

        #endregion

        #region Config

        private bool _isBusy;

        /// <summary>
        /// The setter is private because the value only mirrors Player.IsPlaying, via
        /// PlayerPropertyChanged.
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

        private string _deviceState;

        public string DeviceState
        {
            get { return _deviceState; }
            set
            {
                // Equal values raise no notification; the two properties below notify on every
                // assignment.
                if (_deviceState == value) { return; }
                _deviceState = value;
                OnPropertyChanged("DeviceState");
            }
        }

        public const string DeviceStateWithParamsPropertyName = "DeviceStateWithParams";
        private string _deviceStateWithParams;

        public string DeviceStateWithParams
        {
            get { return _deviceStateWithParams; }
            set
            {
                _deviceStateWithParams = value;
                OnPropertyChanged(DeviceStateWithParamsPropertyName);
            }
        }

        public const string DeviceStateParamsPropertyName = "DeviceStateParams";
        private string[] _deviceStateParams;

        public string[] DeviceStateParams
        {
            get { return _deviceStateParams; }
            set
            {
                _deviceStateParams = value;
                OnPropertyChanged(DeviceStateParamsPropertyName);
            }
        }

        /// <summary>
        /// State "Vial {0}" with parameter "5" gives DeviceState "Vial 5", while
        /// DeviceStateWithParams keeps the template and DeviceStateParams keeps ["5"]. With no
        /// parameters the text is used verbatim, so braces in it never reach string.Format.
        /// </summary>
        protected void BuildDeviceState(string state, params string[] parameters)
        {
            DeviceState = parameters.Length == 0
                  ? state
                  : string.Format(state, parameters);
            DeviceStateWithParams = state;
            DeviceStateParams = parameters;
        }

        protected void ClearDeviceState()
        {
            // Leaves all three properties empty rather than null.
            DeviceState = DeviceStateWithParams = string.Empty;
            DeviceStateParams = new string[] { };
        }

        protected void SetDeviceInfo(HSWorkflowCheckPointElement obj)
        {
            if (obj == null) { return; }
            BuildDeviceState(obj.Info);
        }

        /// <summary>
        /// A channel that is not ready fails the vial without any start attempt. Otherwise
        /// _isStartCalled is set before the master is asked to start, and _isStartStarted holds the
        /// result.
        /// </summary>
        protected void HSConnectionOnStartAnalyse(int startChannel, IHSVial vial)
        {
            if (!IsReady(startChannel))
            {
                LogInfo2File("Канал старта {0} не готов. Пропускаем. ('{1}')", startChannel, Id);
                SetStartAnalysisFailedError(vial);
                return;
            }
            _isStartCalled = true;

            LogInfo2File("StartAnalyse StartChannel='{0}' ('{1}')", startChannel, Id);
            _isStartStarted = Communication.Master.StartAnalysis(startChannel, this);
            if (_isStartStarted)
            {
                // The vial is marked Started only when the master accepted the start; a monitor
                // then checks that analysis really begins.
                vial.Stage = HSVialStage.Started;
                ControlAnalysisState(startChannel);
            }
            else
            {
                LogInfo2File("Канал старта {0} был готов, но старт для виалы {1} запустить не удалось. ('{2}')", startChannel, vial.VialNumber, Id);
                SetStartAnalysisFailedError(vial);
            }
        }

        /// <summary>
        /// With a hardware start the device itself triggers the analysis, so only the monitor is
        /// run.
        /// </summary>
        protected void HSConnectionOnHardwareStartAnalyse(int startChannel, IHSVial vial)
        {
            ControlAnalysisState(startChannel);
        }

        /// <summary>
        /// Контроль начала анализа
        /// </summary>
        private void ControlAnalysisState(int startChannel)
        {
            LogInfo2File("#ControlAnalysisState: Запуск контроля старта анализа");
            //Контроль за процессом запуска аппгамена
            Analytic31.CommonClasses.Utils.BeginInvoke(() =>
            {
                // Polls once per second for at most 30 checks, about 30 seconds, and stops early
                // as soon as analysis is seen on the channel.
                for (int i = 0; !IsAnalyse(startChannel) && i < 30000; i += 1000)
                {
                    Thread.Sleep(1000);
                }
                if (!IsAnalyse(startChannel))
                {
                    LogError2File("#ControlAnalysisState: После старта анализ не был запущен");
                    Log(Periphery.ASHS.Properties.Resources.ControlAnalysisState_Analysis_Failed, true, startChannel);
                    // A start that never turns into analysis stops the whole scheduler, not just
                    // this vial.
                    Communication.Master.Scheduler.Stop();
                }
                else
                {
                    LogInfo2File("#ControlAnalysisState: Успешный запуск анализа");
                }
            });
        }

        protected void HSConnectionCheckReady(CheckReadyEventArgs args)
        {
            // Sets the flag the caller reads; a not-ready channel also fails the vial at once.
            args.IsReady = IsReady(args.Vial.StartChannel);
            if (!args.IsReady) { SetChannelNotReadyError(args.Vial); }
        }

        /// <summary>
        /// Each of these three helpers records an error on the vial and sets it to StartFailed; the
        /// first two also log to the user.
        /// </summary>
        private void SetChannelNotReadyError(IHSVial vial)
        {
            Log(Properties.Resources.Error_ChannelNotReady, true, vial.StartChannel, vial.VialNumber);
            ErrorVial(HSVialError.DeviceNotReady, vial.VialNumber, vial);
            vial.Stage = HSVialStage.StartFailed;
        }

        private void SetSamplingFailedError(IHSVial vial)
        {
            Log(Properties.Resources.Error_SamplingFailed, true, vial.VialNumber);
            ErrorVial(HSVialError.SamplingFailed, vial.VialNumber, vial);
            vial.Stage = HSVialStage.StartFailed;
        }

        private void SetStartAnalysisFailedError(IHSVial vial)
        {
            ErrorVial(HSVialError.StartFailed, vial.VialNumber, vial);
            vial.Stage = HSVialStage.StartFailed;
        }

        /// <summary>
        /// Acts only on changes to Error or IsBlockingError. The vial is taken from the last
        /// element sent on the connection, so it can be null if that element was not an HSElement.
        /// </summary>
        protected void HSConnectionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Error" || e.PropertyName == "IsBlockingError")
            {
                var connection = (HSConnection)sender;
                var lastError = connection.Error;
                var isBlockingError = connection.IsBlockingError;
                LogError2File("Error={0}; Blocking error={1}", lastError, isBlockingError);
                // NONE means the error was cleared, and nothing more is done.
                if (lastError == HSError.NONE)
                {
                    return;
                }
                var lastElement = connection.LastObj as HSElement;
                var vial = lastElement?.Vial as IHSVial;
                // A non-blocking error is only written to the log file, using the resource text
                // named after the error.
                if (!isBlockingError)
                {
                    LogError2File(Properties.Resources.ResourceManager.GetString("HSError_" + lastError.ToString()), vial?.VialNumber);
                }
                else if (lastElement != null && isBlockingError)
                {
                    // Which vial number is blamed depends on the command in progress: loading uses
                    // Parameter, unloading uses Parameter2. An unload failure also tells the user
                    // which vial is stuck, with IncubatorNumber logged plus one.
                    if (lastError == HSError.ErrTermUp || lastError == HSError.ErrTermDown)
                    {
                        if (lastElement.Command == HSCommand.MoveVialToIncubator)
                        {
                            ErrorVial(HSVialError.ErrLoadTerm, lastElement.Parameter, lastElement.Vial as IHSVial);
                        }
                        else if (lastElement.Command == HSCommand.MoveIncubatorToVial)
                        {
                            ErrorVial(HSVialError.ErrUnload, lastElement.Parameter2, vial);
                            Log(Properties.Resources.Error_Locked_Vial, false, vial.VialNumber, vial.IncubatorNumber + 1);
                        }
                    }
                    else if (lastError == HSError.ErrVialUp || lastError == HSError.ErrVialDown)
                    {
                        if (lastElement.Command == HSCommand.MoveVialToIncubator)
                        {
                            ErrorVial(HSVialError.ErrLoad, lastElement.Parameter, lastElement.Vial as IHSVial);
                        }
                        else if (lastElement.Command == HSCommand.MoveIncubatorToVial)
                        {
                            ErrorVial(HSVialError.ErrUnload, lastElement.Parameter2, vial);
                            Log(Properties.Resources.Error_Locked_Vial, false, vial.VialNumber, vial.IncubatorNumber + 1);
                        }
                    }
                    else if (lastError == HSError.ErrArmUp)
                    {
                        if (lastElement.Command == HSCommand.MoveVialToIncubator)
                        {
                            ErrorVial(HSVialError.ErrLoad, lastElement.Parameter, lastElement.Vial as IHSVial);
                        }
                        else if (lastElement.Command == HSCommand.MoveIncubatorToVial)
                        {
                            ErrorVial(HSVialError.ErrUnload, lastElement.Parameter2, vial);
                            Log(Properties.Resources.Error_Locked_Vial, false, vial.VialNumber, vial.IncubatorNumber + 1);
                        }
                    }
                    else if (lastError == HSError.ErrGHNotReady)
                    {
                        SetChannelNotReadyError(vial);
                    }
                    else if ((int)lastError <= 7)
                    {
                        Log(Properties.Resources.FatalErrorLog, true, Properties.Resources.ResourceManager.GetString("HSError_" + lastError.ToString()));
                        Communication.Master.Scheduler.Stop();
                    }
                    else if (lastError == HSError.ErrTermProbeUp || lastError == HSError.ErrTermProbeDown)
                    {
                        SetSamplingFailedError(vial);
                    }
                    else
                    {
                        // Any other blocking error is shown as a warning, not a failure.
                        Log(Properties.Resources.ResourceManager.GetString("HSError_" + lastError.ToString()), false);
                    }
                }
            }
        }

        protected override void AddCustomTypes()
        {
            // int[] is registered with storage because UseThermostatPositions is stored and
            // restored as an int[] value.
            Storage.AddArrayType(typeof(int[]));
        }

        /// <summary>
        /// Set by HSConnectionOnStartAnalyse: called marks that a start was attempted, started
        /// holds whether the master accepted it.
        /// </summary>
        protected bool _isStartStarted;
        protected bool _isStartCalled;

        #endregion

        /// <summary>
        /// Binds each config property to a storage key of the same name. The setters cast the
        /// stored object, so each stored value must have the matching type: bool, int[] or double.
        /// </summary>
        protected void RegisterBaseConfig(HSConfig config)
        {
            Storage.Register("UseDeferredPrepare", () => config.UseDeferredPrepare, a => config.UseDeferredPrepare = (bool)a);
            Storage.Register("UseThermostatPositions", () => config.UseThermostatPositions, a => config.UseThermostatPositions = (int[])a);
            Storage.Register("HardwareStart", () => config.HardwareStart, a => config.HardwareStart = (bool)a);

            Storage.Register("Preheating", () => config.Preheating, a => config.Preheating = (bool)a);
            Storage.Register("SyringeTemp", () => config.SyringeTemp, a => config.SyringeTemp = (double)a);
            Storage.Register("ThermostatTemp", () => config.ThermostatTemp, a => config.ThermostatTemp = (double)a);
        }

        /// <summary>
        /// The base version only adds the error to the vial; the vialNumber argument is not used
        /// here.
        /// </summary>
        public virtual void ErrorVial(HSVialError error, int vialNumber, IHSVial vial)
        {
            vial.AddError(error);
        }
        #region Player 

        private SequencePlayer.Player _player;

        protected SequencePlayer.Player Player
        {
            get
            {
                // Created on first access, with its event handlers attached, and then shared by
                // preheat tasks and stage reporting.
                return _player ?? (_player = CreatePlayer());
            }
        }

        private Player CreatePlayer()
        {
            var result = new Player()
            {
                Command_MoveCarretUp = null
            };
            result.PropertyChanged += PlayerPropertyChanged;
            result.OnStageUpdated += PlayerOnStageUpdated;
            return result;
        }

        private void PlayerOnStageUpdated(int stage)
        {
            // Each stage update replaces the device state text with the stage number.
            BuildDeviceState(stage.ToString());
        }

        private void PlayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsPlaying")
            {
                // Keeps IsBusy in step with playback, so the device reports busy while any
                // sequence plays.
                IsBusy = ((Player)sender).IsPlaying;
            }
        }

        #endregion

        protected List<ModeConfPropertyDescription> GetModeConfPropertyDescriptions()
        {
            // Properties are looked up on the runtime config type; a name missing from that type
            // yields a null PropertyInfo.
            var type = Config.GetType();
            return new List<ModeConfPropertyDescription>()
            {
                new ModeConfPropertyDescription(type.GetProperty("MaxVialNumber"), null),
                new ModeConfPropertyDescription(type.GetProperty("HardwareStart"), null),
                new ModeConfPropertyDescription(type.GetProperty("UseDeferredPrepare"), null),
                new ModeConfPropertyDescription(type.GetProperty("UseThermostatPositions"), null),
                new ModeConfPropertyDescription(type.GetProperty("Preheating"), null),
            };
        }

        protected bool isPlannerStarted
        {
            // True while the scheduler is busy. Preheat and connection logging use this to tell a
            // scheduled run from idle time.
            get { return Communication.Master.Scheduler.IsBusy; }
        }

        protected void SetUISettings(string settings)
        {
        }

        protected override void OnDispose()
        {
            // The handlers attached in CreatePlayer are removed so the player no longer calls back
            // into this device.
            base.OnDispose();
            Player.PropertyChanged -= PlayerPropertyChanged;
            Player.OnStageUpdated -= PlayerOnStageUpdated;
        }
    }
}
