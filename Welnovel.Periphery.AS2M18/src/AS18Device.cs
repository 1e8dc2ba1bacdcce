/*
 * Drives one 18-vial autosampler at bus address 5: it decodes the device's answers into config,
 * busy and error state, compiles methods or sample preparations into byte programs, and sends
 * stop. Identification answers refresh the config and can turn on the special edition. Reset
 * answers carry error codes that UpdateDeviceError maps to an ErrorCode, logs and publishes.
 * StateError also feeds UpdateDeviceError while the scheduler runs, and Check refuses to start
 * while it is set.
 */
using System;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Periphery.AS2M;
using Welnovel.Periphery.AS2M18.Properties;
using Welnovel.PeripheryPlugin.Common;
using Welnovel.Periphery.ASService;

namespace Welnovel.Periphery.AS2M18
{
    public class AS18Device : AS2DeviceBase<AS18Config, AS18Method, AS18SamplePreparation>, IPeripheralBusyDevice, IPeripheralBusyDeviceWithStateParams
    {
        public const byte DeviceNumber = 5;
        private AS18Error _stateError;
        private bool _isBusy;
        private string _deviceState;
        public const string DeviceStateWithParamsPropertyName = "DeviceStateWithParams";
        private string _deviceStateWithParams;
        public const string DeviceStateParamsPropertyName = "DeviceStateParams";
        private string[] _deviceStateParams;

        public AS18Device(IPeripheralCommunication communication, string deviceId, string name, IPeripheralStorage storage = null)
            : base(communication, deviceId, name, storage, DagType.Analytic3M)
        {
            // Starts with a default config, which answers from the device then fill in through
            // UpdateConfig.
            Config = new AS18Config(null);
            StaticLog.LogInfo("\t=>\tCREATE AS18Device");
        }

        protected override void ChannelDataReceived(byte[] data)
        {
            LogInfo2File("ChannelDataReceived data='{0}' ('{1}')", Utils.ToHexShort(data), Id);

            if (Check(data, DeviceNumber) == ASAnswer.Id)
            {
                // The callback stores the wash-vial count that the device reports.
                UpdateConfig(data, Config, a => { Config.CountWashVials = a; });

                // 19 to 23 vials identify the special edition; this method only sets the flag and
                // never clears it.
                if (Config.MaxVialNumber > 18 && Config.MaxVialNumber < 24)
                    Config.IsSpecialEdition20 = true;

                // A three-byte identification answer carries status in byte 2: bit 0x80 means busy
                // and bit 0x40 a needle positioning failure. For example, 0xC0 gives busy and
                // ErrASPos.
                if (data.Length == 3)
                {
                    IsBusy = (data[2] & 0x80) > 0;
                    StateError = (data[2] & 0x40) > 0 ? AS18Error.ErrASPos : AS18Error.None;
                }
            }
            else if (data.Length > 2 && data[0] == (byte)RespFuncCode.Reset)
                UpdateDeviceError(data);
        }

        /// <summary>
        /// Byte 1 carries the error: its low 7 bits are the code, and bit 0x80 marks it as
        /// temporary. Example: 0x95 gives code 21 and temporary.
        /// </summary>
        private void UpdateDeviceError(byte[] data)
        {
            bool isTempError = (data[1] & 0x80) > 0;
            UpdateDeviceError((AS18Error)(data[1] & 0x7F), data, isTempError);
        }

        private void UpdateDeviceError(AS18Error error, byte[] data, bool isTempError)
        {
            // With no current error and no new one there is nothing to log or change.
            if (Error == ErrorCode.None && error == AS18Error.None)
                return;

            const string errorStr = "ОШИБКА '{0}'";
            byte code = (byte)error;
            string logText = null;
            string res = "";

            // Known codes get localized text. Unknown codes with raw data get the hex dump and the
            // number. Unknown codes with null data leave logText null and res empty.
            if (Enum.IsDefined(typeof(AS18Error), error))
            {
                logText = string.Format(errorStr, error.ConvertToString());
                res = AS18Helper.ConvertToString(error);
            }
            else if (data != null)
            {
                logText = string.Format(errorStr, data.ToHex()) + " (" + code + ")";
                res = error.ToString();
            }

            // A temporary error counts as fatal only for codes 1 to 19 and otherwise clears Error.
            // A lasting error is fatal for every code except ErrGHNotReady (21), which gives a
            // plain Error. Example: 0x16 gives 22, lasting, so FatalError; 0x95 gives 21,
            // temporary, so None.
            ErrorCode errorCode = (error == AS18Error.None)
                                      ? ErrorCode.None
                                      : (isTempError
                                             ? (error.IsFatalError() ? ErrorCode.FatalError : ErrorCode.None)
                                             : (error.IsFatalError2() ? ErrorCode.FatalError : ErrorCode.Error));

            bool isFatal = errorCode == ErrorCode.FatalError;
            Error = errorCode;
            string msg = isFatal ? Resources.AS18Device_UpdateDeviceError__фатальная : string.Empty;
            logText = string.Format("({0}) ", (int)error) + logText;

            // Even when errorCode is None, the non-fatal Error caption is set.
            ErrorStr = isFatal ? Welnovel.Periphery.AS2M.Properties.Resources.FatalError : Welnovel.Periphery.AS2M.Properties.Resources.Error;
            Log(ErrorStr, error != AS18Error.None, res, (int)error);
            LogError2File(logText, new object[] { msg });
        }

        protected override AS2M.CompileResult Compile(IPeripheralSettings settings, bool analyse)
        {
            var lv = (AS18Settings)settings;
            AS18Compiler compiler = new AS18Compiler();
            // analyse selects the method's stages and name; otherwise the sample preparation is
            // converted to stages.
            var stages = analyse ? lv.Method.Stages : GetSamplePreparationStage(lv.SamplePreparation);
            string name = analyse ? lv.Method.Name : lv.SamplePreparation.Name;
            // VialNumber is narrowed to ushort here.
            var bytes = compiler.Compile(stages, Config, AsLowCompiler, lv.StartChannel, (ushort)lv.VialNumber, lv.Volume);
            return new Periphery.AS2M.CompileResult(bytes, name);
        }

        public override void Check(IPeripheralSettings settings)
        {
            base.Check(settings);

            // A pending needle-position failure blocks the run, with the error's localized text as
            // the message.
            if (StateError != AS18Error.None)
                throw new PeripheryException(StateError.ConvertToString());
        }

        internal AS18Error StateError
        {
            get { return _stateError; }
            set
            {
                _stateError = value;

                // Only while the scheduler is busy is the state logged as a lasting error, so
                // ErrASPos (20) becomes FatalError. Otherwise the state is only stored, and Check
                // still rejects it.
                if(Communication.Master.Scheduler.IsBusy)
                    UpdateDeviceError(value, null, false);

                OnPropertyChanged("StateError");
            }
        }

        protected override void OnStop()
        {
            // A two-byte request: the device address, then the stop function code.
            Communication.Channel.SendData(new[] { DeviceNumber, (byte)ReqFuncCode.Stop });
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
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

        protected override void SetDeviceState(string text, params string[] parameters)
        {
            // DeviceState holds the formatted text, while the raw template and its arguments are
            // kept separately in the next two properties.
            DeviceState = parameters.Length > 0 ? string.Format(text, parameters) : text;
            DeviceStateWithParams = text;
            DeviceStateParams = parameters;
        }
    }
}
