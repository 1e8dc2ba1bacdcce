/*
 * Runs one sampling stage on the sampler. Execute compiles the stage's method with a new
 * ANCompiler against the current Config, then under a lock on Player stops any earlier run, binds
 * the player to the connection and plays the program, blocking until playback ends. The connection
 * is created lazily on first use, and its events feed the file log, the displayed state
 * parameters, temperature updates and the config frame from the hardware. The stage result is read
 * afterwards from settings.Stage and isPlannerStarted. A config frame overwrites positions, vial
 * counts, PP3, PP4 and possibly the syringe, then rebuilds the parameters and resends
 * temperatures.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Welnovel.Analytic31.CommonClasses;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.ASHS;
using Welnovel.Periphery.ASAN;
using Welnovel.Panel.Common;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Periphery.AS2M;
using Welnovel.PeripheryPlugin.Common;
using Welnovel.Periphery.SequencePlayer;
using Welnovel.Periphery.Connection;
using Properties = Welnovel.Periphery.ASHS.Properties;
using Utils = Welnovel.Analytic31.CommonClasses.Utils;

namespace Welnovel.Periphery.ASAN2
{
    /// <summary> Периферийное устройство ДАЖ. </summary>
    public class ANDevice : HSDeviceBase<ANMethod, ANMethod, ANConfig>
    {
        /// <summary> Соединение с оборудованием. </summary>
        private HSConnection _hsConnection;

        public ANDevice(IPeripheralCommunication channel, string deviceId, string name, IPeripheralStorage storage)
            : base(channel, deviceId, name, storage)
        {
            // Config is created before the subscription below, so the PropertyChanged handler is
            // attached to this instance; assigning a new Config object later would leave the
            // handler on the old one.
            Config = new ANConfig();
            StaticLog.LogInfo("\t=>\tCREATE ASAN2 Device");

            Config.PropertyChanged += Config_PropertyChanged;
        }

        #region // compiler

        private ANCompiler CreateCompiler()
        {
            return new ANCompiler();
        }

        #endregion

        /// <summary>
        /// Created on first access and reused afterwards, so the event handlers in CreateConnection
        /// are attached to one connection only once.
        /// </summary>
        public HSConnection HSConnection => _hsConnection ?? (_hsConnection = CreateConnection());

        private HSConnection CreateConnection()
        {
            // Raw traffic goes to the file log, state frames update the displayed parameters, and
            // the init frame reaches OnConfigReceived, which applies the hardware configuration.
            var result = InitHSConnection();
            result.OnStartAnalyse += HSConnectionOnStartAnalyse;
            result.OnHardwareStartAnalyse += HSConnectionOnHardwareStartAnalyse;
            result.RawData += LogIn;
            result.StateCadr += LogInState;
            result.DataSend += LogOut;
            result.OnLog += LogPlanner;
            result.OnInitChanged += OnConfigReceived;
            result.OnSetTemperature += OnSetTemperature;
            return result;
        }

        /// <summary> Отбор пробы из виалы этапа: программа компилятора проигрывается через соединение. </summary>
        public override PeripheralStageExecutionResult Execute(IPanelStage stage)
        {
            // The cast expects the stage to come from GetStages, which only creates ASANStage; any
            // other stage type throws InvalidCastException.
            var panelStage = (ASANStage)stage;
            var settings = panelStage.Settings;
            LogInfo2File("ANDevice.Execute stage='{0}' ('{1}')", stage, Id);
            SetRunningMethod(settings.Method, settings.VialNumber);
            // The settings object is passed as the vial, so its vial number and incubator position
            // drive the program; a null result occurs when Config is null and is reported as
            // NoAnalysis.
            var program = CreateCompiler().CompileMethod(settings.Method, settings, Config);
            if (program == null)
                return new PeripheralStageExecutionResult { Result = PeripheralExecutionResult.NoAnalysis };

            // Reset before playback so the checks below see only a stage set during this run, not
            // one left from an earlier run.
            settings.Stage = HSVialStage.Unknown;
            // The lock serialises restarts: the previous program is stopped and fully finished
            // before the connection starts and the player is bound to its Send and IsFree; only
            // then is the new program queued and played.
            lock (Player)
            {
                Player.Stop(false);
                Player.WaitTrueFinish();
                HSConnection.Start(Player);
                Player.Init(HSConnection.Send, HSConnection.IsFree);
                Player.Enqueue(program, true);
                Player.Play();
            }
            // Blocks until the player stops, either at the end of the program or after a stop from
            // OnStop or from a blocking error in a state frame.
            WaitWhile(() => Player.IsPlaying);
            HSConnection.Stop();
            ClearDeviceState();

            // Started is set when the chromatograph accepted the start (HSConnectionOnStartAnalyse).
            if (settings.Stage == HSVialStage.Started)
                return new PeripheralStageExecutionResult { Result = PeripheralExecutionResult.Success };
            // Order matters: a Started stage wins even if the planner has since stopped, and a
            // stopped planner is reported as Stopped before a Failure stage is considered.
            if (!isPlannerStarted)
                return new PeripheralStageExecutionResult { Result = PeripheralExecutionResult.Stopped };
            if (settings.Stage == HSVialStage.Failure)
                return new PeripheralStageExecutionResult { Result = PeripheralExecutionResult.EquipmentFailure };
            return new PeripheralStageExecutionResult { Result = PeripheralExecutionResult.AnalysisMissing };
        }

        #region // Events
        private void OnSetTemperature()
        {
            // The running method's temperatures are used only while the planner is started;
            // otherwise, or when the running method is not an ANMethod, the configured
            // temperatures are used.
            var common = (_runningMethod as ANMethod)?.Common;
            if (isPlannerStarted && common != null)
            {
                UpdateStateSetParams(common);
            }
            else
            {
                UpdateStateSetParams(Config);
            }
        }

        protected override void SendTemperatureMethod()
        {
            SendTemperatureMethod(HSConnection);
        }

        #region CreateParams
        private void CreateParams(HSConfigCadr init)
        {
            // Measured values come from the last state frame and stay null until a state has
            // arrived; set points come from Config.
            var sampleTemp = CreateParam(Welnovel.Periphery.ASAN.Properties.Resources.Plugin_Name_ДАЖ_Алкилнитритный, "CommonParam_SyringeTemp", Properties.Resources.CommonParam_SyringeTemp, ParamCategory.Temperature, 1);
            {
                sampleTemp.Measured = HSConnection.HSState?.SyringeTemp;
                sampleTemp.Controlled = Config.SyringeTemp;
            }

            var thermoTemp = CreateParam(Welnovel.Periphery.ASAN.Properties.Resources.Plugin_Name_ДАЖ_Алкилнитритный, "CommonParam_ThermostatTemp", Properties.Resources.CommonParam_ThermostatTemp, ParamCategory.Temperature, 2);
            {
                thermoTemp.Measured = HSConnection.HSState?.ThermostatTemp;
                thermoTemp.Controlled = Config.ThermostatTemp;
            }

            var shaker = CreateParam(Welnovel.Periphery.ASAN.Properties.Resources.Plugin_Name_ДАЖ_Алкилнитритный, "ShakerParam_ShakerFrequency", Properties.Resources.ShakerParam_ShakerFrequency, ParamCategory.State, 3);
            {
                // The shaker frequency is only measured, so this parameter gets no controlled
                // value.
                shaker.Measured = HSConnection.HSState?.ShakerFrequency;
            }

            CreateParams(Welnovel.Periphery.ASAN.Properties.Resources.Plugin_Name_ДАЖ_Алкилнитритный, init, HSConnection, new[] { sampleTemp, thermoTemp, shaker });
        }
        #endregion



        #endregion

        #region Handlers

        /// <summary> Остановка планировщика с отправкой сообщения. </summary>
        private void StopPlanner()
        {
            // The player is stopped first, so no further commands are sent, and then the
            // connection is reset and stopped.
            Player.Stop(Communication.Channel.IsConnected);

            HSConnection.Reset();
            HSConnection.Stop();
            ClearDeviceState();
        }

        /// <summary> Применение конфигурации, полученной от оборудования. </summary>
        private void OnConfigReceived(HSConfigCadr cadr)
        {
            // Positions, vial counts and the PP3 and PP4 step factors come from the hardware frame
            // and replace the current configuration.
            Config.SetDefaultPositions((int)cadr.ThermostatPositionNum);
            Config.MaxVialNumber = (int)cadr.CountVials;
            Config.CountWashVials = (int)cadr.CountSolventVials;
            Config.PP3 = cadr.PP3;
            Config.PP4 = cadr.PP4;
            // The syringe is re-initialised only when the frame reports a positive volume; a zero
            // volume keeps the current syringe settings.
            if (cadr.SyringeVolume > 0)
            {
                Config.InitSyringeFromSampler(cadr);
            }

            // Parameters are rebuilt and temperatures resent after the new values are applied, so
            // both use the updated configuration.
            CreateParams(cadr);
            SendTemperatureMethod();
        }
        #endregion

        #region Logs

        private void LogIn(byte[] bytes)
        {
            LogInfo2File("in<={0}", Utils.ToHexShort(bytes));
        }

        private void LogInState(HSStateCadr cadr, byte[] bytes)
        {
            Log2FileCollapsed("stateASAN", "Info*", "in<={0} Data:{1}", cadr.ToLogString(), Utils.ToHexShort(bytes));
            UpdateStateReadParams(cadr);
            // A blocking error stops playback, which ends the wait in Execute; the stage result is
            // then taken from settings.Stage and isPlannerStarted.
            if (cadr.IsBlockingError)
            {
                Player.Stop(false);
            }
        }

        private void LogOut(byte[] bytes)
        {
            LogInfo2File("out=>{0}", Utils.ToHexShort(bytes));
        }

        private void LogPlanner(string collapsedGroup, string s)
        {
            Log2FileCollapsed(collapsedGroup, "Info*", s);
        }
        #endregion

        #region Handlers

        protected override void OnStop()
        {
            StopPlanner();
        }

        protected override void OnStart()
        {
        }

        protected override void ChannelConnected(IPeripheralChannel channel, bool isConnected)
        {
            InitRequest(HSConnection, isConnected);

            //Устройство отключилось - удаление параметров..
            if (isConnected == false)
            {
                // Parameters removed here are created again when the hardware sends its config
                // frame after reconnecting.
                RemoveParams();
            }
        }

        #endregion

        public override IEnumerable<IPanelStage> GetStages(IPeripheralSettings settings)
        {
            var set = (ANSettings)settings;
            // Validation runs only while the scheduler is busy; otherwise the stage is returned
            // unchecked.
            if (Communication.Master.Scheduler.IsBusy)
            {
                if (!HSConnection.IsCorrectDevice)
                    throw new PeripheryException(Welnovel.Periphery.AS2M.Properties.Resources.AS2DeviceBase_Check_Несоответствующий_тип_устройства);

                // The extra check rejects an incubator number that is not among the configured
                // thermostat positions; returning null means it passes.
                set.Check(set, Config, () =>
                {
                    if (!Config.UseThermostatPositions.Contains(set.IncubatorNumber))
                    {
                        return string.Format(Properties.Resources.HSDevice_Check_WrongThermoPos, set.IncubatorNumber);
                    }

                    return null;
                });
            }
            return new IPanelStage[] { new ASANStage(set, PanelStageType.Sampling) };
        }

        protected override void RegisterConfig(ANConfig config)
        {
            RegisterBaseConfig(config);
        }

        protected override IEnumerable<Param> GetConfigParameters<TSyringe>(Func<List<ModeConfPropertyDescription>> propInfoFunc, BaseASConfig config = null, bool isSyringe = true)
        {
            // The list is built from the base descriptions plus ThermostatTemp and SyringeTemp of
            // Config; when GetModeConfPropertyDescriptions returns null, null is returned and the
            // two extras are dropped.
            return base.GetConfigParameters<TSyringe>(() =>
            {
                var info = ((object)Config).GetType();
                var list = new List<ModeConfPropertyDescription>
                {
                    new ModeConfPropertyDescription(info.GetProperty("ThermostatTemp")),
                    new ModeConfPropertyDescription(info.GetProperty("SyringeTemp"))
                };

                var parameters = GetModeConfPropertyDescriptions();
                parameters?.AddRange(list);
                return parameters;
            }, null, false);
        }

        protected override void OnDispose()
        {
            base.OnDispose();

            HSConnection?.Dispose();
        }
    }
}
