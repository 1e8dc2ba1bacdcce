/*
 * Turns typed calls into device frames and back. Each method fills a cached writable frame from
 * _writableFrames and sends it through FrameConnection with Write, WriteCommand or WriteQuery.
 * WriteQuery returns the matching cached frame from _readableFrames, or null when no reply
 * arrives. Incoming frames come back through OnFrameReaded, which calls the pulsate callback,
 * raises ScanReaded on the reading thread and raises the other typed events on the thread pool.
 * Identify and Configuration return the cached readable frame while it reports IsUpdated and query
 * the device otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Welnovel.Logger;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Communication.Scanning;

namespace Welnovel.Msd.Communication.Connections
{
	/// <summary>
	/// Typed wrapper over FrameConnection. Each command reuses one cached writable frame, so two
	/// concurrent calls of the same command can overwrite each other's fields.
	/// </summary>
	public class TypedConnection : IDisposable
	{
		#region Fields

		private readonly ILogWriter _log;
		private readonly FrameConnection _connection;
		/// <summary>
		/// Called once per received frame of any type, so the owner can tell that the device is
		/// still sending.
		/// </summary>
		private readonly Action _pulsate;

		/// <summary>
		/// One instance per command, reused on every call; methods change fields on these shared
		/// frames before each send.
		/// </summary>
		private readonly WritableFrames _writableFrames = new WritableFrames();
		/// <summary>
		/// Reply frames that FrameConnection fills in place. WriteQuery and Read hand back these
		/// same instances, so a later reply of the same type changes an object a caller already
		/// holds.
		/// </summary>
		private readonly ReadableFrames _readableFrames = new ReadableFrames();

		public readonly FrameContext Context;

		/// <summary>
		/// Per-event busy flags, 0 when idle and 1 while a handler runs.
		/// Interlocked.CompareExchange in OnFrameReaded switches them, so no extra lock object is
		/// needed.
		/// </summary>
		private int _lockDiagnosticReaded;
		private int _lockAlarmsReaded;
		private int _lockDirectInputReaded;
		private int _lockIdentifyReaded;
		private int _lockProxyReaded;

		#endregion

		#region Properties

		/// <summary>
		/// Returns the cached identify frame once it is updated; otherwise it asks the device and
		/// may return null when no reply comes.
		/// </summary>
		public IdentifyReadable Identify
		{
			get
			{
				var identify = _readableFrames.Identify;
				if (!identify.IsUpdated)
				{
					return QueryIdentify();
				}

				return identify;
			}
		}

		/// <summary>
		/// Works like Identify; SendConfiguration relies on a null result here to give up when the
		/// device cannot be read.
		/// </summary>
		public ConfigurationReadable Configuration
		{
			get
			{
				var configuration = _readableFrames.Configuration;
				if (!configuration.IsUpdated)
				{
					return QueryConfiguration();
				}

				return configuration;
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// Internal scan stream: each ElectData frame is passed as is, and null follows an
		/// end-of-scan frame.
		/// </summary>
		internal event System.Action<ElectDataReadable> ScanReaded;

		public event Action<DiagnosticReadable> DiagnosticReaded;

		public event Action<AlarmsReadable> AlarmsReaded;

		public event Action<DirectInputReadable> DirectInputReaded;

		public event Action<IdentifyReadable> IdentifyReaded;

		public event Action<ProxyReadable> ProxyReaded;

		#endregion

		#region Constructors

		/// <summary>
		/// The arguments are evaluated before FrameConnection is built, so Context and _log are set
		/// by then. FrameReaded is subscribed only after the connection exists.
		/// </summary>
		public TypedConnection(Action pulsate, ILogWriter log)
		{
			this._pulsate = pulsate;
			// Context is built from the same Identify frame the properties read, so identify
			// replies update it.
			this._connection = new FrameConnection(_readableFrames, Context = new FrameContext(_readableFrames.Identify), _log = log);
			this._connection.FrameReaded += OnFrameReaded;
		}

		#endregion

		#region Methods

		#region Handlers

		private void OnFrameReaded(IReadableFrame frame)
		{
			// Every incoming frame counts as a sign of life, whatever its type.
			_pulsate();

			// ScanReaded runs on the thread that delivered the frame, unlike the thread-pool
			// events below, so scan frames reach subscribers in arrival order.
			var scan = frame as ElectDataReadable;
			if (scan != null)
			{
				// The delegate is copied to a local so an unsubscribe between the null check and
				// the call cannot cause a NullReferenceException.
				var handler = ScanReaded;
				if (handler != null)
				{
					handler(scan);
				}
			}

			// A null scan marks the end of a scan specification for ScanReaded subscribers.
			if (frame is EndScanSpecReadable)
			{
				var handler = ScanReaded;
				if (handler != null)
				{
					handler(null);
				}
			}

			{
				// The handler is captured when the frame is dispatched, so a subscriber removed
				// afterwards can still receive this one frame.
				Action<DiagnosticReadable> handler;
				var diagnostic = frame as DiagnosticReadable;
				if (diagnostic != null && (handler = DiagnosticReaded) != null)
				{
					// Handlers run on the thread pool. When the previous call for the same event
					// is still running, the new frame is dropped with a warning rather than
					// queued, so at most one handler per event runs at a time.
					Task.Factory.StartNew(() =>
					{
						if (Interlocked.CompareExchange(ref _lockDiagnosticReaded, 1, 0) != 0)
						{
							_log.Warn("Missed event: DiagnosticReaded");
							return;
						}

						try
						{
							handler(diagnostic);
						}
						finally
						{
							// Released in finally so a throwing handler does not block later
							// events.
							Interlocked.Exchange(ref _lockDiagnosticReaded, 0);
						}
					});
				}
			}

			{
				// Same drop-if-busy pattern as DiagnosticReaded, using its own flag, so a slow
				// alarm handler does not hold back diagnostics.
				Action<AlarmsReadable> handler;
				var alarms = frame as AlarmsReadable;
				if (alarms != null && (handler = AlarmsReaded) != null)
				{
					Task.Factory.StartNew(() =>
					{
						if (Interlocked.CompareExchange(ref _lockAlarmsReaded, 1, 0) != 0)
						{
							_log.Warn("Missed event: AlarmsReaded");
							return;
						}

						try
						{
							handler(alarms);
						}
						finally
						{
							Interlocked.Exchange(ref _lockAlarmsReaded, 0);
						}
					});
				}
			}

			{
				Action<DirectInputReadable> handler;
				var directInput = frame as DirectInputReadable;
				if (directInput != null && (handler = DirectInputReaded) != null)
				{
					Task.Factory.StartNew(() =>
					{
						if (Interlocked.CompareExchange(ref _lockDirectInputReaded, 1, 0) != 0)
						{
							_log.Warn("Missed event: DirectInputReaded");
							return;
						}

						try
						{
							handler(directInput);
						}
						finally
						{
							Interlocked.Exchange(ref _lockDirectInputReaded, 0);
						}
					});
				}
			}

			{
				Action<IdentifyReadable> handler;
				var identify = frame as IdentifyReadable;
				if (identify != null && (handler = IdentifyReaded) != null)
				{
					Task.Factory.StartNew(() =>
					{
						if (Interlocked.CompareExchange(ref _lockIdentifyReaded, 1, 0) != 0)
						{
							_log.Warn("Missed event: IdentifyReaded");
							return;
						}

						try
						{
							handler(identify);
						}
						finally
						{
							Interlocked.Exchange(ref _lockIdentifyReaded, 0);
						}
					});
				}
			}

			{
				Action<ProxyReadable> handler;
				var proxy = frame as ProxyReadable;
				if (proxy != null && (handler = ProxyReaded) != null)
				{
					Task.Factory.StartNew(() =>
					{
						if (Interlocked.CompareExchange(ref _lockProxyReaded, 1, 0) != 0)
						{
							_log.Warn("Missed event: ProxyReaded");
							return;
						}

						try
						{
							handler(proxy);
						}
						finally
						{
							Interlocked.Exchange(ref _lockProxyReaded, 0);
						}
					});
				}
			}
		}

		#endregion

		#region Identify

		/// <summary>
		/// Sends the cached identify request and waits for a reply in _readableFrames.Identify.
		/// Context wraps that same frame, so a successful call also updates Context.
		/// </summary>
		protected IdentifyReadable QueryIdentify()
		{
			return _connection.WriteQuery(_writableFrames.Identify, _readableFrames.Identify);
		}

		#region Listen

		/// <summary>
		/// In strict mode a reply must already be readable before querying; if none is, null is
		/// returned without sending.
		/// </summary>
		public DiagnosticReadable QueryDiagnostic(Boolean isStrict = false)
		{
			if (isStrict)
			{
				// This only checks that a diagnostic frame is already available; its value is
				// discarded and the query below still runs.
				var diagnostic = _connection.Read(_readableFrames.Diagnostic);
				if (diagnostic == null)
				{
					return null;
				}
			}

			// When the query gets no reply, the last frame received is returned instead.
			return _connection.WriteQuery(_writableFrames.Diagnostic, _readableFrames.Diagnostic) ?? _connection.Read(_readableFrames.Diagnostic);
		}

		#endregion

		#region Alarms

		/// <summary>
		/// The flags in clear name the alarms to reset. SendConfiguration uses this for the
		/// filament alarm.
		/// </summary>
		internal Boolean ClearAlarms(AlarmsState clear)
		{
			_writableFrames.Alarms.Clear = clear;
			return _connection.WriteCommand(_writableFrames.Alarms);
		}

		#endregion

		#region Scan

		/// <summary>
		/// Strict mode waits for an end-of-scan frame as the acknowledgement.
		/// </summary>
		internal Boolean SendMethod(MethodWritable method, Boolean isStrict = true, Int32 millisecondsTimeout = 0)
		{
			// Non-null from WriteQuery counts as success, i.e. an end-of-scan frame was read
			// within millisecondsTimeout. Non-strict mode only reports whether Write succeeded.
			return isStrict
				? _connection.WriteQuery<EndScanSpecReadable>(method, _readableFrames.EndScanSpec, millisecondsTimeout) != null
				: _connection.Write(method);
		}

		internal Boolean StopAnalysis(Boolean isStrict)
		{
			// Strict mode passes the end-of-scan frame to WriteCommand as the expected reply;
			// non-strict mode only writes the stop frame.
			return isStrict
				? _connection.WriteCommand(_writableFrames.StopMethod, _readableFrames.EndScanSpec)
				: _connection.Write(_writableFrames.StopMethod);
		}

		public Boolean StartAnalysis(Boolean isStrict = false)
		{
			// Strict mode names the ElectData frame as the reply to wait for, so success means
			// scan data has started arriving.
			return isStrict
				? _connection.WriteCommand(_writableFrames.SoftStart, _readableFrames.ElectData)
				: _connection.Write(_writableFrames.SoftStart);
		}

		internal Boolean RequeryElectData(UInt32 analyseFrameCounter, Boolean isStrict)
		{
			// The counter names the analysis frame to send again; it is stored on the shared frame
			// before the send, whichever mode is used.
			_writableFrames.RepeatElectData.AnalyseFrameCounter = analyseFrameCounter;
			return isStrict
				? _connection.WriteCommand(_writableFrames.RepeatElectData, _readableFrames.ElectData)
				: _connection.Write(_writableFrames.RepeatElectData);
		}

		internal Boolean AckElectData(UInt32 analyseFrameCounter)
		{
			// Acknowledges the analysis frame with this counter; it is a plain Write with no reply
			// awaited.
			_writableFrames.AckElectData.AnalyseFrameCounter = analyseFrameCounter;
			return _connection.Write(_writableFrames.AckElectData);
		}

		#endregion

		#region Configure

		/// <summary>
		/// A null configuration resends the current one, fetched from the device when the cache is
		/// stale. On failure the cache is invalidated so the next read queries again.
		/// </summary>
		public Boolean SendConfiguration(ConfigurationWritable configuration = null, Boolean save = false)
		{
			if (configuration == null)
			{
				var copyFrom = Configuration;
				if (copyFrom == null)
				{
					return false;
				}

				// CopyFrom returns the cached writable frame, which now holds the device's current
				// settings ready to send.
				configuration = _writableFrames.Configuration.CopyFrom(copyFrom);
			}

			var result = _connection.WriteCommand(configuration);
			if (result)
			{
				// After a successful send the readable cache mirrors what was sent, so it matches
				// the device without another query.
				_readableFrames.Configuration.CopyFrom(configuration);
				if (save)
				{
					// With save set, the result becomes that of the save, so true means both the
					// send and the save succeeded.
					result = SaveConfiguration();
				}
			}
			else
			{
				// Invalidated so the Configuration property queries the device again next time
				// instead of trusting the cache.
				_readableFrames.Configuration.Invalidate();
			}

			// Runs whether the send succeeded or not; a cleared filament alarm is re-raised
			// locally so subscribers see the new state.
			if (_readableFrames.Alarms.State.HasFlag(AlarmsState.FilAlarm))
			{
				if (ClearAlarms(AlarmsState.FilAlarm))
				{
					// Clears only the FilAlarm bit of the cached state, then runs the cached frame
					// through OnFrameReaded. That also calls the pulsate callback as if a frame
					// had arrived.
					_readableFrames.Alarms.State = _readableFrames.Alarms.State.Set(AlarmsState.FilAlarm, false);
					OnFrameReaded(_readableFrames.Alarms);
				}
			}

			return result;
		}

		protected ConfigurationReadable QueryConfiguration()
		{
			return _connection.WriteQuery(_writableFrames.GetConfiguration, _readableFrames.Configuration);
		}

		public Boolean SaveConfiguration()
		{
			return _connection.WriteCommand(_writableFrames.SaveConfiguration);
		}

		public Boolean ChangeIp(String oldIpAddress, String ipAddress, String ipAddressMask, String ipAddressGate)
		{
			// Order matters: index 0 to 3 map to the old address, new address, mask and gateway
			// below. Any unparsable string returns false before the frame is touched.
			var raw = new[] { oldIpAddress, ipAddress, ipAddressMask, ipAddressGate };
			var frame = new UInt32[raw.Length];

			for (int i = 0; i < raw.Length; i++)
			{
				IPAddress ip;
				if (!IPAddress.TryParse(raw[i], out ip))
				{
					return false;
				}

				frame[i] = BitConverter.ToUInt32(ip.GetAddressBytes().Reverse().ToArray(), 0);
			}

			var changeIp = _writableFrames.ChangeIp;
			changeIp.OldIpAddress = frame[0];
			changeIp.IpAddress = frame[1];
			changeIp.IpAddressMask = frame[2];
			changeIp.IpAddressGate = frame[3];

			return _connection.WriteCommand(changeIp);
		}

		#endregion

		#region Digital

		/// <summary>
		/// Nullable so a missing reply (null) is not mistaken for a state with no bits set.
		/// </summary>
		public DigitalState? QueryDigital()
		{
			var digital = _connection.WriteQuery(_writableFrames.GetDigital, _readableFrames.Digital);
			if (digital == null)
			{
				return null;
			}

			return digital.State;
		}

		/// <summary>
		/// Sent with Write only, so true means the frame was written, not that the device applied
		/// it. clear defaults to no bits.
		/// </summary>
		public Boolean SetDigital(DigitalState set, DigitalState clear = default(DigitalState))
		{
			var setDigital = _writableFrames.SetDigital;
			setDigital.Set = set;
			setDigital.Clear = clear;

			return _connection.Write(setDigital);
		}

		#endregion

		#region Flash

		internal Byte[] QueryFlash(UInt16 page)
		{
			// The page is set on the shared request frame before the query, so the reply belongs
			// to this page.
			_writableFrames.GetFlash.Page = page;

			var flash = _connection.WriteQuery(_writableFrames.GetFlash, _readableFrames.Flash);
			if (flash == null)
			{
				return null;
			}

			return flash.Bytes;
		}

		/// <summary>
		/// More bytes than the frame buffer holds throw IndexOutOfRangeException; fewer are
		/// zero-padded to the end.
		/// </summary>
		internal Boolean SetFlash(UInt16 page, IEnumerable<Byte> bytes)
		{
			var flash = _writableFrames.Flash;
			flash.Page = page;

			var buffer = flash.Bytes;
			var i = 0;
			foreach (var b in bytes)
			{
				buffer[i++] = b;
			}

			// Clears the bytes left over from any earlier, longer write of this shared buffer.
			for (; i < buffer.Length; i++)
			{
				buffer[i] = 0;
			}

			return _connection.WriteCommand(flash);
		}

		#endregion

		#region Vacuum

		public String QueryVacuumVersion()
		{
			var vacuum = _connection.WriteQuery(_writableFrames.Vacuum.QueryVersion(), _readableFrames.Vacuum);
			if (vacuum == null)
			{
				return null;
			}

			return vacuum.GetVersion();
		}

		public Boolean OpenValves(VacuumValves valves)
		{
			// Each vacuum call builds its request on one shared frame. IsAck checks the reply
			// against that frame, so two vacuum calls at once could confuse each other's
			// acknowledgement.
			var vacuum = _connection.WriteQuery(_writableFrames.Vacuum.OpenValves(valves), _readableFrames.Vacuum);

			return vacuum != null && vacuum.IsAck(_writableFrames.Vacuum);
		}

		internal Boolean EnableTurboMolecularPump(Boolean enable)
		{
			var vacuum = _connection.WriteQuery(_writableFrames.Vacuum.EnableTurboMolecularPump(enable), _readableFrames.Vacuum);

			return vacuum != null && vacuum.IsAck(_writableFrames.Vacuum);
		}

		/// <summary>
		/// command is placed in the vacuum frame; the reply bytes come back through
		/// ReadTurboMolecularPump, or null when nothing answers.
		/// </summary>
		internal Byte[] QueryTurboMolecularPump(Byte[] command)
		{
			var vacuum = _connection.WriteQuery(_writableFrames.Vacuum.QueryTurboMolecularPump(command), _readableFrames.Vacuum);
			if (vacuum == null)
			{
				return null;
			}

			return vacuum.ReadTurboMolecularPump();
		}

		public VacuumCounters QueryCounters()
		{
			var vacuum = _connection.WriteQuery(_writableFrames.Vacuum.QueryCounters(), _readableFrames.Vacuum);
			if (vacuum == null)
			{
				return null;
			}

			return vacuum.GetCounters();
		}

		public Boolean ResetCounters(VacuumCounters reset)
		{
			var vacuum = _connection.WriteQuery(_writableFrames.Vacuum.ResetCounters(reset), _readableFrames.Vacuum);

			return vacuum != null && vacuum.IsAck(_writableFrames.Vacuum);
		}

		public VacuumLoader QueryVacuumLoader()
		{
			var vacuum = _connection.WriteQuery(_writableFrames.Vacuum.QueryLoader(), _readableFrames.Vacuum);
			if (vacuum == null)
			{
				return null;
			}

			return vacuum.GetLoader();
		}

		public VacuumHardware QueryVacuumHardware()
		{
			var vacuum = _connection.WriteQuery(_writableFrames.Vacuum.QueryHardware(), _readableFrames.Vacuum);
			if (vacuum == null)
			{
				return null;
			}

			return vacuum.GetHardware();
		}

		#endregion

		#region DirectInput

		public Boolean QueryDirectInput()
		{
			// Only requests the state; the reply is expected to come back through OnFrameReaded
			// and DirectInputReaded.
			var queryState = _writableFrames.DirectInput.QueryState();
			return _connection.WriteCommand(queryState);
		}

		internal Boolean SendDirectInput(ICollection<DirectInputIsotherm> isoterms, Boolean start)
		{
			// Upload and start are separate steps: a null collection skips the upload, start false
			// skips the start, and with both skipped nothing is sent and true is returned.
			if (isoterms != null)
			{
				var method = _writableFrames.DirectInput.WriteMethod(isoterms);
				if (!_connection.WriteCommand(method))
				{
					return false;
				}
			}

			if (start)
			{
				var method = _writableFrames.DirectInput.StartMethod();
				if (!_connection.WriteCommand(method))
				{
					return false;
				}
			}

			return true;
		}

		#endregion

		#region Dac

		public Boolean SetDac(DacChannel channel, Double value)
		{
			var dac = _writableFrames.Dac;
			dac.Channel = channel;
			dac.Value = value;

			return _connection.WriteCommand(dac);
		}

		#endregion

		#region Freq

		/// <summary>
		/// All four settings are written to the shared frame before the query; a null result means
		/// no reply.
		/// </summary>
		public IList<FreqItem> QueryFreq(UInt32 seedFreq, UInt16 stepFreq, UInt16 count, UInt16 amplitude)
		{
			var freq = _writableFrames.Freq;
			freq.Seed = seedFreq;
			freq.Step = stepFreq;
			freq.Count = count;
			freq.Amplitude = amplitude;

			var readFreq = _connection.WriteQuery(freq, _readableFrames.Freq);
			if (readFreq == null)
			{
				return null;
			}

			return readFreq.Values;
		}

		#endregion

		#region Lens

		public IEnumerable<Double> QueryLens(LensChannel channel, Double start, Double end, UInt16 steps)
		{
			var lens = _writableFrames.Lens;
			lens.Channel = channel;
			lens.StartValue = start;
			lens.EndValue = end;
			lens.NumSteps = steps;

			var readLens = _connection.WriteQuery(lens, _readableFrames.Lens);
			if (readLens == null)
			{
				return null;
			}

			// Deferred: the values are converted only when enumerated, using Context.Identify at
			// that time.
			return readLens.Values.Select(value => LensReadable.Convert(channel, value, Context.Identify));
		}

		#endregion

		#region Gain

		/// <summary>
		/// Same pattern as QueryFreq: set the shared frame, query, and return the values or null.
		/// </summary>
		public IList<GainItem> QueryGain(UInt16 amplitude, UInt16 count)
		{
			var gain = _writableFrames.Gain;
			gain.Amplitude = amplitude;
			gain.Count = count;

			var readGain = _connection.WriteQuery(gain, _readableFrames.Gain);
			if (readGain == null)
			{
				return null;
			}

			return readGain.Values;
		}

		#endregion

		#region Rom

		public Boolean SendMainRom(Byte[] bytes)
		{
			var rom = _writableFrames.MainRom;
			rom.Bytes = bytes;

			// Firmware upload gets a 30 s timeout; the vacuum firmware below gets 60 s.
			return _connection.WriteCommand(rom, null, 30000);
		}

		public Boolean SendVacuumRom(Byte[] bytes)
		{
			var rom = _writableFrames.VacuumRom;
			rom.Bytes = bytes;

			return _connection.WriteCommand(rom, null, 60000);
		}

		public Boolean ExitRom()
		{
			return _connection.WriteCommand(_writableFrames.ExitRom);
		}

		#endregion

		#region ChangeSerialId

		public Boolean ChangeSerialId(String oldSerialId, String serialId)
		{
			// Both identifiers go into one frame; the new identifier takes effect only if
			// WriteCommand reports success.
			var changeSerialId = _writableFrames.ChangeSerialId;
			changeSerialId.OldSerialId = oldSerialId;
			changeSerialId.SerialId = serialId;

			return _connection.WriteCommand(changeSerialId);
		}

		#endregion

		#region Proxy

		/// <summary>
		/// Sent with Write like SetDigital; answers from the device are reported through the
		/// ProxyReaded event.
		/// </summary>
		public Boolean SendProxy(Byte[] bytes)
		{
			var proxy = _writableFrames.Proxy;
			proxy.Bytes = bytes;

			return _connection.Write(proxy);
		}

		#endregion

		#endregion

		public void Dispose()
		{
			// Unsubscribing first stops frames from reaching handlers during teardown.
			_connection.FrameReaded -= OnFrameReaded;
			// The connection is closed before the frames are disposed; only frames that implement
			// IDisposable are disposed.
			_connection.Dispose();
			foreach (var disposable in _writableFrames.OfType<IDisposable>())
			{
				disposable.Dispose();
			}
			foreach (var disposable in _readableFrames.OfType<IDisposable>())
			{
				disposable.Dispose();
			}
		}

		/// <summary>
		/// Passes the connection info straight to FrameConnection; this class keeps no connection
		/// state of its own.
		/// </summary>
		internal void Connect(ConnectionInfo info)
		{
			this._connection.Connect(info);
		}

		#endregion
	}
}
