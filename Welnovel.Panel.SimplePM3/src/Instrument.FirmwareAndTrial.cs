/*
 * Implements the Instrument's firmware upload, liquid-chromatograph commands, virtual start
 * channel, trial-period checks and valve rotation. Most commands build a ParamBundle from a
 * prepared parameter and hand it to WriteParams. Uploads and trial checks reset and wait on
 * ManualResetEvents kept in _paramEvents under a device, number and parameter key. Firmware upload
 * branches on IsPm31: the PM3 path picks a file, may ask the central unit for a reply, streams the
 * image with TransferData, triggers flashing on the target and then waits on FirmwareProgress. The
 * PM3.1 path only stores the image and sends PRGPC. IsUploading is derived from the progress
 * values and IsFirmwarePreparing.
 */
namespace Welnovel.Panel.SimplePM3
{
    #region

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Ports;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using Welnovel.Panel.Common;
    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.Primitives;
    using Welnovel.Panel.Common.Primitives.Helpers;
    using Welnovel.Panel.CommonPM3;
using Param = Welnovel.Panel.Common.Param;
using NotifyPropertyChanged = Welnovel.Panel.Common.Helpers.NotifyPropertyChanged;
    using Welnovel.Panel.Periphery.Common;
    using Welnovel.Panel.Plugin.Common;
    using Welnovel.Panel.SimplePM3.Helpers;
    using Welnovel.Panel.SimplePM3.Properties;
    using Welnovel.Panel.Updater;

    #endregion

