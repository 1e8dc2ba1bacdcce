/*
 * Handles parameter updates arriving from the device and stores their data. SetParamValue writes a
 * command's data into the slot of the Param that matches the command type. For the sample
 * parameter "S" it first fills counter gaps with interpolated points from GetFakeSamples and
 * PchipTangent. ProcessMainDevice and ProcessStartChannelDevice then act on specific parameter
 * ids: units, purge flags, version, date and time, alarms, and per-channel stage and stage time,
 * which drive the inferred analysis start and stop in CheckStart and CheckStop. The rest of the
 * file serves firmware sectors (PRGS, PRGFN), accumulates cryo-focus volume on a one-second timer,
 * and passes received bytes to the frame processor.
 */
using Welnovel.Converter.Logger;
using Welnovel.MoxaManagement;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.CommonPM3;
using NotifyPropertyChanged = Welnovel.Panel.Common.Helpers.NotifyPropertyChanged;
using Param = Welnovel.Panel.Common.Param;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.SimplePM3.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Welnovel.RouteHelper;
using static Welnovel.Panel.Common.Helpers.ParamValueHelper;

namespace Welnovel.Panel.SimplePM3

{
    public partial class Instrument : NotifyPropertyChanged, IInstrumentSaveModeSupport, IInstrumentAddDeviceSupport, IMsdSupport, IInstrument, IDisposable, IDiagnosticLogSupport, IPeripherySupport, IPeripherySupportS, IChromatographInfo, IPeripheryPluginMasterInstrument, ILcSupport, IFirmwareUploadSupport, ITransferDataSupport, ICommandProcessor, ITrialSupport, IValveRotateSupport, IEnvironmentSupport, IInstrumentSaveConfigSupport, ISendParamSupport, IPassportPermition, IRebootSupport, IPeripheralSupport, IInstrument2, IMultipleStartSource, IMultipleStartInstrument, IMultipleStopSource, IGcInstrument, IRemoveConfigSupport, ISuperReadySupport, IStartUpBlowingSupport, IPowerSupport, IStorageSupport, IMalinaUpdater, IVolumeChaeter, ISampleVolumeProvider, ITouchScreenUpdater
    {
        /// <summary>
        /// Dispatches on the parameter id alone; ids not listed here have no effect. Some cases
        /// read the converted value passed in, while others read command.Data.Item directly and so
        /// use only the first data item.
        /// </summary>
        private void ProcessMainDevice(Param param, string paramIdDeviceId, string paramIdParamId, Command command, object value)
        {
            switch (paramIdParamId)
            {
                case "ChanCount":
                    // The value is converted to int; AdjustStartChannels ignores counts below 1,
                    // so a zero or negative channel count leaves the channels as they are.
                    AdjustStartChannels(Convert.ToInt32(value));
                    break;

                case "ET":
                    EnvironmentTemperature = Convert.ToDouble(command.Data.Item);
                    break;

                case "EP":
                    // Only Measured commands update the pressure, so other command types carrying
                    // the "EP" id leave EnvironmentPressure unchanged.
                    if (command.Param.Type == ParamType.Measured)
                    {
                        EnvironmentPressure = Convert.ToDouble(command.Data.Item);
                    }

                    break;

                case "IsLc":
                    // Any arrival of this id sets IsLc, whatever the value; nothing in this method
                    // clears it again.
                    IsLc = true;
                    break;

                case FirmwarePercentsParamId:
                    // Setting _autoProgress makes PRGS stop computing progress from the requested
                    // sector position, because the device now reports percentages itself. The
                    // "PRGP" case below is handled the same way.
                    _autoProgress = true;
                    FirmwareProgress = Convert.ToDouble(command.Data.Item);
                    break;

                case "PRGP":
                    _autoProgress = true;
                    FirmwareProgress = Convert.ToDouble(command.Data.Item);
                    break;

                case "PressUnits":
                    PanelThreadHelper.SetCurrentThreadCulture(null);
                    var infoP = param.Info as EnumInfo;
                    // Without an EnumInfo there is no names table, so the unit index and name both
                    // stay as they were.
                    if (infoP == null)
                    {
                        break;
                    }

                    // The received index is used on Names without a range check, so it must be a
                    // valid position in the enumeration.
                    _units.PressureIndex = Convert.ToInt32(command.Data.Item);
                    _units.Pressure = infoP.Names[_units.PressureIndex];
                    CorrectNames();
                    break;

                case "VacuumUnits":
                    PanelThreadHelper.SetCurrentThreadCulture(null);
                    var infoV = param.Info as EnumInfo;
                    if (infoV == null)
                    {
                        break;
                    }

                    _units.VacuumIndex = Convert.ToInt32(command.Data.Item);
                    _units.Vacuum = infoV.Names[_units.VacuumIndex];
                    CorrectNames();
                    break;

                case "IsPurgeAvailable":
                    IsPurgeAvailable = Convert.ToBoolean(value);
                    break;

                case "IsPurgeDetectorAvailable":
                    IsPurgeDetectorAvailable = Convert.ToBoolean(value);
                    break;

                case "IsPurged":
                    IsPurged = Convert.ToBoolean(value);
                    break;

                case "IsDetectorPurged":
                    IsDetectorPurged = Convert.ToBoolean(value);
                    break;

                case "Model":
                    // GetModel turns the assigned enumeration index into its name, or into the
                    // index as text when no name exists for it.
                    Model = GetModel(param);
                    break;

                case "SerialNumber":
                    // A serial number is taken only from Description commands, and only from
                    // device "C", the TDS device or the CLD device, so other devices cannot
                    // overwrite the instrument's serial number.
                    if (command.Param.Type == ParamType.Description)
                    {
                        if (paramIdDeviceId == "C" || paramIdDeviceId == TdsDeviceId || paramIdDeviceId == CLDDeviceId)
                        {
                            // Appending string.Empty turns a null value into an empty string, so
                            // SerialNumber is never set to null here.
                            SerialNumber = value?.ToString() + string.Empty;
                        }
                    }

                    break;

                case PeripheryVersionParamId:
                    // The version is accepted from one more device than the serial number is: FLR
                    // is included here.
                    if (paramIdDeviceId == "C" || paramIdDeviceId == TdsDeviceId || paramIdDeviceId == FLRDeviceId || paramIdDeviceId == CLDDeviceId)
                    {
                        var version = value as string;
                        if (!string.IsNullOrEmpty(version))
                        {
                            // Only a non-empty version that differs from the current one triggers
                            // any work, so repeated reports of the same version do nothing.
                            if (!string.Equals(Version, version))
                            {
                                Version = version;
                                // When this version maps to a different parameter-info file,
                                // parameter definitions change. All non-passive periphery plugins
                                // are reported lost and removed, the params are reset, and the
                                // data is resent. ToArray takes a snapshot so that Remove does not
                                // alter the collection while it is being enumerated.
                                if (!string.Equals(GetVersionParamInfoFileName(), OriginalParamInfoFileName))
                                {
                                    foreach (var peripheryPlugin in PeripheryProcessor.Plugins.Where(p => !(p is IPassivePeripheryPlugin)).ToArray())
                                    {
                                        RaisePeripheryLost(peripheryPlugin, false);
                                        PeripheryProcessor.Remove(peripheryPlugin);
                                    }

                                    ResetParams();
                                    Version = version;
                                    ResendData();
                                }
                            }
                        }
                    }

                    break;

                case "HplcLeak":
                    // A leak notice is logged and the PauseScheduler global event is raised, with
                    // this instrument as the source.
                    EventsLogger.Info(this, "Пришло оповещение об утечке ВЭЖХ. Генерирую событие остановки планировщика.");
                    GlobalEvents.RaiseEvent(GlobalEvents.PauseScheduler, this);
                    break;

                case "CurrentDate":
                    try
                    {
                        // TryParseExact rejects malformed or non-string data before ParseExact
                        // runs, so bad dates are skipped instead of throwing. For example,
                        // "05/03/24" becomes 5 March 2024 at midnight.
                        var isParsableDate = DateTime.TryParseExact(command.Data.Item as string, "dd/MM/yy", CultureInfo.InvariantCulture, DateTimeStyles.None, out _);
                        if (isParsableDate)
                        {
                            CurrentDate = DateTime.ParseExact(command.Data.Item as string, "dd/MM/yy", CultureInfo.InvariantCulture);
                        }
                    }
                    catch (Exception ex)
                    {
                        EventsLogger.Error(this, ex, "{9B73D1D0-EF93-4BE6-A6CB-46E07FA0349F}");
                    }

                    break;

                case "CurrentTime":
                    // A time is applied only once a date has been received; a time that arrives
                    // first is dropped.
                    if (!CurrentDate.HasValue)
                    {
                        break;
                    }

                    try
                    {
                        var currentDate = CurrentDate.Value;
                        // The date part of CurrentDate is kept and the hour and minute are
                        // replaced, with seconds set to zero. For example, 5 March 2024 with
                        // "14:30" becomes 14:30:00 on that day. Each later time replaces the
                        // previous one.
                        var isParsableTime = DateTime.TryParseExact(command.Data.Item as string, "HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out var time);
                        if (isParsableTime)
                        {
                            CurrentDate = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, time.Hour, time.Minute, 0);
                        }
                    }
                    catch (Exception ex)
                    {
                        EventsLogger.Error(this, ex, "{819f0b24-89cf-4e3a-accc-fc7f382fab1c}");
                    }

                    break;

                case "CustomInstrumentMessage":
                    // Messages that contain the "[WARN]" marker go to the error log with the
                    // marker removed; all other messages go to the info log.
                    var serverMessage = ParamValueHelper.GetValue<string>(param, p => p.Measured);
                    if (serverMessage.Contains("[WARN]"))
                    {
                        PanelLog.ErrorMessage(serverMessage.Replace("[WARN]", String.Empty));
                    }
                    else
                    {
                        PanelLog.InfoMessage(serverMessage);
                    }

                    break;
            }
        }

