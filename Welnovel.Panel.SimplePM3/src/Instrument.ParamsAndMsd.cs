/*
 * Holds the instrument's receive, command and per-channel state, and handles parameter lookup,
 * stored modes and the Msd processor. Frames decoded by _frameProcessor reach PacketReaded, which
 * parses them into commands, queues them in _commandsQueue and signals _commandReceived for a
 * consumer elsewhere in the class. GetInfo resolves a parameter's descriptor, optionally through a
 * ref parameter whose current value picks the descriptor, and refreshes dependents on a worker
 * thread when that value changes. Stored mode XML is parsed by the serializer first, with
 * Panel1ModeParser as the fallback. Sleep, switch-off, resend and analysis-time changes all go out
 * through WriteParams as one-off Param objects.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.CommonPM3;
using Serializer = Welnovel.Panel.Common.Serializer;
using Welnovel.Panel.CommonPM3.Helpers;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.SimplePM3.Helpers;
using Welnovel.Converter.Logger;
using ParamType = Welnovel.Panel.CommonPM3.ParamType;
using ParamInfo = Welnovel.Panel.Common.ParamInfo;
using Param = Welnovel.Panel.Common.Param;

namespace Welnovel.Panel.SimplePM3
{
    public partial class Instrument : NotifyPropertyChanged, Panel.Common.IInstrumentSaveModeSupport, Panel.Common.IInstrumentAddDeviceSupport, Panel.Common.IMsdSupport, IInstrument, IDisposable, IDiagnosticLogSupport, IPeripherySupport, IPeripherySupportS, IGcInstrument, Panel.Periphery.Common.IChromatographInfo, Panel.Periphery.Common.IPeripheryPluginMasterInstrument, ILcSupport, IFirmwareUploadSupport, ITransferDataSupport, ICommandProcessor, ITrialSupport, IValveRotateSupport, IEnvironmentSupport, IInstrumentSaveConfigSupport, ISendParamSupport, IPassportPermition, IRebootSupport, IPeripheralSupport, IInstrument2, IMultipleStartSource, IMultipleStartInstrument, IMultipleStopSource, IRemoveConfigSupport, ISuperReadySupport, IStartUpBlowingSupport, IPowerSupport, IStorageSupport, IMalinaUpdater, Panel.Common.IVolumeChaeter, ISampleVolumeProvider, ITouchScreenUpdater
    {
        private readonly SyncQueue<byte[]> _receiveQueue = new SyncQueue<byte[]>();
        private readonly ParamEvents _paramEvents = new ParamEvents();
        private readonly object _syncReceive = new object();
        /// <summary>
        /// Eight slots, the same count as _isOnAnalysis and _runMethodEvents.
        /// </summary>
        private Common.Primitives.InstrumentStage[] _stage = new Common.Primitives.InstrumentStage[8];
        private TimeSpan[] _time = new TimeSpan[8];
        private readonly object _connectedSync = new object();
        private readonly object _commandSync = new object();
        /// <summary>
        /// IsOnAnalysis indexes this by channel minus one, so channels 1 to 8 map to slots 0 to 7;
        /// any other channel throws IndexOutOfRangeException.
        /// </summary>
        private readonly bool[] _isOnAnalysis = new bool[8];
        private readonly Column[] _columns = new Column[20];
        private ConcurrentDictionary<string, int> _pm31BufferSize = new ConcurrentDictionary<string, int>();
        /// <summary>
        /// The constructor sets PacketReaded as this processor's callback, so every complete frame
        /// it finds ends up in _commandsQueue.
        /// </summary>
        private readonly FrameProcessor _frameProcessor = new FrameProcessor();
        /// <summary>
        /// Set by PacketReaded after each frame. Being a manual-reset event, it stays signaled
        /// until a waiter resets it.
        /// </summary>
        private readonly ManualResetEvent _commandReceived = new ManualResetEvent(false);
        private readonly ParamWriter _paramWriter = new ParamWriter();
        private readonly Dictionary<Param, bool> _methodConfirmations = new Dictionary<Param, bool>();
        private readonly Stopwatch _receiveWatch = new Stopwatch();
        private readonly ConcurrentQueue<Command> _commandsQueue = new ConcurrentQueue<Command>();
        private readonly CommandSerializer _commandSerializer = new CommandSerializer();
        private readonly Units _units = new Units();
        private readonly object _transferMethodSync = new object();
        /// <summary>
        /// One event per channel, all created signaled, so a wait on any of them passes at once
        /// until something resets it.
        /// </summary>
        private readonly ManualResetEvent[] _runMethodEvents = new[]
        {
            new ManualResetEvent(true), new ManualResetEvent(true),
            new ManualResetEvent(true), new ManualResetEvent(true),
            new ManualResetEvent(true), new ManualResetEvent(true),
            new ManualResetEvent(true), new ManualResetEvent(true),
        };
        /// <summary>
        /// Used as the unit label for the Msd entry that GetVersions appends.
        /// </summary>
        private readonly string _msdDeviceName = Properties.Resources.Instrument_MsdDeviceName;
        private readonly Dictionary<Periphery.Common.IPeripheryPlugin, bool> _lostInSequencePlugins = new Dictionary<Periphery.Common.IPeripheryPlugin, bool>();
        private readonly Stopwatch _reconnectStopWatch = new Stopwatch();
        /// <summary>
        /// Device "C", number 1, parameter "Connect", created with no ParamInfo.
        /// </summary>
        private readonly Param _isAliveParam = new Param("C", 1, "Connect", (ParamInfo)null, null);
        /// <summary>
        /// Read once, when the instance is built; later changes to the command line are not seen.
        /// </summary>
        private readonly bool _ppm = CommandLine.PPM;
        private double _crioVolumeEx = double.NaN;
        /// <summary>
        /// 10240 is only the starting capacity; a MemoryStream grows past it as needed.
        /// </summary>
        private readonly MemoryStream _writeBuffer = new MemoryStream(10240);
        /// <summary>
        /// Keyed by start channel. GetAnalysisTime reads it, and SetAnalysisTime builds a fresh
        /// param for a missing channel without adding it here.
        /// </summary>
        private readonly Dictionary<int, Param> _analysisTimeParams = new Dictionary<int, Param>();
        private ManualResetEvent _readEvent = new ManualResetEvent(false);
        private int _inletsCount = 1;
        private int _startChannelsCount = 1;
        private string _currentPm31FirmDevId = "{36bda9f2-ee2b-4188-a478-7bace36bfa0a}";
        /// <summary>
        /// Zero length until a buffer is assigned.
        /// </summary>
        private byte[] _pm31FirmwareBuffer = new byte[0];
        public string IsFirmwarePreparingPropertyName = "IsFirmwarePreparing";

        /// <summary>
        /// Captures the culture of the thread that builds the instrument. Params must exist before
        /// ChangeTracker is built on it, and the frame callback is set last, once the queues it
        /// uses exist.
        /// </summary>
        public Instrument()
        {
            _cultureInfo = Thread.CurrentThread.CurrentCulture;
            Params = new Panel.Common.Params();
            _changeTracker = new ChangeTracker(Params);
            _changeTracker.Changed += OnParameterChanged;
            _frameProcessor.PacketReaded = PacketReaded;
        }

        /// <summary>
        /// Frames with no backing array are ignored. The rest are parsed without their final two
        /// bytes, counted from the start of the underlying array: a 10-byte frame hands its first 8
        /// bytes to the serializer. Each command is queued and echoed to the text diagnostics.
        /// _commandReceived is set once per frame, even when no command was parsed.
        /// </summary>
        private void PacketReaded(ArraySegment<byte> frame)
        {
            if (frame.Array == null) return;
            foreach (var command in _commandSerializer.ReadCommands(frame.Array.Take(frame.Count - 2)))
            {
                _commandsQueue.Enqueue(command);
                RaiseTextRx(command.ToString());
            }
            _commandReceived.Set();
        }

        /// <summary>
        /// Any existing processor is destroyed first, so its handlers are not attached twice.
        /// First() throws InvalidOperationException when no processor plugin is registered. The
        /// mode comes from settings saved by DestroyMsd, and the session time comes from channel
        /// 1's analysis time.
        /// </summary>
        private void CreateMsd()
        {
            if (_msdProcessor != null) DestroyMsd();
            _msdProcessor = MsdProcessorPluginManager.Instance.Plugins.First().GetProcessor(this);
            _msdProcessor.Mode = _settings[MsdSettingsKey];
            _msdProcessor.SessionTime = GetAnalysisTime(1);

            _msdProcessor.Connected += ConnectionConnected;
            _msdProcessor.Disconnected += ConnectionDisconnected;
            _msdProcessor.ExternalStart += MsdExternalStart;
            RaisePropertyChanged(() => MsdProcessor);
        }

        /// <summary>
        /// Copies the field to a local before working on it. The mode is written back to settings
        /// before disposal, so the next CreateMsd restores it. The processor is disconnected,
        /// unsubscribed and disposed, then the field is cleared.
        /// </summary>
        private void DestroyMsd()
        {
            var msdProcessor = _msdProcessor;
            if (msdProcessor == null) return;
            _settings[MsdSettingsKey] = msdProcessor.Mode;
            if (msdProcessor.IsConnected) msdProcessor.Disconnect();
            msdProcessor.Connected -= ConnectionConnected;
            msdProcessor.Disconnected -= ConnectionDisconnected;
            _msdProcessor.ExternalStart -= MsdExternalStart;
            msdProcessor.Dispose();
            _msdProcessor = null;
        }

        /// <summary>
        /// An external start from the Msd starts channel 1 only when a virtual start channel exists
        /// and the GC is not connected.
        /// </summary>
        private void MsdExternalStart(object sender, EventArgs e)
        {
            if (_virtualStartChannel == null || IsGCConnected) return;
            Start(1);
        }

        private ParamInfo GetInfo(string deviceId, int deviceNumber, string paramId, Panel.Common.Params @params, ParamInfos paramInfos, RefParamInfos refParamInfos, Func<string, int, string, ParamInfo, Panel.Common.Param> factory, bool isDeserializing = false)
        {
            var id = new Id(deviceId, paramId);
            var result = paramInfos[id];
            if (result == null)
            {
                result = new ParamInfo(deviceId, paramId, paramInfos[deviceId] ?? new DeviceInfo(deviceId, DeviceCategory.GcDevice));
                result.Name = paramId;
            }

            var info = result;

            var refInfo = refParamInfos[id];
            if (refInfo == null || !refInfo.IsValid) return info;

            var refParam = this.GetOrCreateParam<Panel.Common.Param>(deviceId, deviceNumber, refInfo.IdInfo.RefParamId, factory, @params);
            if (!refParam.IsReal)
                refParam.IsRefParamDummy = true;
            refParam.IsRefParam = true;

            var retult = GetRefInfo(refParam, refInfo) ?? paramInfos[id] ?? info;

            refParam.PropertyChanged += (sender, args) =>
            {
                var changeArgs = args as PropertyChangedEventArgsEx;
                // Changes that report the same old and new value (compared as object references)
                // are ignored.
                if (changeArgs != null && changeArgs.NewValue == changeArgs.OldValue) return;

                if (args.PropertyName != nameof(Panel.Common.Param.Measured) && args.PropertyName != nameof(Panel.Common.Param.Assigned) && args.PropertyName != nameof(Panel.Common.Param.Tag))
                    return;

                // The update runs on a worker thread and looks up the dependent parameter in this
                // instance's Params, not in @params. It stops when the parameter is missing or is
                // the sender itself.
                PanelThreadHelper.QueueUserWorkItem(() =>
                {
                    if (args.PropertyName == nameof(Panel.Common.Param.IsReal))
                    {
                        return;
                    }


                    var param = Params[deviceId, deviceNumber, paramId];
                    if (param == null || param == sender) return;

                    if (args.PropertyName == nameof(Panel.Common.Param.Tag))
                    {
                        // When the ref parameter's Tag is cleared, the dependent gets a clone of
                        // its own descriptor instead of a new one from the ref entry.
                        if (refParam.Tag == null)
                        {
                            param.Info = param.Info.Clone();
                        }
                        return;
                    }

                    // Otherwise the ref parameter's value selects the descriptor again. If the ref
                    // entry has none for that value, a plain descriptor copying the name, device
                    // name and type of the earlier result is used.
                    param.Info = GetRefInfo(refParam, refInfo) ?? new ParamInfo(retult.Device.Name, retult.Name, new DeviceInfo(retult.Device.Name, DeviceCategory.GcDevice, "")) { Type = retult.Type };
                });
            };

            return retult;
        }

        /// <summary>
        /// The ref entry is indexed by Assigned if set, else by Measured, else by 0. For example,
        /// Assigned = 2 selects refInfo[2].
        /// </summary>
        private ParamInfo GetRefInfo(Panel.Common.Param refParam, RefParamInfo refInfo)
        {
            return refInfo[
                                Convert.ToInt32(refParam.Assigned != null
                                    ? ToInt(refParam.Assigned)
                                    : (refParam.Measured != null ? ToInt(refParam.Measured) : 0))];
        }

        /// <summary>
        /// Ints pass straight through. For any other IEnumerable, the first element is converted,
        /// so an int array {3, 4} gives 3 and an empty one gives Convert.ToInt32(null), which is 0.
        /// Any conversion error also yields 0.
        /// </summary>
        private int ToInt(object value)
        {
            try
            {
                if (value is int) return (int)value;
                var collection = value as IEnumerable;
                if (collection != null) return Convert.ToInt32(collection.Cast<object>().FirstOrDefault());
                return Convert.ToInt32(value);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Raw received bytes for diagnostic logging. RaiseRx skips the call when no handler is
        /// attached.
        /// </summary>
        public event Action<IDiagnosticLogSupport, ArraySegment<byte>> DiagDataRx;

        private void RaiseRx(ArraySegment<byte> buffer)
        {
            if (DiagDataRx == null) return;
            DiagDataRx(this, buffer);
        }

        public event Action<IDiagnosticLogSupport, ArraySegment<byte>> DiagDataTx;

        private void RaiseTx(ArraySegment<byte> buffer)
        {
            if (DiagDataTx == null) return;
            DiagDataTx(this, buffer);
        }

        /// <summary>
        /// PacketReaded raises this once for each parsed command, passing the command's text form.
        /// </summary>
        public event Action<IDiagnosticLogSupport, string> DiagDataTextRx;

        protected virtual void RaiseTextRx(string text)
        {
            var onDiagDataTextRx = DiagDataTextRx;
            if (onDiagDataTextRx != null) onDiagDataTextRx(this, text);
        }

        public event Action<IDiagnosticLogSupport, string> DiagDataTextTx;

        protected virtual void RaiseTextTx(string text)
        {
            var onDiagDataTextTx = DiagDataTextTx;
            if (onDiagDataTextTx != null) onDiagDataTextTx(this, text);
        }

        /// <summary>
        /// Returns the channel's Assigned value as a double, or GetDefaultAnalysisTime when the
        /// channel has no entry. A null Assigned converts to 0.
        /// </summary>
        public double GetAnalysisTime(int channel)
        {
            Param result;

            if (_analysisTimeParams.TryGetValue(channel, out result))
            {
                return Convert.ToDouble(result.Assigned);
            }
            return GetDefaultAnalysisTime();
        }

        /// <summary>
        /// Overridable default of 30, used for any channel without an analysis-time parameter.
        /// </summary>
        protected virtual double GetDefaultAnalysisTime()
        {
            return 30;
        }
        /// <summary>
        /// The value is sent with the RealtimeClearFlag type. A channel not in _analysisTimeParams
        /// gets a new "H" parameter just for this write.
        /// </summary>
        void IMultipleStopSource.SetAnalysisTime(int channel, double time)
        {
            Param param;
            if (!_analysisTimeParams.TryGetValue(channel, out param))
            {
                param = new Param("H", channel, AnalysisTimeParamId, ParamInfos, this);
            }
            param.Assigned = time;
            WriteParams(new ParamBundle(param, ParamType.RealtimeClearFlag));
        }
        public IInstrumentUnits Units
        {
            get { return _units; }
        }
        public Panel.Common.Params LoadModeParams(string xml)
        {
            // The first pass uses the serializer. If it yields no parameters, the XML is re-read
            // from a new reader and parsed by Panel1ModeParser. Setting XmlResolver to null stops
            // external resources being resolved while parsing.
            var reader = new StringReader(xml);
            // The collection is returned to the caller, who owns it from then on.
            var storedParameters = new Panel.Common.Params();
            {
                var paramInfos = new ParamInfos();
                LoadParamInfos(paramInfos);
                var refParamInfos = new RefParamInfos(paramInfos);
                Serializer.Deserialize(storedParameters, new XmlTextReader(reader) { XmlResolver = null }, ParamInfos, param => GetInfo(param.Id.DeviceId, param.Id.DeviceNumber, param.Id.ParamId, storedParameters, ParamInfos, refParamInfos, (s, i, arg3, arg4) => new Panel.Common.Param(param.Id.DeviceId, param.Id.DeviceNumber, param.Id.ParamId, paramInfos, this), true));

                if (storedParameters.Count == 0)
                {
                    reader = new StringReader(xml);
                    Panel1ModeParser.Parse(storedParameters, new XmlTextReader(reader) { XmlResolver = null }, ParamInfos, param =>
                        GetInfo(param.Id.DeviceId, param.Id.DeviceNumber, param.Id.ParamId, storedParameters, ParamInfos, refParamInfos, (s, i, arg3, arg4) => new Panel.Common.Param(param.Id.DeviceId, param.Id.DeviceNumber, param.Id.ParamId, paramInfos, this),true));
                }
                return storedParameters;
            }
        }
        public IModeInfo GetModeInfo(string xml)
        {
            return new ModeInfo(LoadModeParams(xml));
        }
        /// <summary>
        /// Builds a Command carrying only device id, number and parameter id, as the lookup key for
        /// GetOrCreateParam.
        /// </summary>
        public T AddParam<T>(string deviceId, int number, string paramId, Func<string, int, string, ParamInfo, T> factory) where T : Panel.Common.Param
        {
            var command = new Command
            {
                Device = new Device
                {
                    Id = deviceId,
                    Number = number
                },
                Param = new CommonPM3.Param
                {
                    Id = paramId
                }
            };

            return this.GetOrCreateParam(command, factory);
        }

        private void RaiseStageTimeChanged(int channel, TimeSpan time)
        {
            if (StageTimeChanged == null) return;
            StageTimeChanged(channel, time);
        }

        public event Action<int, TimeSpan> StageTimeChanged;

        public Panel.Common.Param AddParam(Panel.Common.Param param)
        {
            _params.Add(param);
            return param;
        }

        /// <summary>
        /// Ref parameters are not removed. They become non-real dummies instead, so the handlers
        /// GetInfo attached to them stay on the same object.
        /// </summary>
        public void RemoveParam(Panel.Common.Param param)
        {
            if (param == null) return;

            if (param.IsRefParam)
            {
                param.IsRefParamDummy = true;
                param.IsReal = false;
                return;
            }

            _params.Remove(param);
        }

        /// <summary>
        /// Iterates over a snapshot, so RemoveParam can change _params during the loop. Any
        /// exception is logged and swallowed, which ends the loop with the remaining matches still
        /// in place.
        /// </summary>
        private void RemoveParameters(Predicate<Panel.Common.Param> predicate)
        {
            try
            {
                foreach (var param in _params.ToArray().Where(p => predicate(p)))
                {
                    RemoveParam(param);
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this,ex,"{CDE937A2-EC6E-4829-A2FB-7C8F73A24D31}");
            }
        }

        /// <summary>
        /// Only the Hours and Minutes components are sent, so 7 h 30 min becomes "07:30" and 1 day
        /// 2 h becomes "02:00". The wake-up time and sleep mode go out as Realtime writes before
        /// the "SD" write. Any failure is logged and not rethrown.
        /// </summary>
        public void Sleep(TimeSpan sleepTime)
        {
            try
            {
                var standbyTime = string.Format("{0:00}:{1:00}", sleepTime.Hours, sleepTime.Minutes);
                var pWakeUpTime = new Panel.Common.Param("C", 1, "WakeUpTime", ParamInfos, this) { Assigned = standbyTime };
                var pSleepMode = new Panel.Common.Param("C", 1, "SleepMode", ParamInfos, this) { Assigned = 1 };
                var pIR = new Panel.Common.Param("N", 1, "SD", ParamInfos, this) { Measured = 0 };
                WriteParams(new ParamBundle(pWakeUpTime, ParamType.Realtime));
                WriteParams(new ParamBundle(pSleepMode, ParamType.Realtime));
                WriteParams(new ParamBundle(pIR));
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this,ex,"{514170B2-D39B-41B2-A622-5C48FD4947DE}");
            }
        }

        /// <summary>
        /// lite selects "GCR" instead of "SD"; both are written with Measured = 0 and the default
        /// bundle type.
        /// </summary>
        public void SwitchOff(bool lite)
        {
            var pIR = new Panel.Common.Param("N", 1, lite ? "GCR" : "SD", ParamInfos, this) { Measured = 0 };
            WriteParams(new ParamBundle(pIR));
        }

        /// <summary>
        /// Parses the mode with the same two-pass scheme as LoadModeParams, but in a parameter set
        /// that is disposed afterwards. It returns NaN when the start channel has no analysis-time
        /// parameter or when anything throws.
        /// </summary>
        public double GetModeAnalysisTime(string modeXml, int startChannel)
        {
            try
            {
                var reader = new StringReader(modeXml);
                using (var storedParameters = new Panel.Common.Params())
                {
                    var paramInfos = new ParamInfos();
                    LoadParamInfos(paramInfos);
                    var refParamInfos = new RefParamInfos(paramInfos);
                    Serializer.Deserialize(storedParameters, new XmlTextReader(reader) { XmlResolver = null }, ParamInfos, param => GetInfo(param.Id.DeviceId, param.Id.DeviceNumber, param.Id.ParamId, storedParameters, paramInfos, refParamInfos, (s, i, arg3, arg4) => new Panel.Common.Param(param.Id.DeviceId, param.Id.DeviceNumber, param.Id.ParamId, paramInfos, this), true));
                    if (storedParameters.Count == 0)
                    {
                        reader = new StringReader(modeXml);
                        Panel1ModeParser.Parse(storedParameters, new XmlTextReader(reader) { XmlResolver = null }, ParamInfos, param => GetInfo(param.Id.DeviceId, param.Id.DeviceNumber, param.Id.ParamId, storedParameters, paramInfos, refParamInfos, (s, i, arg3, arg4) => new Panel.Common.Param(param.Id.DeviceId, param.Id.DeviceNumber, param.Id.ParamId, paramInfos, this), true));
                    }
                    var at = storedParameters["H", startChannel, AnalysisTimeParamId];
                    return at == null ? double.NaN : Convert.ToDouble(at.Assigned);
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this,ex,"{AC993C3E-16D5-4194-BC29-5B634151AA45}");
                return double.NaN;
            }
        }

        public object Tag
        {
            get { return _tag; }
            set { SetProperty(ref _tag, value, () => Tag); }
        }

        public string Version
        {
            get { return _version; }
            // The change notification uses PeripheryVersionParamId as its property name.
            private set { SetProperty(ref _version, value, PeripheryVersionParamId); }
        }

        /// <summary>
        /// The flag is set before the write. The parameter is built with a fresh, empty ParamInfos.
        /// </summary>
        public void ResendData()
        {
            _resendDataFlag = true;
            WriteParams(new ParamBundle(new Panel.Common.Param("N", 1, "ReSendData", new ParamInfos(), this) { Measured = 1, Assigned = 1 })) ;
        }

        public InstrumentSettings Settings
        {
            get { return _settings; }
        }

        public bool IsOnAnalysis(int channel)
        {
            return _isOnAnalysis[channel - 1];
        }

        public string Model
        {
            get { return _model; }
            set { SetProperty(ref _model, value, () => Model); }
        }

        public string SerialNumber
        {
            get { return _serialNumber; }
            set { SetProperty(ref _serialNumber, value, () => SerialNumber); }
        }

        /// <summary>
        /// Lists a version entry for each device that has a version parameter, except the periphery
        /// device. The serial comes from the same device's "SerialNumber" parameter: null when that
        /// parameter is missing, empty when it has no value. The Msd is added only while connected.
        /// </summary>
        public IEnumerable<UnitVersion> GetVersions()
        {
            var result = new List<UnitVersion>();

            var _params = Params.Where(p => p.Id.ParamId == PeripheryVersionParamId && p.Id.DeviceId != PeripheryDeviceId).ToArray();
            foreach (var val in _params)
            {
                var param = Params[val.Id.DeviceId, val.Id.DeviceNumber, "SerialNumber"];

                result.Add(new Panel.Common.UnitVersion(val.Info.Device.Name + " - " + val.Id.DeviceNumber, param != null ? param.Assigned?.ToString() ?? "" : null, val.Measured?.ToString() ?? ""));
            }

            if (_msdProcessor != null && MsdProcessor.IsConnected)
            {
                result.Add(new UnitVersion(_msdDeviceName, _msdProcessor.Serial, _msdProcessor.Version));
            }
            return result;
        }

        public event Action<IInstrument> OnShutDown;
        public event Action<IInstrument> OnConnectionFailed;
        public event Action<IInstrument> OnDataCorrupted;

        /// <summary>
        /// The channel is passed on as StartChannel in the event arguments.
        /// </summary>
        protected virtual void RaiseStopped(int channel)
        {
            var multiStop = Stopped;
            if (multiStop != null) multiStop(this, new InstrumentMultiStartEventArgs() { StartChannel = channel });
        }
        private void RaiseConnectedStateChanged()
        {
            if (ConnectedStateChanged == null) return;
            ConnectedStateChanged(this, EventArgs.Empty);
        }
        /// <summary>
        /// The Msd is torn down, saving its mode to settings, before the instrument connection is
        /// closed.
        /// </summary>
        public virtual void Dispose()
        {
            DestroyMsd();
            Disconnect();
        }

        private readonly List<Panel.Common.Param> _valves = new List<Panel.Common.Param>();
    }
}
