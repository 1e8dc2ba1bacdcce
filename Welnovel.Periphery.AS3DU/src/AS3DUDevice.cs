/*
 * Handles one peripheral device on top of AS2DeviceBase. Incoming frames are parsed into
 * configuration, progress state or error reports, stage execution waits on a busy flag, and method
 * or sample-preparation stages are compiled into device programs. The status text is built from a
 * main state string plus an optional format string with parameters, and every path that changes
 * either part ends in UpdateDeviceState, which raises change notifications for DeviceState,
 * DeviceStateWithParams and DeviceStateParams. The identification reply fills Config and decides
 * from its length whether a firmware upgrade is needed. When analysis starts, a one-second timer
 * counts down to a second injection if the method has an active double-injection stage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Welnovel.Panel.Common;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Periphery.AS2M;
using Welnovel.Periphery.AS2M18;
using Welnovel.Periphery.AS2M24;
using Welnovel.Periphery.AS3D;
using Welnovel.Periphery.AS3DU.Properties;
using Welnovel.Periphery.ASCommon;
using Welnovel.PeripheryPlugin.Common;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Periphery.ASService;
using System.Threading;
using System.Globalization;
using System.Windows;

namespace Welnovel.Periphery.AS3DU
{
	public class AS3DUDevice : AS2DeviceBase<AS3DUConfig, AS3DUMethod, AS3DUSamplePreparation>, IPeripheralFirmwareRequestingDevice, IPeripheralBusyDeviceWithStateParams
    {
        public const int DeviceNumber = 11;

        /// <summary>
        /// Letters for positions just past the last sample vial; VialPosToString maps positions
        /// MaxVialNumber+1 to MaxVialNumber+4 onto them.
        /// </summary>
        private static string[] solventVials = new string[] { "A", "B", "C", "D" };

        /// <summary>
        /// Занято
        /// </summary>
        private bool _isBusy;

        /// <summary>
        /// Состояние прибора
        /// </summary>
        private string _deviceState;
        public const string DeviceStateWithParamsPropertyName = "DeviceStateWithParams";
        /// <summary>
        /// Состояние прибора с (возможно) параметрами
        /// </summary>
        private string _deviceStateWithParams;
        public const string DeviceStateParamsPropertyName = "DeviceStateParams";
        private string[] _deviceStateParams;

        /// <summary>
        /// Non-null only while the double-injection countdown runs, which is how
        /// StartDoubleInjectionTimer avoids starting a second timer; timerNum holds the seconds
        /// left and is decremented on each tick.
        /// </summary>
        private System.Threading.Timer _timer;
        private int timerNum;
        
        /// <summary>
        /// Base status text; a non-empty _deviceStateFormat with at least one parameter takes
        /// priority over it in UpdateDeviceState.
        /// </summary>
        private string _mainDeviceState;
        private string _deviceStateFormat;
        private string[] _deviceStateFormatParams;

        /// <summary>
        /// Built once by LowCompiler from the Config values current at first access and reused
        /// afterwards.
        /// </summary>
        private ASModernCompiler _lowCompiler;

        /// <summary>
        /// Нужно ли обновить прошивку (определяется версией)
        /// </summary>
        private bool _needFirmwareUpgrade;

        /// <summary>
        /// Main state and format start as empty strings while the format parameters stay null, and
        /// UpdateDeviceState treats both as "no format", so DeviceState shows the main state.
        /// </summary>
        public AS3DUDevice(IPeripheralCommunication communication, string deviceId, string name, IPeripheralStorage storage = null)
            : base(communication, deviceId, name, storage, default(DagType))
        {
            _mainDeviceState = string.Empty;
            _deviceStateFormat = string.Empty;
            Config = new AS3DUConfig(AS24Config.DefaultSyringes());

            StaticLog.LogInfo("\t=>\tCREATE AS3DUDevice");
        }

        /// <summary>
        /// Dispatch order matters: an identification answer is checked first, then any frame of 66
        /// bytes or more is read as a state register, then a frame longer than 2 bytes starting
        /// with 2 is read as an error report; everything else is ignored.
        /// </summary>
        protected override void ChannelDataReceived(byte[] data)
        {
            LogInfo2File("ChannelDataReceived data='{0}' ('{1}')", Utils.ToHexShort(data), Id);

            var answer = Check(data, (byte)DeviceNumber);

            if (answer == ASAnswer.Id)
            {
                UpdateConfig(data, Config);
            }
            else if (data.Length >= 66)
            {
                // The state register begins after the two leading header bytes.
                UpdateDeviceState(data);
            }
            else if (data.Length > 2 && data[0] == 2)
            {
                UpdateDeviceError(data);
            }
        }

        /// <summary>
        /// Refuses to run while a fatal error is set, then polls IsBusy every 500 ms until the
        /// device is free or IsStoped is set elsewhere. Fatal errors are checked again after the
        /// wait because an error frame can arrive meanwhile; remaining non-fatal errors are cleared
        /// before the base class runs the stage.
        /// </summary>
        public override PeripheralStageExecutionResult Execute(IPanelStage stage)
        {
            if (Error == ErrorCode.FatalError)
                return new PeripheralStageExecutionResult {Result = PeripheralExecutionResult.EquipmentFailure, Message = ErrorStr};
            
            IsStoped = false;
            // CurrentStage is assigned even when the cast fails, so only the status update below
            // depends on it being a PanelStage.
            var panelStageBase = CurrentStage = stage as PanelStage;
            while (IsBusy && !IsStoped)
            {
                if (panelStageBase != null) { panelStageBase.Status = Properties.Resources.AS3DUDevice_Execute_Ожидание_готовности___; }
                LogInfo2File("Занято...");
                Thread.Sleep(500);
            }

            if (Error == ErrorCode.FatalError)
                return new PeripheralStageExecutionResult { Result = PeripheralExecutionResult.EquipmentFailure, Message = ErrorStr };

            Error = ErrorCode.None;

            return IsStoped ? new PeripheralStageExecutionResult { Result = PeripheralExecutionResult.Stopped } : base.Execute(stage);
        }

        #region Properties
        /// <summary>
        /// Занято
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

        /// <summary>
        /// Empty text clears both parts of the state. Text without parameters replaces only the
        /// main state and keeps any active format, so a running countdown stays visible. Text with
        /// parameters fills only the format part.
        /// </summary>
        protected override void SetDeviceState(string text, params string[] parameters)
        {
            if (string.IsNullOrEmpty(text))
            {
                ClearDeviceState();
            }
            else if (parameters.Length == 0)
            {
                _mainDeviceState = text;
                UpdateDeviceState();
            }
            else
            {
                SetDeviceStateFormat(text, parameters);
            } 
        }

        /// <summary>
        /// Состояние прибора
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
        /// Состояние прибора с (возможно) параметрами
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
        /// <summary>
        /// Параметры состояния прибора
        /// </summary>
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
        /// Нужно ли обновить прошивку (определяется версией)
        /// </summary>
        public bool NeedFirmwareUpgrade
        {
            get { return _needFirmwareUpgrade; }
            set
            {
                _needFirmwareUpgrade = value; 
                OnPropertyChanged("NeedFirmwareUpgrade");
            }
        }
        #endregion


        #region Update methods
        private void UpdateDeviceState(byte[] data)
        {
            var stateRegister = new RegisterArray(data.SubArray(2, data.Length - 2));
            // The register value is cast straight to AS3DState; values that match no case below
            // leave the text unchanged.
            UpdateDeviceSate((AS3DState)stateRegister.Ex.Value);
        }
        private void UpdateDeviceSate(AS3DState state)
        {
            string setupState;
            switch (state)
            {
                case AS3DState.SolventWashing:
                    setupState = Resources.AS3DUDevice_SetupState_промывка_растровором;
                    break;
                case AS3DState.SampleWashing:
                    setupState = Resources.AS3DUDevice_SetupState_промывка_пробой;
                    break;
                case AS3DState.Sampling:
                    setupState = Resources.AS3DUDevice_SetupState_набор_пробы;
                    break;
                case AS3DState.Injection:
                    setupState = Resources.AS3DUDevice_SetupState_ввод_пробы;
                    break;
                default:
                    setupState = null;
                    break;
            }

            if (!string.IsNullOrEmpty(setupState))
            {
                _mainDeviceState = setupState;
                UpdateDeviceState();
            }
        }
        /// <summary>
        /// Byte 1 carries the code, with bit 7 marking a warning and bits 0–6 the error number, and
        /// byte 2 carries a vial position. Example: 0x85 gives a warning with number 5; because 5
        /// lies in 1–19, IsFatalError is true and Error becomes FatalError. A warning that isn't
        /// fatal maps to None, and a non-warning maps to FatalError or Error depending on
        /// IsFatalError2.
        /// </summary>
        private void UpdateDeviceError(byte[] data)
        {
            var code = data[1];
            var vialNumberB = data[2];

            var isWarning = code > 127;
            

            var errorNumber = code & 127;
            var errorCode = (AS3DUError)errorNumber;

            const string errorText = "ОШИБКА '{0}'";
            string errorNumberStr;
            string errorTextStr = string.Empty;
            // For undefined numbers the message carries the whole frame in hex plus the decimal
            // number, and the text falls back to the enum's plain ToString.
            if (Enum.IsDefined(typeof(AS3DUError), errorCode))
            {
                errorNumberStr = string.Format(errorText, errorCode.ConvertToString());
                errorTextStr = errorCode.ConvertToString();
            }
            else
            {
                errorNumberStr = string.Format(errorText, data.ToHex()) + " (" + errorNumber + ")";
                errorTextStr = errorCode.ToString();
            }

            ErrorCode errorType;
            
            if (errorCode == AS3DUError.NoError)
            {
                errorType = ErrorCode.None;
            }
            else if (isWarning)
            {
                errorType = errorCode.IsFatalError() ? ErrorCode.FatalError : ErrorCode.None;
            }
            else if (errorCode.IsFatalError2())
            {
                errorType = ErrorCode.FatalError;
            }
            else
            {
                errorType = ErrorCode.Error;
            }

            var vialNumber = vialNumberB.ToString();

            // Only codes in the vial-related group get the position appended through
            // VialPosToString; otherwise it is logged as a plain decimal byte.
            if (errorCode.IsNumberError())
            {
                vialNumber = VialPosToString(vialNumberB);
                errorNumberStr += " [" + Resources.AS3DUDevice_UpdateDeviceError_Виала + vialNumber + "]";
            }
            
            bool isFatal = errorType == ErrorCode.FatalError;
            Error = errorType;
            string warning = isFatal ? Resources.AS3DUDevice_UpdateDeviceError__фатальная : string.Empty;
            
            // Prefixes the numeric code, e.g. "(5) " before the message.
            errorNumberStr = "(" + (int)errorCode + ") " + errorNumberStr;

            // The public ErrorStr holds only a generic fatal or non-fatal text; the detailed
            // message goes to the log lines below.
            ErrorStr = isFatal ? Welnovel.Periphery.AS2M.Properties.Resources.FatalError : Welnovel.Periphery.AS2M.Properties.Resources.Error;

            Log(ErrorStr, errorCode != AS3DUError.NoError, errorTextStr, vialNumber);
            
            LogError2File(errorNumberStr, warning);
        }

        /// <summary>
        /// Maps positions after the last sample vial to letters. Example with MaxVialNumber 60: 61
        /// gives "A", 64 gives "D", 65 gives "65", and 10 (v2 negative) gives "10".
        /// </summary>
        private string VialPosToString(byte v)
        {
            var v2 = v - Config.MaxVialNumber - 1;
            return v2 > -1 && v2 < solventVials.Length ? solventVials[v2] : v.ToString(CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Инициализация конфигурации
        /// </summary>
        /// <param name="data"></param>
        /// <param name="config"></param>
        private void UpdateConfig(byte[] data, AS3DUConfig config)
        {
            // Frames of 3 bytes or fewer change nothing. Layout: byte 2 is the maximum vial
            // number, byte 3 the maximum vial depth, byte 4 the wash vial count, bytes 5–6 a
            // little-endian value scaled into PP3, and byte 7 a state byte. A frame of 9 or more
            // bytes counts as new firmware.
            if (data.Length > 3)
            {
                var newVersion = data.Length > 8;

                config.MaxVialNumber = (int)data[2];
                config.MaxVialDepth = data[3];
                if (data.Length > 4)
                {
                    config.CountWashVials = data[4];
                    if (data.Length > 6)
                    {
                        // Example: byte 5 = 0x10 and byte 6 = 0x27 give 0x2710 = 10000, so PP3 =
                        // 1.0.
                        config.PP3 = ((data[6] << 8) | data[5]) / (double)10000;
                        
                        if (data.Length > 7)
                        {
                            // The state byte is forced only for new-firmware frames; an 8-byte
                            // frame passes force false.
                            SetupState(data[7], newVersion);
                        }
                    }
                }
                SetupVersion(config, newVersion);
            }
        }
        #endregion

        #region Timer
        /// <summary>
        /// The start channel isn't used here; only the double-injection countdown starts.
        /// </summary>
        protected override void OnStartAnalysis(int startChannel)
        {
            StartDoubleInjectionTimer();
        }

        /// <summary>
        /// Does nothing when a countdown already runs, there is no current stage, or its settings
        /// aren't AS3DUSettings. The first AS3DUInjectionDouble stage, if active, sets the length:
        /// Delay is multiplied by 60 to get one-second ticks, e.g. Delay 2 gives 120.
        /// </summary>
        private void StartDoubleInjectionTimer()
        {
            if (_timer != null || CurrentStage == null)
                return;
            var settings = CurrentStage.Settings as AS3DUSettings;
            if (settings == null)
                return;
            var diStage = settings.Method?.Stages?.Where(stage => stage is AS3DUInjectionDouble).FirstOrDefault();
            var secInjStage = diStage as AS3DUInjectionDouble;
            if (secInjStage != null && secInjStage.IsActive)
            {
                var delay = secInjStage.Delay * 60;
                if (delay > 0)
                {
                    TimerCallback tcb = this.DoubleInjectionTimerCount;
                    timerNum = (int)delay;
                    // Due time 0 makes the first tick fire at once, then once every 1000 ms on a
                    // thread-pool thread.
                    _timer = new Timer(tcb, delay, 0, 1000);
                }
            }
        }
        /// <summary>
        /// Each tick shows the remaining seconds through the TimeToSecondInjection format. Example:
        /// starting from 120, the first tick shows 119, and the tick that reaches 0 disposes the
        /// timer instead.
        /// </summary>
        private void DoubleInjectionTimerCount(object obj)
        {
            timerNum--;
            if (timerNum > 0)
            {
                SetDeviceStateFormat(Resources.TimeToSecondInjection, timerNum.ToString());
                UpdateDeviceState();
            }
            else
            {
                StopDoubleInjectionTimer();
            }
        }
        /// <summary>
        /// Clearing the format part makes DeviceState fall back to the main state; calling this
        /// without a running timer does nothing.
        /// </summary>
        private void StopDoubleInjectionTimer()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                timerNum = 0;
                _timer = null;
                SetDeviceStateFormat(string.Empty);
            }
        }
        #endregion

        #region Set deviceState
        /// <summary>
        /// A short (old-firmware) identification frame sets FirmwareError and NeedFirmwareUpgrade
        /// and replaces the main state with an upgrade prompt.
        /// </summary>
        protected void SetupVersion(AS3DUConfig config, bool newVersion)
        {
            config.FirmwareError = NeedFirmwareUpgrade = !newVersion;
            if (!newVersion)
            {
                SetDeviceState(Resources.AS3DUDevice_UpdateConfig_Обновите_прошивку_дозатора);
            }
        }
        
        /// <summary>
        /// Bit 7 of the state byte is the busy flag and bits 0–6 are the stage code. Stage 11
        /// yields no text, and codes without a case produce an "unknown stage" text. IsBusy is
        /// always updated, but unless forced a busy device only changes the text for stage 15.
        /// Example: 0x84 sets busy with stage 4 and is skipped when force is false.
        /// </summary>
        private void SetupState(byte state, bool force)
        {
            IsBusy = (state & 128/*0x80*/) > 0;
            var stage = state & 127;

            string setupState;
            switch (stage)
            {
                case 0:
                    setupState = Resources.AS3DUDevice_SetupState_нет_метода;
                    break;
                case 1:
                    setupState = Resources.AS3DUDevice_SetupState_готовность;
                    break;
                case 2:
                    setupState = Resources.AS3DUDevice_SetupState_промывка_растровором;
                    break;
                case 3:
                    setupState = Resources.AS3DUDevice_SetupState_промывка_пробой;
                    break;
                case 4:
                    setupState = Resources.AS3DUDevice_SetupState_набор_пробы;
                    break;
                case 5:
                    setupState = Resources.AS3DUDevice_SetupState_ввод_пробы;
                    break;
                case 6:
                    setupState = Resources.AS3DUDevice_SetupState_старт_анализа;
                    break;
                case 7:
                    setupState = Resources.AS3DUDevice_SetupState_цикл_выполнен;
                    break;
                case 8:
                    setupState = Resources.AS3DUDevice_SetupState_двойной_ввод_пробы;
                    break;
                case 9:
                    setupState = Resources.AS3DUDevice_SetupState_стоп_дозатора;
                    break;
                case 10:
                    setupState = Resources.TimerStarted;
                    break;
                case 11:
                    setupState = null;
                    break;
                case 15:
                    setupState = Resources.AS3DUDevice_SetupState_Ошибка_программы;
                    break;
                default:
                    setupState = string.Format(Resources.AS3DUDevice_SetupState_Неизвестный_этап___0__, stage);
                    break;
            }
            if (!force && IsBusy && stage != 15)
                return;

            if (!string.IsNullOrEmpty(setupState))
            {
                LogInfo2File(setupState);
                _mainDeviceState = setupState;
                UpdateDeviceState();
            }
        }

        /// <summary>
        /// When the format is empty or has no parameters, DeviceState shows the main state;
        /// otherwise it shows the formatted text. DeviceStateWithParams and DeviceStateParams
        /// always receive the raw format and parameters, so listeners can format them themselves.
        /// </summary>
        private void UpdateDeviceState()
        {
            if (_deviceStateFormat == string.Empty || _deviceStateFormatParams == null || _deviceStateFormatParams.Length == 0)
            {
                DeviceState = _mainDeviceState;
                DeviceStateWithParams = _deviceStateFormat;
                DeviceStateParams = _deviceStateFormatParams;
            }
            else
            {
                DeviceState = string.Format(_deviceStateFormat, _deviceStateFormatParams);
                DeviceStateWithParams = _deviceStateFormat;
                DeviceStateParams = _deviceStateFormatParams;
            }
        }
        /// <summary>
        /// Replaces only the format part; the main state is kept as the fallback.
        /// </summary>
        protected void SetDeviceStateFormat(string text, params string[] parameters)
        {
            _deviceStateFormat = text;
            _deviceStateFormatParams = parameters;
            UpdateDeviceState();
        }
        /// <summary>
        /// Parameters become an empty array rather than null; UpdateDeviceState treats both the
        /// same way.
        /// </summary>
        protected void ClearDeviceState()
        {
            _mainDeviceState = _deviceStateFormat = string.Empty;
            _deviceStateFormatParams = new string[0];
            UpdateDeviceState();
        }
        #endregion

        /// <summary>
        /// Остановка анализа
        /// </summary>
        protected override void OnStop()
        {
            // Sends the fixed two-byte stop frame to the device before ending the countdown.
            Communication.Channel.SendData(new byte[2] { 5, 1 });
            StopDoubleInjectionTimer();
        }
        protected override void OnStart()
        {
            // Clears any earlier error so a new run isn't refused by Execute.
            Error = ErrorCode.None;
        }

        public ASModernCompiler LowCompiler
        {
            // Creates the compiler on first access and caches it.
            get { return _lowCompiler ?? (_lowCompiler = CreateCompiler()); }
        }
        private ASModernCompiler CreateCompiler()
        {
            var lowCompiler = new ASModernCompiler();
            // Gives the compiler the depth limits and three callbacks that convert physical values
            // into device units using Config.
            lowCompiler.Init(Config.MaxVialDepth, Config.MaxEvaporatorDepth, ConvertDepth, ConvertVolume, ConvertSpeed);
            return lowCompiler;
        }
        private ushort ConvertDepth(double value)
        {
            // Divides by PP4 and rounds halves away from zero, e.g. 12.25 with PP4 0.5 gives 24.5,
            // which becomes 25.
            return (ushort)Math.Round(value / Config.PP4, MidpointRounding.AwayFromZero);
        }
        private short ConvertVolume(double volume)
        {
            // Steps depend on the selected syringe and the PP3 factor read from the identification
            // frame.
            return Config.Syringe.VolumeToSteps(volume, Config.PP3);
        }
        private ushort ConvertSpeed(int a)
        {
            return Config.Syringe.SpeedTo(a, Config.PP3);
        }
        protected override CompileResult Compile(IPeripheralSettings settings, bool analyse)
        {
            // Any settings object that isn't AS3DUSettings makes this cast throw.
            var s = (AS3DUSettings)settings;

            var compiler = new AS3DUCompiler();

            // Analysis compiles the method's stages under the method name; otherwise the
            // sample-preparation stages are compiled under the sample-preparation name.
            var steps = analyse ? s.Method.Stages : GetSamplePreparationStage(s.SamplePreparation);
            var stepSetName = analyse ? s.Method.Name : s.SamplePreparation.Name;
            return new CompileResult(compiler.Compile(steps, Config, LowCompiler, s.StartChannel, (ushort)s.VialNumber, s.Volume, (ushort)s.VialNumber2, (ushort)s.EvaporatorNumber), stepSetName);
        }

        public override void Check(IPeripheralSettings settings)
        {
            var s = (AS3DUSettings)settings;
            // The evaporator number must be 1 to 3; otherwise the exception carries the number as
            // its parameter, and the base checks don't run.
            if (s.EvaporatorNumber < 1 || s.EvaporatorNumber > 3)
            {
                var ex = new PeripheryException(Welnovel.Periphery.AS3D.Properties.Resources.AS3DDevice_Check_Некорректный_номер_испарителя__0_);
                ex.Parameters = new [] { s.EvaporatorNumber.ToString() };
                throw ex;
            }
            base.Check(settings);
        }

        private void CopyProgToClipboard(byte[] ar)
        {
            try
            {
                // Each byte is written as lowercase hex followed by a comma, and the last comma is
                // cut off before the text goes to the clipboard.
                var sb = new StringBuilder();
                foreach (var b in ar)
                {
                    sb.Append(string.Format("{0:x},", b));
                }
                var s = sb.ToString();
                Clipboard.SetText(sb.ToString(0, sb.Length - 1));
            }
            catch (Exception)
            {
                
                throw;
            }
            
        }

        /// <summary>
        /// The firmware image is chosen by the vial count from the identification reply: 60 and 78
        /// have images, and any other count returns null.
        /// </summary>
        public byte[] GetFirmwareBytes()
        {
            if(Config.MaxVialNumber == 60)
                return Resources._3D_TMC2130_12_2_2_29;
            if(Config.MaxVialNumber == 78)
                return Resources._3D_TMC2130_11_3_2_15;
            return null;
        }

        protected override IEnumerable<Param> GetConfigParameters<TSyringe>(Func<List<ModeConfPropertyDescription>> propInfoFunc = null, BaseASConfig config = null, bool isSyringe = true)
        {
            // All arguments are ignored and the base parameters are always built for AS24Syringe.
            return base.GetConfigParameters<AS24Syringe>(null);
        }

        #region Implementation of IPeripheralFirmwareRequestingDevice

        string IPeripheralFirmwareRequestingDevice.Version
        {
            get { return Version; }
        }
        #endregion
    }
}