        /// <summary>
        /// paramIdDeviceNumber is the 1-based start-channel number. _isOnAnalysis, Time and Stage
        /// are indexed by number minus one, while _runMethodEvents is indexed by the number itself.
        /// </summary>
        private void ProcessStartChannelDevice(Param param, Command command, int paramIdDeviceNumber, string paramIdParamId, object value)
        {
            // The first real, non-virtual command from a start channel removes the virtual start
            // channel.
            if (_virtualStartChannel != null && !(command is VirtualCommand))
            {
                RemoveVirtualStartChannel();
            }

            switch (paramIdParamId)
            {
                case "IB":
                    // The "IB" parameter goes to the wrong-parameter processor, which is given
                    // RemoveParam as its callback.
                    WrongParamProcessor.ProcessParam(param, RemoveParam);
                    break;

                case "ErrorPossLowPress":
                    // Builds one line per parameter currently flagged Wrong, as
                    // "device-number-name measured <> controlled" with two decimals, and joins the
                    // lines with CRLF. ToArray takes a snapshot of Params for the query.
                    var paramNames = Params.ToArray().Where(p => p.Wrong).Select(p => $"{p.Info.Device.Name}-{p.Id.DeviceNumber}-{p.Info.Name} {ParamValueHelper.GetValue<double>(p, p1 => p1.Measured):F2} <> {ParamValueHelper.GetValue<double>(p, p1 => p1.Controlled):F2}");
                    PanelLog.InfoMessage(Properties.Resources.Instrument_WrongParameters, string.Join("\r\n", paramNames));
                    break;

                case RunMethodParamId:
                    // Slot 0 is set on every run-method report, together with the channel's own
                    // slot, so a waiter on slot 0 is released by any channel.
                    _runMethodEvents[0].Set();
                    _runMethodEvents[paramIdDeviceNumber].Set();
                    break;

                case AnalysisTimeParamId:
                    // Keeps the latest analysis-time parameter for each channel. When an MSD is
                    // present, its session time follows the same value.
                    _analysisTimeParams[paramIdDeviceNumber] = param;
                    var analysisTime = Convert.ToDouble(value);
                    if (IsMsdPresent)
                    {
                        _msdProcessor.SessionTime = analysisTime;
                    }

                    RaiseAnalysisTimeChanged(paramIdDeviceNumber, analysisTime);
                    break;
            }

            // The events below fire only after the parameter holds a measured value.
            if (param.Measured != null)
            {
                switch (paramIdParamId)
                {
                    case "StartedSeries":
                        RaiseSequenceStarted(paramIdDeviceNumber);
                        break;

                    case "SeriesFinished":
                        RaiseSequenceStopped(paramIdDeviceNumber);
                        break;

                    // The guards ignore duplicates: "Started" acts only on a channel that is not
                    // analysing, and "Stopped" only on one that is.
                    case "Started" when !_isOnAnalysis[paramIdDeviceNumber - 1]:
                        EventsLogger.Info(this, "Старт анализа на канале СТАРТ-{0} по команде {1}{0}{2}", paramIdDeviceNumber, param.Id.DeviceId, paramIdParamId);
                        ChromatographStarted(paramIdDeviceNumber);
                        break;

                    case "Stopped" when _isOnAnalysis[paramIdDeviceNumber - 1]:
                        EventsLogger.Info(this, "Остановка анализа на канале СТАРТ-{0} по команде {1}{0}{2}", paramIdDeviceNumber, param.Id.DeviceId, paramIdParamId);
                        ChromatographStopped(paramIdDeviceNumber);
                        break;

                    case "CST":
                        var n = paramIdDeviceNumber - 1;
                        // CST is the stage time in minutes; for example, 0.5 becomes 30 seconds.
                        // It is stored per channel and then checked against the channel's current
                        // stage for an inferred start or stop.
                        var time = TimeSpan.FromMinutes(Convert.ToDouble(param.Measured));
                        Time[n] = time;
                        RaiseStageTimeChanged(n, time);
                        RaisePropertyChanged(nameof(Time));
                        // On each stage-time tick, the volume accumulated by the cryo timer is
                        // copied into its parameter, provided both the parameter and a valid
                        // number exist.
                        if (_crioVolumeExParam != null && !double.IsNaN(_crioVolumeEx))
                        {
                            _crioVolumeExParam.Measured = _crioVolumeEx;
                        }

                        var stage = Stage[n];
                        CheckStart(stage, time, paramIdDeviceNumber);
                        CheckStop(stage, time, paramIdDeviceNumber);
                        break;

                    case "Stage":
                        var oldStage = Stage[paramIdDeviceNumber - 1];
                        // The stage arrives as an integer and is cast to InstrumentStage. The
                        // change event fires only on a real change, but the start and stop checks
                        // run on every update, using the last stored stage time.
                        var newStage = (InstrumentStage)ParamValueHelper.GetValue<int>(param, p => p.Measured);
                        Stage[paramIdDeviceNumber - 1] = newStage;
                        RaisePropertyChanged(nameof(Stage));
                        if (oldStage != newStage)
                        {
                            RaiseStageChanged(new StageChangedEventArgs(paramIdDeviceNumber, oldStage, newStage));
                        }

                        var stageTime = Time[paramIdDeviceNumber - 1];
                        CheckStart(newStage, stageTime, paramIdDeviceNumber);
                        CheckStop(newStage, stageTime, param.Id.DeviceNumber);
                        break;
                }
            }
        }

