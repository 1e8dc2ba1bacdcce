/*
 * Mirrors the chromatograph-wide packets into bindable properties through a PropertyMapper, with
 * each packet's Updated event running ToOwner for that packet's maps. The blocking times, the
 * start-last-method flag and the ignition and MSD settings are two-way maps, and TransferConfig
 * writes them back with ToMember. The protection, error, state and voltage maps are read-only:
 * their owner getters return constants and their packet setters do nothing, so writing them back
 * would change no packet. The environment temperature comes from the temperature module's own
 * event, not from a mapper, and Dispose detaches every handler the constructor attached.
 */
using System;
using System.Collections.Generic;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2.Model
{
	/// <summary>
	/// The chromatograph as a whole: blocking, ignition and MSD settings sent with the
	/// configuration, the protection (trial) end date, the last error, the supply voltages and the
	/// running times it reports. All its packets are shared ones the instrument registers itself.
	/// </summary>
	internal class Chromatograph : NotifyPropertyChanged, INamedDevice<byte>, IConfigDevice
	{
		/// <summary>
		/// Returned by Id. Number is fixed at 1, so this device's identity never depends on a
		/// channel.
		/// </summary>
		private const string ID = "Chromatograph";
		private readonly ConfigPacket _configPacket;
		private readonly BlockingPacket _blockingPacket;
		private readonly IgnitionPacket _ignitionPacket;
		private readonly ProtectionPacket _protectionPacket;
		private readonly ErrorPacket _errorPacket;
		private readonly StatePacket _statePacket;
		private readonly MsdPacket _msdPacket;
		private readonly VoltageDiagnosticsPacket _voltageDiagnosticsPacket;
		private readonly TemperatureModule _temperatureModule;
		private readonly PropertyMapper _mapper = new PropertyMapper();
		private double _waitingTime;
		private double _crashWaitingTime;
		private bool _startLastMethod;
		private double _hydrogenIncrement;
		private IgnitionMethod _ignitionMethod;
		private double _msdTemperature;
		private int _msdStartChannel;
		private bool _isTrialPeriodActive;
		private DateTime _protectionEndDate;
		private string _error;
		private double _timeToIgnition;
		private double _operatingTime;
		private double _v24;
		private double _v12;
		private double _v5;
		private double _v3;
		private double _environmentTemperature;

		/// <summary>
		/// Every packet is supplied by the caller, and all maps are registered before the Updated
		/// handlers are attached, so the first update already finds its entry in _mapper.
		/// </summary>
		public Chromatograph(IInstrument instrument, ConfigPacket configPacket, BlockingPacket blockingPacket, IgnitionPacket ignitionPacket, ProtectionPacket protectionPacket, ErrorPacket errorPacket, StatePacket statePacket, MsdPacket msdPacket, VoltageDiagnosticsPacket voltageDiagnosticsPacket, TemperatureModule temperatureModule)
		{
			_configPacket = configPacket;
			_blockingPacket = blockingPacket;
			_ignitionPacket = ignitionPacket;
			_protectionPacket = protectionPacket;
			_errorPacket = errorPacket;
			_statePacket = statePacket;
			_msdPacket = msdPacket;
			_voltageDiagnosticsPacket = voltageDiagnosticsPacket;
			_temperatureModule = temperatureModule;

			// Each AddMap takes, in order, the property setter and getter (owner side) and then
			// the packet setter and getter (member side). ToOwner reads the packet into the
			// property, and ToMember does the reverse.
			_mapper[_blockingPacket].AddMap(d => WaitingTime = d, () => WaitingTime, d => _blockingPacket.WaitingTime = d, () => _blockingPacket.WaitingTime);
			_mapper[_blockingPacket].AddMap(d => CrashWaitingTime = d, () => CrashWaitingTime, d => _blockingPacket.CrashWaitingTime = d, () => _blockingPacket.CrashWaitingTime);
			// StartLastMethod is a single bit of Sign. True ORs it in, false masks it out, and the
			// other bits of Sign are kept. For example, when Sign holds only StartLastMethod,
			// setting false leaves Sign as 0.
			_mapper[_blockingPacket].AddMap(b => StartLastMethod = b, () => StartLastMethod,
				b => _blockingPacket.Sign = b ? _blockingPacket.Sign | BlockingSign.StartLastMethod : _blockingPacket.Sign & ~BlockingSign.StartLastMethod,
				() => _blockingPacket.Sign.HasFlag(BlockingSign.StartLastMethod));
			_mapper[_ignitionPacket].AddMap(d => HydrogenIncrement = d, () => HydrogenIncrement, d => _ignitionPacket.HydrogenIncrement = d, () => _ignitionPacket.HydrogenIncrement);
			_mapper[_ignitionPacket].AddMap(m => IgnitionMethod = m, () => IgnitionMethod, m => _ignitionPacket.IgnitionMethod = m, () => _ignitionPacket.IgnitionMethod);
			_mapper[_msdPacket].AddMap(d => MsdTemperature = d, () => MsdTemperature, d => _msdPacket.Temperature = d, () => _msdPacket.Temperature);
			// MsdStartChannel is an int here but a byte in the packet, so only 0 to 255 pass
			// through the cast unchanged.
			_mapper[_msdPacket].AddMap(i => MsdStartChannel = i, () => MsdStartChannel, i => _msdPacket.StartChannel = (byte)i, () => _msdPacket.StartChannel);
			// Read-only maps: the values come from the instrument only.
			_mapper[_protectionPacket].AddMap(b => IsTrialPeriodActive = b, () => false, b => { }, () => _protectionPacket.IsActive);
			// The member getter builds the date from the packet's year, month and day, so an
			// impossible date arrives as DateTime.MinValue.
			_mapper[_protectionPacket].AddMap(d => ProtectionEndDate = d, () => DateTime.MinValue, d => { }, GetProtectionEndDate);
			_mapper[_errorPacket].AddMap(s => Error = s, () => null, s => { }, () => _errorPacket.GetError());
			_mapper[_statePacket].AddMap(d => TimeToIgnition = d, () => 0, d => { }, () => _statePacket.TimeToIgnition);
			_mapper[_statePacket].AddMap(d => OperatingTime = d, () => 0, d => { }, () => _statePacket.OperatingTime);
			// The four voltages come from one packet, so a single Updated event refreshes all of
			// them together.
			_mapper[_voltageDiagnosticsPacket].AddMap(d => V24 = d, () => 0, d => { }, () => _voltageDiagnosticsPacket.V24);
			_mapper[_voltageDiagnosticsPacket].AddMap(d => V12 = d, () => 0, d => { }, () => _voltageDiagnosticsPacket.V12);
			_mapper[_voltageDiagnosticsPacket].AddMap(d => V5 = d, () => 0, d => { }, () => _voltageDiagnosticsPacket.V5);
			_mapper[_voltageDiagnosticsPacket].AddMap(d => V3 = d, () => 0, d => { }, () => _voltageDiagnosticsPacket.V3);

			_blockingPacket.Updated += PacketUpdated;
			_ignitionPacket.Updated += PacketUpdated;
			_msdPacket.Updated += PacketUpdated;
			_protectionPacket.Updated += PacketUpdated;
			_errorPacket.Updated += PacketUpdated;
			_statePacket.Updated += PacketUpdated;
			_voltageDiagnosticsPacket.Updated += PacketUpdated;
			// The temperature module has its own Updated signature, so it gets a separate handler
			// instead of a mapper entry.
			_temperatureModule.Updated += TemperatureModuleUpdated;
			FlatParams = new FlatParams<byte>(this, instrument);
		}

		/// <summary>
		/// The protection packet keeps the year as an offset from 2000.
		/// </summary>
		private DateTime GetProtectionEndDate()
		{
			// A Year of n becomes 2000 + n. Month 0, Day 0, or a day past the month's end such as
			// Day 30 in Month 2 makes the constructor throw, and MinValue is returned instead.
			try
			{
				return new DateTime(2000 + _protectionPacket.Year, _protectionPacket.Month, _protectionPacket.Day);
			}
			catch (ArgumentOutOfRangeException)
			{
				return DateTime.MinValue;
			}
		}

		/// <summary>
		/// The sender selects the map set, so this one handler serves all seven mapped packets, and
		/// each refresh touches only the properties of the packet that raised the event.
		/// </summary>
		private void PacketUpdated(object sender, EventArgs e)
		{
			_mapper[sender].ToOwner();
		}

		private void TemperatureModuleUpdated(TemperatureModule module)
		{
			EnvironmentTemperature = module.EnvironmentTemperature;
		}

		/// <summary>
		/// A fresh empty array is returned on every call, so this device lists no packets of its
		/// own.
		/// </summary>
		public IEnumerable<IPacket<byte>> Packets
		{
			get { return new IPacket<byte>[0]; }
		}

		public FlatParams<byte> FlatParams { get; private set; }

		public string Id
		{
			get { return ID; }
		}

		public int Number
		{
			get { return 1; }
		}

		/// <summary>
		/// Copies the settings into the blocking, ignition and MSD packets that RunConfig sends.
		/// </summary>
		public void TransferConfig()
		{
			// Only the three packets with two-way maps are written. The read-only ones have no-op
			// packet setters and are left out.
			_mapper[_blockingPacket].ToMember();
			_mapper[_ignitionPacket].ToMember();
			_mapper[_msdPacket].ToMember();
		}

		public void Dispose()
		{
			// Each removal mirrors a subscription in the constructor. A missed one would keep a
			// shared packet calling into a disposed object.
			_blockingPacket.Updated -= PacketUpdated;
			_ignitionPacket.Updated -= PacketUpdated;
			_msdPacket.Updated -= PacketUpdated;
			_protectionPacket.Updated -= PacketUpdated;
			_errorPacket.Updated -= PacketUpdated;
			_statePacket.Updated -= PacketUpdated;
			_voltageDiagnosticsPacket.Updated -= PacketUpdated;
			_temperatureModule.Updated -= TemperatureModuleUpdated;
		}

		[AssignedParameter]
		public double WaitingTime { get { return _waitingTime; } set { SetProperty(ref _waitingTime, value); } }

		[AssignedParameter]
		public double CrashWaitingTime { get { return _crashWaitingTime; } set { SetProperty(ref _crashWaitingTime, value); } }

		[AssignedParameter]
		public bool StartLastMethod { get { return _startLastMethod; } set { SetProperty(ref _startLastMethod, value); } }

		[AssignedParameter]
		public double HydrogenIncrement { get { return _hydrogenIncrement; } set { SetProperty(ref _hydrogenIncrement, value); } }

		[AssignedParameter]
		public IgnitionMethod IgnitionMethod { get { return _ignitionMethod; } set { SetProperty(ref _ignitionMethod, value); } }

		[AssignedParameter]
		public double MsdTemperature { get { return _msdTemperature; } set { SetProperty(ref _msdTemperature, value); } }

		[AssignedParameter]
		public int MsdStartChannel { get { return _msdStartChannel; } set { SetProperty(ref _msdStartChannel, value); } }

		/// <summary>
		/// True while the instrument reports its protection (trial period) as set.
		/// </summary>
		[MeasuredParameter]
		public bool IsTrialPeriodActive { get { return _isTrialPeriodActive; } set { SetProperty(ref _isTrialPeriodActive, value); } }

		[MeasuredParameter]
		public DateTime ProtectionEndDate { get { return _protectionEndDate; } set { SetProperty(ref _protectionEndDate, value); } }

		[MeasuredParameter]
		public string Error { get { return _error; } set { SetProperty(ref _error, value); } }

		[MeasuredParameter]
		public double TimeToIgnition { get { return _timeToIgnition; } set { SetProperty(ref _timeToIgnition, value); } }

		[MeasuredParameter]
		public double OperatingTime { get { return _operatingTime; } set { SetProperty(ref _operatingTime, value); } }

		/// <summary>
		/// These are set only from the voltage packet on each update, so a value set from outside
		/// lasts only until the next update.
		/// </summary>
		[MeasuredParameter]
		public double V24 { get { return _v24; } set { SetProperty(ref _v24, value); } }

		[MeasuredParameter]
		public double V12 { get { return _v12; } set { SetProperty(ref _v12, value); } }

		[MeasuredParameter]
		public double V5 { get { return _v5; } set { SetProperty(ref _v5, value); } }

		[MeasuredParameter]
		public double V3 { get { return _v3; } set { SetProperty(ref _v3, value); } }

		/// <summary>
		/// Filled by TemperatureModuleUpdated, not by a mapper, so TransferConfig never touches it.
		/// </summary>
		[MeasuredParameter]
		public double EnvironmentTemperature { get { return _environmentTemperature; } set { SetProperty(ref _environmentTemperature, value); } }
	}
}
