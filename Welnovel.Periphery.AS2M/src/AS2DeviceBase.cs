/*
 * Generic autosampler device base that turns panel settings into stages, sends compiled method
 * bytes over the communication channel and waits on channel and busy state until the work ends.
 * GetStages builds a sampling stage and GetPreStages a sample-preparation stage, each holding one
 * CompileResult from the abstract Compile in its SendQueue. Execute transfers a stage's bytes,
 * sends start and, for sampling, asks the master to start analysis. It then polls GetStage and
 * IPeripheralBusyDevice.IsBusy and maps Error to a result. ExecuteSamplePreparation runs a
 * preparation by hand while the scheduler is idle; both paths guard the hardware with TakeDevice
 * and FreeDevice.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.PeripheryPlugin.Common;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.ASCommon.Helpers;
using Welnovel.Periphery.ASService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Welnovel.Panel.Common;
using Welnovel.Panel.Peripheral.Common;
using System.Diagnostics;
using Welnovel.Periphery.AS2M.Properties;

namespace Welnovel.Periphery.AS2M   
{
    /// <summary>
    /// C is the configuration, M the analysis method type and S the sample-preparation type;
    /// derived classes supply Config and the Compile that turns settings into device bytes.
    /// </summary>
    public abstract class AS2DeviceBase<C, M, S> : SettingsExportPeripheryDeviceBase<M, S, C>
        where C : AS2Config
        where M : BaseASMethod<C>, new()
        where S : AS2SamplePreparationBase<C>, new()
    {
        public AS2DeviceBase(IPeripheralCommunication communication, string deviceId, string name, IPeripheralStorage storage = null, DagType asType = DagType.SB2M1)
            : base(communication, deviceId, name, storage)
        {
            // The service model gets this device and the DAG type tag, so service commands in
            // ServiceRun act on this instance.
            ServiceModel = new ASServiceModel(this, asType);
        }

        public ASServiceModel ServiceModel { get; }

        private ASLowCompiler _asLowCompiler;

        protected abstract CompileResult Compile(IPeripheralSettings settings, bool analyse);

        public ASLowCompiler AsLowCompiler
        {
            get
            {
                // Created on first read, so it uses the Config a derived constructor assigned
                // rather than the state during the base constructor; a later replacement of Config
                // is not picked up by the cached instance.
                return _asLowCompiler ?? (_asLowCompiler = new ASLowCompiler(Config, null));
            }
        }

        /// <summary>
        /// Validates in a fixed order and throws a PeripheryException at the first failure: vial
        /// range, then volume, then a missing method, then the method's own rules. For example,
        /// with MaxVialNumber 14, vial 15 throws with parameters "15", the minimum and "14".
        /// </summary>
        public virtual void Check(IPeripheralSettings settings)
        {
            if(settings.VialNumber < Config.MinVialNumber || settings.VialNumber > Config.MaxVialNumber)
            {
                var exc = new PeripheryException(Resources.AS2DeviceBase_Check_Плохой_номер_виалы__0_)
                {
                    Parameters = new[] {settings.VialNumber.ToString(), Config.MinVialNumber.ToString(), Config.MaxVialNumber.ToString()}
                };
                throw exc;
            }
            // Only an upper bound is checked; a volume equal to the syringe's MaxVolume passes.
            if(settings.Volume > Config.Syringe.MaxVolume)
            {
                var exc =new PeripheryException(Resources.AS2DeviceBase_Check_Плохой_объём_пробы__0_)
                {Parameters = new[] { settings.Volume.ToString()}
                };
                throw exc;
            }
            // The method is read by the property name "Method", so settings without such a
            // property count as having no method.
            var method = Common.GetValue(settings, "Method") as BasePeripheryMethod;
            if(method == null)
            {
                var exc = new PeripheryException(Resources.AS2DeviceBase_Check_Не_выбран_метод_работы_у_виалы__0_)
                {Parameters = new [] {settings.VialNumber.ToString()}
                };
                throw exc;
            }
            method.CheckRules();
        }

        protected ObservableCollection<Stage> GetSamplePreparationStage(ISamplePreparationBase samplePreparation)
        {
            // A null preparation or one whose Id is "default" yields a new empty collection; any
            // other preparation supplies its own Stages.
            return samplePreparation == null ? new ObservableCollection<Stage>() : samplePreparation.Id == "default" ? new ObservableCollection<Stage>() : samplePreparation.Stages;
        }


        public override IEnumerable<IPanelStage> GetStages(IPeripheralSettings settings)
        {
            LogInfo2File("AS2DeviceBase.GetStages settings= '{0}' ('{1}')", settings, Id);

            // Settings are validated only while the scheduler is busy; otherwise they go on to
            // compiling unchecked.
            if(Communication.Master.Scheduler.IsBusy)
            {
                Check(settings);
            }

            var method = Common.GetValue(settings, "Method") as BasePeripheryMethod;
            if(method == null)
            {
                // Without a method no stage is produced, and null is returned instead of an empty
                // list.
                return null;
            }
            // The stage id joins PluginId and the stage type with an underscore, and Settings is
            // kept so that Execute can read the method from it later.
            var stage = new PanelStage(PluginId + "_" + PanelStageType.Sampling)
            {
                IsSamplePreparation = false,
                Name = Resources.AS2DeviceBase_GetStages_Отбор_пробы,
                StartChannel = settings.StartChannel, 
                VialNumber = settings.VialNumber, 
                Settings = settings                
            };
            // Compiles right away with analyse true, so the stage carries the bytes as they are
            // when the stage is built.
            stage.SendQueue.Add(Compile(settings, true));            
            return new List<PanelStage> { stage };
        }

        public IEnumerable<IPanelStage> GetPreStages(IPeripheralSettings settings)
        {
            LogInfo2File("AS2DeviceBase.GetPreStages settings='{0}' ('{1}')", settings, Id);

            // Exactly one preparation stage is returned even for a null or default preparation;
            // Execute treats its null or empty byte array as success.
            return new List<PanelStage>
            {
                GetSamplePreparationStage(settings),
            };
        }

        private PanelStage GetSamplePreparationStage(IPeripheralSettings settings)
        {
            return new PanelStage(PluginId + "_" + PanelStageType.SamplePreparing)
            {
                IsSamplePreparation = true,
                Name = Resources.AS2DeviceBase_GetStages_Пробоподготовка,
                StartChannel = settings.StartChannel,
                VialNumber = settings.VialNumber,
                SendQueue = { Compile(settings, false)},                
            };
        }

        protected PanelStage CurrentStage { get; set; }


        /// <summary>
        /// Writes the status to the stage and sends the device a two-line text: the stage name with
        /// the compiled name in quotes, then the status.
        /// </summary>
        void UpdateDeviceState(PanelStage panelStage, CompileResult result, string status)
        {
            var sb = new StringBuilder();
            sb.AppendFormat("{0} \"{1}\". ", panelStage.Name, result.Name);
            sb.AppendLine();
            sb.Append(status);
            panelStage.Status = status;
            
            SetDeviceState(sb.ToString());
        }


        /// <summary>
        /// Does nothing here; derived devices override it to show state text.
        /// </summary>
        protected virtual void SetDeviceState(string text, params string[] parameters)
        {            
        }

        /// <summary>
        /// Logs the byte array as hex; any error while logging is written to the log instead of
        /// being rethrown.
        /// </summary>
        protected virtual void LogMethodToFile(byte[] ar)
        {
            try
            {
                if(ar == null)
                {
                    LogInfo2File("data = null");
                    return;
                }
                LogInfo2File("data= '{0}'", ar.ToHex());
            }
            catch(Exception e)
            {
                LogError2File(e);
            }            
        }

        public override PeripheralStageExecutionResult Execute(IPanelStage stage)
        {
            // CurrentStage is assigned before the type check, so a stage that is not a PanelStage
            // leaves it null and then throws.
            var panelStage = CurrentStage = stage as PanelStage;
            if(panelStage == null)
            {
                throw new PeripheryException($"Подсунули другой класс {stage}");
            }            
            LogInfo2File("AS2DeviceBase.Execute stage='{0}' ('{1}-{2}')", stage, Id, panelStage.Id);

            // Clears the stop flag before the run so a stop from an earlier run does not end this
            // one.
            IsStoped = false;
            SetRunningMethod(Common.GetValue(panelStage.Settings, "Method") as BasePeripheryMethod, panelStage.VialNumber);

            if(panelStage.IsSamplePreparation)
            {
                // Preparation stages must claim the device first; if it does not become free, the
                // stage ends as Stopped and nothing is sent.
                if(WaitFreeDevice(panelStage.Id))
                {
                    TakeDevice();
                }
                else
                {                    
                    return new PeripheralStageExecutionResult() {Result = PeripheralExecutionResult.Stopped};
                }
            }

            string message = "";
            try
            {
                // Only the first entry of SendQueue is executed; a missing or empty payload counts
                // as success without touching the device.
                var compileResult = panelStage.SendQueue[0] as CompileResult;                
                if(compileResult == null)
                {
                    return new PeripheralStageExecutionResult() {Result = PeripheralExecutionResult.Success};
                }
                var ar = compileResult.Ar;
                LogMethodToFile(ar);
            
                if(ar == null || !ar.Any())
                {
                    return new PeripheralStageExecutionResult() { Result = PeripheralExecutionResult.Success };
                }

                CombinedLog(Resources.AS2DeviceBase_Execute_Log_этап_виала__0_, false, Resources.AS2DeviceBase_Execute_Log_старт, panelStage.VialNumber);
                UpdateDeviceState(panelStage, compileResult, Resources.AS2DeviceBase_Execute_Передача_метода___);

                // Transfer counts as confirmed when a reply starts with bytes 3, 0 (Check gives
                // ConfirmMethod), and it is cancelled once the scheduler is no longer busy.
                if(PeriperyUtils.TransferMethod(Communication.Channel, ar, a => Check(a) == ASAnswer.ConfirmMethod, () => !Communication.Master.Scheduler.IsBusy) )
                {
                    LogInfo2File("AS2DeviceBase.Execute Передали метод. Передаём старт ... ('{0}')", Id);
                    SendStartToPeriphery();
                    
                    // Only sampling needs the master to start analysis on the stage's channel; a
                    // refusal ends the stage as EquipmentFailure.
                    if(!panelStage.IsSamplePreparation && !Communication.Master.StartAnalysis(panelStage.StartChannel, this))
                    {
                        LogError2File("Старт не прошёл");
                        var failMessage = Resources.AS2DeviceBase_Execute_Старт_не_прошёл;
                        Log(failMessage, false);
                        return new PeripheralStageExecutionResult
                        {
                            Message = failMessage,
                            Result = PeripheralExecutionResult.EquipmentFailure,
                        };
                    }

                    var iBusyDevice = this as IPeripheralBusyDevice;
                    if(panelStage.IsSamplePreparation)
                    {
                        if(iBusyDevice == null)
                        {
                            Log(Resources.AS2DeviceBase_Execute_Устройство_не_поддерживает_занятость_поэтому_спим_минуту, false);
                            var sw = Stopwatch.StartNew();                            
                            // Without busy reporting, a fixed 60,000 ms wait stands in for the
                            // preparation time.
                            WaitWhile( () => sw.ElapsedMilliseconds < 60000 );
                        }
                        else
                        {
                            
                            LogInfo2File(Resources.AS2DeviceBase_Execute_Ждем_начала_пробоподготовки);
                            UpdateDeviceState(panelStage, compileResult, Resources.AS2DeviceBase_Execute_Ждем_начала_пробоподготовки);
                            // Waits for busy to be raised and then cleared, so a preparation that
                            // has not started yet is not taken as finished.
                            WaitWhile( () => !iBusyDevice.IsBusy);
                            LogInfo2File(Resources.AS2DeviceBase_Execute_Ждем_начала_пробоподготовки);
                            UpdateDeviceState(panelStage, compileResult, Resources.AS2DeviceBase_Execute_Ждём_окончания_пробоподготовки);
                            WaitWhile(() => iBusyDevice.IsBusy);

                        }
                        UpdateDeviceState(panelStage, compileResult, Resources.AS2DeviceBase_Execute_Ожидаем_завершения_анализа);
                        // After preparation it also waits until the channel leaves the Analysis
                        // stage.
                        WaitWhile(() => GetStage(panelStage.StartChannel) == ChannelStage.Analysis);
                    }
                    else
                    {                    
                        LogInfo2File("AS2DeviceBase.Execute Передали старт. Ждём этапа Анализ ... ('{0}')", Id);                        
                        UpdateDeviceState(panelStage, compileResult, Resources.AS2DeviceBase_Execute_Ожидание_старта___);
                        // Sampling waits until the channel reaches Analysis, then, if busy is
                        // reported, until the device releases itself.
                        WaitWhile(() => GetStage(panelStage.StartChannel) != ChannelStage.Analysis, () => {});
                        if(iBusyDevice != null)
                        {
                            UpdateDeviceState(panelStage, compileResult, Resources.AS2DeviceBase_Execute_Ждём_освобождения_периферии);
                            WaitWhile(() => iBusyDevice.IsBusy);
                        }
                    }

                    // None gives Success, or Stopped if a stop was requested; VialMissing asks for
                    // a restart; FatalError carries ErrorStr. Any other code falls through to the
                    // common ending below.
                    switch(Error)
                    {
                        case ErrorCode.None:
                            if(IsStoped)
                            {                                
                                LogInfo2File("AS2DeviceBase.Execute Прервали передачу.... ('{0}')", Id);
                                return new PeripheralStageExecutionResult {Result = PeripheralExecutionResult.Stopped};
                            }
                            LogInfo2File("AS2DeviceBase.Execute Дождались этапа анализ. ('{0}')", Id);
                            return new PeripheralStageExecutionResult {Result = PeripheralExecutionResult.Success};              
                        case ErrorCode.VialMissing:
                            return new PeripheralStageExecutionResult {Result = PeripheralExecutionResult.NeedRestart};
                        case ErrorCode.FatalError:
                            return new PeripheralStageExecutionResult {Message = ErrorStr, Result = PeripheralExecutionResult.EquipmentFailure};
                    }
                }
                else
                {                    
                    message = Resources.AS2DeviceBase_Execute_Метод_не_ушёл;
                    LogError2File("AS2DeviceBase.Execute Ошибка передачи метода. ('{0}')", Id);
                }
            }
            catch(Exception e)
            {
                LogError2File(e);
            }
            finally
            {
                // The device is freed here only for sampling stages; a preparation stage that took
                // it leaves it held after return. Status, device text and CurrentStage are reset
                // on every exit, including the returns above.
                if(!panelStage.IsSamplePreparation)
                {
                    FreeDevice();
                }
                panelStage.Status = null;
                SetDeviceState(string.Empty);
                CurrentStage = null;
            }
            // Reached after a failed transfer, an exception or an unmapped error: NeedRestart
            // while the scheduler is busy, otherwise Stopped. message is non-empty only when the
            // method was not confirmed.
            if(Communication.Master.Scheduler.IsBusy)
            {
                return new PeripheralStageExecutionResult {Result = PeripheralExecutionResult.NeedRestart, Message = message};
            }
            return new PeripheralStageExecutionResult {Result = PeripheralExecutionResult.Stopped};
        }

        public override void ExecuteSamplePreparation(object samplePreparation)
        {
            // Manual runs are allowed only while the scheduler is idle and only on devices that
            // report busy state.
            if(Communication.Master.Scheduler.IsBusy)
            {
                return;
            }
            
            var iBusyDevice = this as IPeripheralBusyDevice;
            if(iBusyDevice == null)
            {
                return;
            }
            // If the device is already busy, the call sends a stop instead, so a second call halts
            // a running preparation.
            if(iBusyDevice.IsBusy)
            {
                LogInfo2File("Устройство занято - шлём стоп");
                OnStop();
                return;
            }

            // The plugin's own claim on the device blocks a second concurrent run.
            if(InternalDeviceBusy)
            {
                LogInfo2File("Устройство уже используется плагином");
                return;
            }
            TakeDevice();
            try
            {
                var compileResult = CompileSamplePreparation(samplePreparation);
                if(compileResult == null)
                {
                    return;
                }
                var ar = compileResult.Ar;
                if(ar == null || !ar.Any())
                {
                    return;
                }
                LogInfo2File("Отправляем метод...");
                SetDeviceState(Resources.AS2DeviceBase_ExecuteSamplePreparation_Отправка_метода);
                // The cancel predicate is always false, so the transfer ends only on confirmation
                // or on the failure of TransferMethod itself.
                if(PeriperyUtils.TransferMethod(Communication.Channel, ar, a => Check(a) == ASAnswer.ConfirmMethod, () => false))
                {
                    LogInfo2File("Отсылаем старт...");
                    SendStartToPeriphery();
                    LogInfo2File("Ждём начала...");
                    SetDeviceState(Resources.AS2DeviceBase_ExecuteSamplePreparation_Ожидание_начала_работы);
                    // Waits first for busy to rise and then for it to fall, as in Execute.
                    WaitWhile(() => !iBusyDevice.IsBusy);
                    SetDeviceState(Resources.AS2DeviceBase_ExecuteSamplePreparation_Выполнение____0__, compileResult.Name);
                    LogInfo2File("Ждём окончания...");
                    WaitWhile(() => iBusyDevice.IsBusy);
                    LogInfo2File("Дождались!");
                }
                else
                {
                    Log(Resources.AS2DeviceBase_ExecuteSamplePreparation_Нет_подтверждения_метода, false);
                }
                return;                
            }
            catch(Exception e)
            {
                LogError2File(e);
            }
            finally
            {
                // Runs on every exit after TakeDevice, including the early returns for a null
                // result or empty bytes, so the device is always released and listeners are
                // notified.
                FreeDevice();
                SetDeviceState(string.Empty);
                CallOnSamplePreparationExecuted();
            }
        }

        /// <summary>
        /// Only a BasePeripheryMethod is compiled, with start channel and vial both 0; any other
        /// object gives null, which ExecuteSamplePreparation treats as nothing to do.
        /// </summary>
        protected virtual CompileResult CompileSamplePreparation(object samplePreparation)
        {
            var method = samplePreparation as BasePeripheryMethod;
            var compilator = new AS2Compiler<IASCompiler>();
            if(method == null)
            {
                return null;
            }

            return new CompileResult(compilator.Compile(method.Stages, Config, AsLowCompiler, 0, 0), method.Name);
        }

        /// <summary>
        /// Reads only the first two bytes. For example, [1, 5] with neededId 5 gives Id, [3, 0]
        /// gives ConfirmMethod, and null or a single byte gives None.
        /// </summary>
        public static ASAnswer Check(byte[] ar, byte neededId = 0)
        {
            if(ar == null) return ASAnswer.None;
            if(ar.Length > 1)
            {
                if(ar[0] == 1 && ar[1] == neededId) return ASAnswer.Id;
                if(ar[0] == 3 && ar[1] == 0) return ASAnswer.ConfirmMethod;                
            }
            return ASAnswer.None;
        }

        #region Обработка ответов, сервис и т.п.

        /// <summary>
        /// Fields are filled only as far as the reply reaches: 4 bytes or more set MaxVialNumber
        /// from byte 2 and MaxVialDepth from byte 3, 5 or more pass byte 4 to the callback, and 7
        /// or more set PP3.
        /// </summary>
        public static void UpdateConfig(byte[] data, AS2Config config, Action<byte> setCountSlivVials)
        {
            if(data.Length > 3)
            {
                config.MaxVialNumber = data[2];
                config.MaxVialDepth = data[3];
                if(data.Length > 4)
                {
                    setCountSlivVials?.Invoke(data[4]);
                    if(data.Length > 6)
                    {
                        // Byte 5 is the low byte and byte 6 the high byte; for example 0xB2 and
                        // 0x0A give 2738, so PP3 becomes 0.2738.
                        config.PP3 = (data[6] << 8 | data[5])/10000.0;
                    }                    
                }
            }    
        }

        private void UpdateData()
        {
            // Sends the service model's sensor parameters and service mode to the UI as a JSON
            // string tagged ServiceData.
            DataToUI(new ASUIData
            {
                Id = ASUICommand.ServiceData,
                Data = new ASUIServiceData<ServiceCheckParameter[], object>()
                {
                    Sensors = ServiceModel.Parameters,
                    ServiceMode = ServiceModel.ServiceMode
                }
            }.ToJSONString());
        }

        #endregion Обработка ответов, сервис и т.п.

        public override void SetSettings(string settings)
        {
           
        }

        public override void DataFromUI(string data)
        {
            
        }

        public override void Dispose()
        {
            base.Dispose();
            // Detaches UpdateData from the service model so that it no longer calls into this
            // device after disposal.
            ServiceModel.OnUpdateData -= UpdateData;
        }

        private void CheckAllMethods()
        {
            //  если хранилище это IMethodStorage, то все методы надо пройти и поправить в соответствии с ПКО 
            var manager = MethodStorage as IMethodStorage;
            // Each storage is corrected only if it implements IMethodStorage; otherwise it is
            // skipped silently.
            manager?.CheckAllAndCorrect();
            manager = SamplePreparationStorage as IMethodStorage;
            manager?.CheckAllAndCorrect();
        }

        public void ServiceRun(AsUIServiceCommand data)
        {
            var param = data.Parameter;
            switch(data.Part)
            {
                case ServicePart.Valve:
                    // Valve and Motor parameters are cast directly, so a parameter of any other
                    // type throws.
                    ServiceModel.TestClapan((ClapanTest) param);
                    break;
                case ServicePart.Motor:
                    ServiceModel.TestEngine((EngineTest) param);
                    break;
                case ServicePart.Position:
                    // Position accepts either PosType or Pos24Type; any other parameter is ignored
                    // without error.
                    if(param is PosType)
                    {
                        ServiceModel.MoveCalibrationPos((PosType)param);
                        break;
                    }
                    if (param is Pos24Type)
                    {
                        ServiceModel.MoveCalibrationPos((Pos24Type)param);
                        break;
                    }
                    break;
                case ServicePart.GetPositions:
                    ServiceModel.GetPositions(null);
                    break;
                case ServicePart.ResetPositions:
                    ServiceModel.ResetPositions();
                    break;
            }
        }

        protected override IEnumerable<Param> GetConfigParameters<TSyringe>(Func<List<ModeConfPropertyDescription>> propInfoFunc, BaseASConfig config = null, bool isSyringe = true)
        {
            // When no property source is given, it offers MaxVialNumber, SlivVialDepth and
            // SolventVialDepth. SolventVialDepth takes the VialDepth of the first CommonParameters
            // stage of _runningMethod, or null if there is none.
            return base.GetConfigParameters<TSyringe>(propInfoFunc ?? (() =>
            {
                var type = Config.GetType();
                return new List<ModeConfPropertyDescription>
                {
                    new ModeConfPropertyDescription(type.GetProperty(nameof(Config.MaxVialNumber)), null),
                    new ModeConfPropertyDescription(type.GetProperty(nameof(Config.SlivVialDepth)), null),
                    new ModeConfPropertyDescription(type.GetProperty(nameof(Config.SolventVialDepth)), (_runningMethod.Stages.FirstOrDefault(stage => stage is CommonParameters) as CommonParameters)?.VialDepth),
                };
            }), config, isSyringe);
        }
    }


}