        /// <summary>
        /// The whole Items list is used as the value for ProgInfo parameters, for keep-alive-mode
        /// parameters on Measured commands, and when several items arrive for a parameter that is
        /// neither Array nor GrowArray. Otherwise only the first Item is used. The chosen value is
        /// returned, and the command type selects which Param slot it goes into.
        /// </summary>
        private object SetParamValue(Param param, Command command)
        {
            var value = param.Info is ProgInfo || (param.Info.Category.HasFlag(ParamCategory.KeepAliveMode) && command.Param.Type == ParamType.Measured) || (command.Data.Items.Count > 1 && !param.Info.Category.HasFlag(ParamCategory.Array) && !param.Info.Category.HasFlag(ParamCategory.GrowArray)) ? command.Data.Items : command.Data.Item;
            var type = command.Param.Type;
            switch (type)
            {
                case ParamType.Measured:
                    // Gap check for sample data: the previous counter plus the number of new
                    // samples should equal the new counter. For example, with PreviousCounter 100,
                    // 10 new samples and Counter 113, 3 samples are missing. Interpolated samples
                    // are then assigned to Measured before the real new samples are.
                    if (param.Id.ParamId == "S" && param.Counter > 0 && param.PreviousCounter > 0 && param.Counter != param.PreviousCounter)
                    {
                        var currentSamples = ParamValueHelper.GetValues<double>(new Param(param) { Measured = value }, p => p.Measured).ToArray();
                        var previousRealCounter = param.PreviousCounter + currentSamples.Length;
                        if (previousRealCounter != param.Counter)
                        {
                            EventsLogger.Error(this, new Exception($"{param.Id.DeviceId}{param.Id.DeviceNumber}{param.Id.ParamId} Wrong counter real={previousRealCounter}, counter={param.Counter}"), "");
                            var previousSamples = ParamValueHelper.GetValues<double>(param, p => p.Measured).ToArray();
                            var fakeSamples = GetFakeSamples(param.Counter - previousRealCounter, previousSamples, currentSamples);
                            if (fakeSamples.Length != 0)
                            {
                                param.Measured = fakeSamples;
                            }
                        }
                    }

                    param.Measured = value;
                    break;

                case ParamType.Write:
                    // On a write reply, ConvertToWrong decides whether the device rejected the
                    // value. A numeric double reply is stored as the measured value, and the param
                    // is removed when it was accepted.
                    param.Wrong = ConvertToWrong(command.Data.Item);
                    if (command.Data.Item is double)
                    {
                        param.Measured = command.Data.Item;
                        if (!param.Wrong)
                        {
                            RemoveParam(param);
                        }
                    }
                    else
                    {
                        // A non-numeric reply removes the param only when it is accepted and
                        // completely empty: no measured, assigned or controlled value, and a
                        // counter of -1.
                        if (!param.Wrong && param.Measured == null && param.Assigned == null && param.Controlled == null && param.Counter == -1)
                        {
                            RemoveParam(param);
                        }

                        if (param.Wrong && param.Id.ParamId == "RDY")
                        {
                            WrongParamProcessor.ProcessParam(param, RemoveParam);
                        }

                        if (param.Wrong && param.Measured != null)
                        {
                            // A rejected param that still has a measured value is passed to the
                            // processor, whose callback clears the Wrong flag instead of removing
                            // the param.
                            WrongParamProcessor.ProcessParam(param, p => { p.Wrong = false; });
                        }
                    }

                    break;

                case ParamType.Description:
                case ParamType.KeepAlive:
                    param.Assigned = value;
                    break;

                case ParamType.Prog:
                    param.Controlled = value;
                    break;

                case ParamType.HeaderData:
                    // The header value becomes Counter, which the "S" gap check in the Measured
                    // case compares against PreviousCounter.
                    var headerValue = Convert.ToInt32(value);
                    param.Counter = headerValue;
                    break;

                case ParamType.Limits:
                    param.AllowableValue = value;
                    break;
            }

