/*
 * Drives one instrument over a TCP or serial Client: outgoing packets go through WritePacket, and
 * incoming bytes flow ClientDataReceived1 → _frameProcessor → PacketReaded → _packetSerializer →
 * ProcessPacket. ProcessPacket dispatches by reference against the packet instances registered in
 * the serializer, so the same objects that devices hold are both the received state and the
 * outgoing data. Devices are registered through AddDevice, which also registers their packets, and
 * unregistered through RemoveDevice. A session runs Connect, then ClientConnected (reset, base
 * devices, timers), then the first packet (SendDataRequest), then IdentifyPacket
 * (AllParametersLoaded, valves, gases), and ends in ClientDisconnected, which tears the dynamic
 * devices down. Firmware upload, protection and periphery plugin traffic reuse the same send and
 * receive paths.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Communication;
using Welnovel.Panel.Common.Helpers;
using NotifyPropertyChanged = Welnovel.Panel.Common.Helpers.NotifyPropertyChanged;
using Welnovel.Panel.Common.ParamsModelPresenter;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Common.Helpers;
using Welnovel.Panel.PM2.Helpers;
using Welnovel.Panel.PM2.Model;
using Welnovel.Panel.PM2.Properties;
using Column = Welnovel.Panel.PM2.Model.Column;
using Detector = Welnovel.Panel.PM2.Model.Detector;
using Thermostat = Welnovel.Panel.PM2.Model.Thermostat;

namespace Welnovel.Panel.PM2
{
	/// <summary>
	/// One instance owns one connection at a time; the start channels, base modules, columns and
	/// the packet set made in the constructor outlive reconnections, while detectors, gases,
	/// thermostats, valves and periphery devices are rebuilt for each session.
	/// </summary>
	public class Instrument : NotifyPropertyChanged, IPeripherySupport, IInstrument, IDisposable, IDiagnosticLogSupport, IPeripheryPluginMasterInstrument, IFirmwareUploadSupport, IEnvironmentSupport, IInstrumentSaveConfigSupport, ITrialSupport, IRebootSupport, IEmergencyInfoSupport, IPeripheralSupport, IInstrument2, IMultipleStartSource, IMultipleStartInstrument, IMultipleStopSource, IGcInstrument, ICollectingDataSupport, IProtectionSupport, IStartUpBlowingSupport, IPowerSupport
	{
		/// <summary>
		/// Sizes the _stage and _time arrays and the number of StartChannel devices; channels are
		/// numbered 1..8 and stored at indices 0..7.
		/// </summary>
		private const int MaxStartChannelsCount = 8;
		/// <summary>
		/// One second in milliseconds; it is the keep-alive period, the delay before rejected
		/// params are purged, the per-100-bytes factor of the method transfer timeout, the pause in
		/// SetModeXml and the per-poll wait of the firmware sector loop.
		/// </summary>
		private const int AliveInterval = 1000;
		/// <summary>
		/// Interval for the keep-alive packet that carries the session time in seconds; see
		/// ChromatographAliveMessage.
		/// </summary>
		private const int ChromatographAliveInterval = 5000;
		/// <summary>
		/// When no bytes arrive for this many milliseconds, the receive timer closes and reopens
		/// the client unless an upload is running; every received chunk re-arms it.
		/// </summary>
		private const int ReceiveTimeOut = 20000;

		/// <summary>
		/// Replaced by Connect(Client); null until the first connect, so IsConnected and Disconnect
		/// check for null.
		/// </summary>
		private Client _client;
		/// <summary>
		/// Holds the fixed packets from the constructor plus the packets that devices and
		/// processors add and remove at run time; Deserialize can only recognise packets currently
		/// registered here.
		/// </summary>
		private readonly PacketSerializer<byte> _packetSerializer;
		private readonly IsAlivePacket _isAlivePacket;
		private readonly ChromatographIsAlivePacket _chromatographIsAlivePacket;
		private readonly StatePacket _statePacket;
		private readonly ConfigPacket _configPacket;
		private readonly HeatersPacket _heatersPacket;
		private readonly ErrorPacket _errorPacket;
		private readonly MethodPacket _methodPacket;
		private readonly DetectorsPacket _detectorsPacket;
		private readonly AdditionalDetectorsPacket _additionalDetectorsPacket;
		private readonly BlockingPacket _blockingPacket;
		private readonly IgnitionPacket _ignitionPacket;
		private readonly MsdPacket _msdPacket;
		private readonly AmplifierRecognitionPacket _amplifierRecognitionPacket;
		private readonly ChromatographCommandPacket _chromatographCommandPacket;
		private readonly AfterBlowingPacket _afterBlowingPacket;
		private readonly CoolingPacket _coolingPacket;
		private readonly PeripheryConfigPacket _peripheryConfigPacket;
		private IdentifyPacket _identifyPacket;
		private readonly ValvePacket _valvePacket;
		private readonly StreamValvePacket _streamValvePacket;
		private readonly StreamValvePacketEx _streamValvePacketEx;
		private readonly StreamTapsMethodPacketEx _streamTapsMethodPacketEx;
		private readonly VersionsPacket1 _versionsPacket;
		private readonly IrgdCorrectionPacket _irgdCorrectionPacket;
		private readonly PowerLimitingPacket _powerLimitingPacket;
		private readonly SectorsQueryPacket _sectorsQueryPacket;
		private readonly TransmitterSectorQueryPacket _transmitterSectorQueryPacket;
		private readonly ProtectionPacket _protectionPacket;
		private readonly ConfirmationPacket _confirmationPacket;
		private readonly AlarmClockPacket _alarmClockPacket;
		private readonly InstrumentConfigPacket _instrumentLastConfigPacket;
		private readonly InstrumentCurrentConfigPacket _instrumentCurrentConfigPacket;
		private readonly VoltageDiagnosticsPacket _voltageDiagnosticsPacket;
		/// <summary>
		/// One packet per AmplifierDetectors value and number 0..3; CreateDetectors hands each
		/// detector the packet whose Number and SoftAmpType match its own.
		/// </summary>
		private readonly AmpSpecialInformationPacket[] _ampSpecialInformationPackets;
		/// <summary>
		/// Null between sessions; CreateDetectors fills it once per connection from the first
		/// AmplifierRecognitionPacket, and RemoveDetectors resets it on disconnect.
		/// </summary>
		private List<Detector> _detectors;
		private readonly TemperatureModule _temperatureModule;
		private readonly Params _params = new Params();
		private readonly GasModule _gasModule;
		private readonly ParamInfos _paramInfos;
		internal readonly Versions _versions;
		private Chromatograph _chromatograph;
		private List<Gas> _gases;
		private List<As> _autosamplers;
		private List<Autosampler> _autosamplersOld;
		private List<Hss> _hsses;
		private List<Dag> _dags;
		private List<Thermostat> _thermostats;
		private List<Column> _columns;
		private readonly ParamInfoEngine _paramInfoEngine;
		private readonly RefParamInfos _refParamInfos;
		private IPeripheryPlugin _currentAutosampler;
		private bool _isSequenceStarted;
		private IPeripheryPluginProcessor<Param> _peripheryProcessor;
		/// <summary>
		/// Last stage reported per start channel; index i is channel i + 1. ProcessStatePacket
		/// writes the elements in place, so the private setter is not used for those updates.
		/// </summary>
		private InstrumentStage[] _stage = new InstrumentStage[MaxStartChannelsCount];
		private readonly object _syncReceive = new object();
		/// <summary>
		/// Stage time per start channel, converted from StartChannel.StageTime minutes.
		/// </summary>
		private TimeSpan[] _time = new TimeSpan[MaxStartChannelsCount];
		/// <summary>
		/// Indexed by channel - 1 in RaiseStarted, RaiseStopped and IsOnAnalysis, so only channels
		/// 1..4 fit.
		/// </summary>
		private readonly bool[] _isOnAnalysis = new bool[4];
		private readonly List<IDevice<byte>> _devices = new List<IDevice<byte>>();
		private readonly List<StartChannel> _startChannels = new List<StartChannel>();
		private readonly List<Heater> _heaters = new List<Heater>();
		private InstrumentSettings _settings;
		private TapsProcessor _tapsProcessor;
		private readonly object _transferMethodSync = new object();
		/// <summary>
		/// Per-autosampler flag for the method transfer: TransferMethod sets it false and polls it,
		/// and TransferMethodCompleted sets it true from the receive path.
		/// </summary>
		private readonly Dictionary<As, bool> _methodConfirmations = new Dictionary<As, bool>();
		private InjectionPortsProcessor _injectionPortsProcessor;
		private List<ValveBase> _valves;
		private StreamTapsProcessor _streamTapsProcessor;
		private ProgrammingInlet _progarmmingInlet;
		private StreamThermoCabinet _thermoCabinet;
		private Tds _tds;
		private FlowSwitch _flowSwitch;
		private readonly PacketEvents _packetEvents = new PacketEvents();
		private string _lastFirmwareFile;
		public const string StartChannelDeviceId = "H";
		public const string AnalysisTimeParamId = "AnalysisTime";
		private const int TransferMethodTimeout = 5000;
		/// <summary>
		/// Set when the instrument reports SaveConfigurationProcessStop; SetProtection and
		/// RemoveProtection wait on it up to 15 s before rebooting and then reset it.
		/// </summary>
		private readonly ManualResetEvent _seveConfigEvent = new ManualResetEvent(false);
		private AdvancedValvesManager _advancedValvesManager;
		private bool _isTrialAsked;
		/// <summary>
		/// Returned by RunMethod; all three start set, are reset when a method transfer begins, and
		/// are set again when every packet is confirmed or when a StatePacket reports Wait, Stop or
		/// Startup.
		/// </summary>
		private readonly ManualResetEvent[] _runMethodEvents = { new ManualResetEvent(true), new ManualResetEvent(true), new ManualResetEvent(true) };
		private const string AS2MOldId = "AS2MOld";
		private readonly ConfirmationManager _confirmationManager = new ConfirmationManager();
		/// <summary>
		/// Turns true on the first ConfirmationPacket of a session and false on connect and
		/// disconnect; while false, SendWithConfirmation sends without waiting and returns false.
		/// </summary>
		private bool _isConfirmationEnabled;
		/// <summary>
		/// Restarted on every connect; its whole seconds are sent in the chromatograph alive
		/// packet.
		/// </summary>
		private readonly Stopwatch _sessionTimer = new Stopwatch();
		private readonly Stopwatch _valvesTimer = new Stopwatch();
		/// <summary>
		/// Keeps RaiseAllParametersLoaded to one successful call per connection; it is set only
		/// after that call returns, so an exception there lets the next IdentifyPacket retry.
		/// </summary>
		private bool _allParamsLoadedRaised;
		/// <summary>
		/// Set by a Chromatograph ChromatographLocked error and cleared on connect; both upload
		/// paths refuse to run while it is set.
		/// </summary>
		private bool _isChromatographLocked;
		private Timer _aliveTimer;
		private Timer _chromatographAliveTimer;
		private Timer _receiveTimer;
		/// <summary>
		/// Wait handles for WaitPacket keyed by packet instance; ProcessPacket sets the handle of
		/// each arriving packet, disconnect sets all of them to release waiters, and connect clears
		/// the map.
		/// </summary>
		private readonly ConcurrentDictionary<IPacket<byte>, ManualResetEvent> _packetsExpectation = new ConcurrentDictionary<IPacket<byte>, ManualResetEvent>();
		/// <summary>
		/// Keys are DeviceId concatenated with ParamId; AddParam refuses them and each change
		/// schedules RemoveRejected to drop params that already exist with those keys.
		/// </summary>
		private ObservableCollection<string> _rejectedParams = new ObservableCollection<string>();
		private bool _stateReaded;
		private readonly StreamTapsMethodPacket _streamTapsMethodPacket;
		private readonly StreamTapsStatePacket _streamTapsStatePacket;
		private Timer _rejectedTimer;
		private bool _streamTapsStateUpdated;
		/// <summary>
		/// False after connect; the first decoded packet of a session starts SendDataRequest, and
		/// the chromatograph alive timer stays silent until then.
		/// </summary>
		private bool _isFirstPacketReceived;
		/// <summary>
		/// Whole transmitter firmware image loaded by UploadTransmitter; sector requests are
		/// answered from it and stay unanswered while it is null.
		/// </summary>
		private byte[] _transmitterFirmware;
		/// <summary>
		/// True for about one AliveInterval after a SetTime is sent, so a CommandFirstConnection in
		/// that window does not send a second SetTime.
		/// </summary>
		private bool _setTimeSended;
		private string _model;
		private string _serialNumber;
		private bool _isUploading;
		private AmpFirmwarePacket[] _ampFirmwarePackets;
		private PressureSensor _pressureSensor;
		private Conditioner _conditioner;
		/// <summary>
		/// Shared 100 KiB output buffer, also used as the write lock; a MemoryStream over a fixed
		/// array cannot grow, so one encoded packet must fit in it or the write throws.
		/// </summary>
		private readonly byte[] _writeBuffer = new byte[1024 * 100];
		/// <summary>
		/// Construction order matters: the packet fields are assigned inside the list that seeds
		/// the serializer, so fields and serializer share instances, and devices come after the
		/// serializer because AddDevice registers their packets in it.
		/// </summary>
		public Instrument()
		{
			// Any addition to the rejected list re-arms the purge timer through
			// RejectedParamsChanged.
			_rejectedParams.CollectionChanged += RejectedParamsChanged;
			_rejectedTimer = new Timer(RemoveRejected);
			// _frameProcessor is a field initializer, so it already exists here; every complete
			// frame it assembles is passed to PacketReaded.
			_frameProcessor.PacketReaded = PacketReaded;
			// LoadParamInfos fills the new ParamInfos from the file, or writes the file if it is
			// missing, before RefParamInfos and ParamInfoEngine wrap it.
			LoadParamInfos(_paramInfos = new ParamInfos());
			_refParamInfos = new RefParamInfos(_paramInfos);
			_paramInfoEngine = new ParamInfoEngine(this);
			_isAlivePacket = new IsAlivePacket();
			_chromatographIsAlivePacket = new ChromatographIsAlivePacket();
			_statePacket = new StatePacket();
			// Each element is assigned to its field and registered for deserialization in one
			// step, so a received packet of one of these kinds updates the object that devices and
			// this class read.
			List<IPacket<byte>> packets = new List<IPacket<byte>>
			                              {
				                              (_amplifierRecognitionPacket = new AmplifierRecognitionPacket()),
				                              (_statePacket = new StatePacket()),
				                              (_configPacket = new ConfigPacket()),
				                              (_heatersPacket = new HeatersPacket()),
				                              (_methodPacket = new MethodPacket()),
				                              (_errorPacket = new ErrorPacket()),
				                              (_detectorsPacket = new DetectorsPacket()),
				                              (_additionalDetectorsPacket = new AdditionalDetectorsPacket()),
				                              (_blockingPacket = new BlockingPacket()),
				                              (_ignitionPacket = new IgnitionPacket()),
				                              (_msdPacket = new MsdPacket()),
				                              (_chromatographCommandPacket = new ChromatographCommandPacket()),
				                              (_afterBlowingPacket = new AfterBlowingPacket()),
				                              (_coolingPacket = new CoolingPacket()),
				                              (_peripheryConfigPacket = new PeripheryConfigPacket()),
				                              (_valvePacket = new ValvePacket()),
				                              (_streamValvePacket = new StreamValvePacket()),
				                              (_streamValvePacketEx = new StreamValvePacketEx()),
				                              (_streamTapsMethodPacketEx = new StreamTapsMethodPacketEx()),
				                              (_powerLimitingPacket = new PowerLimitingPacket()),
				                              (_sectorsQueryPacket = new SectorsQueryPacket()),
				                              (_transmitterSectorQueryPacket = new TransmitterSectorQueryPacket()),
				                              (_protectionPacket = new ProtectionPacket()),
				                              (_confirmationPacket = new ConfirmationPacket()),
				                              (_alarmClockPacket = new AlarmClockPacket()),
				                              (_versionsPacket = new VersionsPacket1()),
				                              (_irgdCorrectionPacket = new IrgdCorrectionPacket()),
				                              (_instrumentLastConfigPacket = new InstrumentConfigPacket()),
				                              (_instrumentCurrentConfigPacket = new InstrumentCurrentConfigPacket()),
				                              (_voltageDiagnosticsPacket = new VoltageDiagnosticsPacket()),
				                              (_streamTapsMethodPacket = new StreamTapsMethodPacket()),
				                              (_streamTapsStatePacket = new StreamTapsStatePacket()),
				                              (_identifyPacket = new IdentifyPacket())
			                              };
			List<AmpSpecialInformationPacket> ampSpecialInformationPackets = new List<AmpSpecialInformationPacket>();
			// Builds 4 packets per enum value, numbered 0..3; with N values of AmplifierDetectors
			// there are 4N packets, each registered with the serializer and kept for detector
			// lookup.
			foreach (AmplifierDetectors ampDectorType in Enum.GetValues(typeof (AmplifierDetectors)).OfType<AmplifierDetectors>())
			{
				for (byte i = 0; i < 4; i++)
				{
					AmpSpecialInformationPacket ampSpecialInformationPacket = new AmpSpecialInformationPacket
					{
						SoftAmpType = ampDectorType,
						Number = i
					};
					packets.Add(ampSpecialInformationPacket);
					ampSpecialInformationPackets.Add(ampSpecialInformationPacket);
				}
			}
			_ampSpecialInformationPackets = ampSpecialInformationPackets.ToArray();
			// The header factory supplies a fresh Pm2HeaderPacket that the serializer uses to
			// frame every packet.
			_packetSerializer = new PacketSerializer<byte>(() => new Pm2HeaderPacket(), packets.ToArray());

			// TemperatureModule comes first because PressureSensor and Chromatograph take it as a
			// dependency.
			_temperatureModule = AddDevice(() => new TemperatureModule(this, _versionsPacket, _configPacket));
			_pressureSensor = AddDevice(() => new PressureSensor(this, _temperatureModule));
			_gasModule = AddDevice(() => new GasModule(this, _versionsPacket));
			// Versions gets setters for SerialNumber, Model and Version, so these properties
			// change when it processes version and identify data.
			_versions = AddDevice(() => new Versions(this, _versionsPacket, s => SerialNumber = s, s => Model = s, s => Version = s, _identifyPacket));
			_chromatograph = AddDevice(() => new Chromatograph(this, _configPacket, _blockingPacket, _ignitionPacket, _protectionPacket, _errorPacket, _statePacket, _msdPacket, _voltageDiagnosticsPacket, _temperatureModule));
			// Start channels and heaters exist from construction; heaters are removed on
			// disconnect and recreated on connect, while start channels are kept.
			CreateStartChannels();
			CreateHeaters();
		}

		/// <summary>
		/// Timer callback on a pool thread: removes each param whose DeviceId + ParamId equals a
		/// rejected key, so a param with DeviceId "Gas" and ParamId "Flow" matches the key
		/// "GasFlow". ToArray snapshots first because RemoveParam changes _params.
		/// </summary>
		private void RemoveRejected(object state)
		{
			_params.Where(p => _rejectedParams.Contains(p.Id.DeviceId + p.Id.ParamId)).ToArray().ProcessAll(RemoveParam);
		}

		private void RejectedParamsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// One-shot timer with no period; each change restarts the delay, so a burst of
			// additions leads to one purge about one AliveInterval after the last addition.
			_rejectedTimer.Change(AliveInterval, 0);
		}

		/// <summary>
		/// Creates heaters 1..5; the loop variable is copied because a for-loop variable is shared
		/// by every closure that captures it.
		/// </summary>
		private void CreateHeaters()
		{
			for (int i = 1; i < 6; i++)
			{
				int number = i;
				_heaters.Add(AddDevice(() => new Heater(this, number, _heatersPacket)));
			}
		}

		private void RemoveHeaters()
		{
			// Iterates a copy because the lambda removes items from _heaters.
			_heaters.ToArray().ProcessAll(h =>
			{
				_heaters.Remove(h);
				RemoveDevice(h);
			});
		}

		/// <summary>
		/// Runs at most once per instance since _columns is never set back to null; both columns
		/// use the Oven thermostat. In ClientConnected it runs after CreateThermostats, so
		/// _thermostats exists; a failure is logged and leaves _columns null.
		/// </summary>
		private void CreateColumns()
		{
			if(_columns != null)
				return;
			try
			{
				Thermostat thermostat = _thermostats.FirstOrDefault(t => t.ThermostatType == Thermostats.Oven);
				_columns = new List<Column>
				           {
					           AddDevice(() => new Column(1, this, _configPacket, _settings, thermostat)),
					           AddDevice(() => new Column(2, this, _configPacket, _settings, thermostat))
				           };
			}
			catch(Exception e)
			{
				EventsLogger.Error(this, e, "{2F66D75D-FD3F-4448-83B3-2BB2B092E881}");
			}
		}

		/// <summary>
		/// Channel numbers 1..8; number is copied so each factory closure captures its own value.
		/// </summary>
		private void CreateStartChannels()
		{
			for (int i = 0; i < MaxStartChannelsCount; i++)
			{
				int number = i;
				_startChannels.Add(AddDevice(() => new StartChannel(number + 1, this, _methodPacket, _statePacket, _afterBlowingPacket)));
			}
		}

		public void Dispose()
		{
		}

		/// <summary>
		/// Columns and detectors receive _settings when they are built, so this must be called
		/// before they are created on connect.
		/// </summary>
		public void Initialize(InstrumentSettings settings)
		{
			_settings = settings;
		}

		public string PluginId
		{
			get { return "PM2"; }
		}

		public InstrumentNamespace NameSpace
		{
			get { return InstrumentNamespace.Standart; }
		}

		public Params Params
		{
			get { return _params; }
		}

		public ParamInfos ParamInfos
		{
			get { return _paramInfos; }
		}

		public InstrumentStage[] Stage
		{
			get { return _stage; }
			private set { SetProperty(ref _stage, value, "Stage"); }
		}

		public event StageChangedEventHandler StageChanged;

		public TimeSpan[] Time
		{
			get { return _time; }
			private set { SetProperty(ref _time, value, "Time"); }
		}

		/// <summary>
		/// Queued to a worker because SendWithConfirmation can block for up to three 5 s waits.
		/// </summary>
		void IMultipleStartInstrument.Start(int startChannel)
		{
			PanelThreadHelper.QueueUserWorkItem(() => SendWithConfirmation(new CommandPacket { Command = Command.StartAnalysis, StartChannel = startChannel }));
		}

		internal void SendPacket(IPacket<byte> packet)
		{
			WritePacket(packet);
		}

		/// <summary>
		/// Every packet is serialized at position 0 of the shared buffer and encoded in place; the
		/// stream position afterwards is the frame length written to the client. A disconnect stops
		/// the remaining packets of the call.
		/// </summary>
		private void WritePacket(params IPacket<byte>[] packets)
		{
			lock (_writeBuffer)
			{
				if(packets.Length == 0)
					return;
				using(MemoryStream stream = new MemoryStream(_writeBuffer))
					foreach (IPacket<byte> packet in packets)
					{
						if (_client == null || !_client.IsConnected)
							return;
						stream.Position = 0;
						_packetSerializer.Serialize(stream, packet);
						PacketEncoder.Encode(stream);
						_client.Write(new ArraySegment<byte>(_writeBuffer, 0, (int)stream.Position));
						// The diagnostic text event gets the encoded bytes as space-separated
						// two-digit hex.
						RaiseDataTextTx(_writeBuffer.Take((int)stream.Position));
					}
			}
		}

        /// <summary>
        /// With confirmations enabled each packet gets up to 3 attempts of 5 s, so at most 15 s per
        /// packet; the result is true only if confirmations are enabled and every packet was
        /// confirmed. When disabled, packets go straight out and the result is false. TakeWhile
        /// drops the remaining packets once the link is down.
        /// </summary>
        internal bool SendWithConfirmation(params IPacket<byte>[] packets)
        {
            bool result = true;
            foreach (IPacket<byte> packet in packets.TakeWhile( packet=> IsConnected))
            {
                try
                {
	                if (_isConfirmationEnabled)
	                {
		                bool confirmationResult = false;
		                for (int repeat = 0; repeat < 3; repeat++)
		                {
			                if (!IsConnected)
				                break;
			                EventsLogger.Info(this, "Отправка пакета 0X{0:X2}, попытка {1} из {2}", packet.Id, repeat + 1, 3);
			                // The write runs on a worker while this thread blocks in
			                // WaitConfirmation for up to TransferMethodTimeout.
			                PanelThreadHelper.QueueUserWorkItem(() => SendPacket(packet));
			                if (_confirmationManager.WaitConfirmation(packet, TransferMethodTimeout))
			                {
				                confirmationResult = true;
				                break;
			                }
		                }
		                if (confirmationResult)
			                EventsLogger.Info(this,"Отправка пакета 0X{0:X2} подтверждена", packet.Id);
		                else
		                {
			                PanelLog.ErrorMessage("Нет подтверждения передачи пакета 0X{0:X2}", null, packet.Id);
			                result = false;
		                }
	                }
	                else
		                SendPacket(packet);
                }
                catch (Exception e)
                {
                    EventsLogger.Error(this, e, "{20B8A418-19A9-4EDA-8427-553E6E095F39}");
                }
            }
	        return result && _isConfirmationEnabled;
        }

        public void Stop(int startChannel)
		{
			PanelThreadHelper.QueueUserWorkItem(() => SendWithConfirmation(new CommandPacket { Command = Command.StopAnalysis, StartChannel = startChannel }));
		}

		/// <summary>
		/// Transfers the current method. Each IModeDevice supplies its packets (Distinct removes
		/// duplicates only within one device), followed in fixed order by the transmitter extension
		/// packets, the valve packets not marked Ignore, after-blowing and the method packet. The
		/// returned events are the shared _runMethodEvents array, set only if every packet was
		/// confirmed.
		/// </summary>
		public ManualResetEvent[] RunMethod(int startChannel = 0)
		{

			try
			{
				RunMethodProvider.RunMethod(startChannel);
				// Clears the error packet to code 0 with device As1, so a stale error is not
				// reported through GetEmergencyInfo during the transfer.
				_errorPacket.ErrorCode = 0;
				_errorPacket.DeviceCode = ErrorDeviceCode.As1;
				_runMethodEvents.ProcessAll(e => e.Reset());
				IEnumerable<IDevice<byte>> devices;
				// Snapshots the device list under its lock so devices added or removed during the
				// transfer do not disturb the loop.
				lock (_devices)
					devices = _devices.ToArray();
				PanelLog.InfoMessage("Передача режима");
				List<IPacket<byte>> pakcets = new List<IPacket<byte>>();
				foreach (IModeDevice<byte> modeDevice in devices.OfType<IModeDevice<byte>>())
				{
					pakcets.AddRange(modeDevice.TransferMode().Distinct().ToArray());
				}
				// The method packet is sent last, after every packet it may depend on has been
				// transferred.
				_methodPacket.Detectors = Detectors.All;
				if (_versions.DeviceType == Pm2DeviceType.ModK7000Transmitter)
				{
					pakcets.Add(_streamTapsMethodPacketEx);
					pakcets.Add(_streamValvePacketEx);
				}
				if (!_valvePacket.Ignore)
					pakcets.Add(_valvePacket);
				if (!_streamValvePacket.Ignore)
					pakcets.Add(_streamValvePacket);
				pakcets.Add(_afterBlowingPacket);
				pakcets.Add(_methodPacket);
				bool confirmationResult = true;
				for (int i = 0; i < pakcets.Count; i++)
				{
					// Progress runs from 0 up to below 100; for 5 packets it shows 0, 20, 40, 60
					// and 80, and the finally block resets it to 0.
					ProgressHelper.Percents = (double) i/pakcets.Count*100;
					if (!SendWithConfirmation(pakcets[i]))
						confirmationResult = false;
				}
				RaisePropertyChanged("Stage");
				if(confirmationResult)
				{
					_runMethodEvents.ProcessAll(e => e.Set());
					PanelLog.InfoMessage("Все пакеты подтверждены. Режим передан успешно.");
				}
				else
					PanelLog.InfoMessage("Не все пакеты подтверждены. Режим передан условно.");
				// If any packet was unconfirmed the events stay reset until a StatePacket reports
				// Wait, Stop or Startup.
				return _runMethodEvents;
			}
			finally
			{
				ProgressHelper.Percents = 0;
			}
		}

		/// <summary>
		/// Reloads ParamInfos from the file and then rebuilds Info for every existing param, so
		/// edits to the file take effect without recreating the params.
		/// </summary>
		public void RefreshParamInfos()
		{
			LoadParamInfos(ParamInfos);
			foreach (Param param in Params.ToArray())
			{
				param.Info = _paramInfoEngine.GetInfo(param, Params, _paramInfos, _refParamInfos, (s, i, arg3, arg4) => new Param(s, i, arg3, arg4, this));
			}
		}

		void IInstrument.RunConfig()
		{
			RunConfig(true, true);
		}

		/// <summary>
		/// sendCooling allows the cooling prompt and resendData asks the instrument to match
		/// parameters afterwards; SetModeXml passes false for both. Unlike RunMethod, the
		/// confirmation results are ignored here.
		/// </summary>
		private void RunConfig(bool sendCooling, bool resendData)
		{
			try
			{
				IEnumerable<IDevice<byte>> devices;
				lock (_devices)
					devices = _devices.ToArray();
				PanelLog.InfoMessage("Передача конфигурации");
				// Each IConfigDevice copies its settings into the shared packets before they are
				// collected below.
				foreach (IConfigDevice configDevice in devices.OfType<IConfigDevice>())
				{
					configDevice.TransferConfig();
				}
				List<IPacket<byte>> pakcets = new List<IPacket<byte>>(new IPacket<byte>[] { _configPacket, _detectorsPacket, _additionalDetectorsPacket, _blockingPacket, _ignitionPacket, _msdPacket });
				if (_versions.DeviceType == Pm2DeviceType.ModK7000Transmitter)
				{
					pakcets.Add(_irgdCorrectionPacket);
				}
				// The heaters packet is sent only after the instrument has filled it once this
				// session; ClientConnected clears IsInitialized.
				if (_heatersPacket.IsInitialized)
					pakcets.Add(_heatersPacket);
				else
				{
					EventsLogger.Info(this, "!!!!!!!HEaters Packet Not Initialized!!!!!!!!!");
				}
				// The cooling prompt is posted to the UI thread and does not block this transfer;
				// on consent the cooling packet is sent on a worker with confirmation.
				if (_coolingPacket.IsChangedManually && sendCooling)
					PanelThreadHelper.BeginInvoke(() =>
					                              MessageHelper.Confirm("Изменились параметры охлаждения. Передать их в прибор?", () => PanelThreadHelper.QueueUserWorkItem(() => SendWithConfirmation(_coolingPacket)), () => { }));
				if (_gases != null)
					pakcets.AddRange(_gases.SelectMany(g => g.Packets).OfType<GasRegulatorPacket>().Reverse().OfType<IPacket<byte>>().ToArray());
				pakcets.Add(_msdPacket);
				
				// Power limiting is sent only for the two K7000 device types.
				if (_versions.DeviceType == Pm2DeviceType.ModK7000Stream || _versions.DeviceType == Pm2DeviceType.ModK7000Transmitter)
					pakcets.Add(_powerLimitingPacket);
				for (int i = 0; i < pakcets.Count; i++)
				{
					ProgressHelper.Percents = (double) i/pakcets.Count*100;
					SendWithConfirmation(pakcets[i]);
				}
				if (resendData)
					ResendData();
				PanelLog.InfoMessage("Конфигурация передана");
			}
			finally
			{
				ProgressHelper.Percents = 0;
			}
		}

		public void Cooling()
		{
			PanelThreadHelper.QueueUserWorkItem(() =>
			{
				SendWithConfirmation(_coolingPacket);
				PanelLog.InfoMessage("Переданы параметры охлаждения");
			});
		}

		public void Ignition()
		{
			PanelThreadHelper.QueueUserWorkItem(() =>
			{
				SendWithConfirmation(new CommandPacket { Command = Command.Ignition});
				PanelLog.InfoMessage("Переданы параметры поджига");
			});
		}

		/// <summary>
		/// Ignores startChannel and returns the names of both columns joined by ", ", or an empty
		/// string before the columns exist.
		/// </summary>
		public string GetColumnName(int startChannel)
		{
			if(_columns == null)
				return string.Empty;
			return string.Join(", ", _columns.Select(c => c.Name));
		}

		/// <summary>
		/// Null parameters are ignored. TCP uses the numeric address as an IPAddress; FindMode
		/// selects the preparer without a message, and ConnectionFailed is silent in that mode too.
		/// COM opens the numbered port at 115200 baud with RTS handshake. Any other type throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public void Connect(string connection)
		{
			ConnectionParameters connectionParameters = ConnectionParameters.Deserialize(connection);
			if(connectionParameters == null)
				return;
			switch (connectionParameters.ConnectionType)
			{
				case ConnectionType.Tcp:
					Client client;
					if (FindMode)
					{
						client = new ClientTcp(PrepareConnectionHelper.PrepareConnection) {Ip = new IPAddress((long) connectionParameters.Address), Port = connectionParameters.Port};
					}
					else
					{
						client = new ClientTcp(PrepareConnectionHelper.PrepareConnectionWithMessage) { Ip = new IPAddress((long)connectionParameters.Address), Port = connectionParameters.Port };
					}
					Connect(client);
					break;
				case ConnectionType.Com:
					Connect(new ClientCom
					        {
						        BaudRate = 115200,
						        Port = ClientCom.PortName + connectionParameters.ComPort,
						        HandShake = Handshake.RequestToSend,
						        Cts = connectionParameters.Cts
					        });
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Handlers are detached before the old client is closed so its closing events do not reach
		/// this instance; the new client is opened only after its handlers are attached, so no
		/// early event is missed.
		/// </summary>
		public void Connect(Client connection)
		{
			if (_client != null)
			{
				_client.Connected -= ClientConnected;
				_client.Disconnected -= ClientDisconnected;
				_client.DataReceived1 -= ClientDataReceived1;
				_client.ConnectionFailed -= ConnectionFailed;
				_client.Close();
			}
			_client = connection;
			_client.Connected += ClientConnected;
			_client.Disconnected += ClientDisconnected;
			_client.DataReceived1 += ClientDataReceived1;
			_client.ConnectionFailed += ConnectionFailed;
			_client.Open();
		}

		/// <summary>
		/// Outside FindMode, shows the failed address (the IP for TCP, the port name for COM) and
		/// raises OnConnectionFailed.
		/// </summary>
		private void ConnectionFailed(object sender, EventArgs e)
		{
			if (FindMode)
				return;
			string address = string.Empty;
			ClientTcp clientTcp = sender as ClientTcp;
			if (clientTcp != null)
				address = clientTcp.Ip.ToString();
			ClientCom clientCom = sender as ClientCom;
			if (clientCom != null)
				address = clientCom.Port;
			MessageHelper.PopupMessage(string.Format("Не удалось подключиться к {0}", address));
			if (OnConnectionFailed != null)
				OnConnectionFailed(this);
		}

		/// <summary>
		/// Creates the handle on first use, then resets it, so only an arrival after this call
		/// counts. Returns true when the packet arrives within the timeout, and also when a
		/// disconnect sets every handle.
		/// </summary>
		private bool WaitPacket(IPacket<byte> packet, int timeout)
		{
			ManualResetEvent resetEvent;
			if(!_packetsExpectation.TryGetValue(packet, out resetEvent))
				_packetsExpectation[packet] = resetEvent = new ManualResetEvent(false);
			resetEvent.Reset();
			return resetEvent.WaitOne(timeout);
		}

		private void ConfirmPacketReceived(IPacket<byte> packet)
		{
			ManualResetEvent resetEvent;
			if (!_packetsExpectation.TryGetValue(packet, out resetEvent))
				return;
			resetEvent.Set();
		}

		/// <summary>
		/// Runs for every decoded packet on the receive path. Null means the serializer did not
		/// recognise the packet. Order matters: waiters are released first, and the first packet of
		/// a session starts the data request.
		/// </summary>
		private void ProcessPacket(IPacket<byte> packet)
		{
			if(packet == null)
				return;
			ConfirmPacketReceived(packet);
			if (!_isFirstPacketReceived)
			{
				SendDataRequest();
				_isFirstPacketReceived = true;
			}
			// Reports analysis times of channels 1 and 2 each time the method packet arrives.
			if(packet == _methodPacket)
			{
				RaiseAnalysisTimeChanged(1, _methodPacket.Channel1AnalysisTime);
				RaiseAnalysisTimeChanged(2, _methodPacket.Channel2AnalysisTime);
			}
			if (packet == _statePacket)
				ProcessStatePacket(_statePacket);
			if(packet == _amplifierRecognitionPacket)
				ProcessAmplifierRecognitionPacket(_amplifierRecognitionPacket);
			if(packet == _heatersPacket)
				ProcessHeatersPacket(_heatersPacket);
			if(packet == _errorPacket)
				ProcessErrorPacket(_errorPacket);
			if(packet == _configPacket)
				ProcessConfigPacket(_configPacket);
			if (packet == _chromatographCommandPacket)
				ProcessChromatographCommandPacket(_chromatographCommandPacket);
			if (packet == _peripheryConfigPacket)
				ProcessPeripheryConfigPacket(_peripheryConfigPacket);
			if (packet == _protectionPacket)
				ProcessProtectionPacket(_protectionPacket);
			if (packet == _transmitterSectorQueryPacket)
				ProcessTransmitterSectorsQueryPacket(_transmitterSectorQueryPacket);
			if (packet == _sectorsQueryPacket)
				ProcessSectorsQueryPacket(_sectorsQueryPacket);
			// The first ConfirmationPacket turns confirmed sending on for the rest of the session,
			// and each one updates the confirmation manager that waiters poll.
			if (packet == _confirmationPacket)
			{
				_isConfirmationEnabled = true;
				_confirmationManager.Update(_confirmationPacket);
			}
			// The indexer yields null when no firmware upload has registered a handle for this
			// packet.
			ManualResetEvent packetExpectation = _packetEvents[packet];
			if(packetExpectation != null)
				packetExpectation.Set();
			// On the first IdentifyPacket of a session, if the heaters packet has not yet been
			// filled, a worker requests packet id 90 again every 3 s until it arrives, the link
			// drops or an upload starts.
			if (!_allParamsLoadedRaised && packet is IdentifyPacket)
			{
				RaiseAllParametersLoaded();
				_allParamsLoadedRaised = true;
				if (!_heatersPacket.IsInitialized)
				{
					PanelThreadHelper.QueueUserWorkItem(() =>
					{
						RequestPacket(90);

						while (_client.IsConnected && !IsUploading && !WaitPacket(_heatersPacket, 3000))
							RequestPacket(90);
					});
				}
			}
			// The first StreamTapsStatePacket of a session rebuilds the valves, since the
			// transmitter branch of CreateValves waits for that state.
			if (packet is StreamTapsStatePacket && !_streamTapsStateUpdated)
			{
				_streamTapsStateUpdated = true;
				InitValves();
			}
			// Runs on every IdentifyPacket: the valves and gas count follow the device type, and
			// for a transmitter the gas-flow params and CValve1..CValve4 are rejected so they are
			// purged and never re-added.
			if (packet is IdentifyPacket)
			{
				InitValves();
				AdjustGases();
				if (_versions.DeviceType == Pm2DeviceType.ModK7000Transmitter)
				{
					_rejectedParams.Add("GasFlowDivision");
					_rejectedParams.Add("GasFlow");
					_rejectedParams.Add("GasSpeed");
					for (int i = 0; i < 4; i++)
					{
						_rejectedParams.Add(string.Format("CValve{0}", i+1));
					}
				}
				_gases.ProcessAll(g => g.IsTransmitter = _versions.DeviceType == Pm2DeviceType.ModK7000Transmitter? 1 : 0);
			}
			if (packet is StreamTapsStatePacket && _valves == null)
				InitValves();
		}

		/// <summary>
		/// A transmitter sector request also forces the device type to ModK7000Transmitter. Without
		/// a loaded image, a file prompt starts and the request stays unanswered. Otherwise, with
		/// 256-byte sectors and a 1000-byte image, sector 3 starts at 768 and gets min(256, 232) =
		/// 232 bytes, and progress steps by 100 / (1000 / 256) = 33 per sector.
		/// </summary>
		private void ProcessTransmitterSectorsQueryPacket(TransmitterSectorQueryPacket transmitterSectorQueryPacket)
		{
			EventsLogger.Debug(this, string.Format("Трансмиттер запрашивает сектор {0} {1}", transmitterSectorQueryPacket.SectorNumber, _versions.DeviceType));
			_versions.DeviceType = Pm2DeviceType.ModK7000Transmitter;
			if(_transmitterFirmware == null)
			{
				UploadTransmitter();
				return;
			}
			int readPos = transmitterSectorQueryPacket.SectorNumber*transmitterSectorQueryPacket.SectorData.Length;
			byte[] data = _transmitterFirmware.Skip(transmitterSectorQueryPacket.SectorNumber * transmitterSectorQueryPacket.SectorData.Length).Take(Math.Min(transmitterSectorQueryPacket.SectorData.Length, _transmitterFirmware.Length - readPos)).ToArray();
			SendPacket(new TransmitterSectorQueryPacket {SectorNumber = transmitterSectorQueryPacket.SectorNumber, SectorData = data});
			int progress = 100/(_transmitterFirmware.Length/transmitterSectorQueryPacket.SectorData.Length);
			ProgressHelper.Percents = transmitterSectorQueryPacket.SectorNumber*progress;
		}

		/// <summary>
		/// Runs on a worker with IsUploading set while the file dialog is open, which keeps the
		/// receive timer from reconnecting; a missing file leaves _transmitterFirmware unchanged.
		/// The whole image is read into memory at once.
		/// </summary>
		private void UploadTransmitter()
		{
			if(IsUploading)
				return;
			PanelThreadHelper.QueueUserWorkItem(() =>
			                                    {
				                                    IFirmwareService firmwareService = RaiseNeedFirmwareServices();
				                                    if(firmwareService == null)
					                                    return;
				                                    IsUploading = true;
				                                    string fileName = firmwareService.FileService.GetFileName(string.Empty, "Выберите файл прошивки");
				                                    if(!File.Exists(fileName))
				                                    {
					                                    IsUploading = false;
					                                    return;
				                                    }
				                                    using (FileStream firmwareFile = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				                                    {
					                                    _transmitterFirmware = new byte[firmwareFile.Length];
					                                    firmwareFile.Read(_transmitterFirmware, 0, _transmitterFirmware.Length);
				                                    }
				                                    IsUploading = false;
			                                    });
		}

		/// <summary>
		/// _gases holds gas 6 first and gas 1 last, so removing from the front until 4 remain drops
		/// gases 6 and 5 and keeps 4, 3, 2 and 1.
		/// </summary>
		private void AdjustGases()
		{
			if (_versions.DeviceType == Pm2DeviceType.ModK7000Transmitter)
			{
				while (_gases.Count > 4)
				{
					Gas gasToRemove = _gases.First();
					_gases.Remove(gasToRemove);
					RemoveDevice(gasToRemove);

				}
			}
		}

		/// <summary>
		/// Selects which valve packets RunMethod sends: a transmitter uses the stream valve packet,
		/// the stream type uses the classic and extended ones, and every other type uses only the
		/// classic one. The K7000 flags change the state and method packet layouts. Valves are then
		/// rebuilt.
		/// </summary>
		private void InitValves()
		{
			if (_versions.DeviceType == Pm2DeviceType.ModK7000Stream || _versions.DeviceType == Pm2DeviceType.ModK7000Transmitter)
			{
				EventsLogger.Info(this, "Имеем дело с потоковым хроматографом");
				_valvePacket.Ignore = _versions.DeviceType == Pm2DeviceType.ModK7000Transmitter;
				_streamValvePacket.Ignore = _versions.DeviceType == Pm2DeviceType.ModK7000Stream;
				_streamValvePacketEx.Ignore = _versions.DeviceType == Pm2DeviceType.ModK7000Transmitter;
				_statePacket.IsK7000 = true;
				_methodPacket.IsK7000 = true;
				_statePacket.IsTransmitter = _versions.DeviceType == Pm2DeviceType.ModK7000Transmitter;
				RemoveValves();
				CreateValves();
			}
			else
			{
				_valvePacket.Ignore = false;
				_streamValvePacket.Ignore = true;
				_streamValvePacketEx.Ignore = true;
				_statePacket.IsK7000 = false;
				_methodPacket.IsK7000 = false;
				RemoveValves();
				CreateValves();
			}

		}

		/// <summary>
		/// Asks the instrument to send the packet with the given id.
		/// </summary>
		private void RequestPacket(byte id)
		{
			CommandPacket commandPacket = new CommandPacket {Command = Command.PacketRequest, CommandData = new[] {id}};
			SendPacket(commandPacket);
		}

		/// <summary>
		/// On a worker: sends keep-alive and SetTime in one locked write, then requests data blocks
		/// 0..45 with a second byte of 0xFF. Progress moves by 100 / 46 per request, and the loop
		/// stops early when the link drops.
		/// </summary>
		private void SendDataRequest()
		{
			PanelThreadHelper.QueueUserWorkItem(() =>
			                                    {
				                                    CommandPacket setTimeCommandPacket = new CommandPacket {Command = Command.SetTime};
				                                    WritePacket(_isAlivePacket, setTimeCommandPacket);
				                                    _setTimeSended = true;
				                                    // Clears the SetTime flag after one AliveInterval,
				                                    // so only a CommandFirstConnection in that window
				                                    // skips its own SetTime.
				                                    PanelThreadHelper.LaunchTimer(() => _setTimeSended = false, 0, AliveInterval);
				                                    const int packetsCount = 46;
				                                    for (byte i = 0; i < packetsCount; i++)
				                                    {
					                                    if(!_client.IsConnected)
						                                    break;
					                                    ProgressHelper.Percents = ((double)100/packetsCount)*i;
					                                    CommandPacket commandPacket = new CommandPacket {Command = Command.GetData, CommandData = new[] { i, byte.MaxValue }};
					                                    SendPacket(commandPacket);
				                                    }
				                                    ProgressHelper.Percents = 0;
			                                    });
		}

		private void ProcessProtectionPacket(ProtectionPacket packet)
		{
		}

		/// <summary>
		/// A sector query outside an upload starts a full main firmware upload on a worker; during
		/// an upload, Upload itself handles sector queries through _packetEvents.
		/// </summary>
		private void ProcessSectorsQueryPacket(SectorsQueryPacket packet)
		{
			if(IsUploading)
				return;
			PanelThreadHelper.QueueUserWorkItem(() =>
			{
				IFirmwareService firmwareService = RaiseNeedFirmwareServices();
				if(firmwareService == null)
					return;
				Upload("Versions", 0, firmwareService);
			});
		}

		/// <summary>
		/// The channel index in the packet is the periphery channel number. Autosamplers, Dag, Hss
		/// and old As devices are added or removed to match each channel, while taps, stream
		/// valves, thermo box, Tds, programming inlet, flow switch and conditioner are only created
		/// here.
		/// </summary>
		private void ProcessPeripheryConfigPacket(PeripheryConfigPacket peripheryConfigPacket)
		{
			for (byte channel = 0; channel < peripheryConfigPacket.Channels.Length; channel++)
			{
				PeripheryId peripheryId = peripheryConfigPacket.Channels[channel];
				// As2M2 and As3D use the As device and the plugin identification protocol;
				// PeripheryId.As uses the older Autosampler device below.
				if(peripheryId == PeripheryId.As2M2 || peripheryId == PeripheryId.As3D)
				{
					AddAutosampler(channel);
				}
				else
				{
					RemoveAutosampler(channel);
				}
				if(peripheryId == PeripheryId.Gas)
				{
					AddDag(channel);
				}
				else
				{
					RemoveDag(channel);
				}
				if (peripheryId == PeripheryId.Hss)
				{
					AddHss(channel);
				}
				else
				{
					RemoveHss(channel);
				}
				if (peripheryId == PeripheryId.As)
				{
					AddAs(channel);
				}
				else
				{
					RemoveAs(channel);
				}
				if (peripheryId == PeripheryId.Taps)
				{
					CreateTapsProcessor(channel);
				}
				if (peripheryId == PeripheryId.StreamValve)
				{
					// A stream valve periphery also rebuilds the valves because the transmitter
					// valves come from the stream taps processor flags.
					CreateStreamTapsProcessor(channel);
					RemoveValves();
					CreateValves();
				}
				if (peripheryId == PeripheryId.StreamThermoBox)
				{
					CreateThermoCabinet();
				}
				if (peripheryId == PeripheryId.Tds)
				{
					CreateTds(channel);
				}
				if (peripheryId == PeripheryId.ProgrammingInlet)
				{
					CreateProgrammingInlet();
				}
				if (peripheryId == PeripheryId.FlowSwitch)
				{
					CreateFlowSwitch();
				}
				if (peripheryId == PeripheryId.Conditioner)
				{
					CreateConditioner(channel);
				}
			}
		}

		private void CreateConditioner(int channel)
		{
			// Conditioner number is 1 and the channel is the one that reported it.
			_conditioner = AddDevice(() => new Conditioner(this, 1, channel, _configPacket,_statePacket));
		}

		private void RemoveConditioner()
		{
			// RemoveDevice also removes the conditioner's params and packets and disposes it.
			var conditioner = _conditioner;
			if (conditioner == null) return;
			RemoveDevice(conditioner);
		}

		private void RemoveHss(byte channel)
		{
			if(_hsses == null)
				return;
			Hss hss = _hsses.FirstOrDefault(h => h.Channel == channel);
			if(hss == null)
				return;
			RemoveDevice(hss);
			_hsses.Remove(hss);
		}

		/// <summary>
		/// At most one Hss per channel; repeated config packets do not duplicate it.
		/// </summary>
		private void AddHss(byte channel)
		{
			if(_hsses == null)
				_hsses = new List<Hss>();
			if(_hsses.Any(h => h.Channel == channel))
				return;
			_hsses.Add(AddDevice(() => new Hss(this, channel, _configPacket)));
		}

		private void RemoveDag(byte channel)
		{
			if (_dags == null)
				return;
			Dag dag = _dags.FirstOrDefault(h => h.Channel == channel);
			if (dag == null)
				return;
			RemoveDevice(dag);
			_dags.Remove(dag);
		}

		/// <summary>
		/// At most one Dag per channel.
		/// </summary>
		private void AddDag(byte channel)
		{
			if (_dags == null)
				_dags = new List<Dag>();
			if (_dags.Any(h => h.Channel == channel))
				return;
			_dags.Add(AddDevice(() => new Dag(this, channel, _configPacket)));
		}

		/// <summary>
		/// Detaches the old autosampler, removes and disposes it, then reports its plugin lost with
		/// change = false when a plugin is bound to its first param.
		/// </summary>
		private void RemoveAs(byte channel)
		{
			if(_autosamplersOld == null)
				return;
			var asOldDevice = _autosamplersOld.FirstOrDefault(a => a.Channel == channel);
			if(asOldDevice == null)
				return;
			asOldDevice.DataReceived -= OldAutosamplerDataReceived;
			RemoveDevice(asOldDevice);
			_autosamplersOld.Remove(asOldDevice);
			IPeripheryPlugin autosamplerPlugin = PeripheryProcessor[asOldDevice.FlatParams.FirstOrDefault()];
			if(autosamplerPlugin == null)
				return;
			RaisePeripheryLost(autosamplerPlugin, false);
		}

		/// <summary>
		/// At most one old autosampler per channel. If the AS2MOld plugin exists, passive plugins
		/// are removed first and the plugin is bound to the device's first param.
		/// </summary>
		private void AddAs(byte channel)
		{
			if(_autosamplersOld == null)
				_autosamplersOld = new List<Autosampler>();
			if(_autosamplersOld.Any(a => a.Channel == channel))
				return;
			Autosampler autosampler = AddDevice(() => new Autosampler(this, channel, _configPacket));
			autosampler.DataReceived += OldAutosamplerDataReceived;
			_autosamplersOld.Add(autosampler);
			IPeripheryPlugin plugin = PeripheryProcessor.GetPlugin(AS2MOldId);
			if(plugin != null)
			{
				RemovePassivePeriphery();
				PeripheryProcessor[autosampler.FlatParams.FirstOrDefault()] = plugin;
				RaisePeripheryConnected(plugin, AS2MOldId);
			}
		}

		private void OldAutosamplerDataReceived(Autosampler autosampler)
		{
		}

		/// <summary>
		/// Created once per session; its packets go straight into the serializer rather than
		/// through AddDevice, so only RemoveTapsProcessor unregisters them.
		/// </summary>
		private void CreateTapsProcessor(byte channel)
		{
			if (_tapsProcessor != null)
				return;
			_tapsProcessor = new TapsProcessor(this, channel, _powerLimitingPacket, _configPacket);
			_packetSerializer.AddPackets( _tapsProcessor.Packets.ToArray());
		}

		private void RemoveTapsProcessor()
		{
			if (_tapsProcessor == null)
				return;
			_packetSerializer.RemovePackets(_tapsProcessor.Packets.ToArray());
			_tapsProcessor.Dispose();
			_tapsProcessor = null;
		}

		/// <summary>
		/// A transmitter gets the extended method packet and other types the plain one; the choice
		/// and the device type are fixed when the processor is created.
		/// </summary>
		private void CreateStreamTapsProcessor(byte channel)
		{
			if (_streamTapsProcessor != null)
				return;
			_streamTapsProcessor = new StreamTapsProcessor(this, channel, _versions.DeviceType == Pm2DeviceType.ModK7000Transmitter ? _streamTapsMethodPacketEx : _streamTapsMethodPacket, _streamTapsStatePacket, _configPacket, _versions.DeviceType, _statePacket);
			_packetSerializer.AddPackets(_streamTapsProcessor.Packets.ToArray());
		}

		private void RemoveStreamTapsProcessor()
		{
			if (_streamTapsProcessor == null)
				return;
			_packetSerializer.RemovePackets(_streamTapsProcessor.Packets.ToArray());
			_streamTapsProcessor.Dispose();
			_streamTapsProcessor = null;
		}

		private void CreateProgrammingInlet()
		{
			_progarmmingInlet = AddDevice(() => new ProgrammingInlet(this, 1));
		}

		private void RemoveProgrammingInlet()
		{
			RemoveDevice(_progarmmingInlet);
		}

		private void CreateFlowSwitch()
		{
			_flowSwitch = AddDevice(() => new FlowSwitch(this, 1));
		}

		private void RemoveFlowSwitch()
		{
			RemoveDevice(_flowSwitch);
		}

		private void CreateThermoCabinet()
		{
			_thermoCabinet = AddDevice(() => new StreamThermoCabinet(this, 1));
		}

		private void RemoveThermoCabinet()
		{
			RemoveDevice(_thermoCabinet);
		}

		/// <summary>
		/// Replaces any existing Tds, removing the old device's params and packets first.
		/// </summary>
		private void CreateTds(int channel)
		{
			if(_tds != null)
				RemoveTds();
			_tds = AddDevice(() => new Tds(this, 1, _configPacket, channel));
		}

		private void RemoveTds()
		{
			RemoveDevice(_tds);
			_tds = null;
		}

		/// <summary>
		/// Needs both columns and gases, so it is retried from ClientConnected and every
		/// StatePacket until both exist; it takes the four lowest-numbered gases, 1..4.
		/// </summary>
		private void CreateInjectionPortsProcessor()
		{
			if(_injectionPortsProcessor != null)
				return;
			if(_columns == null || _gases == null)
				return;
			IOrderedEnumerable<Gas> gases = _gases.OrderBy(g => g.Number);
			_injectionPortsProcessor = new InjectionPortsProcessor(this, _columns, gases.Take(4));
		}

		private void RemoveInjectionPortsProcessor()
		{
			if (_injectionPortsProcessor == null)
				return;
			_injectionPortsProcessor.Dispose();
			_injectionPortsProcessor = null;
		}

		/// <summary>
		/// Handles commands that the instrument sends to the program; unknown values are only
		/// logged.
		/// </summary>
		private void ProcessChromatographCommandPacket(ChromatographCommandPacket packet)
		{
			switch (packet.Command)
			{
				case ChromatographCommands.SaveConfigurationProcessStart:
					PanelLog.InfoMessage(Resources.Instrument_StartSaveConfig);
					break;
				case ChromatographCommands.SaveConfigurationProcessStop:
					PanelLog.InfoMessage(Resources.Instrument_FinishSaveConfig);
					_seveConfigEvent.Set();
					break;
				case ChromatographCommands.ChromatographNotActive:
					if(!_isTrialAsked)
						RaisePasswordRequired(this);
					break;
				case ChromatographCommands.Start1:
					EventsLogger.Debug(this, string.Format("Выполняю команду хроматографа {0}", ChromatographCommands.Start1));
					// A repeated Start1 while channel 1 is already in analysis with running time
					// below 0.1 is ignored, so Started is not raised twice.
					if(_startChannels[0].IsInAnalysis && _startChannels[0].AnalysisRunningTime < 0.1)
						return;
					_valvesTimer.Reset();
					_valvesTimer.Restart();
					if(_valves != null)
					{
						// Only valves whose program has more than 4 entries are switched by time
						// through CheckValves; Stop1 drops the manager.
						_advancedValvesManager = new AdvancedValvesManager(_valves.Where(v => v.Program.Count > 4));
					}
					_startChannels[0].IsInAnalysis = true;
					RaiseStarted(1);
					PanelLog.InfoMessage(Resources.Instrument_Start, 1);
					break;
				case ChromatographCommands.Start2:
					EventsLogger.Debug(this, string.Format("Выполняю команду хроматографа {0}", ChromatographCommands.Start2));
					if(_startChannels[1].IsInAnalysis && _startChannels[1].AnalysisRunningTime < 0.1)
						return;
					_startChannels[1].IsInAnalysis = true;
					RaiseStarted(2);
					PanelLog.InfoMessage(Resources.Instrument_Start, 2);
					break;
				case ChromatographCommands.Stop1:
					EventsLogger.Debug(this, string.Format("Выполняю команду хроматографа {0}", ChromatographCommands.Stop1));
					_advancedValvesManager = null;
					// Stopped is raised only if the channel was actually in analysis, but the log
					// line is written every time.
					bool stopped = _startChannels[0].IsInAnalysis;
					_startChannels[0].IsInAnalysis = false;
					if(stopped)
						RaiseStopped(1);
					PanelLog.InfoMessage(Resources.Instrument_Stop, 1);
					break;
				case ChromatographCommands.Stop2:
					EventsLogger.Debug(this, string.Format("Выполняю команду хроматографа {0}", ChromatographCommands.Stop2));
					bool stopped1 = _startChannels[1].IsInAnalysis;
					_startChannels[1].IsInAnalysis = false;
					if(stopped1)
						RaiseStopped(2);
					PanelLog.InfoMessage(Resources.Instrument_Stop, 2);
					break;
				case ChromatographCommands.StartSequence1:
					RaiseSequenceStarted(1);
					PanelLog.InfoMessage(Resources.Instrument_StartSequence, 1);
					break;
				case ChromatographCommands.StartSequence2:
					RaiseSequenceStarted(2);
					PanelLog.InfoMessage(Resources.Instrument_StartSequence, 2);
					break;
				case ChromatographCommands.StopSequence1:
					RaiseSequenceStopped(1);
					PanelLog.InfoMessage(Resources.Instrument_StopSequence, 1);
					break;
				case ChromatographCommands.StopSequence2:
					RaiseSequenceStopped(2);
					PanelLog.InfoMessage(Resources.Instrument_StopSequence, 2);
					break;
				// Answers with SetTime unless one was sent in the last AliveInterval, then blocks
				// further SetTime for one more interval.
				case ChromatographCommands.CommandFirstConnection:
					if(!_setTimeSended)
						SendPacket(new CommandPacket { Command = Command.SetTime });
					_setTimeSended = true;
					PanelThreadHelper.LaunchTimer(() => _setTimeSended = false, 0, AliveInterval);
					PanelLog.InfoMessage("Первое подключение к хроматографу, после перезагрузки.");
					break;
				case ChromatographCommands.CommandRebooted:
					PanelLog.InfoMessage(Resources.Instrument_AbnormallyRebooted);
					break;
				case ChromatographCommands.CommandNeedReboot:
					PanelLog.InfoMessage("Хроматограф нуждается в перезагрузке.");
					break;
				// Sends the amplifier firmware frame whose Counter equals Data[0]; the frames are
				// built by the amplifier branch of Upload.
				case ChromatographCommands.CommandAmpReceiveFirmwarePacket:
					EventsLogger.Info(this, "Подтверждён кадр прошивки усилителя номер {0}", _chromatographCommandPacket.Data[0]);
					AmpFirmwarePacket ampFirmwarePacket = _ampFirmwarePackets.FirstOrDefault(p => p.Counter == _chromatographCommandPacket.Data[0]);
					if(ampFirmwarePacket != null)
						SendPacket(ampFirmwarePacket);
				break;
				case ChromatographCommands.CommandAmpFirmwareControl:
					// Data[0] is a status code from 0 to 6 shown as a popup; for code 1,
					// Data[1..4] is read as a UInt32 in host byte order.
					switch (_chromatographCommandPacket.Data[0])
					{
						case 0:
							MessageHelper.PopupMessage("Задача перепрошивания усилителя уже запущена.");
							break;
                        case 1:
							MessageHelper.PopupMessage("Усилителя с номером {0} нет в приборе.", BitConverter.ToUInt32(_chromatographCommandPacket.Data, 1));
							MessageHelper.PopupMessage("Неудачная попытка перехода усилителя в режим программирования.");
							break;
                        case 2:
							MessageHelper.PopupMessage("Неудачная попытка перехода усилителя в режим записи.");
							break;
						case 3:
							MessageHelper.PopupMessage("Неудачная попытка перехода усилителя в режим записи.");
							break;
						case 4:
							MessageHelper.PopupMessage("Неудачная попытка записи кадра в усилитель.");
							break;
						case 5:
							MessageHelper.PopupMessage("Неудачная прошивка усилителя.");
							break;
                        case 6:
							MessageHelper.PopupMessage("Прошивка усилителя завершилась успешно.");
							break;
					}
					break;
				case ChromatographCommands.ShowAnalytic:
					break;
				case ChromatographCommands.AlarmClock1:
					break;
				case ChromatographCommands.AlarmClock2:
					break;
				case ChromatographCommands.AstronomicalTimeAlarmClock:
					break;
				case ChromatographCommands.CommandConfirmation:
					break;
				case ChromatographCommands.CommandAmpWaitingFirmware:
					break;
				default:
					EventsLogger.Info(this, "Пришла неизвестная команда {0} !!!", (int) packet.Command);
					break;
			}
		}

		/// <summary>
		/// Detectors are created only on the first recognition packet of a session.
		/// </summary>
		private void ProcessAmplifierRecognitionPacket(AmplifierRecognitionPacket packet)
		{
			CreateDetectors(packet.Detectorrs);
		}

		/// <summary>
		/// Marks state as read, which the firmware upload loop waits for. A Wait, Stop or Startup
		/// stage releases RunMethod waiters. Channel 1 analysis is ended when the instrument stage
		/// leaves Analysis and PostAnalysis.
		/// </summary>
		private void ProcessStatePacket(StatePacket packet)
		{
			_stateReaded = true;
			if (packet.Stage == InstrumentStage.Wait || packet.Stage == InstrumentStage.Stop || packet.Stage == InstrumentStage.Startup)
			{
				_runMethodEvents.ProcessAll(e => e.Set());
			}
			for (int i = 0; i < _startChannels.Count; i++)
			{
				InstrumentStage currentStage = Stage[i];
				// A stage change is raised only for channels below StartChannelsCount; the event
				// carries the one-based channel number i + 1.
				if (currentStage != _startChannels[i].Stage && StartChannelsCount > i)
				{
					Stage[i] = _startChannels[i].Stage;
					RaiseStageChanged(new StageChangedEventArgs(i + 1, currentStage, Stage[i]));
				}
				// StageTime is in minutes, so 2.5 becomes 00:02:30.
				Time[i] = TimeSpan.FromMinutes(_startChannels[i].StageTime);
				RaiseStageTimeChanged(i, Time[i]);
			}
			if (_startChannels[0].IsInAnalysis && packet.Stage != InstrumentStage.Analysis && packet.Stage != InstrumentStage.PostAnalysis)
			{
				EventsLogger.Info(this, "Останавливаю анализ по смене этапа на {0}", packet.Stage);
				_startChannels[0].IsInAnalysis = false;
				RaiseStopped(1);
			}
			RaisePropertyChanged("Stage");
			RaisePropertyChanged("Time");
			CreateInjectionPortsProcessor();
			if (Stage[0] == InstrumentStage.Analysis)
			{
				// Timed valve switching is driven by incoming state packets, so it runs only as
				// often as they arrive.
				CheckValves(Time[0].TotalMinutes);
			}
		}

		private void CheckValves(double time)
		{
			// Copies the field once because the Stop1 handler can set it to null between the check
			// and the use.
			AdvancedValvesManager advancedValvesManager = _advancedValvesManager;
			if(advancedValvesManager == null)
				return;
			byte[] valveData;
			// GetValvesData decides whether a switch is due at this time; valveData[1] is what the
			// log reports as the valve.
			if(!advancedValvesManager.GetValvesData(time, out valveData))
				return;
			EventsLogger.Info(this, "Переключаю кран {0}  по времени {1}мин.", valveData[1], time);
			CommandPacket cmdPacket = new CommandPacket {Valves = valveData, Command = Command.ValveSwitch};
			SendPacket(cmdPacket);
		}

		private void ProcessConfigPacket(ConfigPacket packet)
		{
			// Thermostats follow the temperature mask of the last state packet; existing ones are
			// skipped.
			CreateThermostats(_statePacket.Temperatures);
		}

		private void ProcessErrorPacket(ErrorPacket packet)
		{
			// Only a Chromatograph ChromatographLocked error sets the lock flag; connect clears
			// it.
			if(packet.DeviceCode == ErrorDeviceCode.Chromatograph && packet.ErrorCode == (int)ChromatographError.ChromatographLocked)
				_isChromatographLocked = true;
			PanelLog.ErrorMessage(packet.GetError());
			// Only TemperaturesListChanged and ConfigurationChanged act, by asking the user and
			// then sending SaveTemperatures or SaveConfig; a code outside the listed cases throws,
			// and PacketReaded logs it.
			if (packet.DeviceCode == ErrorDeviceCode.Chromatograph)
				switch ((ChromatographError) packet.ErrorCode)
				{
					case ChromatographError.IgnitionImposible:
						break;
					case ChromatographError.FatalError:
						break;
					case ChromatographError.NoAnyMakeUpGas:
						break;
					case ChromatographError.LowDetectorTemperature:
						break;
					case ChromatographError.HydroGenNotSet:
						break;
					case ChromatographError.TdLassThenOven:
						break;
					case ChromatographError.NoReserveMemory:
						break;
					case ChromatographError.OneOfModulesDisconnected:
						break;
					case ChromatographError.Tcd1SpiralOveHeat:
						break;
					case ChromatographError.Tcd2SpiralOverHeat:
						break;
					case ChromatographError.Tcd1IncreaseOffset:
						break;
					case ChromatographError.Tcd2IncreaseOffset:
						break;
					case ChromatographError.FeyIsOff:
						break;
					case ChromatographError.OvenTempMoreThenBlocking:
						break;
					case ChromatographError.OvenMoreThanTd1:
						break;
					case ChromatographError.OvenMoreThanTd2:
						break;
					case ChromatographError.OneOfTemMoreThanBlocking:
						break;
					case ChromatographError.Tcd3SpiralOverHeat:
						break;
					case ChromatographError.Tcd3IncreaseOffset:
						break;
					case ChromatographError.PressureIncorrect:
						break;
					case ChromatographError.Ccd1SpiralOverHeat:
						break;
					case ChromatographError.Ccd1IncreaseOffset:
						break;
					case ChromatographError.Ccd2SpiralOverHeat:
						break;
					case ChromatographError.Ccd2IncreaseOffset:
						break;
					case ChromatographError.Ccd3SpiralOverHeat:
						break;
					case ChromatographError.Ccd3IncreaseOffset:
						break;
					case ChromatographError.DetectorsListChanged:
						break;
					case ChromatographError.WrongDetectorAddress:
						break;
					case ChromatographError.GasesListChanged:
						break;
					case ChromatographError.ValvesMissing:
						break;
					case ChromatographError.MethodRuningPrrohibited:
						break;
					case ChromatographError.TemeratureChannelHeaterFailure:
						break;
					case ChromatographError.ValveFailure:
						break;
					case ChromatographError.ChromatographLocked:
						break;
					case ChromatographError.EndToEndPacketRequired:
						break;
					case ChromatographError.TemperaturesListChanged:
						try
						{
							PanelThreadHelper.BeginInvoke(() => MessageHelper.Confirm(Resources.Instrument_TemperaturesList, () =>
							                                                                                                 {
									                                                                                              CommandPacket configPacket = new CommandPacket { Command = Command.SaveTemperatures };
									                                                                                              SendPacket(configPacket);
								                                                                                              })
							);
							break;
						}
						catch (Exception e)
						{
							EventsLogger.Error(this, e, "{0B6037D0-E29A-4D0B-A8F4-133255B8137B}");
						}
						break;
					case ChromatographError.ConfigurationChanged:
						try
						{
							PanelThreadHelper.BeginInvoke(() =>
							                              MessageHelper.Confirm("Изменилась конфигурация прибора. Сохранить изменения?", () =>
							                                                                                                               {
									                                                                                                            CommandPacket configPacket = new CommandPacket { Command = Command.SaveConfig };
									                                                                                                            SendPacket(configPacket);
								                                                                                                            }));
						}
						catch (Exception e)
						{
							EventsLogger.Error(this, e, "{16d7da59-5315-4ac2-bd30-6449554fc318}");	
						}
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
		}

		private void ProcessHeatersPacket(HeatersPacket packet)
		{
		}

		/// <summary>
		/// At most one As per channel; its data goes to PeripheryDataReceived.
		/// </summary>
		private void AddAutosampler(byte channel)
		{
			if(_autosamplers == null)
				_autosamplers = new List<As>();
			if(_autosamplers.Any(a => a.Channel == channel))
				return;
			var autosampler = AddDevice(() => new As(this, channel, _configPacket));
			autosampler.DataReceived += PeripheryDataReceived;
			_autosamplers.Add(autosampler);
		}

		private void PeripheryDataReceived(As @as)
		{
			byte[] data = @as.Data.Take(@as.Data.Length - 1).ToArray();
			var param = @as.FlatParams.FirstOrDefault();
			if (param == null) return;
			RaisePeripheralDataReceived(param, data);
			const int packetMinimalLength = 10;
			if(data.Length < 2)
				return;
			switch ((AutosamplerPacketType) data[0])
			{
				case AutosamplerPacketType.Identification:
					// The id is "10" plus data[1], so data[1] = 3 gives "10 3".
					string pluginId = string.Format("{0} {1}", packetMinimalLength, data[1]);
					IPeripheryPlugin autosamplerPlugin = PeripheryProcessor[param];
					// An active plugin that does not support the new id is unbound, its
					// PeripheryParams are removed and it is reported lost with change = true, so a
					// matching plugin can bind below.
					if(autosamplerPlugin is IActivePeripheryPlugin && !((IActivePeripheryPlugin) autosamplerPlugin).CheckSupport(pluginId))
					{
						RaisePeripheralLost(param);
						PeripheryProcessor.Remove(param);
						foreach (Param changedParam in Params.Where(p => p.Id.DeviceId == param.Id.DeviceId && p is PeripheryParam).ToArray())
						{
							RemoveParam(changedParam);
						}
						RaisePeripheryLost(autosamplerPlugin, true);
						autosamplerPlugin = null;
					}
					if(autosamplerPlugin == null)
					{
						autosamplerPlugin = PeripheryProcessor.GetPlugin(pluginId);
						if(autosamplerPlugin != null)
						{
							RemovePassivePeriphery();
							// Binding happens only if the param has no plugin yet; passive plugins
							// are dropped first because an active one takes over.
							if(PeripheryProcessor[param] == null)
							{
								PanelLog.InfoMessage("{0} {1} подключен.", param.Info.Device.Name, param.Id.DeviceNumber);
								PeripheryProcessor[param] = autosamplerPlugin;
								RaisePeripheryConnected(autosamplerPlugin, pluginId);
							}
						}
					}
					if(autosamplerPlugin != null)
						autosamplerPlugin.DataFromPerihery(data);
					break;
				case AutosamplerPacketType.TransmittionControl:
					EventsLogger.Debug(this, string.Format("Method transfer completed.. {0}", string.Join(" ", data.Select(b => b.ToString("X2")))));
					// A zero in data[1] marks a completed method transfer and releases the polling
					// in TransferMethod.
					if (data[1] == 0)
						TransferMethodCompleted(@as);
					break;
				case AutosamplerPacketType.Command:
				case AutosamplerPacketType.CompletionControl:
				case AutosamplerPacketType.ExternalButtonManipulation:
				case AutosamplerPacketType.TransferToPlugin:
					IPeripheryPlugin plugin = PeripheryProcessor[param];
					if(plugin != null)
						plugin.DataFromPerihery(data);
					break;
				default:
					EventsLogger.Debug(this, string.Format("Unknown PeripheryPacketType {0}", data[0].ToString("x2")));
					break;
			}
		}

		private void TransferMethodCompleted(As @as)
		{
			_methodConfirmations[@as] = true;
			var param = @as.FlatParams.FirstOrDefault();
			if(param == null)
				return;
			EventsLogger.Debug(this, string.Format("Метод передан {0} {1}", param.Info.Device.Name, param.Id.DeviceNumber));
		}

		/// <summary>
		/// Stops and unbinds every passive plugin and reports each lost with change = false; an
		/// exception is logged and skips the remaining plugins.
		/// </summary>
		private void RemovePassivePeriphery()
		{
			try
			{
				IPeripheryPlugin[] passivePlugins = PeripheryProcessor.Plugins.Where(p => p is IPassivePeripheryPlugin).ToArray();
				foreach (IPeripheryPlugin passivePlugin in passivePlugins)
				{
					passivePlugin.StopSequence();
					PeripheryProcessor.Remove(passivePlugin);
					RaisePeripheryLost(passivePlugin, false);
				}
			}
			catch (Exception e)
			{
				EventsLogger.Error(this, e, "{D0F2DAD5-3208-4E5F-9B09-7E83DC04AA00}");
			}
		}

		private void RemoveAutosampler(byte channel)
		{
			if(_autosamplers == null)
				return;
			As device = _autosamplers.FirstOrDefault(a => a.Channel == channel);
			if(device == null)
				return;
			device.DataReceived -= PeripheryDataReceived;
			RemoveAutosampler(device);
		}

		/// <summary>
		/// Reports the param and its plugin as lost, unbinds the plugin and removes the device from
		/// both the device list and _autosamplers.
		/// </summary>
		private void RemoveAutosampler(As autosampler)
		{
			if(autosampler == null)
				return;
			var param = autosampler.FlatParams.FirstOrDefault();
			RaisePeripheralLost(param);
			IPeripheryPlugin autosamplerPlugin = PeripheryProcessor[param];
			PeripheryProcessor.Remove(param);
			RaisePeripheryLost(autosamplerPlugin, false);
			RemoveDevice(autosampler);
			autosampler.Dispose();
			_autosamplers.Remove(autosampler);
		}

		/// <summary>
		/// After this, _autosamplers is null until AddAutosampler runs again.
		/// </summary>
		private void RemoveAutosamplers()
		{
			if(_autosamplers == null)
				return;
			foreach (As t in _autosamplers.ToArray())
			{
				RemoveAutosampler(t);
			}
			_autosamplers.Clear();
			_autosamplers = null;
		}

		private void RemoveOldAutosamplers()
		{
			if(_autosamplersOld == null)
				return;
			foreach (Autosampler autosampler in _autosamplersOld.ToArray())
			{
				RemoveAs(autosampler.Channel);
			}
		}

		private void RemoveHsses()
		{
			if (_hsses == null)
				return;
			foreach (Hss hss in _hsses.ToArray())
			{
				RemoveHss(hss.Channel);
			}
		}

		/// <summary>
		/// Adds valves without checking for duplicates, so every caller runs RemoveValves first. A
		/// transmitter gets valves only after the first stream taps state and once the processor
		/// exists. Other types have valves 1..3 from Sign2 and valve 4 from Sign3, each present
		/// when its opened or closed flag is set.
		/// </summary>
		private void CreateValves()
		{
			try
			{
				if(_versions.DeviceType == Pm2DeviceType.ModK7000Transmitter)
				{
					if(!_streamTapsStateUpdated)
						return;
					if(_valves == null)
						_valves = new List<ValveBase>();
					if(_streamTapsProcessor == null)
						return;
					for (int i = 1; i <= 6; i++)
					{
                        // Valve i maps to bit i - 1, so i = 3 checks flag value 4; Math.Pow is
                        // exact for these small powers.
                        var flag = (StreamTapsFlags)(int)Math.Pow(2, i - 1);
                        if (_streamTapsProcessor.StreamTapsFlags.HasFlag(flag))
                        {
                            int number = i;
                            _valves.Add(AddDevice(() => new StreamValve(number, this, _statePacket, _streamValvePacket)));
                        }
					}
				}
				else
				{
					if(_valves == null)
						_valves = new List<ValveBase>();
					if (_configPacket.Sign2.HasFlag(ConfigSign2.Valve1Opened) || _configPacket.Sign2.HasFlag(ConfigSign2.Valve1Closed))
					{
						_valves.Add(AddDevice(() => new Valve(1, this, _statePacket, _configPacket, _valvePacket)));
					}
					else
					{
						RemoveValve(1);
					}
					if (_configPacket.Sign2.HasFlag(ConfigSign2.Valve2Opened) || _configPacket.Sign2.HasFlag(ConfigSign2.Valve2Closed))
					{
						_valves.Add(AddDevice(() => new Valve(2, this, _statePacket, _configPacket, _valvePacket)));
					}
					else
					{
						RemoveValve(2);
					}
					if (_configPacket.Sign2.HasFlag(ConfigSign2.Valve3Opened) || _configPacket.Sign2.HasFlag(ConfigSign2.Valve3Closed))
					{
						_valves.Add(AddDevice(() => new Valve(3, this, _statePacket, _configPacket, _valvePacket)));
					}
					else
					{
						RemoveValve(3);
					}
					if (_configPacket.Sign3.HasFlag(ConfigSign3.Valve4Opened) || _configPacket.Sign3.HasFlag(ConfigSign3.Valve4Closed))
					{
						_valves.Add(AddDevice(() => new Valve(4, this, _statePacket, _configPacket, _valvePacket)));
					}
					else
					{
						RemoveValve(4);
					}
				}
			}
			catch (Exception e)
			{
				EventsLogger.Error(this, e, "{7408C528-3AE7-46A9-92C4-1271E9D2C03B}");
			}
		}

		/// <summary>
		/// After this, _valves is null, which lets ProcessPacket rebuild the valves on the next
		/// StreamTapsStatePacket.
		/// </summary>
		private void RemoveValves()
		{
			if (_valves != null)
			{
				RemoveDevice(_valves.OfType<IDevice<byte>>().ToArray());
				_valves.Clear();
				_valves = null;
			}
		}

		/// <summary>
		/// Removes only the valve with that number, leaving the list in place.
		/// </summary>
		private void RemoveValve(int number)
		{
			if (_valves == null)
				return;
			ValveBase valve = _valves.FirstOrDefault(v => v.Number == number);
			if(valve == null)
				return;
			RemoveDevice(valve);
			_valves.Remove(valve);
		}

		/// <summary>
		/// Built once per session and only after the columns exist. Gas pairs 1/2 and 5/6 use
		/// column 1 and 3/4 uses column 2; each SubGas takes the Gas before it as its parent. They
		/// are added 6 down to 1, which AdjustGases and RunConfig depend on.
		/// </summary>
		private void CreateGases()
		{
			try
			{
				if (_gases != null)
					return;
				if(_columns == null) return;
				_gases = new List<Gas>();
				var gas1 = new Gas(1, this, _statePacket, _methodPacket, _afterBlowingPacket, _coolingPacket, _ignitionPacket, _columns[0], _temperatureModule, _irgdCorrectionPacket);
				var gas2 = new SubGas(2, this, _statePacket, _methodPacket, _afterBlowingPacket, _coolingPacket, _ignitionPacket, _columns[0], _temperatureModule, gas1, _irgdCorrectionPacket);
				var gas3 = new Gas(3, this, _statePacket, _methodPacket, _afterBlowingPacket, _coolingPacket, _ignitionPacket, _columns[1], _temperatureModule, _irgdCorrectionPacket);
				var gas4 = new SubGas(4, this, _statePacket, _methodPacket, _afterBlowingPacket, _coolingPacket, _ignitionPacket, _columns[1], _temperatureModule, gas3, _irgdCorrectionPacket);
				var gas5 = new Gas(5, this, _statePacket,_methodPacket, _afterBlowingPacket, _coolingPacket, _ignitionPacket, _columns[0], _temperatureModule, _irgdCorrectionPacket);
				var gas6 = new SubGas(6, this, _statePacket, _methodPacket, _afterBlowingPacket, _coolingPacket, _ignitionPacket, _columns[0], _temperatureModule, gas5, _irgdCorrectionPacket);
				_gases.Add((Gas) AddDevice(() => gas6));
				_gases.Add(AddDevice(() => gas5));
				_gases.Add((Gas) AddDevice(() => gas4));
				_gases.Add(AddDevice(() => gas3));
				_gases.Add((Gas) AddDevice(() => gas2));
				_gases.Add(AddDevice(() => gas1));
			}
			catch (Exception e)
			{
				EventsLogger.Error(this, e, "{9E759C53-408B-48B8-8BD0-6BCBA08EC587}");
			}
		}

		private void RemoveGases()
		{
			if (_gases == null)
				return;
			RemoveDevice(_gases.OfType<IDevice<byte>>().ToArray());
			_gases.Clear();
			_gases = null;
		}

		/// <summary>
		/// Visits every enum value that shares a bit with the mask and switches on the shared bits.
		/// Td2 and Ti2 exist only when the config packet flags their detector or inlet, and are
		/// removed otherwise. Td1, Ti1 and To are created once each, and each new one becomes the
		/// thermostat of every column that already exists. Other bits do nothing.
		/// </summary>
		private void CreateThermostats(Temperatures temps)
		{
			if(_thermostats == null)
				_thermostats = new List<Thermostat>();
			EventsLogger.Info(this, "Создаю термостаты");
			try
			{
				foreach (Temperatures temp in Enum.GetValues(typeof (Temperatures)).OfType<Temperatures>().Where(t => (t & temps) != 0))
				{
					try
					{
						Temperatures temp1 = temp;
						switch ((temps & temp))
						{
							case Temperatures.Td2:
								if(_configPacket.Sign.HasFlag(ConfigSign.IsDetector2Present))
								{
									if(_thermostats.All(t => t.ThermType != (temps & temp1)))
										_thermostats.Add(AddDevice(() => new Thermostat(temps & temp1,
										                                                this,
										                                                _methodPacket,
										                                                _statePacket,
										                                                _afterBlowingPacket,
										                                                _blockingPacket,
										                                                _coolingPacket,
										                                                _powerLimitingPacket,
										                                                _heatersPacket, _versions.DeviceType)));
								}
								else
								{
									RemoveThermostat(Thermostats.DetectorThermostat2);
								}
								break;
							case Temperatures.Ti2:
								if(_configPacket.Sign.HasFlag(ConfigSign.IsInlet2Present))
								{
									if(_thermostats.All(t => t.ThermType != (temps & temp1)))
										_thermostats.Add(AddDevice(() => new Thermostat(temps & temp1,
										                                                this,
										                                                _methodPacket,
										                                                _statePacket,
										                                                _afterBlowingPacket,
										                                                _blockingPacket,
										                                                _coolingPacket,
										                                                _powerLimitingPacket,
										                                                _heatersPacket, _versions.DeviceType)));
								}
								else
									RemoveThermostat(Thermostats.InletThermostat2);
								break;
							case Temperatures.Td1:
							case Temperatures.Ti1:
							case Temperatures.To:
								if(_thermostats.All(t => t.ThermType != (temps & temp1)))
								{
									Thermostat to = AddDevice(() => new Thermostat(temps & temp1,
									                                               this,
									                                               _methodPacket,
									                                               _statePacket,
									                                               _afterBlowingPacket,
									                                               _blockingPacket,
									                                               _coolingPacket,
									                                               _powerLimitingPacket,
									                                               _heatersPacket, _versions.DeviceType));
									_thermostats.Add(to);
									// ClientConnected calls this before CreateColumns, so on a new
									// session _columns is still null here only the first time; the
									// columns then take the Oven thermostat themselves.
									_columns?.ProcessAll(c => c.Thermostat = to);
								}
								break;
						}
					}
					catch (Exception e)
					{
						// One failing temperature is logged and the loop continues with the next.
						EventsLogger.Error(this, e, "{28557548-9A98-4C02-BE5A-AFEA7CCB85E4}");
					}
				}	
			}
			catch (Exception e)
			{
				EventsLogger.Error(this, e, "{008260F2-3F38-4698-8A54-A6B7C657E584}");
			}

		}

		/// <summary>
		/// Matches by ThermostatType and does nothing when no such thermostat exists.
		/// </summary>
		private void RemoveThermostat(Thermostats thermostat)
		{
			Thermostat thermostatToRemove = _thermostats.FirstOrDefault(t => t.ThermostatType == thermostat);
			if (thermostatToRemove != null)
			{
				RemoveDevice(thermostatToRemove);
				_thermostats.Remove(thermostatToRemove);
			}
		}

		private void RemoveThermostats()
		{
			if (_thermostats == null)
				return;
			RemoveDevice(_thermostats.OfType<IDevice<byte>>().ToArray());
			_thermostats.Clear();
			_thermostats = null;
		}

		/// <summary>
		/// Runs once per session. Entries of type None or at physical address 255 are skipped, and
		/// each detector gets the special information packet with its Number and Type, or null if
		/// there is none.
		/// </summary>
		private void CreateDetectors(IEnumerable<AmplifierRecognitionPacket.Detector> detectorIds)
		{
			if (_detectors != null)
				return;
			_detectors = detectorIds.Where(d => d.Type != AmplifierDetectors.None && d.PhysicalAddress != 255)
			                        .Select(source => AddDevice(() => new Detector(source, this, 
			                                                                       _configPacket,
			                                                                       _detectorsPacket, 
			                                                                       _ignitionPacket, 
			                                                                       _additionalDetectorsPacket,
			                                                                       _settings, 
			                                                                       _methodPacket,
			                                                                       _statePacket, 
			                                                                       _versionsPacket,
			                                                                       _ampSpecialInformationPackets.FirstOrDefault(p=>p.Number == source.Number && p.SoftAmpType == source.Type))))
			                        .ToList();
			foreach (Detector detector in _detectors)
			{
				detector.StartChanged += DetectorStartChanged;
				detector.Started += DetectorStarted;
				detector.Stopped += DetectorStopped;
				try
				{
					Param param = Params.ToArray().FirstOrDefault(p => p.Id.DeviceId == detector.Id && p.Id.DeviceNumber == detector.Number && p.Id.DeviceId != p.Info.Device.Name);
					if(param == null)
						continue;
					// A correction value of 0 is logged as linear and any other value as
					// quadratic.
					PanelLog.InfoMessage("Усилитель {0}-{1}, коррекция: {2}", param.Info.Device.Name, param.Id.DeviceNumber, detector.Correction == 0 ? "Линейная" : "Квадратичная");

				}
				catch(Exception e)
				{
					EventsLogger.Error(this, e,"{1E59112F-8D91-4AB7-83FB-5236B38B6A18}");
				}
			}
		}

		private void DetectorStopped(Detector obj)
		{
		}

		/// <summary>
		/// Only ModAdcBox reports collecting; the zero-based Start becomes channel Start + 1.
		/// </summary>
		private void DetectorStarted(Detector detector)
		{
			if(_versions.DeviceType != Pm2DeviceType.ModAdcBox)
				return;
			RaiseCollectingDataStarted(detector.Start + 1);
		}

		/// <summary>
		/// Start channel count follows the highest detector start, so starts 0, 0 and 2 give 3.
		/// </summary>
		private void DetectorStartChanged(object sender, EventArgs e)
		{
			if (_detectors.Count == 0)
				return;
			StartChannelsCount = _detectors.Max(d => d.Start) + 1;
		}

		private void RemoveDetectors()
		{
			if (_detectors == null)
				return;
			foreach (Detector detector in _detectors)
			{
				detector.StartChanged -= DetectorStartChanged;
				detector.Started -= DetectorStarted;
				detector.Stopped -= DetectorStopped;
			}
			RemoveDevice(_detectors.OfType<IDevice<byte>>().ToArray());
			_detectors.Clear();
			_detectors = null;
		}

		/// <summary>
		/// The factory runs inside the device lock, so constructing, listing and registering
		/// packets cannot interleave with RemoveDevice or with device snapshots.
		/// </summary>
		internal T AddDevice<T>(Func<T> factory) where T : IDevice<byte>
		{
			lock (_devices)
			{
				T device = factory();
				_devices.Add(device);
				if(device.Packets != null)
					_packetSerializer.AddPackets(device.Packets.ToArray());
				return device;
			}
		}

		/// <summary>
		/// Null entries are skipped; for each device its params leave Params, its packets leave the
		/// serializer, and it is removed and disposed.
		/// </summary>
		internal void RemoveDevice(params IDevice<byte>[] devices)
		{
			lock (_devices)
			{
				foreach (IDevice<byte> device in devices.Where(d => d != null))
				{
					if(device.FlatParams != null)
						foreach (ParamPropertyWrapper<byte> flatParam in device.FlatParams)
						{
							RemoveParam(flatParam);
						}
					if(device.Packets != null)
						_packetSerializer.RemovePackets(device.Packets.ToArray());
					_devices.Remove(device);
					device.Dispose();
				}
			}
		}

		/// <summary>
		/// Raises OnDataCorrupted if any channel was in analysis, tells sequence plugins about the
		/// disconnect, releases every WaitPacket waiter and stops the timers. All session devices
		/// and processors are then removed, while start channels, base modules and columns stay.
		/// </summary>
		private void ClientDisconnected(object sender, EventArgs e)
		{
			if(Stage.Any(s => s == InstrumentStage.Analysis))
			{
				if (OnDataCorrupted != null)
					OnDataCorrupted(this);
			}
			IsAllParamsLoaded = false;

			if (IsSequenceStarted)
			{
				PanelThreadHelper.QueueUserWorkItem(() => PeripheryProcessor.Plugins.ToArray().ProcessAll(
					                                                                                   p => p.Inform(ChromEvent.Disconnected, 0),
					                                                                                   exception => { }));
			}
			foreach (KeyValuePair<IPacket<byte>, ManualResetEvent> eventPair in _packetsExpectation.ToArray())
			{
				eventPair.Value.Set();
			}

			DisposeTimers();

			_isTrialAsked = false;
			_isConfirmationEnabled = false;
			RemoveStreamTapsProcessor();
			RemoveProgrammingInlet();
			RemoveThermoCabinet();
			RemoveFlowSwitch();
			RemoveTds();
			RemoveTapsProcessor();
			RemoveDetectors();
			RemoveGases();
			RemoveThermostats();
			RemoveAutosamplers();
			RemoveOldAutosamplers();
			RemoveHsses();
			RemoveValves();
			RemoveHeaters();
			RemoveInjectionPortsProcessor();
			RaiseConnectionStateChanged();
			RaisePropertyChanged("IsConnected");

			RemoveConditioner();
		}

		/// <summary>
		/// The receive timer fires once, 20 s after its last re-arm, and reconnects by closing and
		/// reopening the client unless an upload is running.
		/// </summary>
		private void LaunchTimers()
		{
			_aliveTimer = PanelThreadHelper.LaunchTimer(AliveMessage, AliveInterval, 0);
			_chromatographAliveTimer = PanelThreadHelper.LaunchTimer(ChromatographAliveMessage, ChromatographAliveInterval, AliveInterval);
			_receiveTimer = PanelThreadHelper.CreateTimer(() =>
			                                              {
				                                              if(IsUploading)
					                                              return;
				                                              EventsLogger.Info(this, "Превышен таймаут ожидания пакета. Переподключаемся.");
				                                              _client.Close();
				                                              _client.Open();
			                                              });
			_receiveTimer.Change(ReceiveTimeOut, 0);
		}

		private void DisposeTimers()
		{
			DisposeTimer(ref _aliveTimer);
			DisposeTimer(ref _chromatographAliveTimer);
			DisposeTimer(ref _receiveTimer);
		}

		/// <summary>
		/// Takes the field by ref so the caller's field is set to null and a second call does
		/// nothing.
		/// </summary>
		private void DisposeTimer(ref Timer timer)
		{
			if (timer == null)
				return;
			timer.Dispose();
			timer = null;
		}

		/// <summary>
		/// Resets all per-session state. The rejected list is cleared with its handler detached so
		/// clearing does not start a purge. Thermostats are built from a mask with every bit, then
		/// columns, gases, injection ports and heaters. Timers start on a worker, where any old
		/// keep-alive timers are disposed first.
		/// </summary>
		private void ClientConnected(object sender, EventArgs e)
		{
			_streamTapsStateUpdated = false;
			_rejectedParams.CollectionChanged -= RejectedParamsChanged;
			_rejectedParams.Clear();
			_rejectedParams.CollectionChanged += RejectedParamsChanged;
			_frameProcessor.Reset();
			_packetsExpectation.Clear();
			_heatersPacket.IsInitialized = false;
			MessageHelper.PopupMessage(string.Empty);
			_isFirstPacketReceived = false;
			_sessionTimer.Reset();
			_sessionTimer.Restart();
			_allParamsLoadedRaised = false;
			_isChromatographLocked = false;
			_isConfirmationEnabled = false;
			foreach (StartChannel startChannel in _startChannels)
			{
				startChannel.IsInAnalysis = false;
			}
			_isTrialAsked = false;
			CreateThermostats(Temperatures.CommonChannel |
			                  Temperatures.AdditionalData |
			                  Temperatures.Reserved1 |
			                  Temperatures.Reserved2 |
			                  Temperatures.Reserved3 |
			                  Temperatures.Reserved4 |
			                  Temperatures.Reserved5 |
			                  Temperatures.Reserved6 |
			                  Temperatures.Reserved7 |
			                  Temperatures.Reserved8 |
			                  Temperatures.Reserved9 |
			                  Temperatures.Td2 |
			                  Temperatures.Ti2 |
			                  Temperatures.Td1 |
			                  Temperatures.Ti1 |
			                  Temperatures.To);
			CreateColumns();
			CreateGases();
			CreateInjectionPortsProcessor();
			CreateHeaters();
			RaiseConnectionStateChanged();
			PanelThreadHelper.QueueUserWorkItem(() =>
			                                    {
				                                    if(_aliveTimer != null)
					                                    _aliveTimer.Dispose();
				                                    if(_chromatographAliveTimer != null)
					                                    _chromatographAliveTimer.Dispose();
				                                    LaunchTimers();
				                                    RaisePropertyChanged("IsConnected");
			                                    });
		}

		/// <summary>
		/// Sends whole seconds since connect, so 12.7 s is sent as 12; it is silent while uploading
		/// and before the first packet of the session.
		/// </summary>
		private void ChromatographAliveMessage()
		{
			if(!IsConnected  || IsUploading || !_isFirstPacketReceived)
				return;
			_chromatographIsAlivePacket.Seconds = (uint)_sessionTimer.Elapsed.TotalSeconds;
			SendPacket(_chromatographIsAlivePacket);
		}

		private void AliveMessage()
		{
			if(!IsConnected)
				return;
			SendPacket(_isAlivePacket);
		}

		public void Disconnect()
		{
			if(_client == null)
				return;
			_client.Close();
		}

		public bool IsConnected
		{
			get { return _client != null && _client.IsConnected; }
		}

		public double EnvironmentTemperature
		{
			get { return _temperatureModule.EnvironmentTemperature; }
		}

		public double EnvironmentPressure
		{
			get { return _temperatureModule.EnvironmentPressureCorrected; }
		}

		public string GetModeText
		{
			get { return ModeHelper.GetModeText(Params, null, null); }
		}

		public event EventHandler ConnectedStateChanged;

		private void RaiseConnectionStateChanged()
		{
			EventHandler handler = ConnectedStateChanged;
			if(handler == null)
				return;
			handler(this, EventArgs.Empty);
		}

		public event InstrumentMultiStartEventHandler Started;

		/// <summary>
		/// Sets the analysis flag at index channel - 1 and informs sequence plugins on a worker,
		/// ignoring their exceptions, before raising Started.
		/// </summary>
		private void RaiseStarted(int channel)
		{
			_isOnAnalysis[channel - 1] = true;
			if(IsSequenceStarted)
				PanelThreadHelper.QueueUserWorkItem(() =>
				{
					foreach (IPeripheryPlugin plugin in PeripheryProcessor.Plugins)
					{
						try
						{
							plugin.Inform(ChromEvent.StartAnalyse, channel);
						}
						catch
						{
						}
					}
				});
			if (Started == null)
				return;
			Started(this, new InstrumentMultiStartEventArgs { StartChannel = channel });
		}

		public event Action<IInstrument, int, double> AnalysisTimeChanged;

		private void RaiseAnalysisTimeChanged(int channel, double time)
		{
			Action<IInstrument, int, double> handler = AnalysisTimeChanged;
			if(handler == null)
				return;
			handler(this, channel, time);
		}

		public event InstrumentMultiStartEventHandler Stopped;

		private void RaiseSequenceStopped(int channel)
		{
			InstrumentMultiStartEventHandler handler = SequenceStopped;
			if(handler == null)
				return;
			handler(this, new InstrumentMultiStartEventArgs { StartChannel = channel });
		}

		public event InstrumentMultiStartEventHandler SequenceStopped;

		/// <summary>
		/// Without Stopped subscribers it returns before informing plugins; the finally block still
		/// clears the analysis flag.
		/// </summary>
		private void RaiseStopped(int channel)
		{
			try
			{
				if (Stopped == null)
					return;
				Stopped(this, new InstrumentMultiStartEventArgs { StartChannel = channel });
				if(IsSequenceStarted)
					PanelThreadHelper.QueueUserWorkItem(() =>
					{
						foreach (IPeripheryPlugin plugin in PeripheryProcessor.Plugins.ToArray())
						{
							try
							{
								plugin.Inform(ChromEvent.StopAnalyse, channel);
							}
							catch
							{
							}
						}
					});
			}
			finally
			{
				_isOnAnalysis[channel - 1] = false;
			}
		}

		public string GetModeXml(ModeType modeType)
		{
			return ModeHelper.GetModeXml(modeType, type => Params.ToArray(), "PM2", _versions.Center);
		}

		public event Action<IInstrument> AllParametersLoaded;

		/// <summary>
		/// Blocking: stops periphery sequences, waits one AliveInterval, applies the XML with
		/// prefix "P" and reloaded infos, then sends the configuration without the cooling prompt
		/// and without MatchParameters.
		/// </summary>
		public void SetModeXml(ModeType modeType, string xml)
		{
			StopInstrumentSequence();
			Thread.Sleep(AliveInterval);
			ModeHelper.SetModeXml(this, modeType, xml, LoadParamInfos, "P");
			RunConfig(false, false);
		}

		public event Action<IDiagnosticLogSupport, ArraySegment<byte>> DiagDataRx;

		public event Action<IDiagnosticLogSupport, ArraySegment<byte>> DiagDataTx;

		public event Action<IDiagnosticLogSupport, string> DiagDataTextRx;

		private void RaiseDataTextRx(IEnumerable<byte> data)
		{
			Action<IDiagnosticLogSupport, string> handler = DiagDataTextRx;
			if(handler == null)
				return;
			handler(this, string.Join(" ", data.Select(b => b.ToString("X2"))));
		}

		public event Action<IDiagnosticLogSupport, string> DiagDataTextTx;

		private void RaiseDataTextTx(IEnumerable<byte> data)
		{
			Action<IDiagnosticLogSupport, string> handler = DiagDataTextTx;
			if(handler == null)
				return;
			handler(this, string.Join(" ", data.Select(b => b.ToString("X2"))));
		}

		/// <summary>
		/// On a worker, waits through WaitHelper until the channel is in Analysis and gives up if
		/// the link drops. Channel 1 uses index 0 and any other channel index 133. The time is sent
		/// in seconds as a ushort, so 2.5 minutes becomes 150 and values must stay below 1092.25
		/// minutes.
		/// </summary>
		public void SetAnalysisTime(int channel, double time)
		{
			PanelThreadHelper.QueueUserWorkItem(() =>
			{

				bool wait = WaitHelper.Wait(() => Stage[channel - 1] == InstrumentStage.Analysis, 1000, () => !IsConnected);

				if(!wait)
					return;
				ChangePacket changePacket = new ChangePacket {Index = (byte) (channel - 1 == 0 ? 0 : 133), Value = (ushort) (time * 60)};
				_startChannels[channel - 1].AnalysisTime = time;
				SendPacket(changePacket);
			});
		}

		public double GetAnalysisTime(int channel)
		{
			// channel is one-based, 1..8.
			return _startChannels[channel - 1].AnalysisTime;
		}

		public IInstrumentUnits Units { get; private set; }

		public Params LoadModeParams(string xml)
		{
			return ModeHelper.RestoreParams(xml, LoadParamInfos, _paramInfoEngine, this);
		}

		public IModeInfo GetModeInfo(string xml)
		{
			return new ModeInfo(LoadModeParams(xml));
		}

		/// <summary>
		/// Rejected ids give null. An existing param is returned cast to T, which throws if it has
		/// another type. A new param is built, given Info from the engine and stored.
		/// </summary>
		public T AddParam<T>(string deviceId, int number, string paramId, Func<string, int, string, ParamInfo, T> factory) where T : Param
		{
			if(_rejectedParams.ToArray().Contains(deviceId + paramId))
				return null;
			Param param = _params[deviceId, number, paramId];
			if(param == null)
			{
				param = factory(deviceId, number, paramId, new ParamInfo(deviceId, paramId, new DeviceInfo(deviceId, DeviceCategory.Unknown)));
				param.Info = _paramInfoEngine.GetInfo(param, Params, _paramInfos, _refParamInfos, factory);
				_params[deviceId, number, paramId] = param;
			}
			return (T) param;
		}

		/// <summary>
		/// Keeps the first param stored under an id; a later one with the same id is discarded and
		/// the stored one returned.
		/// </summary>
		public T AddParam<T>(T param) where T : Param
		{
			Param existParam = _params[param.Id];
			if(existParam != null)
				return (T) existParam;
			_params[param.Id] = param;
			return param;
		}

		public void RemoveParam(Param param)
		{
			_params.Remove(param);
		}

		public void Sleep(TimeSpan sleepTime)
		{
			// Packs minutes above the low 4 bits and hours into them, so 1 h 2 min becomes 2 << 4
			// | 1 = 33.
			SleepPacket sleepPacket = new SleepPacket { WakeupTime = (ushort)(sleepTime.Minutes << 4 | sleepTime.Hours)};
			SendPacket(sleepPacket);
		}

		public void SwitchOff(bool lite)
		{
			MessageHelper.PopupMessage("Не выключается.");
		}

		public double GetModeAnalysisTime(string modeXml, int startChannel)
		{
			return GetModeInfo(modeXml).GetAnalysisTime(startChannel);
		}

		public event Action<int, TimeSpan> StageTimeChanged;

		public event InstrumentMultiStartEventHandler SequenceStarted;

		private void RaiseSequenceStarted(int channel)
		{
			InstrumentMultiStartEventHandler handler = SequenceStarted;
			if(handler == null)
				return;
			handler(this, new InstrumentMultiStartEventArgs { StartChannel = 1 });
		}

		public IEnumerable<IChannel> SessionChannels { get; private set; }

		public event Action<IPeripheralSupport, Param, byte[]> PeripheralDataReceived;

		public event Action<IPeripheralSupport, Param> PeripheralLost;

		/// <summary>
		/// Shares the method transfer lock so single data packets do not interleave with method
		/// chunks; a param that belongs to no As is ignored.
		/// </summary>
		public void SendDataToPeripheral(Param param, byte[] data)
		{
			lock (_transferMethodSync)
			{
				As autosampler = _autosamplers.FirstOrDefault(a => a.FlatParams.Contains(param));
				if (autosampler == null)
					return;
				DataPacket dataPacket = new DataPacket {Channel = autosampler.Channel, Data = data};
				SendPacket(dataPacket);
			}
		}

		public int InletsCount
		{
			get { return 1; }
		}

		private int _startChannelsCount = 1;

		public int StartChannelsCount
		{
			get { return _startChannelsCount; }
			// StartChannelsCountChanged is raised only when the value actually changes.
			set
			{
				if (SetProperty(ref _startChannelsCount, value, "StartChannelsCount"))
					RaiseStartChannelsCountChanged();
			}
		}

		public event Action<IMultipleStopSource> StartChannelsCountChanged;

		public object Tag { get; set; }

		public string Version { get; private set; }

		public void ResendData()
		{
			CommandPacket resendConfigPacket = new CommandPacket { Command = Command.MatchParameters};
			SendPacket(resendConfigPacket);
		}

		public InstrumentSettings Settings
		{
			get { return _settings; }
		}

		/// <summary>
		/// channel is one-based and must be 1..4.
		/// </summary>
		public bool IsOnAnalysis(int channel)
		{
			return _isOnAnalysis[channel - 1];
		}

		public string Model
		{
			get { return _model; }
			// Model and SerialNumber both pass through SerialCorrector before they are stored.
			set { SetProperty(ref _model, SerialCorrector.CorrectSerial(value), "Model"); }
		}

		public string SerialNumber
		{
			get { return _serialNumber; }
			set { SetProperty(ref _serialNumber, SerialCorrector.CorrectSerial(value), "SerialNumber"); }
		}

		public IEnumerable<UnitVersion> GetVersions()
		{
			// Chromatograph, loader, gas module, temperature module and keyboard come first, then
			// every unrecognised unit that Versions collected.
			List<UnitVersion> versions = new List<UnitVersion> { new UnitVersion(Resources.Instrument_GetVersions_Chromatograph, SerialNumber, Version), new UnitVersion(Resources.Instrument_GetVersions_Loader, null, _versions.LoaderVersion), new UnitVersion(Resources.Instrument_GetVersions_GasModule, null, _versions.GasModule), new UnitVersion(Resources.Instrument_GetVersions_TemperatureModule, null, _versions.TemperatureModule), new UnitVersion(Resources.Instrument_GetVersions_Keyboard, null, _versions.Keyboard) };
			versions.AddRange(_versions.Unknowns.Select(u => new UnitVersion(u.Key, null, u.Value)));
			return versions;
		}

		public event Action<IInstrument> OnShutDown;
		
		public event Action<IInstrument> OnConnectionFailed;

		public event Action<IInstrument> OnDataCorrupted;

		/// <summary>
		/// The file lies next to the calling assembly. If it is missing, the current contents are
		/// written out to create it; otherwise it is read into the given object. Errors are logged
		/// and leave the object as it was.
		/// </summary>
		private void LoadParamInfos(ParamInfos paramInfos)
		{
			try
			{
				string paramIdPath = Path.Combine(Path.GetDirectoryName(Assembly.GetCallingAssembly().Location) ?? string.Empty, Panel.PM2.Properties.Resources.Instrument_LoadParamInfos_PM2_ParamInfos);
				if(!File.Exists(paramIdPath))
				{
					using (FileStream fileOut = new FileStream(paramIdPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read))
					using (XmlWriter xmlWriter = XmlWriter.Create(fileOut))
					{
						paramInfos.Serialize(xmlWriter);
					}
				}
				else
					using (FileStream fileIn = new FileStream(paramIdPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
					using (XmlReader xmlReader = XmlReader.Create(fileIn))
					{
						paramInfos.Deserialize(xmlReader);
					}
			}
			catch(Exception e)
			{
				EventsLogger.Error(this, e, "{91C945A2-9B0F-4C71-9724-D69ABB5F377B}");
			}
		}

		protected virtual void RaiseStageTimeChanged(int channel, TimeSpan time)
		{
			Action<int, TimeSpan> handler = StageTimeChanged;
			if(handler != null)
				handler(channel, time);
		}

		public IPeripheryPluginProcessor<Param> PeripheryProcessor
		{
			get { return _peripheryProcessor; }
			set { SetProperty(ref _peripheryProcessor, value, "PeripheryProcessor"); }
		}

		public bool IsSequenceStarted
		{
			get { return _isSequenceStarted; }
			private set
			{
				SetProperty(ref _isSequenceStarted, value, "IsSequenceStarted");
			}
		}

		/// <summary>
		/// Only when no plugin is bound yet: binds the plugin to a new Param named after it with
		/// number 1, so later lookups by plugin work without a device.
		/// </summary>
		public void ActivatePassivePeriphery(string pluginId)
		{
			if(PeripheryProcessor.PluginsCount > 0)
				return;
			if(string.IsNullOrEmpty(pluginId))
				return;
			var autosamplerPlugin = PeripheryProcessor.GetPlugin(pluginId);
			if(autosamplerPlugin == null)
				return;
			Param param = new Param(autosamplerPlugin.Name, 1, null, (ParamInfo)null, this);
			PeripheryProcessor[param] = autosamplerPlugin;
			_currentAutosampler = autosamplerPlugin;
			RaisePeripheryConnected(autosamplerPlugin, pluginId);
		}

		/// <summary>
		/// Marks the sequence as started at once and then runs the plugin's StartSequence on a new
		/// STA thread, always for channel 1; a plugin that is no longer bound is skipped.
		/// </summary>
		void IPeripherySupport.StartSequence(IPeripheryPlugin plugin, string peripheryState)
		{
			if (!PeripheryProcessor.Plugins.Any())
				return;
			IsSequenceStarted = true;
			PanelThreadHelper.StartThread(() =>
			                              {
				                              var currentAutosampler = PeripheryProcessor.Plugins.FirstOrDefault(p => p == plugin);
				                              if(currentAutosampler == null)
					                              return;
				                              var param = PeripheryProcessor[currentAutosampler];
				                              IPassivePeripheryPlugin passivePlugin = currentAutosampler as IPassivePeripheryPlugin;
				                              if(passivePlugin != null)
				                              {
					                              PanelLog.InfoMessage(Resources.Instrument_StartSequence_Passive, passivePlugin.Name);
				                              }
				                              else if(param != null)
				                              {
					                              PanelLog.InfoMessage(Resources.Instrument_StartSequence_Active, param.Info.Device.Name, param.Id.DeviceNumber);
				                              }
				                              currentAutosampler.StartSequence(1, peripheryState);
			                              }, "StartSequence", true, ApartmentState.STA);
		}

		void IPeripherySupport.StopSequence(int channel)
		{
			IsSequenceStarted = false;
			StopInstrumentSequence();
			foreach (IPeripheryPlugin plugin in PeripheryProcessor.Plugins)
			{
				plugin.StopSequence();
			}
		}

		/// <summary>
		/// Sends StopSequence for each configured periphery channel, using the channel index from
		/// the last periphery config packet.
		/// </summary>
		private void StopInstrumentSequence()
		{
			EventsLogger.Info(this, "StopInstrumentSequence+");
			PeripheryId[] channels = _peripheryConfigPacket.Channels.Where(ch => ch != PeripheryId.None).ToArray();
			foreach (PeripheryId id in channels)
			{
				SendPacket(new CommandPacket { Command = Command.StopSequence, PeripheryStartChannel = (byte) _peripheryConfigPacket.Channels.ToList().IndexOf(id) });
			}
			EventsLogger.Info(this, "StopInstrumentSequence-");
		}

		public bool CanStopSequenceWithoutStopAnalysis
		{
			get { return true; }
		}

		public event Action<IPeripherySupport, IPeripheryPlugin, bool> PeripheryLost;
		/// <param name="change">true если анализатор произносит ошибку о подключении неизвестного перефирийного устройства </param>
		internal void RaisePeripheryLost(IPeripheryPlugin plugin, bool change)
		{
			if(PeripheryLost == null)
				return;
			PeripheryLost(this, plugin, change);
		}

		public event Action<IPeripherySupport, IPeripheryPlugin, string> PeripheryConnected;

		private void RaisePeripheryConnected(IPeripheryPlugin plugin, string peripheryId)
		{
			if(PeripheryConnected == null)
				return;
			PeripheryConnected(this, plugin, peripheryId);
		}

		/// <summary>
		/// Splits the method into 64-byte chunks and allows max(length / 100 * 1000, 5000) ms: 1250
		/// bytes gives 12000 ms and 300 bytes gives 5000 ms. Up to 3 rounds resend every chunk and
		/// poll the confirmation flag every 10 ms; the lock blocks other periphery sends meanwhile.
		/// </summary>
		bool IPeripheryPluginMasterInstrument.TransferMethod(IPeripheryPlugin sender, byte[] method)
		{
			lock (_transferMethodSync)
			{
				try
				{
					if(!IsConnected)
						return false;
					var param = PeripheryProcessor[sender];
					if(param == null)
					{
						EventsLogger.Debug(this, "Cannot transfer method, param not found.");
						return false;
					}
					byte[][] splittedData = MethodSplitter.SplitPeripheryMethod(method, 64).ToArray();
					As autosampler = _autosamplers.FirstOrDefault(a => a.FlatParams.Contains(param));
					if (autosampler == null)
						return false;
					_methodConfirmations[autosampler] = false;
					int transferTimeoutInMilliseconds = Math.Max(method.Length / 100 * AliveInterval, TransferMethodTimeout);
					for (int retry = 0; retry < 3; retry++)
					{
						EventsLogger.Debug(this, string.Format("Попытка передачи метода №{0}", retry + 1));
						PanelLog.InfoMessage("Передача метода {0} {1}", param.Info.Device.Name, param.Id.DeviceId);
						foreach (byte[] reducedData in splittedData)
						{
							DataPacket dataPacket = new DataPacket
							                        {
								                        Channel = autosampler.Channel,
								                        Data = reducedData
							                        };
							SendPacket(dataPacket);
						}
						Stopwatch methodTransferTimer = new Stopwatch();
						methodTransferTimer.Start();
						while (methodTransferTimer.ElapsedMilliseconds < transferTimeoutInMilliseconds && !_methodConfirmations[autosampler])
						{
							Thread.Sleep(10);
						}
						if (_methodConfirmations[autosampler])
						{
							PanelLog.InfoMessage("Метод передан {0} {1}", param.Info.Device.Name, param.Id.DeviceId);
							return true;
						}
					}
					PanelLog.ErrorMessage("Метод не передан {0} {1}", null, param.Info.Device.Name, param.Id.DeviceId);
				}
				catch (Exception e)
				{
					EventsLogger.Error(this, e,"{F6F5B4E0-020A-4A3F-B028-7471579D8136}");
				}
			}
			EventsLogger.Debug(this, "Метод не передан");
			return false;
		}

		/// <summary>
		/// Acts only for device id "Autosampler": the data is deserialized as AsOldMode and applied
		/// to the first old autosampler; any other plugin's data is dropped.
		/// </summary>
		void IPeripheryPluginMasterInstrument.DataToPeriphery(IPeripheryPlugin sender, byte[] data)
		{
			var param = PeripheryProcessor[sender];
			if(param == null)
			{
				EventsLogger.Debug(this, "Transfer param not found.");
				return;
			}
			if (param.Id.DeviceId == "Autosampler")
			{
				if(_autosamplersOld.Count == 0)
					return;
				var asOldDevice = _autosamplersOld.FirstOrDefault();
				if(asOldDevice == null)
					return;
				AsOldMode asOldMode = data.DeserializeFromByteArray<AsOldMode>();
				asOldMode.FromAsOldMode(asOldDevice);
			}
		}

		/// <summary>
		/// Sends the data as one packet on the channel of the As that owns the plugin's param,
		/// under the same lock as method transfers.
		/// </summary>
		public void DataToPeripheryEx(IPeripheryPlugin sender, byte[] data)
		{
			lock (_transferMethodSync)
			{
				try
				{
					if(!IsConnected)
						return;
					var param = PeripheryProcessor[sender];
					if(param == null)
					{
						EventsLogger.Debug(this, "DataToPeripheryEx param not found.");
						return;
					}
					As autosampler = _autosamplers.FirstOrDefault(a => a.FlatParams.Contains(param));
					if (autosampler == null)
						return;
					SendPacket(new DataPacket {Channel = autosampler.Channel, Data = data});
				}
				catch (Exception e)
				{
					EventsLogger.Error(this, e, "{F6F5B4E0-020A-4A3F-B028-7471579D8136}");
				}
			}
		}

		/// <summary>
		/// Starts the given channel exactly as IMultipleStartInstrument.Start does.
		/// </summary>
		public void PreStart(IPeripheryPlugin sender, int channel)
		{
			((IMultipleStartInstrument)this).Start(channel);
		}

		void IPeripheryPluginMasterInstrument.StopSequences()
		{
			IsSequenceStarted = false;
		}

		InstrumentStage IPeripheryPluginMasterInstrument.GetStage(int channel)
		{
			return Stage[channel - 1];
		}

		/// <summary>
		/// Registers each name under the plugin's device id and number as a PeripheryParam; a
		/// rejected name yields a null entry, and an unbound plugin yields null.
		/// </summary>
		public IEnumerable RegisterParameters(IPeripheryPlugin sender, IEnumerable<string> paramNames)
		{
			var param = PeripheryProcessor[sender];
			if (param == null)
				return null;
			return paramNames.Select(name => AddParam(param.Id.DeviceId, param.Id.DeviceNumber, name, (devId, num, parId, info) => new PeripheryParam(devId, num, parId, info, this))).ToArray();
		}

		public string CheckMode(ModeType modeType, string xml, int startChannel)
		{
			return ModeHelper.CheckMode(this, modeType, xml, startChannel, (p1, p2) => null);	
		}

		/// <summary>
		/// Main firmware ("Versions"): the user edits device type and serial, the image is patched,
		/// flash is erased, and the first sector query must arrive within 30 s. All sectors are
		/// sent, then each query within a 1 s poll gets the requested sectors again. The loop ends
		/// when a state packet arrives or after 60 idle polls, and then the client reconnects.
		/// </summary>
		public bool Upload(string targetDeviceId, int targetDeviceNumber, IFirmwareService service)
		{
			if (IsProtectionActive)
			{
				MessageHelper.PopupMessage("Установлена защита. Прошивка запрещена.");
				return false;
			}
			if(IsUploading)
				return false;
			try
			{
				if(_isChromatographLocked)
				{
					service.MessageService.ShowMessage("Прошивка хроматографа невозможна.");
					return false;
				}
				IsUploading = true;
				string fileName = service.FileService.GetFileName("PM2", "Файл прошивки ПМ2");
				if(string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
				{
					service.MessageService.ShowMessage("Файл прошивки отсутствует.");
					return false;
				}
				if(targetDeviceId == "Versions")
				{

					FirmwareWrapper firmwareWrapper;
					using (FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
					{
						firmwareWrapper = new FirmwareWrapper(file);
					}
				    
					string serial = SerialNumber;
					Pm2DeviceType deviceType = _versions.DeviceType;
					List<IEditableItem> items = new List<IEditableItem>
					                            {
						                            new EditableItem<Pm2DeviceType>("Тип устройства",
						                                                         () => deviceType, dt => deviceType = dt),
						                            new EditableItem<string>("Серийный номер", () => serial,
						                                                     s => serial = CorrectSerial(s))
					                            };
					// Cancelling the edit dialog aborts before anything is sent; a failed Patch
					// only shows a message and the upload goes on.
					if(!service.EditService.Edit(firmwareWrapper.Description, items))
						return false;
					if(!firmwareWrapper.Patch(serial, deviceType))
					{
						service.MessageService.ShowMessage("Ошибка серийного номера.");
					}
					_lastFirmwareFile = fileName;
					service.MessageService.ShowMessage("Очистка флэш-памяти.");
					SendPacket(new CommandPacket { Command = Command.EraseFlash});
					ManualResetEvent resetEvent;
					// ProcessPacket sets this handle whenever a SectorsQueryPacket arrives, which
					// drives both the 30 s wait and the resend loop.
					_packetEvents[_sectorsQueryPacket] = resetEvent = new ManualResetEvent(false);
					resetEvent.Reset();
					if(!resetEvent.WaitOne(30000))
					{
						service.MessageService.ShowMessage("Нет запроса секторов.");
						return false;
					}
					service.MessageService.ShowMessage("Начинаем прошивку.");
					SectorPacket[] packets = FirmwareBuilder.BuildPackets(firmwareWrapper.Data, null).ToArray();
					UploadFirmwarePackets(packets);
					_stateReaded = false;
					resetEvent.Reset();
					int attempt = 0;
					while (attempt < 60)
					{
						if(resetEvent.WaitOne(AliveInterval))
						{
							packets = FirmwareBuilder.BuildPackets(firmwareWrapper.Data, _sectorsQueryPacket.Sectors).ToArray();
							UploadFirmwarePackets(packets);
							resetEvent.Reset();
							continue;
						}
						if(_stateReaded)
							break;
						attempt++;
					}
					service.MessageService.ShowMessage("Прошивка завершена.");
					_client.Close();
					_client.Open();
					return true;
				}
				// Amplifier firmware: only a Detector with a nonzero UniqueNumber qualifies. Its
				// special data is requested, the frames are built, and the switch command carries
				// the number and the firmware length each reversed after BitConverter, which is
				// big-endian on a little-endian host: length 0x1234 is sent as 12 34. Success
				// means any chromatograph command packet arrived within 2 s.
				var targetParam = Params.OfType<ParamPropertyWrapper<byte>>().ToArray().FirstOrDefault(p => p.DeviceId == targetDeviceId && p.DeviceNumber == targetDeviceNumber);
				if (targetParam != null)
				{
					var detector = targetParam.OwnerDevice as Detector;
					if (detector != null && detector.UniqueNumber!= 0)
					{
						byte[] firmware;
						using (FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
						{
							firmware = new byte[file.Length];
							file.Read(firmware, 0, firmware.Length);
						}
						SendPacket(new CommandPacket
						{
							Command = Command.RequestAmpSpecData,
							CommandData = new byte[] { detector.AddressB }
						});
						ManualResetEvent resetEvent;
						_packetEvents[_chromatographCommandPacket] = resetEvent = new ManualResetEvent(false);
						resetEvent.Reset();
						_ampFirmwarePackets = FirmwareBuilder.BuildAmpPackets(firmware).ToArray();
						SendPacket(new CommandPacket
						{
							Command = Command.SwitchAmpToProgMode,
							CommandData = BitConverter.GetBytes(detector.UniqueNumber).Reverse().Concat(BitConverter.GetBytes((UInt16)firmware.Length).Reverse()).ToArray()
						});
						if (!resetEvent.WaitOne(2000))
							return false;
						return true;
					}
				}
				return false;
			}
			finally
			{
				IsUploading = false;
			}
		}
        /// <summary>
        /// Same flow as Upload, but the image can come from a byte array instead of a file, and
        /// messages go to popups. When it comes from the array, _lastFirmwareFile is null and the
        /// amplifier branch reads the array through a second stream.
        /// </summary>
        private bool UploadInternal(string targetDeviceId, int targetDeviceNumber, IFirmwareService service, byte[] firmware = null)
        {
	        if (IsProtectionActive)
	        {
		        MessageHelper.PopupMessage("Установлена защита. Прошивка запрещена.");
		        return false;
	        }
	        if (IsUploading)
	            return false;
	        try
	        {
	            if (_isChromatographLocked)
	            {
	                MessageHelper.PopupMessage("Прошивка хроматографа невозможна.");
	                return false;
	            }
	            IsUploading = true;
	            string fileName = null;
	            if (firmware == null)
	            {
	                fileName = service.FileService.GetFileName("PM2", "Файл прошивки ПМ2");
	                if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
	                {
	                    MessageHelper.PopupMessage("Файл прошивки отсутствует.");
	                    return false;
	                }
	            }
	            Stream stream;
	            if (firmware != null)
	            {
	                stream = new MemoryStream(firmware);
	            }
	            else
	            {
	                stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
	            }
	            using (Stream file = stream)
	            {
	                if (targetDeviceId == "Versions")
	                {

	                    FirmwareWrapper firmwareWrapper = new FirmwareWrapper(file);

	                    string serial = SerialNumber;
	                    Pm2DeviceType deviceType = _versions.DeviceType;
	                    List<IEditableItem> items = new List<IEditableItem>
	                                                {
	                                                    new EditableItem<Pm2DeviceType>("Тип устройства",
	                                                                                    () => deviceType, dt => deviceType = dt),
	                                                    new EditableItem<string>("Серийный номер", () => serial,
	                                                                             s => serial = CorrectSerial(s))
	                                                };
	                    if (!service.EditService.Edit(firmwareWrapper.Description, items))
	                        return false;
	                    if (!firmwareWrapper.Patch(serial, deviceType))
	                    {
	                        MessageHelper.PopupMessage("Ошибка серийного номера.");
	                    }
	                    _lastFirmwareFile = fileName;
	                    MessageHelper.PopupMessage("Очистка флэш-памяти.");
	                    SendPacket(new CommandPacket { Command = Command.EraseFlash });
	                    ManualResetEvent resetEvent;
	                    _packetEvents[_sectorsQueryPacket] = resetEvent = new ManualResetEvent(false);
	                    resetEvent.Reset();
	                    if (!resetEvent.WaitOne(30000))
	                    {
	                        MessageHelper.PopupMessage("Нет запроса секторов.");
	                        return false;
	                    }
	                    MessageHelper.PopupMessage("Начинаем прошивку.");
	                    SectorPacket[] packets = FirmwareBuilder.BuildPackets(firmwareWrapper.Data, null).ToArray();
	                    UploadFirmwarePackets(packets);
	                    _stateReaded = false;
	                    resetEvent.Reset();
	                    int attempt = 0;
	                    while (attempt < 60)
	                    {
	                        if (resetEvent.WaitOne(AliveInterval))
	                        {
	                            packets = FirmwareBuilder.BuildPackets(firmwareWrapper.Data, _sectorsQueryPacket.Sectors).ToArray();
	                            UploadFirmwarePackets(packets);
	                            resetEvent.Reset();
	                            continue;
	                        }
	                        if (_stateReaded)
	                            break;
	                        attempt++;
	                    }
	                    MessageHelper.PopupMessage("Прошивка завершена.");
	                    _client.Close();
	                    _client.Open();
	                    return true;
	                }
	            }
	            var targetParam =
	                Params.OfType<ParamPropertyWrapper<byte>>().ToArray().FirstOrDefault(
	                    p => p.DeviceId == targetDeviceId && p.DeviceNumber == targetDeviceNumber);
	            if (targetParam != null)
	            {
	                var detector = targetParam.OwnerDevice as Detector;
	                if (detector != null && detector.UniqueNumber != 0)
	                {
	                    Stream firmwareStream;
	                    if (firmware != null)
	                    {
	                        firmwareStream = new MemoryStream(firmware);
	                    }
	                    else
	                    {
	                        firmwareStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
	                    }
	                    byte[] amplifierFirmware;
	                    using (Stream amplifierFirmwareFile = firmwareStream)
	                    {
	                        amplifierFirmware = new byte[amplifierFirmwareFile.Length];
	                        amplifierFirmwareFile.Read(amplifierFirmware, 0, amplifierFirmware.Length);
	                    }
	                    SendPacket(new CommandPacket
	                               {
	                                   Command = Command.RequestAmpSpecData,
	                                   CommandData = new byte[] { detector.AddressB }
	                               });
	                    ManualResetEvent resetEvent;
	                    _packetEvents[_chromatographCommandPacket] = resetEvent = new ManualResetEvent(false);
	                    resetEvent.Reset();
	                    _ampFirmwarePackets = FirmwareBuilder.BuildAmpPackets(amplifierFirmware).ToArray();
	                    SendPacket(new CommandPacket
	                               {
	                                   Command = Command.SwitchAmpToProgMode,
	                                   CommandData = BitConverter.GetBytes(detector.UniqueNumber).Reverse().Concat(BitConverter.GetBytes((UInt16)amplifierFirmware.Length).Reverse()).ToArray()
	                               });
	                    if (!resetEvent.WaitOne(2000))
	                        return false;
	                    return true;
	                }
	            }
	            return false;
	        }
	        finally
	        {
	            IsUploading = false;
	        }
	    }

		public bool Upload(string targetDeviceId, int targetDeviceNumber, Byte[] firmware, IFirmwareService service)
		{
			return UploadInternal(targetDeviceId, targetDeviceNumber, service, firmware);
		}

		/// <summary>
		/// Pads with leading zeros or keeps the last 8 characters: "123" becomes "00000123" and
		/// "1234567890" becomes "34567890".
		/// </summary>
		private static string CorrectSerial(string source)
		{
			string result = source;
			while(result.Length < 8)
			{
				result = "0" + result;
			}
			while(result.Length > 8)
			{
				result = result.Substring(result.Length - 8, 8);
			}
			return result;
		}

		/// <summary>
		/// Inserts a keep-alive before sectors 0, 20, 40 and so on. Progress is i / count * 100, so
		/// it stays below 100 inside the loop.
		/// </summary>
		private void UploadFirmwarePackets(IList<SectorPacket> packets)
		{
			FirmwareProgress = 0;
			for (int i = 0; i < packets.Count; i++)
			{
				if (i % 20 == 0)
					SendPacket(_isAlivePacket);
				SendPacket(packets[i]);
				FirmwareProgress = (double)i / packets.Count * 100;
				ProgressHelper.Percents = FirmwareProgress;
			}
		}

		/// <summary>
		/// Besides marking an upload, it keeps the receive timer from reconnecting and silences the
		/// chromatograph alive packet, the heater polling and the reaction to sector queries.
		/// </summary>
		public bool IsUploading
		{
			get { return _isUploading; }
			set { SetProperty(ref _isUploading, value, "IsUploading"); }
		}
		private Double _firmwareProgress;

		public Double FirmwareProgress
		{
			get { return _firmwareProgress; }
			private set { SetProperty(ref _firmwareProgress, value, "FirmwareProgress"); }
		}

		public String[] FirmwareExtensions
		{
			get { return new[] { ".prg" }; }
		}

		public event Func<IFirmwareService> NeedFirmwareServices;

		protected virtual IFirmwareService RaiseNeedFirmwareServices()
		{
			Func<IFirmwareService> handler = NeedFirmwareServices;
			return handler == null ? null : handler();
		}

		public void SaveConfigToInstrument()
		{
			CommandPacket saveConfigPacket = new CommandPacket { Command = Command.SaveConfig};
			SendPacket(saveConfigPacket);
		}

		private bool _isAllParamsLoaded;

		/// <summary>
		/// Adjusts devices by type. GasBox drops heaters. The K7000 types drop heaters and mark
		/// thermostats as stream. Gasochrom rebuilds thermostats from the state mask. Every known
		/// type then reaches the common branch that sets IsAllParamsLoaded and raises the event,
		/// while an unknown type throws before it.
		/// </summary>
		protected virtual void RaiseAllParametersLoaded()
		{
			PanelLog.InfoMessage("Инициализация {0}", TypeDescriptor.GetConverter(typeof(Pm2DeviceType)).ConvertToString(_versions.DeviceType));
			PanelLog.InfoMessage("Count"+Params.Count);
			_thermostats.ProcessAll(t => t.IsStream = 0);
			switch (_versions.DeviceType)
			{
				case Pm2DeviceType.ModGasBox:
					RemoveHeaters();
					goto case Pm2DeviceType.ModK50001;
				case Pm2DeviceType.ModK7000Stream:
				case Pm2DeviceType.ModK7000Transmitter:
					RemoveHeaters();
					_thermostats.ProcessAll(t => t.IsStream = 1);
					goto case Pm2DeviceType.ModK50001;
				case Pm2DeviceType.ModGasochrom:
					RemoveThermostats();
					CreateThermostats(_statePacket.Temperatures);
					goto case Pm2DeviceType.ModK50001;
				default:
					throw new ArgumentOutOfRangeException();
				case Pm2DeviceType.ModK50001:
				case Pm2DeviceType.ModK2000M:
				case Pm2DeviceType.ModAdcBox:
				case Pm2DeviceType.ModK50002:
				case Pm2DeviceType.ModK9000:
				case Pm2DeviceType.ModVacuumBlower:
				case Pm2DeviceType.ModUnk:
					IsAllParamsLoaded = true;
					if (AllParametersLoaded != null)
						AllParametersLoaded(this);
					break;
			}
		}

		public event Action<ITrialSupport> PasswordRequired;

		public event Action<ITrialSupport, TimeSpan> TrialPeriodExpired;

		/// <summary>
		/// Input that is not a decimal uint is ignored. The value's bytes are in host order, and
		/// RemoveProtection reverses them, so "1" becomes 00 00 00 01 on a little-endian host.
		/// </summary>
		public void SendPassword(string password)
		{
			uint result;
			if(!uint.TryParse(password, out result))
				return;
			RemoveProtection(BitConverter.GetBytes(result));
		}

		public void TrialProvokation()
		{
			RaisePasswordRequired(this);
		}

		/// <summary>
		/// Setting the flag even without subscribers keeps ChromatographNotActive from prompting
		/// again until the next connect or disconnect.
		/// </summary>
		protected virtual void RaisePasswordRequired(ITrialSupport obj)
		{
			Action<ITrialSupport> handler = PasswordRequired;
			if(handler != null)
				handler(obj);
			_isTrialAsked = true;
		}

		protected virtual void RaiseStageChanged(StageChangedEventArgs e)
		{
			StageChangedEventHandler handler = StageChanged;
			if(handler != null)
				handler(this, e);
		}

		public void Reboot()
		{
			CommandPacket commandPacket = new CommandPacket { Command = Command.Reboot};
			SendPacket(commandPacket);
		}

		/// <summary>
		/// Packs the state into integers: DeviceError is ErrorCode &lt;&lt; 8 | DeviceCode, so code
		/// 5 on device 2 gives 0x0502. Flag1 and Flag2 hold four status bytes each, high byte
		/// first, and Flag3 is the Tds alarm or ErrNoError when there is no Tds.
		/// </summary>
		EmergencyInfo IEmergencyInfoSupport.GetEmergencyInfo()
		{
			return new EmergencyInfo
			{
				DeviceError = _errorPacket.ErrorCode << 8 | (byte)_errorPacket.DeviceCode,
				Flag1 = (byte)_statePacket.Flame << 24 | (byte)_statePacket.GasTolerance << 16 | (byte)_statePacket.TemperatureBlocking << 8 | (byte)_statePacket.TemperatureTolerance,
				Flag2 = (byte)_statePacket.Leaks << 24 | (byte)_statePacket.Periphery3 << 16 | (byte)_statePacket.Periphery2 << 8 | (byte)_statePacket.Periphery,
				Flag3 = (int)(_tds == null ? TdsAlarm.ErrNoError : _tds.Alarm)
			};
		}

		protected virtual void RaiseDiagDataRx(ArraySegment<byte> obj)
		{
			Action<IDiagnosticLogSupport, ArraySegment<byte>> handler = DiagDataRx;
			if(handler != null)
				handler(this, obj);
		}

		protected virtual void OnDiagDataTx(ArraySegment<byte> obj)
		{
			Action<IDiagnosticLogSupport, ArraySegment<byte>> handler = DiagDataTx;
			if(handler != null)
				handler(this, obj);
		}

		public bool FindMode { get; set; }

		protected virtual void RaisePeripheralDataReceived(Param param, byte[] data)
		{
			Action<IPeripheralSupport, Param, byte[]> handler = PeripheralDataReceived;
			if(handler != null)
				handler(this, param, data);
		}

		protected virtual void RaisePeripheralLost(Param param)
		{
			Action<IPeripheralSupport, Param> handler = PeripheralLost;
			if(handler != null)
				handler(this, param);
		}

		public bool IsAllParamsLoaded
		{
			get { return _isAllParamsLoaded; }
			set { SetProperty(ref _isAllParamsLoaded, value, "IsAllParamsLoaded"); }
		}

		public event Action<ICollectingDataSupport, int> CollectingDataStarted;

		public event Action<IInstrument, String> TroubleHappened;
		
		/// <summary>
		/// ADC box only: stops the detector whose zero-based Start equals startChannel - 1 by
		/// sending StartStop with 0 and its address.
		/// </summary>
		public void StopCollecting(int startChannel)
		{
			if(_versions.DeviceType != Pm2DeviceType.ModAdcBox)
				return;
			Detector detector = _detectors.FirstOrDefault(d => d.Start == startChannel - 1);
			if(detector == null)
				return;
			SendPacket(new CommandPacket {Command = Command.StartStop, CommandData = new byte[] {0, detector.AddressB}});
		}

		protected virtual void RaiseCollectingDataStarted(int startChannel)
		{
			Action<ICollectingDataSupport, int> handler = CollectingDataStarted;
			if(handler != null)
				handler(this, startChannel);
		}

		protected virtual void RaiseTrialPeriodExpired(TimeSpan arg2)
		{
			Action<ITrialSupport, TimeSpan> handler = TrialPeriodExpired;
			if(handler != null)
				handler(this, arg2);
		}

		/// <summary>
		/// Encodes the end date as day, month and year minus 2000, so 2030 is sent as 30. SetTime,
		/// protection and SaveConfig are sent with confirmation, and a worker then waits up to 15 s
		/// for the save to finish and reboots in either case.
		/// </summary>
		public void SetProtection(DateTime endDate)
		{
			CommandPacket startTimePacket = new CommandPacket {Command = Command.SetTime};
			ProtectionPacket protectionPacket = new ProtectionPacket { Day = (byte)endDate.Day, Month= (byte)endDate.Month, Year= (byte)(endDate.Year - 2000)};
			CommandPacket configPacket = new CommandPacket {Command = Command.SaveConfig};
			MessageHelper.PopupMessage("Установка защиты на {0}.", endDate.Date);
			SendWithConfirmation(startTimePacket, protectionPacket, configPacket);
			MessageHelper.PopupMessage("Дождитесь перезагрузки прибора.");
			PanelThreadHelper.QueueUserWorkItem(
			                                    () =>
			                                    {
				                                    _seveConfigEvent.WaitOne(15000);
				                                    _seveConfigEvent.Reset();
				                                    Reboot();
				                                    PanelLog.ErrorMessage("Настройки сохранены. Перезагрузка.");
			                                    });
		}

        /// <summary>
        /// Copies at most 4 bytes into a zeroed buffer, so a shorter code is zero-padded at its end
        /// before the bytes are reversed. Activation and SaveConfig are sent on a worker, followed
        /// by the same wait-and-reboot as SetProtection.
        /// </summary>
        public void RemoveProtection(byte[] code)
        {
            byte[] realCode = new byte[4];
            PanelThreadHelper.QueueUserWorkItem(() =>
                                                {
                                                    Array.Copy(code, realCode, Math.Min(realCode.Length, code.Length));
                                                    CommandPacket activatePacket = new CommandPacket { Command = Command.Activation, CommandData = realCode.Reverse().ToArray() };
                                                    CommandPacket configPacket = new CommandPacket { Command = Command.SaveConfig };
                                                    MessageHelper.PopupMessage("Снятие защиты.");
                                                    SendWithConfirmation(activatePacket, configPacket);
                                                    PanelThreadHelper.Invoke(() => MessageHelper.PopupMessage("Дождитесь перезагрузки прибора."));
                                                    _seveConfigEvent.WaitOne(15000);
                                                    _seveConfigEvent.Reset();
                                                    Reboot();
                                                    PanelLog.ErrorMessage("Настройки сохранены. Перезагрузка.");
                                                });
        }

		/// <summary>
		/// Protection state is whatever the Chromatograph device last decoded.
		/// </summary>
		public bool IsProtectionActive { get { return _chromatograph.IsTrialPeriodActive; } }

		/// <summary>
		/// The lock runs one chunk at a time through the frame processor; each chunk re-arms the
		/// receive timeout and is raised raw for diagnostics before framing.
		/// </summary>
		private void ClientDataReceived1(ArraySegment<byte> data)
		{
			lock (_syncReceive)
			{
				if(_receiveTimer != null)
					_receiveTimer.Change(ReceiveTimeOut, 0);
				RaiseDiagDataRx(data);
				_frameProcessor.Read(data);
			}
		}

		/// <summary>
		/// Deserializes the first Count bytes of the frame's array. Errors, including exceptions
		/// thrown by the handlers under ProcessPacket, are logged here so one bad frame does not
		/// stop reception.
		/// </summary>
		private void PacketReaded(ArraySegment<byte> data)
		{
			if (data.Array == null)
				return;
			RaiseDataTextRx(data.Array.Take(data.Count));
			try
			{
				using (MemoryStream stream = new MemoryStream(data.Array))
				{
					stream.SetLength(data.Count);
					IPacket<byte> packet = _packetSerializer.Deserialize(stream);
					ProcessPacket(packet);		
				}
			}
			catch (Exception e)
			{
				EventsLogger.Error(this, e, "{e0f33d4e-5c70-4ba4-bf90-a730630b7273}");
			}
		}
		
		protected virtual void RaiseStartChannelsCountChanged()
		{
			Action<IMultipleStopSource> handler = StartChannelsCountChanged;
			if(handler != null)
				handler(this);
		}

		public bool IsBlowingExpected(int startChannel)
		{
			return false;
		}

		/// <summary>
		/// Field initializers run before the constructor body, so the frame processor already
		/// exists when the constructor assigns PacketReaded.
		/// </summary>
		private readonly Pm2FrameProcessor _frameProcessor = new Pm2FrameProcessor();
	}
}
