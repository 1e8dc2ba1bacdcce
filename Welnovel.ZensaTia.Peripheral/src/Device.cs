/*
 * Connects a panel peripheral channel to an autosampler model and turns incoming frames into
 * device state. Bytes from the channel go to ProtocolEncoder, which hands each complete frame to
 * PacketReaded; that method deserializes status notifications, raises OnAlarm and sets
 * DeviceState. Outgoing commands go through SendPacket, which serializes into one shared 1024-byte
 * buffer under a lock, frames the bytes and writes them to the channel. Sampler modes are loaded
 * from panel storage when the object is built and written back when storage saves. GetStages
 * creates and caches one Engine per settings object, and Execute records the current mode and
 * settings for the mode and configuration parameter export.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Welnovel.Panel.Common;
using System.Reflection;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.MelsaNia;
using Welnovel.Panel.MelsaNia.Communication;
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Peripheral.Common.Helpers;
using Autosampler = Welnovel.Panel.MelsaNia.Model.Autosampler;
using PacketSerializer = Welnovel.Panel.MelsaNia.Helpers.PacketSerializer;
using Welnovel.Converter.Logger;
using Welnovel.PeripheryPlugin.Common;
using ZensaTia.Peripheral.Properties;
using NotifyPropertyChanged = Welnovel.Panel.Common.Helpers.NotifyPropertyChanged;
using Crc = Welnovel.Panel.MelsaNia.Helpers.Crc;
using Serializer = Welnovel.Panel.Common.Primitives.Helpers.Serializer;

namespace ZensaTia.Peripheral
{
	public class Device : NotifyPropertyChanged, IPeripheralBusyDevice, IPeripheralDevice, IDisposable, IDiagnosticLogSupport, ISettingsExportSupportDevice, IModeConfigParamsPeripheralDevice
	{
		private readonly PacketSerializer _packetSerializer = new PacketSerializer();
		private const string WelnovelModesStorageKey = "ZENSATIA_MODES";
		private readonly Autosampler _autosampler;
		/// <summary>
		/// Fixed backing store for _sendStream that every SendPacket call reuses, so it is only
		/// touched inside the _sendSync lock; a MemoryStream over a fixed array cannot grow, so a
		/// serialized packet longer than 1024 bytes makes the write throw NotSupportedException.
		/// </summary>
		private readonly byte[] _sendBuffer = new byte[1024];
		private readonly MemoryStream _sendStream;
		private readonly ProtocolEncoder _protocolEncoder = new ProtocolEncoder();
		private DiagnosticLog _log;
		private readonly object _sendSync = new object();
		private readonly SamplerConfig _config = new SamplerConfig();
		/// <summary>
		/// One Engine per settings object, created lazily in GetStages and then reused; Start and
		/// Stop call every cached engine.
		/// </summary>
		private readonly ConcurrentDictionary<IPeripheralSettings, Engine> _engines = new ConcurrentDictionary<IPeripheralSettings, Engine>();
		protected readonly PeripheryInstrumentWrapper _instrument;

		public Device(IPeripheralCommunication communication, string deviceId, string name, AutosamplerType autosamplerType)
		{
			_sendStream = new MemoryStream(_sendBuffer);
			Id = deviceId;
			Name = name;
			Communication = communication;

			communication.Channel.DataReceived += DataReceived;
			communication.Channel.ConnectedStateChanged += ConnectedStateChanged;

			communication.Master.Storage.Saving += StorageSaving;

			// One status-notification packet instance is passed to the autosampler model and also
			// registered with the serializer, next to the model's own packet types, so Deserialize
			// can recognize those types.
			var packet = new AsSequenceStatusNotificationPacket();
			_autosampler = new Autosampler(new Instrument(), AutoSamplerNumber.Front, autosamplerType, packet);

			_packetSerializer.AddPackets(packet);
			_packetSerializer.AddPackets(Autosampler.Packets.ToArray());
			// Frames that the encoder assembles from the bytes given to it in DataReceived are
			// delivered to PacketReaded through this callback.
			_protocolEncoder.PacketReaded = PacketReaded;

			// Modes are restored from panel storage under ZENSATIA_MODES and written back in
			// StorageSaving; a missing or unreadable entry yields an empty Modes collection.
			Modes = Serializer.DeserializeFromString<Modes>(communication.Master.Storage[WelnovelModesStorageKey], SamplerMode.Types) ?? new Modes();
			// Must run after _autosampler is assigned, because the getter and setter lambdas in
			// FillConfig capture it.
			FillConfig();

			_instrument = new PeripheryInstrumentWrapper("ZensaTia");
		}

		private void FillConfig()
		{
			// Each entry reads and writes one autosampler property and is given TransferConfig as
			// its callback. The Id strings are what GetParameter matches against ParamInfo ids
			// when exporting configuration.
			_config.Add(new ConfigParameter<SyringeType>(() => _autosampler.SyringeType,
				d => { _autosampler.SyringeType = d; }, _autosampler, TransferConfig)
			{ Name = Resources.Device_FillConfig_Syringe_size, Id = "SyringeType" });
			_config.Add(new ConfigParameter<int>(() => _autosampler.SamplingDepth, d => _autosampler.SamplingDepth = d, _autosampler, TransferConfig)
			{ Name = Resources.Device_FillConfig_Sampling_depth, Id = "SamplingDepth" });
			_config.Add(new ConfigParameter<int>(() => _autosampler.InjectionDepth, d => _autosampler.InjectionDepth = d, _autosampler, TransferConfig)
			{ Name = Resources.Device_FillConfig_Injection_depth, Id = "InjectionDepth" });
			// Solvent and waste depth are added with IsEnabled set to false, unlike the three
			// entries above.
			_config.Add(new ConfigParameter<double>(() => _autosampler.SolventDepth, d => _autosampler.SolventDepth = d, _autosampler, TransferConfig) { IsEnabled = false, Name = Resources.Device_FillConfig_Solvent_depth, Id = "SolventDepth" });
			_config.Add(new ConfigParameter<double>(() => _autosampler.WasteDepth, d => _autosampler.WasteDepth = d, _autosampler, TransferConfig) { IsEnabled = false, Name = Resources.Device_FillConfig_Waste_depth, Id = "WasteDepth" });
		}

		private void StorageSaving(IPeripheralStorage obj)
		{
			// Writes under the same key the constructor reads, so modes edited at runtime are
			// loaded again next time.
			Communication.Master.Storage[WelnovelModesStorageKey] = Modes.SerializeToStrig(SamplerMode.Types);
		}

		public Modes Modes
		{
			get { return _modes; }
			set { SetProperty(ref _modes, value, ModesPropertyName); }
		}

		public SamplerConfig Configuration
		{
			get { return _config; }
		}

		// Парсинг полного пакета, байты из формы не принимаем ! только поступающие с прибора
		private void PacketReaded(ArraySegment<byte> bytes)
		{
			// Runs on the encoder's calling thread, so the thread culture is adjusted first; the
			// state texts built below are formatted under that culture.
			PanelThreadHelper.AdjustCurrentThreadCulture();
			var data = bytes.Array;
			if (data == null) return;
			// Кидаем сырые данные для логирования
			RaiseDiagDataRx(bytes);

			// The hex text covers only the segment (Offset through Offset+Count), e.g. bytes 0x01
			// 0xA0 give "01 A0".
			RaiseDiagDataTextRx(string.Join(" ", data.Skip(bytes.Offset).Take(bytes.Count).Select(b => b.ToString("X2"))));

			var errfullText = string.Join(" ", data.Take(bytes.Count).Select(b => b.ToString("X2")));

			// Контрольная сумма не соответствует
			if (!Crc.CheckCrc(bytes))
			{
				EventsLogger.Info(this, "CRC ERROR {0}", errfullText);
			}

			// Только командные пакеты
			using (var stream = new MemoryStream(data, bytes.Offset, bytes.Count))
			{
				// Any packet that does not deserialize as AsStatusNotification is dropped here,
				// after the diagnostic events above have already been raised.
				var packet = _packetSerializer.Deserialize(stream) as AsStatusNotification;
				if (packet == null) return;
				// An alarm is raised when either alarm field is not Normal, for example
				// AlarmStatus Normal with AlarmStatus150 in another state still calls
				// RaiseOnAlarm.
				if (packet.AlarmStatus != AsAlarmStatus.Normal || packet.AlarmStatus150 != AsAlarmStatus150.Normal)
				{
					RaiseOnAlarm();
				}
				switch (packet.RunningStatus)
				{
					// In the Error case DeviceState shows the alarm status text and the method
					// returns, so the running-status text below is not applied.
					case AsRunningStatus.Error:
						DeviceState = string.Format(Resources.Device_PacketReaded_Error, TypeDescriptor.GetConverter(typeof(AsAlarmStatus)).ConvertToString(packet.AlarmStatus));
						return;
					default:
						// A running-status value outside the enum throws out of PacketReaded to
						// whatever called the encoder's AddBytes, and DeviceState stays unchanged.
						if (!Enum.IsDefined(typeof(AsRunningStatus), packet.RunningStatus))
							throw new ArgumentOutOfRangeException();
						break;

				}
				DeviceState = TypeDescriptor.GetConverter(typeof(AsRunningStatus)).ConvertToString(packet.RunningStatus);
			}
		}

		/// <summary>
		/// Set by Execute from the stage being run and read by GetModeParameters; both become null
		/// when a non-sampler stage is executed.
		/// </summary>
		private SamplerMode currentMode;
		private Settings currentSettings;
		private Modes _modes = new Modes();

		private void ConnectedStateChanged(IPeripheralChannel channel, bool isConnected)
		{
			// On connect a new diagnostic log is opened and configuration and instrument
			// information are requested; on disconnect the log is closed.
			if (isConnected)
			{
				OpenDiagnosticLog();

				SendPacket(new AsGetConfigurationInformation());
				SendPacket(new InstrumentInformationRequestPacket());
			}
			else
				CloseDiagnosticLog();
		}

		private void DataReceived(byte[] data)
		{
			// The whole received array is passed on; frame boundaries are found by the encoder,
			// not here.
			_protocolEncoder.AddBytes(new ArraySegment<byte>(data, 0, data.Length));
		}

		public void Dispose()
		{
			_autosampler.Dispose();

			if (_log != null)
			{
				_log.Close();
			}
		}

		#region PeripheralDevice

		public string Id { get; private set; }
		public string Name { get; private set; }
		public IPeripheralCommunication Communication { get; private set; }

		#endregion

		#region IGenericPeripheralDevice

		public IEnumerable<IPanelStage> GetStages(IPeripheralSettings settings)
		{
			Engine engine;
			// The engine is created and cached before the mode check, so it stays in _engines even
			// when the exception below is thrown. The cast on the next line throws
			// InvalidCastException for settings that are not Settings.
			if (!_engines.TryGetValue(settings, out engine)) _engines[settings] = engine = new Engine(settings as Settings, Communication, this);
			// An empty ModeId aborts stage building with a message formatted with the vial number.
			if (string.IsNullOrEmpty(((Settings)settings).Internal.ModeId)) throw new Exception(string.Format(Resources.NotMethodSelected, settings.VialNumber));
			else
				return engine.GetStages();
		}

		public PeripheralStageExecutionResult Execute(IPanelStage stage)
		{
			// For a stage that is not a SamplerStage, nothing is sent, Success is returned, and
			// currentMode and currentSettings become null.
			var pss = stage as SamplerStage;
			currentMode = pss?.Engine.GetMode();
			currentSettings = pss?.Engine.Settings;
			if (pss != null)
				return pss.Engine.Execute(stage);
			return new PeripheralStageExecutionResult { Result = PeripheralExecutionResult.Success };
		}

		public void InformEvent(GCEvents ev, int startChannel)
		{
			// The sequence is stopped once the GC reports injection (the start of the analysis); other events are ignored.
			if (ev == GCEvents.StartAnalysis)
			{
				AsSequenceStop();
			}
		}

		public void Start()
		{
			_engines.Values.ProcessAll(e => e.Start());
		}

		public void Stop()
		{
			// The sampler's own stop and the sequence stop are sent before the engines are
			// stopped.
			AsStop();
			AsSequenceStop();
			_engines.Values.ProcessAll(e => e.Stop());
		}

		internal void AsSequenceStop()
		{
			EventsLogger.Debug(this, "Выполняю {0}", MethodBase.GetCurrentMethod().Name);
			// Uses the same 0x02 control value as AsStop but addresses SequenceControl instead of
			// this sampler; AsSequenceStart uses 0x03, matching AsStart.
			SendPacket(new AsActionNotificationPacket
			{
				AutoSampler = AutoSamplerNumber.SequenceControl,
				ControlValue = 0x02,
			});
		}

		internal void AsSequenceStart()
		{
			SendPacket(new AsActionNotificationPacket
			{
				AutoSampler = AutoSamplerNumber.SequenceControl,
				ControlValue = 0x03,
			});
		}

		#region IPausablePeripheralDevice

		/// <summary>
		/// Pause and Resume send nothing and change no state.
		/// </summary>
		public void Pause()
		{
		}

		public void Resume()
		{
		}

		#endregion

		public void SetCalibration(AsCalibration calibration)
		{
			var packet = new AsCalibrationPacket { Calibration = calibration };
			SendPacket(packet);
		}
		/// <summary>
		/// Packets are sent one after another in argument order. The lock keeps concurrent callers
		/// from overwriting the shared buffer while a packet is serialized and encoded.
		/// </summary>
		public void SendPacket(params IPacket[] packets)
		{
			lock (_sendSync)
			{
				foreach (var packet in packets)
				{
					// Rewinding to 0 means Position after Serialize equals the packet's byte
					// length, which becomes the segment length passed to the encoder.
					_sendStream.Position = 0;
					_packetSerializer.Serialize(_sendStream, packet);
					var encodedPacket = _protocolEncoder.EncodePacket(new ArraySegment<byte>(_sendBuffer, 0, (int)_sendStream.Position));
					// When the encoder returns a segment with no array, nothing is logged or sent
					// for that packet.
					if (encodedPacket.Array != null)
					{
						// Посылка данных
						RaiseDiagDataTx(encodedPacket);
						RaiseDiagDataTextTx(string.Join(" ", encodedPacket.Array.Skip(encodedPacket.Offset).Take(encodedPacket.Count).Select(b => b.ToString("X2"))));
						// Copies only the encoded segment into a new array for the channel.
						Communication.Channel.SendData(encodedPacket.Array.Skip(encodedPacket.Offset).Take(encodedPacket.Count).ToArray());
						EventsLogger.Info(this, "-->" + (string.Join(" ", encodedPacket.Array.Take(encodedPacket.Count).Select(b => b.ToString("X2")).ToArray())));
					}
				}
			}
		}

		public event Action<IPeripheralDevice, bool, string> OnMessage;

		protected virtual void RaiseOnMessage(bool isError, string message)
		{
			// The delegate is copied to a local so a handler removed on another thread between the
			// check and the call cannot cause a null invocation.
			Action<IPeripheralDevice, bool, string> handler = OnMessage;
			if (handler != null) handler(this, isError, message);
		}

		#endregion

		#region IBusyDevice

		public Autosampler Autosampler
		{
			get { return _autosampler; }
		}

		private bool _isBusy;
		public const string IsBusyPropertyName = "IsBusy";

		public bool IsBusy
		{
			get { return _isBusy; }
			set { SetProperty(ref _isBusy, value, IsBusyPropertyName); }
		}

		private string _deviceState;
		public const string DeviceStatePropertyName = "DeviceState";
		public const string ModesPropertyName = "Modes";

		public string DeviceState
		{
			get { return _deviceState; }
			set { SetProperty(ref _deviceState, value, DeviceStatePropertyName); }
		}
		/// <summary>
		/// Передаем конфигурацию
		/// </summary>
		public void TransferConfig()
		{
			EventsLogger.Debug(this, "Выполняю {0}", MethodBase.GetCurrentMethod().Name);
			// Each packet produced by the model goes through its own SendPacket call, so another
			// thread's packet can be sent between them.
			Autosampler.TransferConfig().ProcessAll(p => SendPacket(p));
		}
		/// <summary>
		/// Передаем текущий режим
		/// </summary>
		public void TransferMode()
		{
			EventsLogger.Debug(this, "Выполняю {0}", MethodBase.GetCurrentMethod().Name);
			Autosampler.TransferMode().ProcessAll(p => SendPacket(p));
		}

		public void AsReset()
		{
			SendPacket(new AsActionNotificationPacket
			{
				AutoSampler = (AutoSamplerNumber)(Autosampler.Number - 1),
				ControlValue = 0x01,
			});
		}

		public void AsStop()
		{
			EventsLogger.Debug(this, "Выполняю {0}", MethodBase.GetCurrentMethod().Name);
			SendPacket(new AsActionNotificationPacket
			{
				AutoSampler = (AutoSamplerNumber)(Autosampler.Number - 1),
				ControlValue = 0x02,
			});
		}

		public void AsStart()
		{
			EventsLogger.Debug(this, "Выполняю {0}", MethodBase.GetCurrentMethod().Name);
			SendPacket(new AsActionNotificationPacket
			{
				AutoSampler = (AutoSamplerNumber)(Autosampler.Number - 1),
				ControlValue = 0x03,
			});
		}

		public event Action OnAlarm;

		protected virtual void RaiseOnAlarm()
		{
			Action handler = OnAlarm;
			if (handler != null) handler();
		}

		#endregion

		public void AsResetPlate()
		{
			SendPacket(new AsActionNotificationPacket
			{
				AutoSampler = (AutoSamplerNumber)2,
				ControlValue = 0x01,
			});
		}

		private void CloseDiagnosticLog()
		{
			// _log is not cleared here, so Dispose calls Close on the same object again.
			if (_log == null) return;
			_log.Close();
		}

		private void OpenDiagnosticLog()
		{
			// The log name is built from the channel name with ':' replaced by '_', e.g. "A:B"
			// gives "ZENSATIA_LOG_A_B".
			_log = new DiagnosticLog(this, GlobalFlagsManager.Instance["ProfileName"], "ZENSATIA_LOG_" + Communication.Channel.Name.Replace(":", "_"), 3, "");
			_log.Aged += DiagnosticLogAged;
		}
		/// <summary>
		/// When the log reports that it has aged, it is closed and a new one is opened, and the new
		/// instance gets its own Aged subscription.
		/// </summary>
		void DiagnosticLogAged(DiagnosticLog obj)
		{
			CloseDiagnosticLog();
			OpenDiagnosticLog();
		}

		public event Action<IDiagnosticLogSupport, ArraySegment<byte>> DiagDataRx;
		public event Action<IDiagnosticLogSupport, ArraySegment<byte>> DiagDataTx;
		public event Action<IDiagnosticLogSupport, string> DiagDataTextRx;
		public event Action<IDiagnosticLogSupport, string> DiagDataTextTx;

		protected virtual void RaiseDiagDataRx(ArraySegment<byte> obj)
		{
			Action<IDiagnosticLogSupport, ArraySegment<byte>> handler = DiagDataRx;
			if (handler != null) handler(this, obj);
		}

		protected virtual void RaiseDiagDataTx(ArraySegment<byte> obj)
		{
			Action<IDiagnosticLogSupport, ArraySegment<byte>> handler = DiagDataTx;
			if (handler != null) handler(this, obj);
		}

		protected virtual void RaiseDiagDataTextRx(string obj)
		{
			Action<IDiagnosticLogSupport, string> handler = DiagDataTextRx;
			if (handler != null) handler(this, obj);
		}

		protected virtual void RaiseDiagDataTextTx(string obj)
		{
			Action<IDiagnosticLogSupport, string> handler = DiagDataTextTx;
			if (handler != null) handler(this, obj);
		}

		public event Action<ISettingsExportSupportDevice, string> OnDataToUI;

		/// <summary>
		/// Settings export is a stub: GetSettings returns an empty string, and SetSettings,
		/// DataFromUI and RaiseDataToUI do nothing.
		/// </summary>
		public string GetSettings()
		{
			return String.Empty;
		}

		public void SetSettings(string settings)
		{
		}

		public void DataFromUI(string data)
		{
		}
		internal virtual void RaiseDataToUI(WelnovelCommandProxy data)
		{
		}

		public IEnumerable<Param> GetModeConfig()
		{
			// Mode parameters come first, then configuration parameters. Either part is empty when
			// the instrument defines no ParamInfo for its category.
			return GetModeParameters().Concat(GetConfigParameters());
		}

		private IEnumerable<Param> GetConfigParameters()
		{
			List<Param> resultParams = new List<Param>();
			List<ParamInfo> paramInfos = _instrument.GetParamsByCategory(ParamCategory.Configuration);
			if (!paramInfos.Any())
				return resultParams;
			var pars = GetParameter(Configuration, paramInfos);
			if (pars.Any())
				resultParams.AddRange(pars);
			return resultParams;
		}

		private IEnumerable<Param> GetModeParameters()
		{
			List<Param> resultParams = new List<Param>();

			List<ParamInfo> paramInfos = _instrument.GetParamsByCategory(ParamCategory.Method);
			if (!paramInfos.Any())
				return resultParams;
			// With no stage executed yet, or after a non-sampler stage, no method parameters are
			// returned, not even vial number or volume.
			var mode = currentMode;
			if (mode == null)
				return resultParams;
			var confParam = paramInfos.FirstOrDefault(pi => pi.Id.ParamId == "VialNumber");
			// Vial number and volume are exported only when non-zero, so vial 0 or volume 0.0 is
			// left out.
			if (confParam != null && currentSettings.VialNumber != default(int))
			{
				var param = CreateParam(confParam);
				param.Assigned = currentSettings.VialNumber;
				resultParams.Add(param);
			}

			confParam = paramInfos.FirstOrDefault(pi => pi.Id.ParamId == "Volume");
			if (confParam != null && currentSettings.Volume != default(double))
			{
				var param = CreateParam(confParam);
				param.Assigned = currentSettings.Volume;
				resultParams.Add(param);
			}

			var pars = GetParameter(mode.Items, paramInfos);
			if (pars.Any())
				resultParams.AddRange(pars);
			return resultParams;
		}


		private IEnumerable<Param> GetParameter(ObservableCollection<ModeParameterBase> parameters, List<ParamInfo> paramInfos)
		{
			List<Param> resultParams = new List<Param>();

			foreach (var param in parameters)
			{
				// An item whose Id has no ParamInfo is skipped, e.g. a configuration entry
				// "WasteDepth" is exported only if the instrument lists a "WasteDepth" parameter.
				var confParam = paramInfos != null ? paramInfos.FirstOrDefault(pi => pi.Id.ParamId == param.Id) : null;
				if (confParam == null)
					continue;
				var paramValue = CreateParam(confParam);
				paramValue.Assigned = param.GetValue<object>(null);
				resultParams.Add(paramValue);
			}

			return resultParams;
		}


		private Param CreateParam(ParamInfo pInfo)
		{
			// The device number is looked up from the master on every call, not cached.
			return new Param(pInfo.Id.DeviceId, Communication.Master.GetDeviceNumber(this), pInfo.Id.ParamId, pInfo, null);
		}
	}

	/// <summary>
	/// Plain property bags with no behavior. In this file Device uses only WelnovelCommandProxy, as
	/// the RaiseDataToUI argument.
	/// </summary>
	public class WelnovelParameter
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public object Value { get; set; }
		public bool IsEnabled { get; set; }
		public string Type { get; set; }
	}

	public class WelnovelModeEx
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public WelnovelParameter[] Parameters { get; set; }
	}

	public class WelnovelConfigEx
	{
		public WelnovelParameter[] Parameters { get; set; }
	}

	public class AutosamplerEx
	{
		public double A0 { get; set; }
		public double A1 { get; set; }
		public double A2 { get; set; }
		public double B0 { get; set; }
		public double B1 { get; set; }
		public double B2 { get; set; }
		public double W0 { get; set; }
		public double W1 { get; set; }
		public double W2 { get; set; }
	}

	public class WelnovelCommandProxy
	{
		public WelnovelCommand Command { get; set; }
		public string Parameter { get; set; }
	}

	public class WelnovelUISettings
	{
		public WelnovelModeEx[] Modes { get; set; }
		public WelnovelConfigEx Configuration { get; set; }
		public AutosamplerEx Autosampler { get; set; }
	}

	/// <summary>
	/// Holds an AsCalibration, the same type SetCalibration wraps in an AsCalibrationPacket,
	/// together with a sampler number.
	/// </summary>
	public class CalibrationParameters
	{
		public bool isCalibration { get; set; }
		public AsCalibration calibration { get; set; }
		public AutoSamplerNumber samplerNumber { get; set; }
	}

	public class CommandParameters
	{
		public AutoSamplerNumber samplerNumber { get; set; }
		public WelnovelCommandType commandType { get; set; }
	}
}