            return value;
        }

        /// <summary>
        /// Fills a gap of missing samples with a cubic Hermite curve from the last known sample to
        /// the first new one. The curve spans missing + 1 sample steps. It returns NoSamples when
        /// there is nothing to fill, when more than 1000 samples are missing, or when either side
        /// has no data.
        /// </summary>
        private static double[] GetFakeSamples(int missing, double[] lastSamples, double[] newSamples)
        {
            if (missing <= 0 || missing > 1000 || lastSamples.Length == 0 || newSamples.Length == 0)
            {
                return NoSamples;
            }

            var missingPlusOne = (double)missing + 1;
            var lastPoint = lastSamples[lastSamples.Length - 1];
            var firstPoint = newSamples[0];
            // Slopes are measured per sample step, and segmentSlope is the mean step across the
            // gap.
            var segmentSlope = (firstPoint - lastPoint) / missingPlusOne;

            // For gaps of up to 5 samples, the raw neighbouring differences serve as end tangents.
            // Longer gaps blend each neighbour slope (length 1) with the gap's mean slope (length
            // missing + 1) through PchipTangent, which keeps the curve from overshooting.
            var useLinear = missing <= 5;

            var leftSlope = segmentSlope;
            if (lastSamples.Length > 1)
            {
                var leftRawSlope = lastPoint - lastSamples[lastSamples.Length - 2];
                leftSlope = useLinear ? leftRawSlope : PchipTangent(leftRawSlope, 1, segmentSlope, missingPlusOne);
            }

            var rightSlope = segmentSlope;
            if (newSamples.Length > 1)
            {
                var rightRawSlope = newSamples[1] - firstPoint;
                rightSlope = useLinear ? rightRawSlope : PchipTangent(segmentSlope, missingPlusOne, rightRawSlope, 1);
            }

            var fake = new double[missing];
            for (var i = 0; i < missing; i++)
            {
                // t runs from 1/(m+1) to m/(m+1) and never reaches 0 or 1, so the known end
                // samples are not repeated. Example: missing 1, last samples [0, 2], new samples
                // [6, 8] gives t = 0.5, both tangents 2, and a value of 1 + 0.5 + 3 - 0.5 = 4.
                var t = (i + 1) / missingPlusOne;
                var t2 = t * t;
                var t3 = t2 * t;
                var h00 = 2 * t3 - 3 * t2 + 1;
                var h10 = t3 - 2 * t2 + t;
                var h01 = -2 * t3 + 3 * t2;
                var h11 = t3 - t2;
                // The tangents are multiplied by missingPlusOne because the Hermite basis works on
                // the unit interval while the slopes are per sample step.
                fake[i] = (h00 * lastPoint) + (h10 * missingPlusOne * leftSlope) + (h01 * firstPoint) + (h11 * missingPlusOne * rightSlope);
            }

            return fake;
        }

