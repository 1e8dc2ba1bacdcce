/*
 * Manages one chromatograph connection and its parameter set. Connect either opens a serial port
 * or TCP client, or, for a TCP address of 0 with no MSD, sets up a fake connection with a virtual
 * start channel and no socket. Parameter metadata comes from a version-specific XML file when one
 * exists, else from the resource file next to the assembly, and is loaded lazily into ParamInfos.
 * Start, stop, run-method and run-config requests are sent by stepping a small counter on a
 * command param, so every request writes a value that differs from the last one. Disconnected
 * tears state down differently depending on whether the MSD processor or the main client was lost.
 * Initialize must run before Disconnected, which writes into _settings, and Connect must run
 * before any command.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Xml;

using Welnovel.Converter.Logger;

using Welnovel.MoxaManagement;

using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Communication;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.CommonPM3;
using NotifyPropertyChanged = Welnovel.Panel.Common.Helpers.NotifyPropertyChanged;
using Welnovel.Panel.CommonPM3.Helpers;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.SimplePM3.Helpers;
using Welnovel.Panel.SimplePM3.Properties;
using Welnovel.Panel.Updater;
using Welnovel.UsrManagement;
using Welnovel.RouteHelper;

using Param = Welnovel.Panel.Common.Param;
using Serializer = Welnovel.Panel.Common.Serializer;
using Pm3 = Welnovel.Panel.CommonPM3;

namespace Welnovel.Panel.SimplePM3
{
	/// <summary>
	/// Представляет прибор
	/// </summary>
	public partial class Instrument
        : NotifyPropertyChanged, IInstrumentSaveModeSupport, IInstrumentAddDeviceSupport, IMsdSupport, IInstrument, IDisposable, IDiagnosticLogSupport,
		IPeripherySupport, IPeripherySupportS, IChromatographInfo, IPeripheryPluginMasterInstrument, ILcSupport,
		IFirmwareUploadSupport, ITransferDataSupport, ICommandProcessor, ITrialSupport, IValveRotateSupport, IEnvironmentSupport,
		IInstrumentSaveConfigSupport, ISendParamSupport, IPassportPermition, IRebootSupport, IPeripheralSupport, IInstrument2,
		IMultipleStartSource, IMultipleStartInstrument, IMultipleStopSource, IGcInstrument, IRemoveConfigSupport, ISuperReadySupport, IStartUpBlowingSupport, IPowerSupport, IStorageSupport, IMalinaUpdater, IVolumeChaeter,
		ISampleVolumeProvider, ITouchScreenUpdater
	{
		#region Constants

		private const int TransferDataBlockLength = 4000;
		private const int TransferBlockConfirmationTimeOut = 15000;
		private const int ReceiveDataTimeOut = 20000;
		private const string LcCommandParamName = "Command";
		private const int MaxParamsPerPacket = 20;
		private const int TransferMethodTimeout = 5000;

		#region Id устройств

		private const string ChromatographDeviceId = "C";
		private const string TdsDeviceId = "TDSA";
		private const string FLRDeviceId = "FLR";
		private const string CLDDeviceId = "CLD";
		/// <summary> Tag of the log entry for a command that GetOrCreateParam could not take as a PM3 param. </summary>
		private const string NotPm3QName = " {NotPm3QName}";
		private const string AutosamplerDeviceId = "AS";
		private const string AutosamplerDDeviceId = "ASD";
		private const string AutosamplerTdsDeviceId = "TDS";
		/// <summary>
		/// Device id of the start-channel params (Start, Stop, RunMethod, ApplyMethod); internal so
		/// other types in this assembly can build the same ids.
		/// </summary>
		internal const string StartChannelDeviceId = "H";
		/// <summary>
		/// Device id, with number 1, of the RunConfig param used by SendRunConfig.
		/// </summary>
		private const string CommandDeviceId = "N";
		private const string ColumnDeviceId = "J";
		private const string ManualValveDeviceId = "MV";
		private const string ExternalDeviceId = "ED";
		private const string FlowMeterDeviceId = "MI";
		private const string GasRegulatorDeviceId = "PR";

		#endregion

		#region Id параметров

		private const string AutosmaplerDataParamId = "C";
		private const string AutosmaplerLostParamId = "Lost";
		private const string DeviceLostParamId = "Lost";
		private const string AcknowledgeParamId = "Ack";
		private const string TransferDataParamId = "X";
		private const string FirmwareResponseParamId = "SPRGRes";
		private const string FirmwarePercentsParamId = "SPP";
		private const string PeripheryFirmwareReadyParamId = "EPW";
		internal const string AnalysisTimeParamId = "AnalysisTime";
		private const string PassportPermitParamId = "PassportPermit";
		private const string MethodHashParamId = "MH";
		private const string InletDeviceId = "I";
		private const string InputPortDeviceId = "P";

		#endregion

		private const int MaxStartChannelsCount = 8;

		#endregion

		#region Fields

		private readonly SyncQueue<ParamBundle> _paramQueue;

		private const string RunMethodParamId = "RunMethod";
		private const string RunConfigParamId = "RunConfig";
		private Param _methodHashParam;

		private const string MsdSettingsKey = "MsdSettings";

		#endregion

		#region IInstrument Members

		private ParamInfos _paramInfos;
        /// <summary>
        /// Current client. Both Connect overloads detach this instance's handlers from the old
        /// client before replacing it, so events from a discarded client no longer reach here.
        /// </summary>
        private Client _connection;
		private readonly ChangeTracker _changeTracker;
		private bool _isConnected;
		private RefParamInfos _refParamInfos;
		private double _environmentPressure;
		private double _environmentTemperature;
		private IMsdProcessor _msdProcessor;
		private InstrumentSettings _settings;
		private bool _resendDataFlag;
		private const string As2MOldId = "AS2MOld";
		private bool _allParamsLoadedRaised;
		private ObservableCollection<IPeripheralUnit> _peripheryUnits;
		private IEnumerable<string> _storedFiles;
		private bool _isLc;
		private bool _isSequenceStarted;
		private double _firmwareProgress;
		private Timer _receiveTimer;
		private Timer _receiveTimeTimer;
		private Timer _isAliveTimer;
		private Thread _commandProcessor;
		private double _transferDataProgress;
		private IPeripheryPluginProcessor<Param> _peripheryProcessor;
		private Param _updatingParam;
		private VirtualStartChannel _virtualStartChannel;
		private Param _deleteDeviceAllowableParam;
		private bool _isPurged;
		private readonly CultureInfo _cultureInfo;
		private object _tag;
		private bool _isDetectorPurged;
		private bool _isPurgeAvailable;
		private bool _isPurgeDetectorAvailable;
		private string _version;
		private Timer _disconnectedTimer;
		private const string PeripheryDeviceId = "Periphery";
		private const string PeripheryVersionParamId = "Version";
		private int _reconnectCount;
		private bool _needRebootInstrument;
		public bool NoReceiveTimer;
		private const int MaxFakeSamples = 1000;
		private const int MaxFreeTangentSamples = 5;
		private int _lastCHBStage;
		private bool _isCrioFocusStarted;
		private double _crioSpeed;
		private double _crioVolume;
		private AccurateTimer _crioTimer;
		private bool _isFakeConnected;
		private bool _isAllParamsLoaded;
		private string _model;
		private string _serialNumber;
		private const int ProcessCommandTimeOut = 1000;
		private string _pm31FirmwareParamId;
		private bool _pm31Uploading;
		private bool _isFirmwarePreparing;
		private Timer _passwordRequiredTimer;
		/// <summary>
		/// Settings from the last Connect(string); stays null when only Connect(Client) was used.
		/// Reconnect and Disconnect read it to recognise the fake TCP connection.
		/// </summary>
		private ConnectionParameters _connectionParams;
		private MalinaHelper _malinaHelper;
		private MalinaHelper _malinaHelperMSD;
		private DateTime? _currentDate;
		private Param _crioVolumeExParam;
		private bool _autoProgress;

		public IPeripheryPluginProcessor<Param> PeripheryProcessor
		{
			get { return _peripheryProcessor; }
			set { SetProperty(ref _peripheryProcessor, value); }
		}

		/// <summary>
		/// Only the fake TCP connection skips the refresh; null parameters, as after
		/// Connect(Client), or a COM port still refresh.
		/// </summary>
		private void Reconnect()
		{
			// A TCP address of 0 means no instrument socket, so there is nothing to refresh.
			if (_connectionParams == null || _connectionParams.ConnectionType != ConnectionType.Tcp || _connectionParams.Address > 0)
				_connection.Refresh();
		}

		private static string OriginalParamInfoFileName
		{
			get
			{
				// GetDirectoryName can return null; the fallback to an empty directory leaves a
				// bare file name, which resolves against the working directory.
				return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? "", Resources.Instrument_ParamInfosFileName);
			}
		}

        void IInstrument.Initialize(InstrumentSettings settings)
        {
            // A null argument throws at once rather than failing later in Disconnected, which
            // writes the MSD mode into these settings.
            _settings = settings ?? throw new NoNullAllowedException("Settings can not be null");
        }

        public virtual string PluginId { get { return "PM3"; } }

        /// <summary>
        /// Пространство имен прибора (или плагина)
        /// </summary>
        public InstrumentNamespace NameSpace { get { return InstrumentNamespace.Main; } }

        private Params _params;
		/// <summary>
		/// Возвращает коллекцию параметров
		/// </summary>
		public Params Params { get { return _params; } private set { SetProperty(ref _params, value); } }

		/// <summary>
		/// Deserializes into the given instance rather than returning a new one, so
		/// RefreshParamInfos can reload ParamInfos in place. The version-specific path wins; if it
		/// is null or missing (File.Exists(null) is false), the resource file beside the calling
		/// assembly is used. Any failure is logged and swallowed, leaving paramInfos empty or
		/// partly filled. FileShare.ReadWrite lets the file be read while another process holds it
		/// open for writing.
		/// </summary>
		protected virtual void LoadParamInfos(ParamInfos paramInfos)
		{
			try
			{
				//Хак при запуске из другого потока была неправильная культура
				PanelThreadHelper.AdjustCurrentThreadCulture();
				var path = GetVersionParamInfoFileName();
				var fileName = File.Exists(path) ? path : Path.Combine(Path.GetDirectoryName(Assembly.GetCallingAssembly().Location) ?? "", Resources.Instrument_ParamInfosFileName);
				EventsLogger.Info(this, "Загружен ПарамИнфо {0}", fileName);
				using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				using (var reader = XmlReader.Create(stream))
					Serializer.Deserialize(paramInfos, reader);
			}
			catch (Exception exception)
			{
				EventsLogger.Error(this, exception, "{F2096099-E361-4E89-8C0D-4DF9B5ADFF74}");
			}
		}

		private string GetVersionParamInfoFileName()
		{
			try
			{
				// Returning null on failure makes LoadParamInfos fall back to the default file.
				return ParamInfoVersionsHelper.GetVersionParamInfoFileName(Version, OriginalParamInfoFileName);
			}
			catch (Exception exception)
			{
				EventsLogger.Error(this, exception, "{0BBE76F8-95E0-4279-8986-22BB9E7DA3F8}");
				return null;
			}
		}

		/// <summary>
		/// Возвращает информацию о параметрах
		/// </summary>
		public ParamInfos ParamInfos
		{
			get
			{
				// The new instance is stored before loading starts, so a failed load still caches
				// an empty set and later reads do not retry until RefreshParamInfos.
				if (_paramInfos == null)
					LoadParamInfos(_paramInfos = new ParamInfos());
				return _paramInfos;
			}
			private set { _paramInfos = value; }
		}

		private RefParamInfos RefParamInfos
		{
			get
			{
				// Built on first use; reading ParamInfos here can itself trigger the XML load.
				return _refParamInfos ?? (_refParamInfos = new RefParamInfos(ParamInfos));
			}
			set { _refParamInfos = value; }
		}

		public InstrumentStage[] Stage
		{
			get { return _stage; }
			set { SetProperty(ref _stage, value); }
		}
		public event StageChangedEventHandler StageChanged;
		private void RaiseStageChanged(StageChangedEventArgs e)
		{
			if (StageChanged == null) return;
			StageChanged(this, e);
		}

		public TimeSpan[] Time
		{
			get { return _time; }
			set { SetProperty(ref _time, value); }
		}

		public void Start(int startChannel)
		{
			SendStartCommand(startChannel);
		}

		private void SendStartCommand(int startChannel)
		{
			// Channels are 1-based, so StartParams index 0 is channel 1.
			var pb = StartParams[startChannel - 1];
			// The counter cycles 0–9: an unset value counts as 1 and writes 2, and 9 wraps to 0,
			// so consecutive starts always change the value.
			var n = (pb.Param.Assigned as int?) ?? 1;
			pb.Param.Assigned = (n + 1) % 10;
			WriteParams(pb);
			if (_virtualStartChannel != null)
				_virtualStartChannel.StartParam.Assigned = n;
		}

		public virtual void Stop(int startChannel)
		{
			SendStopCommand(startChannel);
		}

		private void SendStopCommand(int startChannel)
		{
			// A missing Stop param is created with Assigned 1, so the first stop on a channel ends
			// up at 2.
			var param = Params[StartChannelDeviceId, startChannel, "Stop"]
				?? AddParam(new Param(StartChannelDeviceId, startChannel, "Stop", ParamInfos, this) { Assigned = 1 });
			var n = (param.Assigned as int?) ?? 1;
			n = (n + 1) % 10;
			// Unlike SendStartCommand there is no WriteParams call here; only Assigned changes.
			param.Assigned = n;
		}

		public ManualResetEvent[] RunMethod(int startChannel = 0)
		{
			// startChannel 0 stands for all channels; _runMethodEvents is indexed by this same
			// number, so slot 0 is the all-channel event.
			RunMethodProvider.RunMethod(startChannel);
			lock (_runMethodEvents[startChannel])
			{
				_runMethodEvents[startChannel].Reset();
				if (_msdProcessor != null && _msdProcessor.IsConnected)
				{
					// Keeps MSD and chromatograph analysis time equal: either the MSD takes the
					// time of channel 1, or channel 1 takes the MSD time.
					if (_msdProcessor.IsSessionTimeSame)
						_msdProcessor.SessionTime = GetAnalysisTime(1);
					else
						((IMultipleStopSource)this).SetAnalysisTime(1, _msdProcessor.MsdSessionTime);
					_msdProcessor.RunMethod(_connection.IsConnected);
				}

				if (startChannel == 0)
				{
					// Channel 0 fans out to every channel from 1 to StartChannelsCount.
					for (var channel = 1; channel <= StartChannelsCount; channel++)
						SendRunMethod(channel, RunMethodParamId);
				}
				else
					SendRunMethod(startChannel, RunMethodParamId);

				// During a sequence the periphery plugins are not started from here; the caller
				// only gets the events.
				if (IsSequenceStarted)
					return _runMethodEvents;

				PanelThreadHelper.QueueUserWorkItem(() =>
				{
					// Waits up to 5 s for the method confirmation, then a further 5 s, before
					// starting the active periphery plugins.
					_runMethodEvents[startChannel].WaitOne(TransferMethodTimeout);
					if (PeripheryProcessor == null)
						return;
					Thread.Sleep(TransferMethodTimeout);
					// ToArray snapshots the plugin list; each plugin's failure is logged and does
					// not stop the rest.
					foreach (var plugin in PeripheryProcessor.Plugins.OfType<IActivePeripheryPlugin>().ToArray())
					{
						try
						{
							plugin.RunMethod();
						}
						catch (Exception exception)
						{
							EventsLogger.Error(this, exception, string.Format(Resources.Instrument_RunMethod_Exception, plugin.GetType().Name));
						}
					}
				});
			}
			return _runMethodEvents;
		}

		public void ApplyMethod(int startChannel)
		{
			SendRunMethod(startChannel, "ApplyMethod");
		}

		private void SendRunMethod(int startChannel, string paramId)
		{
			var param = this.GetOrCreateParam<Param>(
				new Pm3.Command
				{
					Device = new Pm3.Device { Id = StartChannelDeviceId, Number = startChannel },
					Param = new Pm3.Param { Id = paramId }
				},
				(deviceId, number, id, info) => new Param(deviceId, number, id, info, this));
			// GetOrCreateParam may return null for a command it cannot take as a PM3 param; then
			// nothing is sent.
			if (param == null)
				return;
			var n = (int?)param.Assigned ?? 1;
			// Cycles 0–4: unset counts as 1 and writes 2; 4 wraps to 0.
			param.Assigned = (n + 1) % 5;
		}

		private void SendRunConfig()
		{
			var param = this.GetOrCreateParam<Param>(
				new Pm3.Command
				{
					Device = new Pm3.Device { Id = CommandDeviceId, Number = 1 },
					Param = new Pm3.Param { Id = RunConfigParamId }
				},
				(deviceId, number, id, info) => new Param(deviceId, number, id, info, this));
			if (param == null)
				return;
			// Uses Measured rather than Assigned; Convert.ToInt32 accepts whatever numeric type is
			// boxed there, e.g. 3 becomes 4, 4 becomes 0.
			var n = Convert.ToInt32(param.Measured ?? 1);
			param.Measured = (n + 1) % 5;
		}

		/// <summary>
		/// Reloads metadata into the existing instance, drops all params, disconnects, waits 1 s,
		/// then reconnects with the same settings serialized back to a string.
		/// </summary>
		public void RefreshParamInfos()
		{
			LoadParamInfos(ParamInfos);
			Params.Clear();
			Disconnect();
			Thread.Sleep(1000);
			Connect(Welnovel.Panel.Common.Primitives.Helpers.Serializer.SerializeToStrig(_connectionParams, null));
		}

		public void RunConfig()
		{
			// Run-config requests are only sent to liquid instruments.
			if (IsLc)
				SendRunConfig();
		}

		public void Cooling()
		{
			WriteParams(new ParamBundle(CoolingParam, Pm3.ParamType.Measured));
		}

		public void Ignition()
		{
			WriteParams(new ParamBundle(IgnitionParam, Pm3.ParamType.Measured));
		}

		public string GetColumnName(int startChannel)
		{
			var columns = _columns.Where(c => c.StartChannel == startChannel);
			// Joins every column on the channel with ", "; a channel with no columns yields an
			// empty string.
			return string.Join(", ", columns.Select(c => c.Name));
		}

		public void SaveConfigToInstrument()
		{
			// Config, settings and expert data are saved in this order, each as a separate write
			// of its Measured value.
			WriteParams(new ParamBundle(SaveConfigParam, Pm3.ParamType.Measured));
			WriteParams(new ParamBundle(SaveSettingsParam, Pm3.ParamType.Measured));
			WriteParams(new ParamBundle(SaveExpertParam, Pm3.ParamType.Measured));
		}

		public void Connect(string connection)
		{
			try
			{
				if (_connection != null)
				{
					_connection.DataReceived1 -= OnDataReceived;
					_connection.Connected -= ConnectionConnected;
					_connection.Disconnected -= ConnectionDisconnected;
					_connection.ConnectionFailed -= ConnectionFailed;
				}

				// Flags are cleared before the new connection is built, so listeners never see the
				// previous state carried over.
				_connectionParams = ConnectionParameters.Deserialize(connection);
				IsFakeConnected = false;
				IsConnected = false;
				IsAllParamsLoaded = false;

				// Fake connection: no client is created or opened; everything is marked connected
				// and loaded at once.
				if (_connectionParams.ConnectionType == ConnectionType.Tcp && !_connectionParams.IsMsdOn && _connectionParams.Address == 0)
				{
					CreateVirtualStartChannel(() => new PeripheryStartChannel(this));
					IsConnected = true;
					IsFakeConnected = true;
					IsAllParamsLoaded = true;
					RaiseConnectedStateChanged();
					return;
				}

				Client client;
				if (_connectionParams.ConnectionType != ConnectionType.Tcp)
				{
					// Serial link at 115200 baud with no handshake; ComPort 3 gives port name
					// "COM3".
					client = new ClientCom
					{
						BaudRate = 115200,
						Port = "COM" + _connectionParams.ComPort,
						HandShake = Handshake.None,
						Cts = _connectionParams.Cts
					};
				}
				else
				{
					client = new ClientTcp(PrepareConnectionHelper.PrepareConnection)
					{
						Ip = new IPAddress(_connectionParams.Address),
						Port = _connectionParams.Port
					};
				}
				_connection = client;

				_connection.DataReceived1 += OnDataReceived;
				_connection.Connected += ConnectionConnected;
				_connection.Disconnected += ConnectionDisconnected;
				_connection.ConnectionFailed += ConnectionFailed;

				// A TCP address of 0 with the MSD on still creates the client but never opens it,
				// so only the MSD connects.
				if (_connectionParams.ConnectionType != ConnectionType.Tcp || _connectionParams.Address > 0)
					_connection.Open();

				if (_connectionParams.IsMsdOn)
				{
					CreateMsd();
					// CreateMsd can leave _msdProcessor null, hence the check before connecting.
					if (_msdProcessor != null)
						_msdProcessor.Connect(new IPAddress(_connectionParams.MsdAddress).ToString(), _connectionParams.MsdPort);
				}
			}
			catch (Exception exception)
			{
				EventsLogger.Error(this, exception, "{61FC7458-EAEB-4156-AB57-DA08353DF76F}");
			}
		}

		private void ConnectionFailed(object sender, EventArgs e)
		{
			// No popup or event while FindMode is set.
			if (FindMode)
				return;
			var address = string.Empty;
			var tcpClient = sender as ClientTcp;
			var comClient = sender as ClientCom;
			// The address shown is the port name for a serial client or the IP for a TCP client,
			// and empty for any other sender.
			if (comClient != null)
				address = comClient.Port;
			if (tcpClient != null)
				address = tcpClient.Ip.ToString();
			MessageHelper.PopupMessage(Resources.Instrument_ConnectionFailed, Ph.P(address), 0xFFFF0000);
			OnConnectionFailed?.Invoke(this);
		}

		public void Connect(Client connection)
		{
			if (_connection != null)
			{
				_connection.NeedData -= OnNeedData;
				_connection.DataReceived1 -= OnDataReceived;
				_connection.DataReceived -= OnDataReceivedSync;
				_connection.Connected -= ConnectionConnected;
				_connection.Disconnected -= ConnectionDisconnected;
			}
			_connection = connection;
			_connection.NeedData += OnNeedData;
			// Stream clients deliver data through the synchronous DataReceived handler; others
			// through DataReceived1. This overload also subscribes NeedData and opens immediately,
			// without touching _connectionParams.
			if (_connection is StreamClient)
				_connection.DataReceived += OnDataReceivedSync;
			else
				_connection.DataReceived1 += OnDataReceived;
			_connection.Connected += ConnectionConnected;
			_connection.Disconnected += ConnectionDisconnected;
			_connection.Open();
		}

		public void Disconnect()
		{
			if (IsPm31)
			{
				// On PM3.1 an alive value of 0 is written before anything else is torn down.
				_isAliveParam.Measured = 0;
				WriteParams(new ParamBundle(_isAliveParam, Pm3.ParamType.Measured));
			}

			if (PeripheryProcessor != null)
				PeripheryProcessor.Reset();

			// Fake connection: only the virtual start channel is removed; there is no client to
			// close.
			if (_connectionParams != null && _connectionParams.ConnectionType == ConnectionType.Tcp && !_connectionParams.IsMsdOn && _connectionParams.Address == 0)
			{
				RemoveVirtualStartChannel();
				IsConnected = false;
				RaiseConnectedStateChanged();
				return;
			}

			// Sequences are stopped on channels 1 and 2 explicitly.
			if (IsSequenceStarted)
			{
				((IPeripherySupport)this).StopSequence(1);
				((IPeripherySupport)this).StopSequence(2);
			}

			if (_msdProcessor != null)
				_msdProcessor.Disconnect();

			if (_connection == null)
				return;

			// Handlers are detached only after Close, so events raised while closing still arrive
			// here.
			_connection.Close();
			_connection.NeedData -= OnNeedData;
			_connection.DataReceived1 -= OnDataReceived;
			_connection.Connected -= ConnectionConnected;
			_connection.Disconnected -= ConnectionDisconnected;
		}

		/// <summary>
		/// state is the source that dropped: the main client or the MSD processor. The whole
		/// teardown runs under _connectedSync, and any exception is logged and swallowed.
		/// </summary>
		private void Disconnected(object state)
		{
			lock (_connectedSync)
			{
				try
				{
					if (IsSequenceStarted)
					{
						PanelThreadHelper.QueueUserWorkItem(() =>
						{
							EnumerableHelper.ProcessAll(PeripheryProcessor.Plugins.ToArray(),
								p => p.Inform(ChromEvent.Disconnected, 0),
								exception => { });
						});
					}

					for (var i = 0; i < StartChannelsCount; i++)
					{
						// Channels still in analysis are stopped first, before counts and params
						// are reset.
						if (IsOnAnalysis(i + 1))
							ChromatographStopped(i + 1);
					}

					RaisePropertyChanged("IsMsdPresent", "IsDirectInput");

					// MSD lost while the main link is up: the MSD mode is saved, MSD loss is
					// reported, and chromatograph state is kept.
					if (state is IMsdProcessor)
					{
						RemoveVirtualStartChannel();
						_settings[MsdSettingsKey] = _msdProcessor.Mode;
						if (!ReferenceEquals(state, _msdProcessor))
							EventsLogger.Debug(this, "Unknown wrapper");
						if (_connection.IsConnected)
						{
							RaiseMsdDisconnected(this);
							return;
						}
					}

					// From here on the instrument is treated as lost: counts drop to 1, load flags
					// clear, valves and timers go.
					InletsCount = 1;
					StartChannelsCount = 1;
					_allParamsLoadedRaised = false;
					IsAllParamsLoaded = false;
					_deleteDeviceAllowableParam = null;
					IsLc = false;
					RemoveValves();
					DestroyReceiveTimer();
					DestroyIsAliveTimer();

					if (ReferenceEquals(state, _msdProcessor))
					{
						RaiseMsdDisconnected(this);
						if (_connection.IsConnected)
							return;
					}

					// Main link lost while the MSD still works: base Param objects and
					// start-channel params are removed, each periphery plugin is reported lost,
					// and stages become Unknown with zero time, but IsConnected stays true.
					if (ReferenceEquals(state, _connection) && _msdProcessor != null && _msdProcessor.IsConnected)
					{
						foreach (var param in Params.Where(p => !p.GetType().IsSubclassOf(typeof(Param)) || p.Id.DeviceId == StartChannelDeviceId).ToArray())
							RemoveParam(param);

						var plugins = PeripheryProcessor.Plugins.ToArray();
						PeripheryProcessor.Reset();
						EnumerableHelper.ProcessAll(plugins, p => RaisePeripheryLost(p, false), null);

						for (var i = 0; i < _stage.Length; i++)
						{
							_stage[i] = InstrumentStage.Unknown;
							_time[i] = TimeSpan.Zero;
							RaisePropertyChanged("Stage", "Time");
						}
						return;
					}

					ResetParams();
					_methodConfirmations.Clear();
					IsConnected = false;
					RaiseConnectedStateChanged();

					// Dropping the link while any channel is in analysis raises OnDataCorrupted.
					if (Stage.Any(s => s == InstrumentStage.Analysis))
						OnDataCorrupted?.Invoke(this);
				}
				catch (Exception exception)
				{
					EventsLogger.Error(this, exception, "{683DBC30-61AD-4C45-843D-4FC80C593BD9}");
				}
			}
		}

		#endregion
	}
}
