/*
 * Control follows the connection. Connect attaches handlers to a client and opens it, and the
 * connected handler sends the identity requests. Unless the object is searching, it also sends the
 * instrument information request, and the reply builds the devices once and then raises
 * AllParametersLoaded. Incoming bytes pass through the receive encoder to ProcessPacket, which
 * checks the CRC and lets the serializer fill the registered packet objects. Commands gather
 * packets from the devices and their parts, and SendPacket sends them one at a time under the send
 * lock. RunMethod records the header of each method packet it sends, and ProcessPacket strikes
 * them off as replies arrive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Communication;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.MelsaNia.Communication;
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia
{
    /// <summary>
    /// The MelsaNia chromatograph over a TCP socket: DLE-framed packets (ProtocolEncoder) with the
    /// byte-sum CRC, read into the registered packets by PacketSerializer. On connect it asks for the
    /// identity (type, maker, firmware, serial), so the serial is known once the parameters are loaded,
    /// then for the instrument information (detectors, inlets, valves, autosamplers) and builds the
    /// devices from it. The system status packet drives the start channel's stage. The autosamplers' packets go to and come from the periphery bound to them.
    /// </summary>
    public class Instrument : NotifyPropertyChanged, IInstrument2, IGcInstrument, IPeripheralSupport, IDisposable
    {
        /// <summary>
        /// Serializes writes to the connection, so frames from different threads never interleave
        /// on the socket and the send encoder is used by one caller at a time.
        /// </summary>
        private readonly object _sendSync = new object();
        /// <summary>
        /// Guards the receive encoder, which is fed from the client's data callback.
        /// </summary>
        private readonly object _receiveSync = new object();
        /// <summary>
        /// Sending and receiving each use their own encoder instance, and each instance is only
        /// used under its own lock.
        /// </summary>
        private readonly ProtocolEncoder _sendEncoder = new ProtocolEncoder();
        private readonly ProtocolEncoder _receiveEncoder = new ProtocolEncoder();
        /// <summary>
        /// Created in the constructor with the three packets every instrument has; device packets
        /// are added to it later by AddDevice and InformationUpdated.
        /// </summary>
        private readonly PacketSerializer _serializer;
        private readonly InstrumentInformationPacket _informationPacket = new InstrumentInformationPacket();
        private readonly GcIdentityInformationPacket _identityPacket = new GcIdentityInformationPacket();
        private readonly SystemStatusPacket _statusPacket = new SystemStatusPacket();
        private readonly List<INamedDevice> _devices = new List<INamedDevice>();
        private readonly StartChannel _startChannel;
        /// <summary>
        /// Stays null until the instrument information arrives, and it is never reset afterwards,
        /// so the devices are built at most once per Instrument object.
        /// </summary>
        private Chromatograph _chromatograph;
        private Client _connection;
        private bool _isConnected;
        private bool _isAllParamsLoaded;
        private bool _isOnAnalysis;
        // Headers (M P C) of the method packets RunMethod sent that the instrument has not answered yet.
        private readonly List<int> _unanswered = new List<int>();
        /// <summary>
        /// Starts signalled, so nothing is pending before the first RunMethod; RunMethod replaces
        /// it with a new event for each method.
        /// </summary>
        private ManualResetEvent _methodAnswered = new ManualResetEvent(true);

        public Instrument()
        {
            // Params, infos and default settings exist from construction, so AddParam and
            // GetAnalysisTime work before Initialize supplies the real settings.
            Params = new Params();
            ParamInfos = new ParamInfos();
            Settings = new InstrumentSettings();
            _receiveEncoder.PacketReaded = ProcessPacket;
            // Deserialize can only fill packet types registered here or added later with
            // AddPackets.
            _serializer = new PacketSerializer(_informationPacket, _identityPacket, _statusPacket);
            _informationPacket.Updated += InformationUpdated;
            _identityPacket.Updated += IdentityUpdated;
            // The analysis time is passed as a callback, so the start channel reads the current
            // setting each time rather than a value copied now.
            _startChannel = new StartChannel(this, _statusPacket, () => GetAnalysisTime(0));
            _startChannel.StageChanged += (channel, args) => RaiseStageChanged(args);
            // The time is always reported for channel 0, matching StartChannelsCount of 1.
            _startChannel.TimeChanged += channel => { var handler = StageTimeChanged; if (handler != null) handler(0, channel.Time); };
        }

        #region Connection

        /// <summary> Only identity is asked for while searching. </summary>
        public bool IsSearching { get; set; }

        /// <summary> Raised once the serial number has been read. </summary>
        public event Action<Instrument, Client> InformationReaded;

        public void Connect(string connection)
        {
            // The connection string is parsed into an address and a port for a TCP client whose
            // own callback does nothing.
            var parameters = ConnectionParameters.Deserialize(connection);
            Connect(new ClientTcp(c => { }) { Ip = new IPAddress(parameters.Address), Port = parameters.Port });
        }

        public void Connect(Client connection)
        {
            // Handlers are attached before Open, so a Connected event raised during opening is not
            // missed.
            Attach(connection);
            connection.Open();
        }

        internal bool ConnectSync(Client connection)
        {
            Attach(connection);
            return connection.OpenSync();
        }

        private void Attach(Client connection)
        {
            // Detaches and closes any earlier client first, so its events no longer reach this
            // instrument.
            Disconnect();
            _connection = connection;
            _connection.Connected += ConnectionConnected;
            _connection.Disconnected += ConnectionDisconnected;
            _connection.ConnectionFailed += ConnectionFailed;
            _connection.DataReceived1 += DataReceived;
        }

        public void Disconnect()
        {
            var connection = _connection;
            if (connection == null)
                return;
            // The field is cleared before the handlers are removed; SendPacket copies the field
            // once, so after this point new sends find null and return.
            _connection = null;
            connection.Connected -= ConnectionConnected;
            connection.Disconnected -= ConnectionDisconnected;
            connection.ConnectionFailed -= ConnectionFailed;
            connection.DataReceived1 -= DataReceived;
            connection.Close();
            // Raises IsConnected and ConnectedStateChanged only if the instrument was connected.
            IsConnected = false;
        }

        private void ConnectionConnected(object sender, EventArgs e)
        {
            IsConnected = true;
            // One request per identity field; every reply lands in the same _identityPacket, and
            // IdentityUpdated tells them apart by RequestCode.
            foreach (var code in new[] { GcIdentityRequestCode.GCType, GcIdentityRequestCode.Manufacturer, GcIdentityRequestCode.FirmwareVersion, GcIdentityRequestCode.GCSerialNumber })
                SendPacket(new GcIdentityInformationPacket { RequestCode = code });
            // The information request is what leads to InformationUpdated and the building of the
            // devices.
            if (!IsSearching)
                SendPacket(new InstrumentInformationRequestPacket());
        }

        private void ConnectionDisconnected(object sender, EventArgs e)
        {
            IsConnected = false;
        }

        private void ConnectionFailed(object sender, EventArgs e)
        {
            var handler = OnConnectionFailed;
            if (handler != null) handler(this);
        }

        public bool IsConnected
        {
            get { return _isConnected; }
            private set
            {
                // The equality check keeps repeated Connected or Disconnected events from raising
                // change notifications twice.
                if (_isConnected == value)
                    return;
                _isConnected = value;
                RaisePropertyChanged("IsConnected");
                var handler = ConnectedStateChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }

        public bool IsGCConnected { get { return IsConnected; } }

        public event EventHandler ConnectedStateChanged;

        private void DataReceived(ArraySegment<byte> data)
        {
            lock (_receiveSync)
                _receiveEncoder.AddBytes(data);
        }

        private void ProcessPacket(ArraySegment<byte> packet)
        {
            try
            {
                // A frame with a bad CRC is logged at debug level and dropped, so it never counts
                // as an answer to a method packet.
                if (!Helpers.Crc.CheckCrc(packet))
                {
                    EventsLogger.Debug(this, "Неверная контрольная сумма пакета.");
                    return;
                }
                IPacket received;
                using (var stream = new MemoryStream(packet.Array, packet.Offset, packet.Count, false))
                    received = _serializer.Deserialize(stream);
                // An autosampler is matched when the deserialized packet is one of its own, and
                // the raw frame bytes are passed on with its first flat param.
                var autosampler = _devices.OfType<Autosampler>().FirstOrDefault(a => a.Packets.Contains(received));
                var handler = PeripheralDataReceived;
                if (autosampler != null && handler != null)
                    handler(this, autosampler.FlatParams.FirstOrDefault(), packet.ToArray());
                // The instrument answers each method packet with the values it took.
                lock (_unanswered)
                    if (_unanswered.Remove(Header(packet.Array[packet.Offset], packet.Array[packet.Offset + 1], packet.Array[packet.Offset + 2])) && _unanswered.Count == 0)
                        _methodAnswered.Set();
            }
            catch (Exception e)
            {
                // Errors from deserialization or from the periphery handler are logged here and do
                // not reach the receive path.
                EventsLogger.Error(this, e, "{6f1c7f3e-2a0b-4c4e-9a55-7a1d0f2b8c41}");
            }
        }

        /// <summary> Writes the packet with its header and sends it framed. </summary>
        internal void SendPacket(IPacket packet)
        {
            var connection = _connection;
            // Nothing is sent while disconnected, and a null packet is skipped.
            if (connection == null || packet == null)
                return;
            lock (_sendSync)
            {
                var stream = new MemoryStream();
                // GetBuffer can be longer than the written data, so the segment is cut to the
                // stream's Length.
                _serializer.Serialize(stream, packet);
                connection.Write(_sendEncoder.EncodePacket(new ArraySegment<byte>(stream.GetBuffer(), 0, (int)stream.Length)));
            }
        }

        private void SendPackets(IEnumerable<IPacket> packets)
        {
            // A null sequence is treated as empty.
            foreach (var packet in packets ?? Enumerable.Empty<IPacket>())
                SendPacket(packet);
        }

        /// <summary> Sends a packet of the periphery (header, data, CRC) framed, when the param is an autosampler's. </summary>
        public void SendDataToPeripheral(Param param, byte[] data)
        {
            var connection = _connection;
            // The data is sent only when the param belongs to an autosampler. The bytes already
            // carry their header and CRC, so only framing is added.
            if (connection == null || !_devices.OfType<Autosampler>().Any(a => a.FlatParams.Any(p => p == param)))
                return;
            lock (_sendSync)
                connection.Write(_sendEncoder.EncodePacket(new ArraySegment<byte>(data)));
        }

        public event Action<IPeripheralSupport, Param, byte[]> PeripheralDataReceived;
        public event Action<IPeripheralSupport, Param> PeripheralLost;

        #endregion

        #region Devices

        /// <summary>
        /// Returns a copy, so callers can enumerate it while devices are being added.
        /// </summary>
        internal IEnumerable<IDevice> Devices { get { return _devices.ToArray(); } }

        /// <summary> Builds the devices the instrument reports, once per connection of this object. </summary>
        private void InformationUpdated(object sender, EventArgs e)
        {
            // Searching only needs the identity, so no devices are built then.
            if (_chromatograph != null || IsSearching)
                return;
            _chromatograph = new Chromatograph(this, _informationPacket);
            AddDevice(_chromatograph);
            AddDevice(_startChannel);
            AddDevice(new Oven(this, Settings));
            // Inlets and columns are numbered by slot, not by count. If only the second slot
            // reports a column, the result is Inlet 2 and Column 2.
            var columns = new[] { _informationPacket.Inlet1Column, _informationPacket.Inlet2Column, _informationPacket.Inlet3Column };
            for (var i = 0; i < columns.Length; i++)
                if (columns[i] != ColumnType.None)
                {
                    AddDevice(new Inlet(this, i + 1, _informationPacket, Settings));
                    AddDevice(new Column(i + 1, this));
                }
            var detectors = new[] { _informationPacket.FrontDetector, _informationPacket.BackDetector, _informationPacket.AuxDetector };
            for (var i = 0; i < detectors.Length; i++)
                if (detectors[i] != DetectorType.None)
                    AddDevice(new Detector(detectors[i], i + 1, this, (byte)(0x60 + i), _informationPacket, Settings));
            if (_informationPacket.ValveQuantity > 0)
            {
                // All valves share one status packet, registered with the serializer before the
                // valves are created.
                var valveStatusPacket = new ValveStatusPacket();
                _serializer.AddPackets(valveStatusPacket);
                for (var i = 1; i <= _informationPacket.ValveQuantity; i++)
                    AddDevice(new Valve(i, this, valveStatusPacket));
            }
            var autosamplers = new[] { _informationPacket.Autosampler1, _informationPacket.Autosampler2 };
            // Manual, external and valve injection have no autosampler device; any other type gets
            // one, with its own sequence status packet and the slot index as its number.
            for (var i = 0; i < autosamplers.Length; i++)
                if (autosamplers[i] != AutosamplerType.ManualInjection && autosamplers[i] != AutosamplerType.ExternalInjection && autosamplers[i] != AutosamplerType.ValveInjection)
                {
                    var sequenceStatusPacket = new AsSequenceStatusNotificationPacket();
                    _serializer.AddPackets(sequenceStatusPacket);
                    AddDevice(new Autosampler(this, (AutoSamplerNumber)i, autosamplers[i], sequenceStatusPacket));
                }
            // Runs after every device has registered its params, so each param gets its type and
            // category before AllParametersLoaded is raised.
            DescribeParams();
            IsAllParamsLoaded = true;
        }

        private void AddDevice(INamedDevice device)
        {
            _devices.Add(device);
            // The device's own packets and its parts' packets are registered together. Null
            // entries are dropped, and Distinct removes duplicate entries before AddPackets.
            var packets = (device.Packets ?? Enumerable.Empty<IPacket>())
                .Concat((device.DeviceParts ?? Enumerable.Empty<IDevicePart>()).Where(p => p != null).SelectMany(p => p.Packets ?? Enumerable.Empty<IPacket>()));
            _serializer.AddPackets(packets.Where(p => p != null).Distinct().ToArray());
        }

        private void IdentityUpdated(object sender, EventArgs e)
        {
            // Every identity reply refreshes these properties, whichever field it carried.
            RaisePropertyChanged("Model");
            RaisePropertyChanged("SerialNumber");
            RaisePropertyChanged("Version");
            // Only the serial-number reply raises InformationReaded, with the current client.
            if (_identityPacket.RequestCode != GcIdentityRequestCode.GCSerialNumber)
                return;
            var handler = InformationReaded;
            if (handler != null) handler(this, _connection);
        }

        private static string Text(string value)
        {
            // Strips NUL and space padding from both ends of the text fields.
            return value == null ? null : value.Trim('\0', ' ');
        }

        public string Model { get { return Text(_identityPacket.GCInformation); } }
        public string Manufacturer { get { return Text(_identityPacket.Manufacturer); } }
        public string SerialNumber { get { return Text(_identityPacket.GCSerrial); } }
        public string Version { get { return Text(_identityPacket.FirmwareVersion); } }

        public IEnumerable<UnitVersion> GetVersions()
        {
            // Returns an empty sequence.
            yield break;
        }

        /// <summary>
        /// Null until the instrument information has built the chromatograph.
        /// </summary>
        public IInstrumentUnits Units { get { return _chromatograph; } }

        public IMsdProcessor MsdProcessor { get; set; }
        public bool IsMsdPresent { get { return MsdProcessor != null; } }

        #endregion

        #region Params

        public string PluginId { get { return Plugin.Id; } }
        public InstrumentNamespace NameSpace { get { return InstrumentNamespace.Standart; } }

        public void Initialize(InstrumentSettings settings)
        {
            Settings = settings;
        }

        public InstrumentSettings Settings { get; private set; }

        public Params Params { get; private set; }
        public ParamInfos ParamInfos { get; private set; }

        public T AddParam<T>(string deviceId, int number, string paramId, Func<string, int, string, ParamInfo, T> factory) where T : Param
        {
            // A param already registered under the same device, number and id is reused if it is
            // of type T.
            var param = Params[deviceId, number, paramId] as T;
            if (param != null)
                return param;
            var info = ParamInfos[deviceId, paramId];
            // A missing info is created with the param id as its name. It joins the device's
            // existing info if there is one, and otherwise a new device info of Unknown category.
            if (info == null)
                ParamInfos.Add(info = new ParamInfo(deviceId, paramId, ParamInfos[deviceId] ?? new DeviceInfo(deviceId, DeviceCategory.Unknown)) { Name = paramId });
            param = factory(deviceId, number, paramId, info);
            Params.Add(param);
            return param;
        }

        public void RemoveParam(Param param)
        {
            Params.Remove(param);
        }

        /// <summary>
        /// Gives each param's info what its attribute says: an [AssignedParameter] value belongs to the
        /// method, a detector's measured signal S is a channel to record.
        /// </summary>
        private void DescribeParams()
        {
            foreach (var param in Params.OfType<ParamPropertyWrapper>().ToArray())
            {
                // The type comes from the Assigned value when an assigned getter exists, and
                // otherwise from Measured. A type already set is kept, and a null value leaves it
                // unset.
                var value = param.AssignedGetter != null ? param.Assigned : param.Measured;
                param.Info.Type = param.Info.Type ?? value?.GetType();
                if (param.AssignedGetter != null)
                    param.Info.Category |= ParamCategory.Mode;
                // Only a detector's "S" param becomes an integrable channel.
                if (param.Id.ParamId == "S" && param.OwnerDevice is Detector)
                {
                    param.Info.Category |= ParamCategory.IsChannel;
                    param.Info.Integrable = true;
                }
            }
        }

        private void LoadParamInfos(ParamInfos infos)
        {
            // Copies this instrument's infos into the given collection only where the id is
            // missing there, so entries already in the target are kept.
            foreach (var info in ParamInfos.ToArray())
                if (infos[info.Id] == null)
                    infos.Add(info);
        }

        public bool IsAllParamsLoaded
        {
            get { return _isAllParamsLoaded; }
            private set
            {
                // Unlike IsConnected, there is no equality check, so every assignment of true
                // raises AllParametersLoaded again.
                _isAllParamsLoaded = value;
                var handler = AllParametersLoaded;
                if (value && handler != null) handler(this);
            }
        }

        public event Action<IInstrument> AllParametersLoaded;

        #endregion

        #region Commands

        /// <summary> Sends every device's configuration. </summary>
        public void RunConfig()
        {
            // The packets of all devices are collected into an array before any is sent.
            SendPackets(_devices.SelectMany(d => d.TransferConfig() ?? Enumerable.Empty<IPacket>()).ToArray());
        }

        /// <summary> Sends every device's method settings, its parts' (heaters, gases) among them. </summary>
        public void ResendData()
        {
            SendPackets(ModePackets());
        }

        private IPacket[] ModePackets()
        {
            // Device by device in _devices order: the device's own mode packets first, then those
            // of its parts.
            return _devices.SelectMany(d => (d.TransferMode() ?? Enumerable.Empty<IPacket>())
                .Concat((d.DeviceParts ?? Enumerable.Empty<IDevicePart>()).Where(p => p != null).SelectMany(p => p.TransferMode() ?? Enumerable.Empty<IPacket>()))).ToArray();
        }

        private static int Header(byte m, byte p, byte c)
        {
            // Packs the three header bytes into one int. For example, M=0x10, P=0x02 and C=0x03
            // give 0x100203.
            return m << 16 | p << 8 | c;
        }

        public void Cooling()
        {
            // Only Heater and Gas parts are kept by HeatersAndGases, so the cast in the else
            // branch always sees a Gas.
            SendPackets(_devices.SelectMany(HeatersAndGases).SelectMany(h => h is Heater ? ((Heater)h).Cooling() : ((Gas)h).Cooling()).ToArray());
        }

        private static IEnumerable<object> HeatersAndGases(INamedDevice device)
        {
            return (device.DeviceParts ?? Enumerable.Empty<IDevicePart>()).Where(p => p is Heater || p is Gas);
        }

        /// <summary> Switches the detectors to measuring. </summary>
        public void Ignition()
        {
            // Sends the same detector start packets as Start, but leaves _isOnAnalysis unchanged
            // and does not raise Started.
            SendPackets(_devices.OfType<Detector>().SelectMany(d => d.Start()).ToArray());
        }

        #endregion

        #region Modes

        private IEnumerable<Param> GetModeParams(ModeType modeType)
        {
            return ModeHelper.GetParamsForMode(this, modeType, false);
        }

        public string GetModeXml(ModeType modeType)
        {
            return ModeHelper.GetModeXml(modeType, GetModeParams, PluginId, Version);
        }

        public void SetModeXml(ModeType modeType, string xml)
        {
            ModeHelper.SetModeXml(this, modeType, xml, LoadParamInfos);
            // After the method is loaded into the params, it is sent to the instrument straight
            // away.
            ResendData();
        }

        public string CheckMode(ModeType modeType, string xml, int startChannel)
        {
            // The extra check callback always returns null.
            return ModeHelper.CheckMode(this, modeType, xml, startChannel, (p1, p2) => null);
        }

        public string GetModeText
        {
            get { return ModeHelper.GetModeText(Params.ToList(), null, MsdProcessor); }
        }

        public Params LoadModeParams(string xml)
        {
            return ModeHelper.RestoreParams(xml, LoadParamInfos, new ParamInfoEngine(this), this);
        }

        public IModeInfo GetModeInfo(string xml)
        {
            return new ModeInfo(LoadModeParams(xml));
        }

        public double GetModeAnalysisTime(string modeXml, int startChannel)
        {
            // The start channel is passed on plus one, so channel 0 is asked for as 1.
            return GetModeInfo(modeXml).GetAnalysisTime(startChannel + 1);
        }

        public string GetColumnName(int startChannel)
        {
            return null;
        }

        #endregion

        #region Start channel

        public int InletsCount { get { return _devices.OfType<Inlet>().Count(); } }
        public int StartChannelsCount { get { return 1; } }
        public InstrumentStage[] Stage { get { return new[] { _startChannel.Stage }; } }
        public TimeSpan[] Time { get { return new[] { _startChannel.Time }; } }

        public bool IsOnAnalysis(int channel)
        {
            // The channel argument is ignored; one flag covers the single start channel.
            return _isOnAnalysis;
        }

        public double GetAnalysisTime(int channel)
        {
            // Every channel reads the same setting, and it is 10.0 when the setting is absent.
            return Settings.GetValue(StartChannel.AnalysisTimePropertyName, 10.0);
        }

        public void SetAnalysisTime(int channel, double time)
        {
            // The new time is stored in the settings and also pushed to the start channel, so both
            // hold the same value.
            Settings.SetValue(StartChannel.AnalysisTimePropertyName, time);
            _startChannel.AnalysisTime = time;
            var handler = AnalysisTimeChanged;
            if (handler != null) handler(this, channel, time);
        }

        /// <summary> Starts the detectors' measuring; the run itself is started at the instrument. </summary>
        public void Start(int startChannel)
        {
            SendPackets(_devices.OfType<Detector>().SelectMany(d => d.Start()).ToArray());
            _isOnAnalysis = true;
            var handler = Started;
            if (handler != null) handler(this, new InstrumentMultiStartEventArgs { StartChannel = startChannel });
        }

        public void Stop(int startChannel)
        {
            SendPackets(_devices.OfType<Detector>().SelectMany(d => d.Stop()).ToArray());
            _isOnAnalysis = false;
            var handler = Stopped;
            if (handler != null) handler(this, new InstrumentMultiStartEventArgs { StartChannel = startChannel });
        }

        /// <summary>
        /// Sends the method; the returned event is set once the instrument has answered every packet of it. Callers
        /// index the events by start channel (0 all, 1 the one start channel), so both are that event.
        /// </summary>
        public ManualResetEvent[] RunMethod(int startChannel = 0)
        {
            var packets = ModePackets();
            // A method with no packets returns an event that is already set.
            var answered = new ManualResetEvent(packets.Length == 0);
            lock (_unanswered)
            {
                // Headers left over from an earlier method are dropped. The new event is installed
                // before sending, so even a very fast reply finds its header pending.
                _unanswered.Clear();
                _unanswered.AddRange(packets.Select(p => Header(p.M, p.P, p.C)));
                _methodAnswered = answered;
            }
            SendPackets(packets);
            _startChannel.RunMethod();
            // Both entries are the same event, one for index 0 and one for start channel 1.
            return new[] { answered, answered };
        }

        private void RaiseStageChanged(StageChangedEventArgs args)
        {
            var handler = StageChanged;
            if (handler != null) handler(this, args);
        }

        public event StageChangedEventHandler StageChanged;
        public event Action<int, TimeSpan> StageTimeChanged;
        public event Action<IInstrument, int, double> AnalysisTimeChanged;
        public event InstrumentMultiStartEventHandler Started;
        public event InstrumentMultiStartEventHandler Stopped;
        public event InstrumentMultiStartEventHandler SequenceStarted;
        public event InstrumentMultiStartEventHandler SequenceStopped;
        public event Action<IMultipleStopSource> StartChannelsCountChanged;

        #endregion

        public object Tag { get; set; }
        public bool FindMode { get; set; }

        public event Action<IInstrument> OnShutDown;
        public event Action<IInstrument> OnConnectionFailed;
        public event Action<IInstrument, string> TroubleHappened;

        public void Dispose()
        {
            // Disconnecting first stops new packets from arriving while the devices are torn down.
            Disconnect();
            var lost = PeripheralLost;
            // The periphery is told that each autosampler is gone, identified by its first flat
            // param.
            if (lost != null)
                foreach (var autosampler in _devices.OfType<Autosampler>())
                    lost(this, autosampler.FlatParams.FirstOrDefault());
            _startChannel.Dispose();
            // The start channel was disposed just above, so it is left out here and disposed only
            // once.
            _devices.Where(d => d != _startChannel).ToList().ForEach(d => d.Dispose());
            _devices.Clear();
        }
    }
}