        // Fritsch-Carlson: weighted harmonic mean of the neighbouring slopes
        private static double PchipTangent(double leftSlope, double leftLength, double rightSlope, double rightLength)
        {
            // Slopes of opposite sign, or a zero slope, give a flat tangent, so the curve does not
            // overshoot at a local peak or valley. This also avoids dividing by zero below.
            if (leftSlope * rightSlope <= 0)
            {
                return 0;
            }

            // Example: left slope 1 over length 1 and right slope 2 over length 3 give weights 7
            // and 5, so the tangent is 12 / (7 + 2.5) ≈ 1.263.
            var weightLeft = 2 * rightLength + leftLength;
            var weightRight = rightLength + 2 * leftLength;
            return (weightLeft + weightRight) / (weightLeft / leftSlope + weightRight / rightSlope);
        }

        /// <summary>
        /// A positive int or double means rejected. A string must read True or False, in any case,
        /// or Convert.ToBoolean throws. Null and any other type mean accepted.
        /// </summary>
        private static bool ConvertToWrong(object value)
        {
            switch (value)
            {
                case null:
                    return false;

                case int intValue:
                    return intValue > 0;

                case double doubleValue:
                    return doubleValue > 0;

                case string _:
                    return Convert.ToBoolean(value);
            }

            return false;
        }

