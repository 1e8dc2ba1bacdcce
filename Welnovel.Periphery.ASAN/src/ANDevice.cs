/*
 * Drives a sampling peripheral on top of PeripheryDeviceBase. It validates per-vial settings,
 * compiles them into a byte method with ANCompiler, transfers that method over the communication
 * channel and then asks the master to start analysis. Incoming channel data goes through
 * ChannelDataReceived into ProcessDataFromPeriphery, which clears IsBusy on a server Start packet,
 * turns short device packets into Error and ErrorStr, and maps register packets to run-stage text.
 * Execute relies on that shared state: it sets IsBusy, waits on it through WaitFree and WaitWhile,
 * then reads Error to choose the stage result. A group of protected methods serves UI requests by
 * reading and changing the method storages.
 */
namespace Welnovel.Periphery.ASAN
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Welnovel.Periphery.AS2M;
    using Welnovel.Periphery.AS2M.Properties;
    using Welnovel.Periphery.ASCommon;
    using Welnovel.Periphery.ASCommon.Helpers;
    using Welnovel.Periphery.ASHS;
    using Welnovel.Periphery.Connection;
    using Welnovel.PeripheryPlugin.Common;
    using Welnovel.Analytic31.CommonClasses;
    using Welnovel.Controls.Common;
    using Welnovel.Panel.Peripheral.Common;

    /// <summary>
    /// Holds lazily created connections plus the busy flag and current stage that link the send
    /// path in Execute with the receive path in ProcessDataFromPeriphery.
    /// </summary>
    public class ANDevice : 
      PeripheryDeviceBase<ANConfig>,
      IPeripheralBusyDevice,
      IPeripheralBusyDeviceWithStateParams
    {
        /// <summary>
        /// Created on first use of Wrapper and then shared by ANDebugConnection and HSConnection,
        /// so both subscribe to the same OnData event.
        /// </summary>
        private PanelConnectionWrapper _wrapper;

        /// <summary>
        /// Null until the ANDebugConnection property is first read, then cached for the life of the
        /// device.
        /// </summary>
        private ANDebugConnection _anDebugConnection;

        /// <summary>
        /// Null until the HSConnection property is first read, then cached.
        /// </summary>
        private ASHS.HSConnection _hsConnection;

        /// <summary>
        /// Set true by Execute after the start is sent and cleared by the receive path when a
        /// server Start packet arrives; WaitFree polls it.
        /// </summary>
        private bool _isBusy;

        private string _deviceState;

        /// <summary>
        /// Change name raised by DeviceStateWithParams; DeviceStateParams raises its own constant
        /// below.
        /// </summary>
        public const string DeviceStateWithParamsPropertyName = "DeviceStateWithParams";
        
        /// <summary>
        /// Raw format string last given to SetDeviceState, kept before its parameters are applied.
        /// </summary>
        private string _deviceStateWithParams;

        public const string DeviceStateParamsPropertyName = "DeviceStateParams";
        
        /// <summary>
        /// Parameters paired with _deviceStateWithParams, so a consumer can rebuild DeviceState
        /// from the two.
        /// </summary>
        private string[] _deviceStateParams;

        /// <summary>
        /// Stage being executed once its method was transferred; register updates write their
        /// status to it, and Execute's finally clears it only if it still holds that same stage.
        /// </summary>
        private ANPanelStage _curPanelStage;

        /// <summary>
        /// Last run stage decoded from the registers; while it equals Injection, WaitFree skips its
        /// waiting status text.
        /// </summary>
        private ANRunStage _lastRunStage;

        /// <summary>
        /// Config is replaced before the handler is attached, so later changes to SyringeTemp or
        /// ThermostatTemp resend the temperature method.
        /// </summary>
        public ANDevice(
          IPeripheralCommunication channel,
          string deviceId,
          string name,
          IPeripheralStorage storage)
          : base(channel, deviceId, name, storage)
        {
            Config = new ANConfig();
            StaticLog.LogInfo("\t=>\tCREATE ANDevice");
            Config.PropertyChanged += ConfigPropertyChanged;
            // The constructor also sends the temperature method once, using the values of the
            // fresh config, before any stage runs.
            SendTemperatureMethod();
        }

        /// <summary>
        /// A new compiler is built on every call from the current syringe MaxVolume and the depth
        /// limits, so config changes made between calls are picked up.
        /// </summary>
        private ANCompiler CreateCompiler()
        {
            var result = new ANCompiler(Config.Syringe.MaxVolume);
            result.Init(Config.MaxVialDepth, Config.MaxEvaporatorDepth, null, null, null);
            return result;
        }
        /// <summary>
        /// Binds each persisted key to a getter and setter on the given config. Each setter unboxes
        /// the stored object directly, so the stored value must be a bool or a double matching the
        /// property, or the cast throws.
        /// </summary>
        protected override void RegisterConfig(ANConfig config)
        {
            Storage.Register(
              "UseDeferredPrepare",
              () => config.UseDeferredPrepare,
              a => config.UseDeferredPrepare = (bool)a);
            Storage.Register(
              "SyringeTemp",
              () => config.SyringeTemp,
              a => config.SyringeTemp = (double)a);
            Storage.Register(
              "ThermostatTemp",
              () => config.ThermostatTemp,
              a => config.ThermostatTemp = (double)a);
            Storage.Register(
                "UseShaker",
                () => config.UseShaker,
                a => config.UseShaker = (bool)a);
            Storage.Register(
              "ShakerTimeOn",
              () => config.ShakerTimeOn,
              a => config.ShakerTimeOn = (double)a);
            Storage.Register(
              "ShakerTimeOff",
              () => config.ShakerTimeOff,
              a => config.ShakerTimeOff = (double)a);
            Storage.Register(
              "ShakerFrequency",
              () => config.ShakerFrequency,
              a => config.ShakerFrequency = (double)a);
        }

        /// <summary>
        /// Compiles the thermostat and syringe temperatures into a method and transfers it on the
        /// channel. A reply counts as confirmation when Check classifies it as ConfirmMethod, and
        /// the last lambda passes the condition that the master scheduler is not busy.
        /// </summary>
        private void SendTemperatureMethod()
        {
            var compiler = CreateCompiler();
            var data = compiler.CompileTempMethod(Config.ThermostatTemp, Config.SyringeTemp, 0, true, true);
            Welnovel.PeripheryPlugin.Common.PeriperyUtils.TransferMethod(
              this.Communication.Channel, data, buf => Check(buf) == ANAnswer.ConfirmMethod, () => !Communication.Master.Scheduler.IsBusy);
        }

        /// <summary>
        /// Classifies a reply by its first two bytes: [1, neededId] gives Id and [3, 0] gives
        /// ConfirmMethod; null or anything shorter than two bytes gives None. For example, {3, 0,
        /// 7} returns ConfirmMethod, and {1, 5} returns Id only when neededId is 5, while with the
        /// default 0 only {1, 0} is Id.
        /// </summary>
        public static ANAnswer Check(byte[] ar, byte neededId = 0)
        {
            if (ar == null)
            {
                return ANAnswer.None;
            }

            if (ar.Length > 1)
            {
                if (ar[0] == 1 && ar[1] == neededId)
                {
                    return ANAnswer.Id;
                }

                if (ar[0] == 3 && ar[1] == 0)
                {
                    return ANAnswer.ConfirmMethod;
                }
            }

            return ANAnswer.None;
        }

        /// <summary>
        /// Only the two temperature properties trigger a resend; shaker and other config changes
        /// send nothing from here.
        /// </summary>
        private void ConfigPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SyringeTemp" || e.PropertyName == "ThermostatTemp")
            {
                SendTemperatureMethod();
            }
        }

        /// <summary>
        /// Compiles the method with the start channel and with the vial and evaporator numbers
        /// narrowed to ushort, then pairs the bytes with the method name. settings.Method is
        /// dereferenced for its Name, so it must not be null.
        /// </summary>
        private CompileResult Compile(ANSettings settings)
        {
            var compiler = CreateCompiler();
            return new CompileResult(
              compiler.CompileMethod(
                settings.Method,
                settings.StartChannel,
                (ushort)settings.VialNumber,
                (ushort)settings.EvaporatorNumber),
              settings.Method.Name);
        }

        /// <summary>
        /// Validates in a fixed order and throws a PeripheryException at the first failure, with
        /// Parameters holding the values for the message. The vial number must lie within the
        /// config's inclusive min and max, the evaporator number must be 1 to 3, and the volume
        /// must not exceed the syringe MaxVolume. The method must then be present, and its own
        /// CheckRules runs last. For example, EvaporatorNumber 4 fails at the second test even when
        /// the vial is valid.
        /// </summary>
        public virtual void Check(ANSettings settings)
        {
            PeripheryException error;

            if (settings.VialNumber < this.Config.MinVialNumber
                || settings.VialNumber > this.Config.MaxVialNumber)
            {
                // The vial error carries three parameters: the given number followed by the
                // allowed lower and upper bounds.
                error = new PeripheryException(Resources.AS2DeviceBase_Check_Плохой_номер_виалы__0_);
                error.Parameters = new[]
                                     {
                                       settings.VialNumber.ToString(),
                                       this.Config.MinVialNumber.ToString(),
                                       this.Config.MaxVialNumber.ToString()
                                     };
                throw error;
            }

            if (settings.EvaporatorNumber < 1
              || settings.EvaporatorNumber > 3)
            {
                error = new PeripheryException(ASAN.Properties.Resources.ANDevice_Check_Плохой_номер_испрителя__0_);
                error.Parameters = new[]
                                     {
                                       settings.EvaporatorNumber.ToString()
                                     };
                throw error;
            }

            if (settings.Volume > this.Config.Syringe.MaxVolume)
            {
                error = new PeripheryException(Resources.AS2DeviceBase_Check_Плохой_объём_пробы__0_);
                error.Parameters = new[]
                                     {
                                       settings.Volume.ToString()
                                     };
                throw error;
            }

            var method = settings.Method;
            if (method == null)
            {
                error = new PeripheryException(
                  Resources.AS2DeviceBase_Check_Не_выбран_метод_работы_у_виалы__0_);
                error.Parameters = new[] { settings.VialNumber.ToString() };
                throw error;
            }

            // Rule checks inside the method can still throw after every range check above has
            // passed.
            method.CheckRules();
        }

        /// <summary>
        /// Builds a single sampling stage and compiles its method now, so Execute receives ready
        /// bytes. Check runs only while the master scheduler is busy, so stages built at other
        /// times skip validation. The cast requires ANSettings, and a missing Method returns null,
        /// not an empty sequence.
        /// </summary>
        public override IEnumerable<IPanelStage> GetStages(IPeripheralSettings settings)
        {
            var anSettings = (ANSettings)settings;
            if (Communication.Master.Scheduler.IsBusy)
            {
                Check(anSettings);
            }

            var method = Common.GetValue(settings, "Method") as BasePeripheryMethod;
            if (method == null)
                return null;

            var stage = new ANPanelStage(anSettings, PanelStageType.Sampling)
                          {
                            CompileResult = Compile(anSettings),
                            VialNumber = anSettings.VialNumber,
                            StartChannel = anSettings.StartChannel,
                            Settings = anSettings
                          };

            return new IPanelStage[] { stage };
        }

        /// <summary>
        /// Подключение обмен с подключением.
        /// Медленный
        /// </summary>
        private PanelConnectionWrapper Wrapper => _wrapper ?? (_wrapper = CreateWrapper());

        /// <summary>
        /// The wrapper sends through the channel's SendData.
        /// </summary>
        private PanelConnectionWrapper CreateWrapper()
        {
            return new PanelConnectionWrapper(Communication.Channel.SendData);
        }

        /// <summary>
        /// Подключение авто канала
        /// </summary>
        public ANDebugConnection ANDebugConnection
        {
            get
            {
                return _anDebugConnection ?? (_anDebugConnection = CreateConnection());
            }
        }

        /// <summary>
        /// The debug connection sends through the shared wrapper and receives all of its data.
        /// Because the property caches the result, the OnData handler is added only once.
        /// </summary>
        private ANDebugConnection CreateConnection()
        {
            var c = new ANDebugConnection(Wrapper.Send);
            // Подключаем без разбора серии пакетов.
            Wrapper.OnData += c.ConnectionCheckCadr;

            return c;
        }

        /// <summary>
        /// Подключение прямой работы с блоком.
        /// Не медленный
        /// </summary>

        public ASHS.HSConnection HSConnection
        {
            get
            {
                return _hsConnection ?? (_hsConnection = CreateDirectConnection());
            }
        }

        /// <summary>
        /// Passes null as the second constructor argument. Like the debug connection, it shares the
        /// wrapper and subscribes to its OnData event.
        /// </summary>
        private ASHS.HSConnection CreateDirectConnection()
        {
            var c = new ASHS.HSConnection(Wrapper.Send, null);
            // Подключаем без разбора серии пакетов.
            Wrapper.OnData += c.ConnectionCheckCadr;
        
            return c;
        }

        /// <summary>
        /// All raw channel data goes to the packet parser, which updates the busy, error and status
        /// state.
        /// </summary>
        protected override void ChannelDataReceived(byte[] data)
        {
            ProcessDataFromPeriphery(data);
        }

        /// <summary>
        /// Runs one stage. It transfers the precompiled method, sends start to the periphery and
        /// asks the master to start analysis on the stage's channel. It then waits for the device
        /// to finish and maps Error to the result. Missing or empty compile output counts as
        /// Success without contacting the device.
        /// </summary>
        public override PeripheralStageExecutionResult Execute(IPanelStage stage)
        {
            var panelStage = stage as ANPanelStage;
            if (panelStage == null)
            {
                throw new PeripheryException(string.Format("Подсунули другой класс {0}", stage));
            }

            LogInfo2File("ANDevice.Execute stage='{0}' ('{1}')", stage, Id);
            // Cleared here so a stop from a previous stage does not mark this one Stopped.
            IsStoped = false;

            // Message returned with NeedRestart when the method transfer fails; it stays empty on
            // the other paths that reach the end.
            var r = string.Empty;
            SetRunningMethod(panelStage.Settings?.Method, panelStage.VialNumber);
            try
            {
                var compileResult = panelStage.CompileResult;
                if (compileResult == null)
                {
                    return new PeripheralStageExecutionResult { Result = PeripheralExecutionResult.Success };
                }

                panelStage.MethodName = compileResult.Name;
                var ar = compileResult.Ar;
                if (ar == null || !ar.Any())
                {
                    return new PeripheralStageExecutionResult { Result = PeripheralExecutionResult.Success };
                }

                // A FatalError is checked before the reset, so once the device reports one, every
                // new stage is refused until Error is cleared, for example by OnStart.
                if (Error == ErrorCode.FatalError)
                {
                    return new PeripheralStageExecutionResult { Message = ErrorStr, Result = PeripheralExecutionResult.EquipmentFailure };
                }

                // Non-fatal errors left from earlier stages are dropped before waiting.
                Error = ErrorCode.None;

                // Waits for a previous run to release the device; a fatal error reported during
                // that wait aborts before the transfer.
                WaitFree(panelStage);

                if (Error == ErrorCode.FatalError)
                {
                    return new PeripheralStageExecutionResult { Message = ErrorStr, Result = PeripheralExecutionResult.EquipmentFailure };
                }

                Error = ErrorCode.None;
                CombinedLog(Resources.AS2DeviceBase_Execute_Log_этап_виала__0_, false, Resources.AS2DeviceBase_Execute_Log_старт, panelStage.VialNumber);
                UpdateDeviceState(panelStage, Resources.AS2DeviceBase_Execute_Передача_метода___);
                // The transfer uses the same confirmation rule as the temperature method.
                if (PeriperyUtils.TransferMethod(Communication.Channel, ar, buf => Check(buf) == ANAnswer.ConfirmMethod, () => !Communication.Master.Scheduler.IsBusy))
                {
                    // Set only after a successful transfer, so register updates before this point
                    // do not write to this stage's Status.
                    _curPanelStage = panelStage;
                    LogInfo2File("ANDevice.Execute Передали метод. Передаём старт ... ('{0}')", Id);
                    UpdateDeviceState(panelStage, ASAN.Properties.Resources.ANDevice_Execute_Старт_периферии___);
                    SendStartToPeriphery();
                    if (!Communication.Master.StartAnalysis(panelStage.StartChannel, this))
                    {
                        LogError2File("Старт не прошёл");

                        var mes = Resources.AS2DeviceBase_Execute_Старт_не_прошёл;
                        Log(mes, false);

                        return new PeripheralStageExecutionResult
                        {
                            Message = mes,
                            Result = PeripheralExecutionResult.EquipmentFailure
                        };
                    }

                    LogInfo2File("ANDevice.Execute Передали старт. Ждём этапа Анализ ... ('{0}')", Id);
                    UpdateDeviceState(panelStage, ASAN.Properties.Resources.ANDevice_Execute_Выполнение_режима);
                    // Set before waiting; the receive path clears it when a server Start packet
                    // arrives.
                    IsBusy = true;
                    var sw = Stopwatch.StartNew();
                    // Keeps waiting while the channel is not Stoped and either at most 5000 ms
                    // have passed or the device is still busy. If IsBusy clears after 1 s, the
                    // wait still runs to about 5 s, but the channel reaching Stoped ends it at
                    // once.
                    WaitWhile(() => (sw.ElapsedMilliseconds <= 5000 || IsBusy) && GetStage(panelStage.StartChannel) != ChannelStage.Stoped, () => { });
                    // Second wait for the case where the loop above ended on Stoped while the
                    // device was still busy.
                    WaitFree(panelStage);

                    // Error holds whatever the receive path set during the run; Error maps to
                    // NeedRestart without a message, and FatalError carries ErrorStr.
                    switch (Error)
                    {
                        case ErrorCode.None:
                            // IsStoped is checked only on the no-error path, turning Success into
                            // Stopped.
                            if (IsStoped)
                            {
                                LogInfo2File("ANDevice.Execute Прервали передачу.... ('{0}')", Id);
                                return new PeripheralStageExecutionResult { Result = PeripheralExecutionResult.Stopped };
                            }
                            LogInfo2File("ANDevice.Execute Дождались этапа анализ. ('{0}')", Id);
                            return new PeripheralStageExecutionResult { Result = PeripheralExecutionResult.Success };
                        case ErrorCode.Error:
                            return new PeripheralStageExecutionResult { Result = PeripheralExecutionResult.NeedRestart };
                        case ErrorCode.FatalError:
                            return new PeripheralStageExecutionResult { Message = ErrorStr, Result = PeripheralExecutionResult.EquipmentFailure };
                    }
                }
                else
                {
                    r = Resources.AS2DeviceBase_Execute_Метод_не_ушёл;
                    LogError2File("ANDevice.Execute Ошибка передачи метода. ('{0}')", Id);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown; control then reaches the scheduler check
                // after the finally block.
                LogError2File(ex);
            }
            finally
            {
                // Clears the shared stage only if it still points to this one, so a stage set by
                // another Execute call is left in place.
                if (ReferenceEquals(_curPanelStage, panelStage))
                {
                    _curPanelStage = null;
                }
                // Runs on every exit, including the early Success and EquipmentFailure returns,
                // and then blanks the stage status and the device state text.
                FreeDevice();

                panelStage.Status = null;
                SetDeviceState(string.Empty);
            }

            // Reached when no earlier return ran, such as after a failed transfer or an exception.
            // While the scheduler is busy the stage asks for a restart with r, which is empty
            // after an exception; otherwise it reports Stopped.
            if (Communication.Master.Scheduler.IsBusy)
            {
                return new PeripheralStageExecutionResult { Result = PeripheralExecutionResult.NeedRestart, Message = r };
            }
            return new PeripheralStageExecutionResult { Result = PeripheralExecutionResult.Stopped };
        }

        /// <summary>
        /// Shows the waiting text unless the last run stage was Injection, then blocks until IsBusy
        /// is false.
        /// </summary>
        private void WaitFree(ANPanelStage panelStage)
        {
            if (_lastRunStage != ANRunStage.Injection)
            {
                UpdateDeviceState(panelStage, Resources.AS2DeviceBase_Execute_Ждём_освобождения_периферии);
            }
            WaitWhile(() => IsBusy);
        }

        /// <summary>
        /// Starting clears any stored error, including a FatalError that Execute otherwise refuses
        /// to pass.
        /// </summary>
        protected override void OnStart()
        {
            this.Error = ErrorCode.None;
        }

        /// <summary>
        /// Stopping sends the two bytes {0x05, 0x01} straight on the channel, not through the
        /// wrapper.
        /// </summary>
        protected override void OnStop()
        {
            this.Communication.Channel.SendData(new byte[] { 0x05, 0x01 });
        }

        /// <summary>
        /// The change event is raised on every set, even when the value does not change.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        #region Device Status for UI

        /// <summary>
        /// Состояние контроллера.
        /// </summary>
        public string DeviceState
        {
            get { return _deviceState; }
            set
            {
                _deviceState = value;
                OnPropertyChanged("DeviceState");
            }
        }

        /// <summary>
        /// SetDeviceState assigns this and DeviceStateParams after DeviceState, so listeners see
        /// three separate change events for each update.
        /// </summary>
        public string DeviceStateWithParams
        {
            get { return _deviceStateWithParams; }
            set
            {
                _deviceStateWithParams = value;
                OnPropertyChanged(DeviceStateWithParamsPropertyName);
            }
        }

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
        /// DeviceState gets the formatted text, while the raw format and its parameters are kept
        /// apart so a consumer can format them itself. For example, SetDeviceState(string.Empty)
        /// leaves DeviceState empty and stores an empty parameter array.
        /// </summary>
        protected void SetDeviceState(string text, params string[] parameters)
        {
            DeviceState = string.Format(text, parameters);

            DeviceStateWithParams = text;
            DeviceStateParams = parameters;
        }

        /// <summary>
        /// Writes subState to the stage's Status when a stage is given. It then builds two lines,
        /// the method name (empty when there is no stage or name) and the stage text. That block is
        /// passed as the only argument of "{0}", so braces inside subState or the method name are
        /// not parsed as format items.
        /// </summary>
        private void UpdateDeviceState(ANPanelStage panelStage, string subState)
        {
            if (panelStage != null)
            {
                panelStage.Status = subState;
            }

            var sb = new StringBuilder();
            sb.AppendFormat("{0}: \"{1}\"", ASCommon.Properties.Resources.UpdateDeviceState_Метод, panelStage?.MethodName ?? "");
            sb.AppendLine();
            sb.AppendFormat("{0}: {1}", ASCommon.Properties.Resources.UpdateDeviceState_Этап, subState);

            SetDeviceState("{0}", sb.ToString());
        }

        #endregion Device Status for UI

        #region Backup api

        /// <summary>
        /// Returns null and SetSettings ignores its input, so this device contributes no backup
        /// settings.
        /// </summary>
        public override String GetSettings()
        {
            return null;
        }

        public override void SetSettings(String settings)
        {
        }

        #endregion Backup api

        #region Protocol api

        /// <summary>
        /// Обработка данных полученных от пользовательского интерфейса.
        /// </summary>
        /// <param name="data">Данные полученные от пользовательского интерфейса.</param>
        public override void DataFromUI(string data)
        {
        }

        /// <summary>
        /// Скачать режим.
        /// </summary>
        /// <param name="modeId">Идентификатор режима.</param>
        protected void DownloadMode(string modeId)
        {
            // Works only with an ASMethodStorage of ANMethod; any other storage, or an id with no
            // match, returns without sending anything.
            if (!(MethodStorage is ASMethodStorage<ANMethod> ms))
                return;

            var m = ms.Methods?.FirstOrDefault(p => p.Id == modeId);
            if (m == null)
                return;

            var name = m.Name;
            // The method is sent to the UI as a base64 string together with its name, under
            // command id 10.
            var data = m.ToBase64String();

            DataToUI(
              UiSerializer.ToJSONString(new ASUIData
              {
                  Id = (ASUICommand)10,
                  Data = new { data, name }
              }));
        }

        /// <summary>
        /// Отправить в устройство режим.
        /// </summary>
        /// <param name="mode">Режим.</param>
        protected void UploadMode(string mode)
        {
            // Any exception while decoding or adding the method is reported to the UI as command
            // 11 with null data.
            try
            {
                if (!(MethodStorage is ASMethodStorage<ANMethod> ms))
                    return;

                if (!(ms.Create() is BasePeripheryMethod m))
                    return;

                // Id is cleared before loading so that it comes from the payload. If the storage
                // already holds that id, a fresh one replaces it, so an imported method never
                // takes an existing method's id.
                m.Id = null;
                m.FromBase64String(mode);

                if (ms.GetMethodById(m.Id) != null)
                {
                    m.Id = BasePeripheryMethod.CreateID();
                }

                ms.Add(m);

                // The reply carries GetSettings, which is null for this device, and the final id.
                DataToUI(
                  UiSerializer.ToJSONString(new ASUIData
                  {
                      Id = (ASUICommand)11,
                      Data = new { settings = GetSettings(), id = m.Id }
                  }));
            }
            catch (Exception)
            {
                DataToUI(UiSerializer.ToJSONString(new ASUIData { Id = (ASUICommand)11, Data = null }));
            }
        }

        /// <summary>
        /// Добавить новый режим или подготовку.
        /// </summary>
        /// <param name="isMode">Признак того, что добавляем режим.</param>
        protected void AddMode(bool isMode)
        {
            // isMode picks the method storage, otherwise the sample preparation storage; when
            // GetStorage returns null, nothing happens.
            GetStorage(isMode)?.New();
        }

        /// <summary>
        /// Удалить режим.
        /// </summary>
        /// <param name="id">Идентификатор удаляемого режима.</param>
        /// <param name="isMode">Признак того, что удаляем режим.</param>
        protected void RemoveMode(String id, bool isMode)
        {
            var m = GetStorage(isMode);
            // The lookup result is passed to Remove as it is, including null for an unknown id.
            m?.Remove(m.GetMethodById(id));
        }

        /// <summary>
        /// A new id is always assigned before adding, whatever id the method carried. Exceptions
        /// are caught and ignored, so the caller gets no signal either way.
        /// </summary>
        protected void InsertMode(bool isMode, ANMethod method)
        {
            try
            {
                var m = GetStorage(isMode);
                if (m == null)
                {
                    return;
                }

                if (method == null)
                {
                    return;
                }

                method.Id = BasePeripheryMethod.CreateID();
                m.Add(method);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Обновить список режимов и подготовок.
        /// </summary>
        /// <param name="isMode">Признак того, что обновляем список режимов.</param>
        protected void Refresh(Boolean isMode)
        {
            var m = GetStorage(isMode);
            if (m == null)
            {
                return;
            }

            m.Refresh();
        }

        public IMethodStorage GetStorage(Boolean isMode)
        {
            // Casting through object lets either storage be tested with as; a storage that does
            // not implement IMethodStorage yields null.
            return (isMode ? (object)MethodStorage : SamplePreparationStorage) as IMethodStorage;
        }

        #endregion Protocol api

        #region Карта UI

        /// <summary>
        /// Builds UI map keys as TypeName_parameter, or just the type name when the parameter is
        /// empty. For example, ("Syringe", "MaxVolume") is the single exception and maps to
        /// HSSyringe_MaxVolume rather than Syringe_MaxVolume.
        /// </summary>
        protected override string GetParamKey(Type type, string parameterName)
        {
            if (type == null)
            {
                return null;
            }

            // Хак для параметра MaxVolume
            if (type == typeof(Syringe) && parameterName == "MaxVolume")
            {
                return "HSSyringe_" + parameterName;
            }

            // Все остальные определения из пакета
            return string.IsNullOrEmpty(parameterName) ? type.Name : (type.Name + "_" + parameterName);
        }
        #endregion

        #region Статусы

        /// <summary>
        /// Parses one packet while holding a lock on the device and tests its shape in a fixed
        /// order. Any exception is logged, not thrown.
        /// </summary>
        protected void ProcessDataFromPeriphery(byte[] data)
        {
            lock (this)
            {
                try
                {
                    // A 10 to 20 byte packet whose second byte is ReadTp is read as four ushorts
                    // from offset 2, each divided by 10, plus an optional ushort and byte. The
                    // values are discarded, and the packet still goes through the tests below.
                    if (data.Length >= 10 && data.Length <= 20 && data[1] == (byte)HSCommands.ReadTp)
                    {
                        var ms = new MemoryStream(data) { Position = 2 };
                        _ = ms.ReadUShort() / 10.0D; //  double realSyringe
                        _ = ms.ReadUShort() / 10.0D; //  double realThermostat
                        _ = ms.ReadUShort() / 10.0D; //  double realVial
                        _ = ms.ReadUShort() / 10.0D; //  double evaporator

                        if (data.Length >= 12)
                        {
                            ms.ReadUShort(); //  ushort shaker
                            if (data.Length >= 13)
                            {
                                ms.ReadByte(); //  bool only
                            }
                        }
                    }

                    // Пакет от сервера.
                    if (data.Length > 2 && data[0] == (byte)HSRequestType.Server && data[1] == (byte)HSCommands.Start)
                    {
                        // A server Start packet longer than two bytes ends the busy state that
                        // Execute is waiting on.
                        IsBusy = false;
                        return;
                    }

                    // Пустой пакет.
                    if (data.Length == 4)
                    {
                        // Four-byte packets are dropped before the error test, so an error packet
                        // has 5 to 9 bytes.
                        return;
                    }

                    // Ошибка устройства.
                    if (data.Length > 4 && data.Length < 10 && data[0] == (byte)HSRequestType.Device)
                    {
                        // Packets of 5 to 9 bytes that start with the Device type are errors; this
                        // sets Error and ErrorStr.
                        UpdateDeviceError(data);
                        return;
                    }

                    // В пакете должно быть хотя бы 2 байта данных.
                    if (data.Length < 2)
                    {
                        return;
                    }

                    // Регистры.
                    if (data.Length >= 66)
                    {
                        // Registers start after the two header bytes; the three register values
                        // are passed on to the run-stage status.
                        var ar = new RegisterArray(data.SubArray(2, data.Length - 2));
                        UpdateDeviceState(ar.Rx.Value, ar.R1.Value, ar.R2.Value);
                    }
                    return;
                }
                catch (Exception ex)
                {
                    Log(ex.ToString(), true);
                }
            }
        }

        /// <summary>
        /// Reads byte 1 as the error code and byte 2 as the error number, so data needs at least
        /// three bytes. The high bit of the code sets isNan, and the low seven bits give the
        /// AS3DUError value. For example, byte 1 = 0x85 sets isNan and yields code 5.
        /// </summary>
        public ErrorCode UpdateDeviceError(byte[] data)
        {
            var errorCode = data[1];
            var errorNumber = data[2];

            var isNan = (errorCode > 0x7F);
            var errorCodeValue = (int)(errorCode & 0x7F);

            AS3DUError asErrorCode = (AS3DUError)errorCodeValue;
            var deviceMessage = "ОШИБКА '{0}'";
            var deviceMessageFull = (string)null;
            var asErrorMessage = "";

            // Known codes get their text; unknown codes show the whole packet in hex plus the
            // numeric value, and the enum's numeric name goes to the log.
            if (Enum.IsDefined(typeof(AS3DUError), asErrorCode))
            {
                deviceMessageFull = string.Format(deviceMessage, AS3DUHelper.ConvertToString(asErrorCode));
                asErrorMessage = AS3DUHelper.ConvertToString(asErrorCode);
            }
            else
            {
                deviceMessageFull = string.Format(deviceMessage, AS3DUHelper.ToHex(data)) + " (" + errorCodeValue + ")";
                asErrorMessage = asErrorCode.ToString();
            }

            // NoError is always None. With the high bit set, only IsFatalError codes are fatal and
            // the rest stay None. Without it, IsFatalError2 codes are fatal and all others are
            // Error (need a reset).
            ErrorCode status =
              asErrorCode == AS3DUError.NoError ? ErrorCode.None :
              isNan ? (AS3DUHelper.IsFatalError(asErrorCode) ? ErrorCode.FatalError : ErrorCode.None) :
              AS3DUHelper.IsFatalError2(asErrorCode) ? ErrorCode.FatalError : ErrorCode.Error;

            // Codes that count as numbered errors get the error number appended in brackets.
            if (AS3DUHelper.IsNumberError(asErrorCode))
            {
                var s = " [" + errorNumber + "]";
                deviceMessageFull += s;
            }

            var isFatal = status == ErrorCode.FatalError;
            // Error is overwritten on every error packet, so a later NoError packet resets an
            // earlier Error or FatalError to None.
            Error = status;

            var fatalText = isFatal ? ASAN.Properties.Resources.ASAN_AS3DU_UpdateDeviceError__фатальная : string.Empty;
            // The numeric code is put in front: code 5 with number 2, if numbered, gives "(5) " +
            // message + " [2]".
            deviceMessageFull = string.Format("({0}) ", (int)asErrorCode) + deviceMessageFull;

            ErrorStr = isFatal ? Resources.FatalError : Resources.Error;
            Log(ErrorStr, asErrorCode != 0, asErrorMessage, errorNumber);
            LogError2File(deviceMessageFull, fatalText);

            return status;
        }

        /// <summary>
        /// State values that are not ANRunStage members are ignored. A valid stage is recorded for
        /// WaitFree, and its text is formatted with r1 and r2 as {0} and {1}. The text is written
        /// to the current stage, or only to the device state when no stage is running.
        /// </summary>
        private void UpdateDeviceState(int state, int r1, int r2)
        {
            if (Analytic31.CommonClasses.Utils.IsTrueEnum<ANRunStage>(state))
            {
                _lastRunStage = (ANRunStage)state;
                var subState = Enums.ConvertToString((ANRunStage)state);
                UpdateDeviceState(_curPanelStage, string.Format(subState, r1, r2));
            }
        }

        #endregion
    }
}