    public partial class Instrument : NotifyPropertyChanged, IInstrumentSaveModeSupport, IInstrumentAddDeviceSupport, IMsdSupport,
        IInstrument, IDisposable, IDiagnosticLogSupport, IPeripherySupport, IPeripherySupportS, IChromatographInfo, IPeripheryPluginMasterInstrument, ILcSupport, IFirmwareUploadSupport,
        ITransferDataSupport, ICommandProcessor, ITrialSupport, IValveRotateSupport, IEnvironmentSupport, IInstrumentSaveConfigSupport,
        ISendParamSupport, IPassportPermition, IRebootSupport, IPeripheralSupport, IInstrument2, IMultipleStartSource,
        IMultipleStartInstrument, IMultipleStopSource, IGcInstrument, IRemoveConfigSupport, ISuperReadySupport,
        IStartUpBlowingSupport, IPowerSupport, IStorageSupport, IMalinaUpdater,IVolumeChaeter,ISampleVolumeProvider, ITouchScreenUpdater
    {
        #region static

        /// <summary>
        /// Accepts either a tab-separated string of hex tokens or any enumerable. For a string,
        /// tokens shorter than two characters are dropped and the result is built into an array at
        /// once. For an enumerable, only string elements are converted, lazily. Any other type
        /// gives null. Example: "0A1B\tF\t02" yields {0x0A,0x1B} and {0x02}.
        /// </summary>
        private static IEnumerable<byte[]> GetPeripheryData(object source)
        {
            var strSource = source as string;
            if (strSource != null)
            {
                return strSource.Split('\t').Where(s => s.Length >= 2).Select(StringToByteArray).ToList().ToArray();
            }

            var enumerable = source as System.Collections.IEnumerable;
            return enumerable == null ? null : enumerable.OfType<string>().Select(StringToByteArray);
        }

        /// <summary>
        /// Reads two hex digits at each even offset, so "0A1B" reads offsets 0 and 2 and gives
        /// {0x0A,0x1B}. An odd-length string throws ArgumentOutOfRangeException at its last offset,
        /// and non-hex digits make Convert.ToByte throw FormatException, so callers must pass whole
        /// hex pairs.
        /// </summary>
        private static byte[] StringToByteArray(string source)
        {
            var n = source.Length;
            return Enumerable.Range(0, n).Where(x => (x % 2) == 0).Select(x => Convert.ToByte(source.Substring(x, 2), 16)).ToArray();
        }

        #endregion

        /// <summary>
        /// The setter is private, so only this class changes the flag. SetProperty raises the
        /// change notification.
        /// </summary>
        public bool IsLc
        {
            get { return _isLc; }
            private set { SetProperty(ref _isLc, value); }
        }


        public bool IsDetectorPurged
        {
            get { return _isDetectorPurged; }
            private set { SetProperty(ref _isDetectorPurged, value); }
        }

        /// <summary>
        /// Sends the prepared purge command as a one-item bundle. IsDetectorPurged is not changed
        /// here.
        /// </summary>
        public void PurgeDetector()
        {
            WriteParams(new ParamBundle(PurgeDetectorParam));
        }

        public void StopPurgeDetector()
        {
            WriteParams(new ParamBundle(StopPurgeDetectorParam));
        }

        public bool IsPurged
        {
            get { return _isPurged; }
            private set { SetProperty(ref _isPurged, value); }
        }

        /// <summary>
        /// Unlike the purged flags, both availability flags have public setters, so code outside
        /// the class decides them.
        /// </summary>
        public bool IsPurgeAvailable { get { return _isPurgeAvailable; } set { SetProperty(ref _isPurgeAvailable, value); } }

        public bool IsPurgeDetectorAvailable { get { return _isPurgeDetectorAvailable; } set { SetProperty(ref _isPurgeDetectorAvailable, value); } }

        /// <summary>
        /// This is an explicit interface implementation, so it can only be called through an
        /// ILcSupport reference.
        /// </summary>
        void ILcSupport.Purge()
        {
            WriteParams(new ParamBundle(PurgeParam));
        }

        public void StopPurge()
        {
            WriteParams(new ParamBundle(StopPurgeParam));
        }

        void ILcSupport.StandBy()
        {
            WriteParams(new ParamBundle(StandByParam));
        }

        void ILcSupport.Stop()
        {
            WriteParams(new ParamBundle(StopParam));
        }

        void ILcSupport.StartDiagnostics()
        {
            WriteParams(new ParamBundle(DiagnosticParam));
        }

        public void StartSequence()
        {
            WriteParams(new ParamBundle(StartSequenceParam));
        }

        public void StopSequence()
        {
            WriteParams(new ParamBundle(StopSequenceParam));
        }

        /// <summary>
        /// PM3.1 only stores the image and returns true once the start command is sent. PM3 blocks
        /// until flashing finishes, times out or is refused.
        /// </summary>
        public bool Upload(string targetDeviceId, int targetDeviceNumber, IFirmwareService service)
        {
            return IsPm31 ? UploadPm31(targetDeviceId, targetDeviceNumber, service) : UploadPm3(targetDeviceId, targetDeviceNumber, service);
        }

        /// <summary>
        /// The in-memory overload is only supported for PM3. On a PM3.1 it returns false without
        /// contacting the device.
        /// </summary>
        public bool Upload(string targetDeviceId, int targetDeviceNumber, byte[] firmware, IFirmwareService service)
        {
            return !IsPm31 && UploadPm3(targetDeviceId, targetDeviceNumber, firmware, service);
        }

        /// <summary>
        /// Decides whether an image suits a target by searching its text for marker substrings, and
        /// the order of checks matters. A power-module marker accepts target "PM" at once, and an
        /// "Amplifier" image is accepted for every target. Next come the EXP, TH and ASP markers.
        /// Anything else must mention pm31, TDA or SCD and then passes the per-family rules.
        /// </summary>
        private bool IsFirmwareGood(string targetDeviceId, byte[] buffer, int deviceType)
        {
            // ASCII decoding maps each byte to one character, so binary parts of the image simply
            // fail to match any marker.
            var fwStr = Encoding.ASCII.GetString(buffer);

            // These three markers use current-culture comparison, while the later family checks
            // use invariant comparison.
            if (fwStr.IndexOf("stream power", StringComparison.CurrentCultureIgnoreCase) >= 0 ||
                fwStr.IndexOf("gsc power", StringComparison.CurrentCultureIgnoreCase) >= 0 ||
                fwStr.IndexOf("GTS power module", StringComparison.CurrentCultureIgnoreCase) >= 0)
            {
                // For any target other than "PM", a power-module image falls through to the later
                // checks.
                if (targetDeviceId == "PM")
                {
                    return true;
                }
            }

            // isTds describes the connected instrument, read from a snapshot of its parameters,
            // not from the firmware image.
            var isTds = Params.ToArray().Any(p => p.Id.DeviceId == TdsDeviceId);
            var isPm31 = fwStr.IndexOf("pm31", StringComparison.InvariantCultureIgnoreCase) >= 0;
            var isTda = fwStr.IndexOf("TDA", StringComparison.InvariantCultureIgnoreCase) >= 0;
            var modAmp = fwStr.IndexOf("Amplifier", StringComparison.InvariantCultureIgnoreCase) >= 0;
            var isScd = fwStr.IndexOf("SCD", StringComparison.InvariantCultureIgnoreCase) >= 0;
            if (modAmp)
            {
                return true;
            }
            if (targetDeviceId == "EXP" && fwStr.IndexOf("Expansion module", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                return true;
            }
            if (targetDeviceId == "TH" && fwStr.IndexOf("GTS TDS", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                return true;
            }
            if (targetDeviceId == "ASP" && fwStr.IndexOf("GTS aspirator", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                return true;
            }
            // An image with none of the pm31, TDA or SCD markers is rejected for every target not
            // accepted above.
            if(!isPm31 && !isTda && !isScd) return false;
            // On a TDS instrument, "PM" needs the TDA power marker and "ARM" needs the handler
            // marker. Other targets accept an image with neither marker, or any image when
            // deviceType is 5.
            if (isTds)
            {
                var isPM = fwStr.IndexOf("TDA power module", StringComparison.CurrentCultureIgnoreCase) >= 0;
                var isArmierung = fwStr.IndexOf("TDA handler module", StringComparison.CurrentCultureIgnoreCase) >= 0;
                if (targetDeviceId == "PM")
                {
                    return isPM;
                }
                if (targetDeviceId == "ARM")
                {
                    return isArmierung;
                }
                // && binds tighter than ||, so this reads (!isPM && !isArmierung) || deviceType ==
                // 5. Example: target "X" with a handler image and deviceType 3 gives false.
                return !isPM && !isArmierung || deviceType== 5;
            }
            // On a non-TDS pm31 image, "PM" requires the "pm31 power" marker and every other
            // target requires its absence.
            if (isPm31)
            {
                var isPM = fwStr.IndexOf("pm31 power", StringComparison.CurrentCultureIgnoreCase) >= 0;
                if (targetDeviceId == "PM")
                {
                    return isPM;
                }
                return !isPM;
            }

            // For SCD images only target "PM" can pass, and only with the SCD power-module marker.
            // Every other target reaches the final false.
            if (isScd)
            {
                var isScdPowerModule = fwStr.IndexOf("SCD power module", StringComparison.CurrentCultureIgnoreCase) >= 0;
                if (targetDeviceId == "PM")
                {
                    return isScdPowerModule;
                }
            }

            return false;
        }

        /// <summary>
        /// Computed once and cached in _pm31FirmwareParamId, with priority to the TDS, then FLR,
        /// then CLD device id, else "C". Parameters that appear after the first read do not change
        /// the cached value.
        /// </summary>
        private string P31FirmwareParamId
        {
            get
            {
                if (_pm31FirmwareParamId == null)
                {
                    _pm31FirmwareParamId = Params.Any(p => p.Id.DeviceId == TdsDeviceId) ? TdsDeviceId :
                        (Params.Any(p => p.Id.DeviceId == FLRDeviceId)) ? FLRDeviceId :
                        (Params.Any(p => p.Id.DeviceId == CLDDeviceId)) ? CLDDeviceId : "C";
                }
                return _pm31FirmwareParamId;
            }
        }

        /// <summary>
        /// Вычисляет контрольную сумму прошивки и вставляет её в байт-массив
        /// </summary>
        /// <param name="source">Байт-массив прошивки</param>
        /// <returns></returns>
        private byte[] CalcCrc(byte[] source)
        {
            // buffer is the same array as source, so the caller's array is modified in place and
            // also returned. Bytes 68 to 111 are zeroed before the checksum so the stored checksum
            // field does not feed into its own value. The result is then written at offset 68 in
            // BitConverter byte order. An array shorter than 112 bytes throws
            // IndexOutOfRangeException.
            var buffer = source;
            for (var i = 68; i < 112; i++)
            {
                buffer[i] = 0;
            }
            var data = BitConverter.GetBytes(Crc.CalcCrc(buffer));
            Array.Copy(data, 0, source, 68, data.Length);

            return source;
        }

        /// <summary>
        /// Normalises a serial to exactly eight characters: "123" becomes "00000123", and
        /// "1234567890" keeps its last eight, "34567890". The trimming loop runs at most once. A
        /// null source throws at the Length read.
        /// </summary>
        private static string CorrectSerial(string source)
        {
            var newSerial = source;
            while (newSerial.Length < 8)
                newSerial = '0' + newSerial;
            while (newSerial.Length > 8)
                newSerial = newSerial.Substring(newSerial.Length - 8, 8);
            return newSerial;
        }

        private bool UploadPm3(string targetDeviceId, int targetDeviceNumber, IFirmwareService service)
        {
            // Refuses to upload while the measured THRT value on device O1 is above 40. If that
            // parameter is absent, the check is skipped.
            var temperatureParam = Params["O", 1, "THRT"];
            if (temperatureParam != null && ParamValueHelper.GetValue<double>(temperatureParam, p => p.Measured) > 40)
            {
                service.MessageService.ShowMessage(Resources.Instrument_UploadTemperature, Ph.P());
                return false;
            }

            // The start message is shown before the busy check, so a refused second attempt still
            // shows it first.
            service.MessageService.ShowMessage(Resources.Instrument_UploadStart, Ph.P());

            if (IsUploading)
            {
                service.MessageService.ShowMessage(Resources.Instrument_UploadAlreadyProcessing, Ph.P());
                return false;
            }

            try
            {
                // Starting from 0 keeps IsUploading and WaitFirmwareFinish from seeing a stale
                // value. The outer finally resets it again on every exit.
                FirmwareProgress = 0;
                // Analysis on either of the two stage channels blocks the upload.
                if (Stage[0] == InstrumentStage.Analysis || Stage[1] == InstrumentStage.Analysis)
                {
                    service.MessageService.ShowMessage(Resources.Instrument_UploadImossible, Ph.P());
                    return false;
                }
                // The event is reused or created under this key. It is reset before the request so
                // an earlier signal is not taken as the reply.
                var responseEvent = _paramEvents["N", 1, FirmwareResponseParamId] ?? (_paramEvents["N", 1, FirmwareResponseParamId] = new ManualResetEvent(false));
                responseEvent.Reset();

                var progressEvent = _paramEvents["C", 1, FirmwarePercentsParamId] ?? (_paramEvents["C", 1, FirmwarePercentsParamId] = new ManualResetEvent(false));
                progressEvent.Reset();
                try
                {
                    // Only the central unit is asked for a reply, with a 1 s wait. Without a
                    // reply, a progress signal within 3 s means flashing already began, so the
                    // code only waits for it to finish. If neither comes, a message is shown and
                    // the response parameter is still read.
                    if (targetDeviceId == "C")
                    {
                        WriteParams(new ParamBundle(CentralFirmwareParam));
                        if (!responseEvent.WaitOne(1000))
                        {
                            if (!progressEvent.WaitOne(3000))
                            {
                                service.MessageService.ShowMessage(Resources.Instrument_Upload_ChromatographNotResponding, Ph.P());
                            }
                            else
                            {
                                service.MessageService.ShowMessage(Resources.Instrument_UploadStarted, Ph.P());
                                return WaitFirmwareFinish(progressEvent, s => service.MessageService.ShowMessage(s, Ph.P()));
                            }
                        }

                        var param = Params["N", 1, FirmwareResponseParamId];
                        if (param == null)
                        {
                            return false;
                        }
                        // A response of 0 lets the upload go on. A response of 2 means the column
                        // temperature is not admissible. Any other value is shown appended to the
                        // message.
                        switch (Convert.ToInt32(param.Measured))
                        {
                            case 2:
                                service.MessageService.ShowMessage(Resources.Instrument_Upload_IndmissibleColumnTemp, Ph.P());
                                return false;
                            case 0:
                                break;
                            default:
                                service.MessageService.ShowMessage(Resources.Instrument_UploadChromatographResponse + param.Measured, Ph.P());
                                return false;
                        }
                    }
                    // Setting this during the file dialog makes IsUploading report busy while the
                    // user is choosing.
                    IsFirmwarePreparing = true;
                    var fileName = service.FileService.GetFileName(@"PM3", Resources.Instrument_UploadPm3);
                    IsFirmwarePreparing = false;
                    if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                    {
                        service.MessageService.ShowMessage(Resources.Instrument_Upload_FileNotSelected, Ph.P());
                        return false;
                    }
                    service.MessageService.ShowMessage(Resources.Instrument_Upload_FromFile, Ph.P());
                    using (var file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        var buffer = new byte[file.Length];
                        file.Read(buffer, 0, buffer.Length);

                        // The byte overload repeats the busy check. IsFirmwarePreparing is already
                        // false here, so only the progress values can block it.
                        if (!UploadPm3(targetDeviceId, targetDeviceNumber, buffer, service))
                        {
                            return false;
                        }
                    }
                }
                finally
                {
                    // The response event is reset on every exit so the next upload does not see
                    // this one's reply.
                    responseEvent.Reset();
                }
                // Reached only after the inner upload succeeded; the outer finally then resets
                // progress to 0.
                return true;
            }
            finally
            {
                FirmwareProgress = 0;
            }

        }

        /// <summary>
        /// PM3.1 firmware: the image chosen by the user is kept in _pm31FirmwareBuffer and the
        /// device is told to start programming (PRGPC = 0). The device then asks for it sector by
        /// sector (PRGS) and reports the end (PRGFN).
        /// </summary>
        private bool UploadPm31(string targetDeviceId, int targetDeviceNumber, IFirmwareService service)
        {
            // Prevents a second PM3.1 start while _pm31Uploading is set.
            if (_pm31Uploading)
            {
                service.MessageService.ShowMessage(Resources.Instrument_UploadAlreadyProcessing, Ph.P());
                return false;
            }
            IsFirmwarePreparing = true;
            var fileName = service.FileService.GetFileName(@"PM3", Resources.Instrument_UploadPm3);
            IsFirmwarePreparing = false;
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                service.MessageService.ShowMessage(Resources.Instrument_Upload_FileNotSelected, Ph.P());
                return false;
            }
            // The whole image stays in memory for the device's later sector requests.
            _pm31FirmwareBuffer = File.ReadAllBytes(fileName);
            _pm31Uploading = true;
            _autoProgress = false;
            // PRGPC with Measured 0 goes straight to the target device and number. No ParamInfo is
            // attached.
            WriteParams(new ParamBundle(new Param(targetDeviceId, targetDeviceNumber, @"PRGPC", (ParamInfo)null, this) { Measured = 0 }));
            service.MessageService.ShowMessage(Resources.Instrument_UploadStarted, Ph.P());
            return true;
        }

        /// <summary>
        /// Sends the from-file command, then streams the image with TransferData. If the transfer
        /// fails, it returns false without sending the finish command. Otherwise it closes the
        /// transfer and triggers flashing for the chosen target.
        /// </summary>
        private bool UploadPm3(string targetDeviceId, int targetDeviceNumber, byte[] firmware, IFirmwareService service)
        {
            if (IsUploading)
            {
                service.MessageService.ShowMessage(Resources.Instrument_UploadAlreadyProcessing, Ph.P());
                return false;
            }

            var responseEvent = _paramEvents["N", 1, FirmwareResponseParamId] ?? (_paramEvents["N", 1, FirmwareResponseParamId] = new ManualResetEvent(false));
            responseEvent.Reset();

            var progressEvent = _paramEvents["C", 1, FirmwarePercentsParamId] ?? (_paramEvents["C", 1, FirmwarePercentsParamId] = new ManualResetEvent(false));

            try
            {
                WriteParams(new ParamBundle(CentralFirmwareFromFileParam));

                if (!TransferData(new MemoryStream(firmware)))
                {
                    return false;
                }

                WriteParams(new ParamBundle(CentralFirmwareFinishParam));
                if (targetDeviceId == "C")
                {
                    // For the central unit, this command makes it flash itself from the
                    // transferred file.
                    WriteParams(new ParamBundle(CentralFileFirmwareParam));
                }
                else if (targetDeviceId == AutosamplerDeviceId ||
                        targetDeviceId == AutosamplerDDeviceId ||
                        targetDeviceId == AutosamplerTdsDeviceId ||
                        targetDeviceId == PeripheryDeviceId)
                {
                    service.MessageService.ShowMessage(Resources.Instrument_Upload_AutosamplerFlashing, Ph.P());
                    // The ready event is reset before the periphery command so only a signal
                    // caused by that command is counted.
                    var autosamplerReadyEvent = _paramEvents["C", 1, PeripheryFirmwareReadyParamId] ?? (_paramEvents["C", 1, PeripheryFirmwareReadyParamId] = new ManualResetEvent(false));
                    autosamplerReadyEvent.Reset();
                    WriteParams(new ParamBundle(PeripheryFirmwareParam));
                    service.MessageService.ShowMessage(Resources.Instrument_Upload_WaitingForAutosamplerReady, Ph.P());
                    // If the ready event does not arrive within TransferMethodTimeout, polling is
                    // skipped and the code still waits for progress below.
                    if (autosamplerReadyEvent.WaitOne(TransferMethodTimeout))
                    {
                        // Sends command "FB" to the target as a CommandParam, then watches the
                        // periphery ready value.
                        var param = new Param(targetDeviceId, 1, @"C", ParamInfos, this) { Assigned = @"FB" };
                        WriteParams(new ParamBundle(param, ParamType.CommandParam));
                        var autosamplerReadyParam = Params["C", 1, PeripheryFirmwareReadyParamId];
                        if (autosamplerReadyParam != null)
                        {
                            var turnCounter = 0;
                            // Loops only while FirmwareProgress is still about 0. A ready value
                            // near 0 is retried up to three times (turnCounter 0, 1, 2), and a
                            // value above 0.5 keeps the loop going with no limit. Example: a value
                            // of 50 shows the power-cycle prompt each second until progress moves
                            // off 0.
                            while (((Math.Abs(Convert.ToDouble(autosamplerReadyParam.Measured) - 0) < 0.1) && (turnCounter++ < 3) || (Convert.ToDouble(autosamplerReadyParam.Measured) > 0.5)) && (Math.Abs(FirmwareProgress - 0) < 0.1))
                            {
                                // Values between 0.1 and 80 are passed into the prompt that asks
                                // for the autosampler to be switched off and on.
                                if (Convert.ToDouble(autosamplerReadyParam.Measured) < 80 && Convert.ToDouble(autosamplerReadyParam.Measured) > 0.1)
                                {
                                    service.MessageService.ShowMessage(Resources.Instrument_Upload_TurnOffAndTurnOnAutosampler, Ph.P(autosamplerReadyParam.Measured));
                                }
                                else
                                {
                                    service.MessageService.ShowMessage(Resources.Instrument_Upload_WaitingForAutosamplerReady, Ph.P());
                                }

                                Thread.Sleep(1000);
                            }
                        }
                    }
                }
                else
                {
                    // Any other target is told directly to start programming with PRGPC 0.
                    WriteParams(new ParamBundle(new Param(targetDeviceId, targetDeviceNumber, @"PRGPC", (ParamInfo)null, this) { Measured = 0 }));
                }

                // Whatever branch ran, success is decided only by progress reaching 99.
                return WaitFirmwareFinish(progressEvent, s => service.MessageService.ShowMessage(s, Ph.P()));
            }

            finally
            {
                responseEvent.Reset();
                FirmwareProgress = 0;
            }
        }

        /// <summary>
        /// Loops until FirmwareProgress reaches 99. Before each wait it resets the event so only a
        /// fresh signal counts. It ends only at 99 or after a 3 s gap with no signal. Example:
        /// progress 40, 70, 99 with signals 1 s apart succeeds.
        /// </summary>
        private bool WaitFirmwareFinish(ManualResetEvent progressEvent, Action<string> message)
        {
            while (FirmwareProgress < 99)
            {
                progressEvent.Reset();
                if (!progressEvent.WaitOne(3000))
                {
                    message(Resources.Instrument_WaitFirmwareFinishFailed);
                    return false;
                }
            }
            message(Resources.Instrument_WaitFirmwareFinish_Success);
            return true;
        }

        #region ILcSupport

        public bool IsUploading
        {
            // Progress values of 1 or less, or 99 or more, count as idle, so a finished transfer
            // at 99 or 100 does not block a new upload.
            get { return FirmwareProgress > 1 && FirmwareProgress < 99 || TransferDataProgress > 1 && TransferDataProgress < 99 || IsFirmwarePreparing; }
        }

        public double FirmwareProgress
        {
            get { return _firmwareProgress; }
            // IsUploading is passed as an extra property name because it is derived from this
            // value and must refresh with it.
            private set { SetProperty(ref _firmwareProgress, value, "FirmwareProgress", "IsUploading"); }
        }

        public bool IsFirmwarePreparing
        {
            get { return _isFirmwarePreparing; }
            set { SetProperty(ref _isFirmwarePreparing, value, IsFirmwarePreparingPropertyName, "IsUploading"); }
        }


        #endregion

        #region IFirmwareUploadSupport

        public string[] FirmwareExtensions
        {
            get { return FirmwareExts; }
        }

        /// <summary>
        /// Lets the host supply the firmware services. RaiseNeedFirmwareServices returns null with
        /// no subscriber; with several subscribers, a multicast Func returns only the last one's
        /// result.
        /// </summary>
        public event Func<IFirmwareService> NeedFirmwareServices;

        protected virtual IFirmwareService RaiseNeedFirmwareServices()
        {
            var handler = NeedFirmwareServices;
            return handler == null ? null : handler();
        }

        #endregion
        #region StartChannel mode

        /// <summary>
        /// Creates a channel only when none exists, no connection is live and there are no
        /// parameters for device H1. The first check is a quick exit outside the lock. The factory
        /// runs under _syncReceive, and the new channel's AnalysisTimeParam fills slot 1 of
        /// _analysisTimeParams. Stage is announced after the lock is released.
        /// </summary>
        private void CreateVirtualStartChannel(Func<VirtualStartChannel> channelFactory)
        {
            if (_virtualStartChannel != null)
            {
                return;
            }
            lock (_syncReceive)
            {
                if (_connection != null && _connection.IsConnected)
                {
                    return;
                }
                if (Params.ToArray().Any(p => p.Id.DeviceId == "H" && p.Id.DeviceNumber == 1))
                {
                    return;
                }
                _virtualStartChannel = channelFactory();
                _virtualStartChannel.OnCommand += ProcessStartChannelCommand;
                _analysisTimeParams[1] = _virtualStartChannel.AnalysisTimeParam;
            }
            RaisePropertyChanged("Stage");
        }

        private void RemoveVirtualStartChannel()
        {
            if (_virtualStartChannel == null)
            {
                return;
            }
            lock (_syncReceive)
            {
                // Unsubscribing before Dispose keeps a command from reaching ProcessCommand from a
                // disposed channel.
                _virtualStartChannel.OnCommand -= ProcessStartChannelCommand;
                _virtualStartChannel.Dispose();
                _virtualStartChannel = null;
            }
        }

        /// <summary>
        /// Start-channel commands take the same ProcessCommand path as other commands.
        /// </summary>
        private void ProcessStartChannelCommand(Command command)
        {
            ProcessCommand(command);
        }

        #endregion

        #region ITrialSupport

        public event Action<ITrialSupport> PasswordRequired;

        public event Action<ITrialSupport, TimeSpan> TrialPeriodExpired;

        /// <summary>
        /// Runs on a worker thread. If CurrentDate is unknown, a new event replaces any stored one
        /// and the check waits up to 10 s, giving up on timeout. A trial applies only when
        /// Defence's Assigned is an Int32 equal to 1. Example: 2 days left raises
        /// TrialPeriodExpired. If the end date has passed, PasswordRequired is raised. On the end
        /// date itself nothing is raised.
        /// </summary>
        private void CheckTrial()
        {
            PanelThreadHelper.QueueUserWorkItem(() =>
            {
                var currentDateParam = Params["C", 1, "CurrentDate"];
                if (currentDateParam == null)
                {
                    var dateEvent = _paramEvents["C", 1, "CurrentDate"] = new ManualResetEvent(false);
                    dateEvent.Reset();
                    if (!dateEvent.WaitOne(10000))
                    {
                        return;
                    }
                }
                var isTrialParam = Params["C", 1, "Defence"];
                if (isTrialParam == null || !1.Equals(isTrialParam.Assigned))
                {
                    return;
                }
                var endDateParam = Params["C", 1, "EndDate"];
                if (endDateParam == null)
                {
                    return;
                }
                var currentDate = Params["C", 1, "CurrentDate"];
                if (currentDate == null)
                {
                    return;
                }
                var expirationPeriod = ExpirationPeriod(currentDate.Assigned as string, endDateParam.Assigned as string);
                if (expirationPeriod.TotalDays > 0 && expirationPeriod.TotalDays < 5.0)
                {
                    RaiseTrialPeriodExpired(expirationPeriod);
                }
                else
                {
                    if (IsTrialExpired(currentDate.Assigned as string, endDateParam.Assigned as string))
                    {
                        RaisePasswordRequired();
                    }
                }
            });

        }

        /// <summary>
        /// Parses "day/month/year" strings, reading index 0 as day, 1 as month and 2 as year. Extra
        /// parts are ignored. Empty input or fewer than three parts gives TimeSpan.MaxValue, which
        /// the caller treats as not close to expiry. Non-numeric parts make Convert.ToInt32 throw,
        /// and impossible dates make the DateTime constructor throw.
        /// </summary>
        private static TimeSpan ExpirationPeriod(string currentDateStr, string endDateStr)
        {
            if (String.IsNullOrEmpty(currentDateStr) || String.IsNullOrEmpty(endDateStr))
            {
                return TimeSpan.MaxValue;
            }
            var currentDateArray = currentDateStr.Split('/').Select(s => Convert.ToInt32(s)).ToArray();
            var endDateArray = endDateStr.Split('/').Select(s => Convert.ToInt32(s)).ToArray();
            if (currentDateArray.Length < 3)
            {
                return TimeSpan.MaxValue;
            }
            if (endDateArray.Length < 3)
            {
                return TimeSpan.MaxValue;
            }
            var currentDate = new DateTime(currentDateArray[2], currentDateArray[1], currentDateArray[0]);
            var endDate = new DateTime(endDateArray[2], endDateArray[1], endDateArray[0]);
            return endDate - currentDate;
        }

        /// <summary>
        /// Compares year, then month, then day as integers without building a DateTime. It is true
        /// only when the current date is strictly after the end date. Equal dates, empty input or
        /// fewer than three parts give false.
        /// </summary>
        private static bool IsTrialExpired(string currentDateStr, string endDateStr)
        {
            if ((String.IsNullOrEmpty(currentDateStr) || String.IsNullOrEmpty(endDateStr)))
            {
                return false;
            }
            var currentDateArray = currentDateStr.Split('/').Select(s => Convert.ToInt32(s)).ToArray();
            var endDateArray = endDateStr.Split('/').Select(s => Convert.ToInt32(s)).ToArray();
            if (currentDateArray.Length < 3)
            {
                return false;
            }
            if (endDateArray.Length < 3)
            {
                return false;
            }
            if (currentDateArray[2] > endDateArray[2])
            {
                return true;
            }
            if (currentDateArray[2] < endDateArray[2])
            {
                return false;
            }
            if (currentDateArray[1] > endDateArray[1])
            {
                return true;
            }
            if (currentDateArray[1] < endDateArray[1])
            {
                return false;
            }
            if (currentDateArray[0] > endDateArray[0])
            {
                return true;
            }
            if (currentDateArray[0] < endDateArray[0])
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// The password goes to central parameter Code as a NonEmptyParam bundle.
        /// </summary>
        void ITrialSupport.SendPassword(string password)
        {
            WriteParams(new ParamBundle(new Param("C", 1, @"Code", ParamInfos, this) { Assigned = password }, ParamType.NonEmptyParam));
        }

        /// <summary>
        /// Raises the password request without checking any dates.
        /// </summary>
        public void TrialProvokation()
        {
            RaisePasswordRequired();
        }

        /// <summary>
        /// The handler is captured once when the timer is first created, so later subscribers are
        /// not seen by that timer. Change(1000, 0) fires once after one second with no repeat. Each
        /// new call restarts the delay, so a burst of calls gives one callback on a thread-pool
        /// thread.
        /// </summary>
        protected virtual void RaisePasswordRequired()
        {
            var handler = PasswordRequired;
            if (handler == null)
            {
                return;
            }
            if (_passwordRequiredTimer == null)
            {
                _passwordRequiredTimer = new Timer(state => handler(this));
            }
            _passwordRequiredTimer.Change((int)TimeSpan.FromSeconds(1).TotalMilliseconds, 0);
        }

        #endregion

        #region IValveRotateSupport

        public IEnumerable<string> Valves
        {
            // Evaluated again on every access. Each entry is formatted as "device name - number".
            get { return _valves.Select(v => string.Format("{0} - {1}", v.Info.Device.Name, v.Id.DeviceNumber)); }
        }

        /// <summary>
        /// Sends Rotate with Measured 1 to the valve's own device id and number. An index at or
        /// past the end is ignored.
        /// </summary>
        public void Rotate(int index)
        {
            if (_valves == null)
            {
                return;
            }

            if (index >= Valves.Count())
                return;

            var valve = _valves[index];
            WriteParams(new ParamBundle(new Param(valve.Id.DeviceId, valve.Id.DeviceNumber, @"Rotate", ParamInfos, this) { Measured = 1 }));
        }

        #endregion


    }
}