        /// <summary>
        /// Answers a device's request for a firmware sector with a "PRGS" parameter whose bytes are
        /// the 16-bit sector number followed by that sector's data. If no firmware is loaded yet,
        /// it queues UploadPm31 on a worker thread instead and returns without replying.
        /// </summary>
        private void PRGS(Param param)
        {
            // Each request re-arms the alive timer with a 3000 ms due time and a
            // TransferMethodTimeout period.
            _isAliveTimer?.Change(3000, TransferMethodTimeout);
            if (_pm31FirmwareBuffer.Length == 0)
            {
                PanelThreadHelper.QueueUserWorkItem(() => UploadPm31(param.Id.DeviceId, param.Id.DeviceNumber, FirmwareServiceProvider.Service));
                return;
            }

            var sectorNumber = Convert.ToUInt16(param.Measured);
            // The sector size is looked up per device under DeviceId plus DeviceNumber and
            // defaults to 1024 bytes.
            if (!_pm31BufferSize.TryGetValue(param.Id.DeviceId + param.Id.DeviceNumber, out var sectorSize))
            {
                sectorSize = 1024; // По умолчанию
            }

            // Example: sector 3 of size 1024 starts at byte 3072; with a 10240-byte image,
            // progress shows 30 percent unless the device reports progress itself.
            var fromIndex = sectorNumber * sectorSize;
            if (!_autoProgress)
            {
                Common.Helpers.ProgressHelper.Percents = (double)fromIndex / _pm31FirmwareBuffer.Length * 100d;
            }

            // A sector that starts past the end of the image is logged and gets no reply.
            if (_pm31FirmwareBuffer.Length <= fromIndex)
            {
                EventsLogger.Info(this, "Запрошен не существующий сектор {0}", sectorNumber);
                return;
            }

            // The last sector may be shorter than sectorSize; Math.Min cuts it to the bytes that
            // remain.
            var sector = new ArraySegment<byte>(_pm31FirmwareBuffer, fromIndex, Math.Min(sectorSize, _pm31FirmwareBuffer.Length - fromIndex));
            // BitConverter writes the two-byte sector number in the machine's byte order ahead of
            // the data.
            var data = BitConverter.GetBytes(sectorNumber).Concat(sector.Array.Skip(sector.Offset).Take(sector.Count)).ToArray();
            // The reply always goes to device number 1, and its info type is set to byte so the
            // data is sent as raw bytes.
            var newParam = new Param(param.Id.DeviceId, 1, "PRGS", ParamInfos, this) { Measured = data };
            newParam.Info.Type = typeof(byte);

            // Отправим ответ
            WriteParams(new ParamBundle(newParam, ParamType.Measured));
        }

        private void PRGFN()
        {
            // Emptying the buffer means a later PRGS request takes the upload path again instead
            // of serving sectors.
            _pm31FirmwareBuffer = new byte[0];
            _pm31Uploading = false;
            MessageHelper.PopupMessage(Properties.Resources.Instrument_WaitFirmwareFinish_Success, Ph.P());
        }

        /// <summary>
        /// Resets the progress and the accumulated volume, then starts a one-second timer that
        /// integrates the flow of parameter GI1 GCAFC. If that parameter is absent, no timer
        /// starts, although the started flag is already set.
        /// </summary>
        private void StartCrioFocus()
        {
            _isCrioFocusStarted = true;
            ProgressHelperEx.Percents = 0;
            _crioVolumeEx = 0;
            var rrgParam = Params["GI", 1, "GCAFC"];
            if (rrgParam == null)
            {
                return;
            }

            _crioTimer =
                new AccurateTimer(
                    () =>
                    {
                        if (!double.IsNaN(ParamValueHelper.GetValue<double>(rrgParam, p => p.Measured)))
                        {
                            // The flow is read as a per-minute rate, so each one-second tick adds
                            // a sixtieth of it. For example, 30 ml/min adds 0.5 ml per tick. NaN
                            // readings are skipped.
                            _crioVolumeEx += ParamValueHelper.GetValue<double>(rrgParam, p => p.Measured) / 60.0;
                        }

                        // Progress is the accumulated volume as a percentage of _crioVolume. The
                        // title depends on whether the last CHB stage was analysis.
                        ProgressHelperEx.Percents = _crioVolumeEx / _crioVolume * 100;
                        ProgressHelperEx.Title = $"{(_lastCHBStage == (int)InstrumentStage.Analisis ? "Концентрирование" : "Фокусировка")} {_crioVolumeEx:F}мл";
                    }, "CrioTimer")
                { Interval = TimeSpan.FromSeconds(1) };
            _crioTimer.Start();
        }

        /// <summary>
        /// Stops the volume timer, clears the progress and the started flag, and logs the sample
        /// volume when GetSampleVolume returns a number.
        /// </summary>
        private void StopCrioFocus()
        {
            ProgressHelperEx.Percents = 0;
            _crioTimer.Stop();
            _isCrioFocusStarted = false;
            var sampleVolume = GetSampleVolume();
            if (!double.IsNaN(sampleVolume))
            {
                PanelLog.InfoMessage($" Накопленный объём - {sampleVolume:F2}мл.");
            }
        }

        private void CheckStart(InstrumentStage stage, TimeSpan stageTime, int startChannel)
        {
            // Nothing is inferred outside the Analysis stage, or for a channel that is already
            // analysing.
            if (stage != InstrumentStage.Analysis || _isOnAnalysis[startChannel - 1])
            {
                return;
            }

            // A start is inferred only in the Analysis stage, within the first 0.05 min (3 s) of the
            // stage, for a channel that has a "CST" parameter and is not already analysing.
            if (stageTime.TotalMinutes >= 0 && stageTime.TotalMinutes < 0.05 && Params["H", startChannel, "CST"] != null)
            {
                EventsLogger.Info(this, "Старт анализа на канале СТАРТ-{0} по измеению этапа на {1}-{2}", startChannel, stage, stageTime);
                ChromatographStarted(startChannel);
            }
        }

        private void CheckStop(InstrumentStage stage, TimeSpan stageTime, int startChannel)
        {
            // A stop is inferred once a stage other than Analysis has run past 0.01 min (0.6 s) on a
            // channel that is analysing.
            if (stage != InstrumentStage.Analysis && _isOnAnalysis[startChannel - 1] && stageTime.TotalMinutes > 0.01 && Params["H", startChannel, "CST"] != null)
            {
                EventsLogger.Info(this, "Остановка анализа на канале СТАРТ-{0} по изменению этапа на {1}-{2}", startChannel, stage, stageTime);
                ChromatographStopped(startChannel);
            }
        }

        /// <summary>
        /// Returns null when there is no assigned value. Otherwise it returns the enumeration name
        /// at the assigned index, or the index itself as text when there is no such name; for
        /// example, index 7 with 5 names gives "7".
        /// </summary>
        private string GetModel(Param modelParam)
        {
            if (modelParam == null || modelParam.Assigned == null)
            {
                return null;
            }

            var paramInfo = modelParam.Info as EnumInfo;
            var index = Convert.ToInt32(modelParam.Assigned);
            return paramInfo is { Names: not null } && paramInfo.Names.Count > index ? paramInfo.Names[index] : index.ToString();
        }

        /// <summary>
        /// Counts below 1 are ignored. Plugins are informed on every accepted call, even when the
        /// count does not change.
        /// </summary>
        private void AdjustStartChannels(int count)
        {
            if (count < 1)
            {
                return;
            }

            var startChannelCountOld = StartChannelsCount;
            if (StartChannelsCount > count)
            {
                // Shrinking removes every "H" parameter of each dropped channel, from the old
                // count down to count + 1; for example, going from 4 to 2 removes channels 4 and
                // 3. Growing removes nothing.
                for (var startChannelIndex = startChannelCountOld; startChannelIndex > count; startChannelIndex--)
                {
                    RemoveParameters(param => param.Id.DeviceId == "H" && param.Id.DeviceNumber == startChannelIndex);
                }
            }

            if (PeripheryProcessor != null)
            {
                foreach (var peripheryPlugin in PeripheryProcessor.Plugins)
                {
                    peripheryPlugin.Inform(this);
                }
            }

            StartChannelsCount = count;
        }

        /// <summary>
        /// Builds an alarm text of the form "device - number: text". A non-numeric string is shown
        /// as it is, and an empty string yields no message. A numeric string or an int is used as
        /// an index into the enumeration names. Any exception is logged and yields null.
        /// </summary>
        private AlarmMessage GetMessage(Param param)
        {
            try
            {
                var value = -1;
                if (param.Measured is string messageString && !int.TryParse(messageString, out value))
                {
                    return messageString == string.Empty ? null : new AlarmMessage("{0} - {1}: {2}", param.Info.Device.Name, param.Id.DeviceNumber, messageString);
                }

                var paramInfo = param.Info as EnumInfo;
                // An index parsed from a string is kept. Otherwise an int measured value is used,
                // and anything else falls back to 0; when there is no EnumInfo, the parameter's
                // name is shown instead of an enumeration name.
                value = value < 0 ? param.Measured is int ? Convert.ToInt32(param.Measured) : 0 : value;
                return new AlarmMessage("{0} - {1}: {2}", param.Info.Device.Name, param.Id.DeviceNumber, paramInfo == null ? param.Info.Name : paramInfo.Names[value]);
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{9C696410-64D8-46BD-AE69-30C14C140871}");
                return null;
            }
        }

        /// <summary>
        /// Every received chunk restarts the stopwatch and pushes the receive timeout forward, so
        /// the timeout fires only after ReceiveDataTimeOut with no data. Exceptions are logged, not
        /// passed back to the caller.
        /// </summary>
        private void OnDataReceived(ArraySegment<byte> arraySegment)
        {
            try
            {
                _receiveWatch.Restart();
                _receiveTimer?.Change(ReceiveDataTimeOut, 0);
                RaiseRx(arraySegment);
                _frameProcessor.Read(arraySegment);
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{B8EF0D22-98D9-446C-9506-F019666BC584}");
            }
        }

        /// <summary>
        /// The synchronous path disposes the stream after reading all of it. Unlike OnDataReceived,
        /// it neither restarts the stopwatch nor raises Rx.
        /// </summary>
        private void OnDataReceivedSync(Stream stream)
        {
            try
            {
                using (stream)
                {
                    _receiveTimer?.Change(ReceiveDataTimeOut, 0);
                    var bytes = stream.ReadToEnd();
                    _frameProcessor.Read(new ArraySegment<byte>(bytes, 0, bytes.Length));
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{76C4DE0B-AF43-4C86-9B59-E65CA7D9DA8D}");
            }
        }
    }
}
