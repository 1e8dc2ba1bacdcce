/*
 * Models one thermal desorber as bindable properties kept in step with three packets. A method
 * packet holds setpoints and a state packet holds readings. The caller supplies a configuration
 * packet, and its Starts slot for the given channel holds the start setting. A PropertyMapper
 * keyed by packet pairs each property with a packet field: packet Updated events run ToOwner on
 * that packet's table, while TransferMode and the Start setter run ToMember. Measured readings sit
 * beside read-only controlled values that return the matching setpoint, and state alarm flags
 * become instrument parameters marked Wrong and passed to an alarm watcher. Dispose detaches every
 * event handler the constructor attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;
using Welnovel.Panel.PM2.Helpers;

namespace Welnovel.Panel.PM2.Model {
    /// <summary>
    /// Change notifications come from the NotifyPropertyChanged base: setpoints go through
    /// SetProperty, and readings call RaisePropertyChanged directly.
    /// </summary>
    internal class Tds : NotifyPropertyChanged, INamedDevice<byte>, IModeDevice<byte> {
        /// <summary>
        /// Used to build FlatParams and to add one parameter per active alarm flag.
        /// </summary>
        private readonly Welnovel.Panel.Common.IInstrument _instrument;
        /// <summary>
        /// Supplied by the caller rather than created here; this device reads and writes only
        /// Starts[channel] of it.
        /// </summary>
        private readonly ConfigPacket _configPacket;
        /// <summary>
        /// Serves as the INamedDevice Id and as the group name under which alarm parameters are
        /// added to the instrument.
        /// </summary>
        private const string Id = "TDS";

        /// <summary>
        /// Holds one mapping table per packet, keyed by the packet object itself, so PacketUpdated
        /// can find the right table from the event sender.
        /// </summary>
        private readonly PropertyMapper _mapper = new PropertyMapper();
        /// <summary>
        /// Created and owned here, unlike the configuration packet.
        /// </summary>
        private readonly ThermoDesorberMethodPacket _modePacket;
        private readonly ThermoDesorberStatePacket _statePacket;
        /// <summary>
        /// Receives the alarm parameter wrappers marked in ProcessAlarms.
        /// </summary>
        private readonly AlarmParamsWatcher _alarmWatcher = new AlarmParamsWatcher();
        /// <summary>
        /// channel is captured by the start mapping's lambdas, so Starts is indexed with it only
        /// when that mapping runs, not during construction.
        /// </summary>
        public Tds(Welnovel.Panel.Common.IInstrument instrument, int number, ConfigPacket configPacket, int channel) {
            Welnovel.Converter.Logger.EventsLogger.Info(this, "!!!!!!!!!!!!!!!!! Create New TDS !!!!!!!!!!!!!!!!!!!!!!!!");
            _instrument = instrument;
            _configPacket = configPacket;
            Number = number;
            _modePacket = new ThermoDesorberMethodPacket();
            _statePacket = new ThermoDesorberStatePacket();
            // All three Updated events share PacketUpdated, which tells the packets apart by
            // sender.
            _modePacket.Updated += PacketUpdated;
            _statePacket.Updated += PacketUpdated;
            _configPacket.Updated += PacketUpdated;
            _configPacket.StartChannelUpdated += StartChannelUpdated;
            // Each AddMap takes, in order, the property setter, property getter, packet setter and
            // packet getter. Start is kept as int while the packet slot holds a Start value, so
            // both directions cast.
            _mapper[_configPacket]
                .AddMap<Start>((d) => Start = (int) d, () => (Start) Start,
                    (d) => _configPacket.Starts[channel] = d, () => _configPacket.Starts[channel])
                ;

            // MethodNumber, InjectionsCount and HeatingSpeed are cast to byte on the way into the
            // packet, so in an unchecked context 300 arrives as 44 (300 - 256). The other fields
            // are assigned without a cast.
            _mapper[_modePacket]
                .AddMap<int>(d => MethodNumber = d, () => MethodNumber, (i) => _modePacket.MethodNumber = (byte)i, () => _modePacket.MethodNumber)
                .AddMap<int>(d => InjectionsCount = d, () => InjectionsCount, (i) => _modePacket.InjectionsCount = (byte)i, () => _modePacket.InjectionsCount)

                .AddMap<double>(d => TapTemp = d, () => TapTemp, (d) => _modePacket.TapTemperature = d, () => _modePacket.TapTemperature)
                .AddMap<double>(d => TransLineTemp = d, () => TransLineTemp, (d) => _modePacket.TransferLineTemperature = d, () => _modePacket.TransferLineTemperature)


                .AddMap<TdsGasType>(d => GasType = d, () => GasType, type => _modePacket.GasType = type, () => _modePacket.GasType)
                .AddMap<TdsGasType>(d => BlowingGas = d, () => BlowingGas, type => _modePacket.BlowingGasType = type, () => _modePacket.BlowingGasType)

                .AddMap<bool>(d => WaitingDesorbtion = d, () => WaitingDesorbtion, b => _modePacket.WaitDesorbtion = b, () => _modePacket.WaitDesorbtion)
                .AddMap<bool>(d => WaitingReady = d, () => WaitingReady, b => _modePacket.WaitForReady = b, () => _modePacket.WaitForReady)
                .AddMap<double>(d => Leakless = d, () => Leakless, (d) => _modePacket.Impermeability = d, () => _modePacket.Impermeability)
                .AddMap<bool>(d => Buzzer = d, () => Buzzer, b => _modePacket.Zummer = b, () => _modePacket.Zummer)
                .AddMap<bool>(d => ConfigSaving = d, () => ConfigSaving, b => _modePacket.SaveConfig = b, () => _modePacket.SaveConfig)
                .AddMap<double>(d => TubeTempPreparing = d, () => TubeTempPreparing, (d) => _modePacket.TubeTempPreparing = d, () => _modePacket.TubeTempPreparing)
                .AddMap<double>(d => TrapTempLow = d, () => TrapTempLow, (d) => _modePacket.TrapTempLow = d, () => _modePacket.TrapTempLow)
                .AddMap<double>(d => PressureGN = d, () => PressureGN, (d) => _modePacket.GasPressure = d, () => _modePacket.GasPressure)
                .AddMap<int>(d => StabTime = d, () => StabTime, (i) => _modePacket.StabTime = i, () => _modePacket.StabTime)
                .AddMap<double>(d => TubeTempDesorbtion = d, () => TubeTempDesorbtion, (d) => _modePacket.TubeTempDesorbtion = d, () => _modePacket.TubeTempDesorbtion)
                .AddMap<double>(d => FlowDesorbtion = d, () => FlowDesorbtion, (d) => _modePacket.DesorbtionFlow = d, () => _modePacket.DesorbtionFlow)
                .AddMap<int>(d => DesorbtionTime = d, () => DesorbtionTime, (i) => _modePacket.DesorbtionTime = i, () => _modePacket.DesorbtionTime)
                .AddMap<double>(d => TrapTempHigh = d, () => TrapTempHigh, (d) => _modePacket.TrapTempHigh = d, () => _modePacket.TrapTempHigh)

                .AddMap<int>(d => HeatingSpeed = d, () => HeatingSpeed, (i) => _modePacket.HeatingSpeed = (byte) i, () => _modePacket.HeatingSpeed)
                .AddMap<int>(d => HeatingTime = d, () => HeatingTime, (i) => _modePacket.HeatingTime = i, () => _modePacket.HeatingTime)
                .AddMap<double>(d => TubeTempCleaning = d, () => TubeTempCleaning, (d) => _modePacket.TubeTempCleaning = d, () => _modePacket.TubeTempCleaning)
                .AddMap<double>(d => CleaningFlow = d, () => CleaningFlow, (d) => _modePacket.CleaningFlow = d, () => _modePacket.CleaningFlow)
                .AddMap<int>(d => CleaningTime = d, () => CleaningTime, (i) => _modePacket.Cleaningtime = i, () => _modePacket.Cleaningtime)
                .AddMap<int>(d => TDSWaitingTime = d, () => TDSWaitingTime, (i) => _modePacket.WaitingTime = i, () => _modePacket.WaitingTime);

            // Readings only come from the device: the Alarm mapping's packet setter is empty, so
            // running this table toward the packet never changes the packet's alarm flags.
            _mapper[_statePacket]
                .AddMap<double>(d => TT = d, () => TT, (d) => _statePacket.TapTemperature = d, () => _statePacket.TapTemperature)
                .AddMap<double>(d => BT = d, () => BT, (d) => _statePacket.TubeTemperature = d, () => _statePacket.TubeTemperature)
                .AddMap<double>(d => RT = d, () => RT, (d) => _statePacket.TrapTemperature = d, () => _statePacket.TrapTemperature)
                .AddMap<double>(d => LT = d, () => LT, (d) => _statePacket.TransferLineTemperature = d, () => _statePacket.TransferLineTemperature)
                .AddMap<double>(d => FT = d, () => FT, (d) => _statePacket.BlowingFlow = d, () => _statePacket.BlowingFlow)
                .AddMap<double>(d => PT = d, () => PT, (d) => _statePacket.GasPressure = d, () => _statePacket.GasPressure)
                .AddMap<int>(d => Stage = d, () => Stage, (i) => _statePacket.Stage = (byte) i, () => _statePacket.Stage)
                .AddMap<TdsAlarm>(d => Alarm = d,
                    () => Alarm, (i) => { }, () => _statePacket.Alarm);
            // Created last, after every mapping and subscription is in place, and given this
            // instance with the instrument.
            FlatParams = new FlatParams<byte>(this, _instrument);
        }

        /// <summary>
        /// Reloads Start from this channel's slot whenever the configuration packet signals a
        /// start-channel change.
        /// </summary>
        private void StartChannelUpdated(object sender, EventArgs e) {
            _mapper[_configPacket].ToOwner();
        }

        [AssignedParameter]
        public int Start {
            get { return _start; }
            // Only when SetProperty reports a change is Start written into the configuration
            // packet, followed by KickUpdated. Assigning the value already held does neither.
            set {
                if (SetProperty(ref _start, value, "Start")) {
                    _mapper[_configPacket].ToMember();
                    _configPacket.KickUpdated();
                }
            }
        }

        [AssignedParameter]
        public int MethodNumber {
            get { return _methodNumber; }
            set { SetProperty(ref _methodNumber, value, "MethodNumber"); }
        }
        [AssignedParameter]
        public int InjectionsCount {
            get { return _injectionsCount; }
            set { SetProperty(ref _injectionsCount, value, "InjectionsCount"); }
        }
        /// <summary>
        /// The setter also passes TtC, the controlled property that returns TapTemp, so the
        /// setpoint and its controlled counterpart are notified together.
        /// </summary>
        [AssignedParameter]
        public double TapTemp {
            get { return _tapTemp; }
            set { SetProperty(ref _tapTemp, value, "TapTemp", TT_CPropertyName); }
        }
        [AssignedParameter]
        public double TransLineTemp {
            get { return _transLineTemp; }
            // Also passes LT_C, which returns TransLineTemp.
            set { SetProperty(ref _transLineTemp, value, "TransLineTemp", LT_CPropertyName); }
        }
        [AssignedParameter]
        public TdsGasType GasType {
            get { return _gasType; }
            set { SetProperty(ref _gasType, value, "GasType"); }
        }
        [AssignedParameter]
        public TdsGasType BlowingGas {
            get { return _blowingGas; }
            set { SetProperty(ref _blowingGas, value, "BlowingGas"); }
        }

        [AssignedParameter]
        public bool WaitingDesorbtion {
            get { return _waitingDesorbtion; }
            set { SetProperty(ref _waitingDesorbtion, value, "WaitingDesorbtion"); }
        }
        [AssignedParameter]
        public bool WaitingReady {
            get { return _waitingReady; }
            set { SetProperty(ref _waitingReady, value, "WaitingReady"); }
        }
        [AssignedParameter]
        public double Leakless {
            get { return _leakless; }
            set { SetProperty(ref _leakless, value, "Leakless"); }
        }
        [AssignedParameter]
        public bool Buzzer {
            get { return _buzzer; }
            set { SetProperty(ref _buzzer, value, "Buzzer"); }
        }
        [AssignedParameter]
        public bool ConfigSaving {
            get { return _configSaving; }
            set { SetProperty(ref _configSaving, value, "ConfigSaving"); }
        }
        /// <summary>
        /// TubeTempPreparing, TubeTempDesorbtion and TubeTempCleaning all name BT_C, because BT_C
        /// returns one of the three depending on Stage.
        /// </summary>
        [AssignedParameter]
        public double TubeTempPreparing {
            get { return _tubeTempPreparing; }
            set { SetProperty(ref _tubeTempPreparing, value, "TubeTempPreparing", BT_CPropertyName); }
        }
        [AssignedParameter]
        public double TrapTempLow {
            get { return _trapTempLow; }
            // Also passes RT_C, which returns TrapTempLow.
            set { SetProperty(ref _trapTempLow, value, "TrapTempLow", RT_CPropertyName); }
        }
        [AssignedParameter]
        public double PressureGN {
            get { return _pressureGn; }
            // Also passes PT_C, which returns PressureGN.
            set { SetProperty(ref _pressureGn, value, "PressureGN", PTPropertyName); }
        }
        [AssignedParameter]
        public int StabTime {
            get { return _stabTime; }
            set { SetProperty(ref _stabTime, value, "StabTime"); }
        }
        [AssignedParameter]
        public double TubeTempDesorbtion {
            get { return _tubeTempDesorbtion; }
            set { SetProperty(ref _tubeTempDesorbtion, value, "TubeTempDesorbtion", BT_CPropertyName); }
        }
        [AssignedParameter]
        public double FlowDesorbtion {
            get { return _flowDesorbtion; }
            // Also passes FT_C, which returns FlowDesorbtion.
            set { SetProperty(ref _flowDesorbtion, value, "FlowDesorbtion", FT_CPropertyName); }
        }
        [AssignedParameter]
        public int DesorbtionTime {
            get { return _desorbtionTime; }
            set { SetProperty(ref _desorbtionTime, value, "DesorbtionTime"); }
        }
        [AssignedParameter]
        public double TrapTempHigh {
            get { return _trapTempHigh; }
            set { SetProperty(ref _trapTempHigh, value, "TrapTempHigh"); }
        }
        [AssignedParameter]
        public int HeatingSpeed {
            get { return _heatingSpeed; }
            set { SetProperty(ref _heatingSpeed, value, "HeatingSpeed"); }
        }
        [AssignedParameter]
        public int HeatingTime {
            get { return _heatingTime; }
            set { SetProperty(ref _heatingTime, value, "HeatingTime"); }
        }
        [AssignedParameter]
        public double TubeTempCleaning {
            get { return _tubeTempCleaning; }
            set { SetProperty(ref _tubeTempCleaning, value, "TubeTempCleaning", BT_CPropertyName); }
        }
        [AssignedParameter]
        public double CleaningFlow {
            get { return _cleaningFlow; }
            set { SetProperty(ref _cleaningFlow, value, "CleaningFlow"); }
        }
        [AssignedParameter]
        public int CleaningTime {
            get { return _cleaningTime; }
            set { SetProperty(ref _cleaningTime, value, "CleaningTime"); }
        }
        [AssignedParameter]
        public int TDSWaitingTime {
            get { return _tdsWaitingTime; }
            set { SetProperty(ref _tdsWaitingTime, value, "TDSWaitingTime"); }
        }

        /// <summary>
        /// Property names of the controlled values, passed as extra names by the matching setpoint
        /// setters.
        /// </summary>
        public const string TT_CPropertyName = "TtC";
        [MeasuredParameter]
        public double TT {
            get { return _tt; }
            // Measured setters store and notify on every write, even when the value is unchanged,
            // so each state report raises a change for every reading.
            set {
                _tt = value;
                RaisePropertyChanged("TT");
            }
        }
        /// <summary>
        /// Controlled counterpart of TT that always returns TapTemp; its empty setter discards any
        /// value assigned to it.
        /// </summary>
        [ControlledParameter(Alias = "TT")]
        public double TtC { get { return TapTemp; } set { } }

        public const string BT_CPropertyName = "BT_C";
        [MeasuredParameter]
        public double BT {
            get { return _bt; }
            set {
                _bt = value;
                RaisePropertyChanged("BT");
            }
        }

        [ControlledParameter(Alias = "BT")]
        public double BT_C {
            // Picks the tube setpoint by process stage. Stage 4 returns TubeTempDesorbtion and
            // Stage 6 returns TubeTempCleaning. Every other value, 0 included, returns
            // TubeTempPreparing; for example, Stage 5 with TubeTempPreparing 40 yields 40.
            get {
                switch (Stage) {
                    case 4:
                        return TubeTempDesorbtion;
                    case 6:
                        return TubeTempCleaning;
                    default:
                        return TubeTempPreparing;
                }
            }
        }


        public const string RT_CPropertyName = "RT_C";
        [MeasuredParameter]
        public double RT {
            get { return _rt; }
            set {
                _rt = value;
                RaisePropertyChanged("RT");
            }
        }
        [ControlledParameter(Alias = "RT")]
        public double RT_C { get { return TrapTempLow; } }

        public const string LT_CPropertyName = "LT_C";
        [MeasuredParameter]
        public double LT {
            get { return _lt; }
            set {
                _lt = value;
                RaisePropertyChanged("LT");
            }
        }
        [ControlledParameter(Alias = "LT")]
        public double LT_C { get { return TransLineTemp; } }

        public const string FT_CPropertyName = "FT_C";
        [MeasuredParameter]
        public double FT {
            get { return _ft; }
            set {
                _ft = value;
                RaisePropertyChanged("FT");
            }
        }
        /// <summary>
        /// Returns the desorption flow setpoint in every stage.
        /// </summary>
        [ControlledParameter(Alias = "FT")]
        public double FT_C { get { return FlowDesorbtion; } }

        public const string PTPropertyName = "PT_C";
        [MeasuredParameter]
        public double PT {
            get { return _pt; }
            set {
                _pt = value;
                RaisePropertyChanged("PT");
            }
        }
        [ControlledParameter(Alias = "PT")]
        public double PT_C { get { return PressureGN; } }

        [MeasuredParameter]
        public int Stage {
            get { return _stage; }
            set {
                _stage = value;
                RaisePropertyChanged("Stage");
                // BT_C has no setter of its own and depends on Stage, so its change is raised here
                // each time Stage is written.
                RaisePropertyChanged(BT_CPropertyName);
            }
        }

        [MeasuredParameter]
        public TdsAlarm Alarm {
            get { return _alarm; }
            // Unlike the other readings, Alarm raises a change only when the flag set actually
            // differs. Every state report refreshes the alarm parameters, so the watcher keeps a
            // lasting alarm.
            set {
                SetProperty(ref _alarm, value, "Alarm");
                ProcessAlarms(value);
            }
        }
        private int _start;
        private int _methodNumber;
        private int _injectionsCount;
        private double _tapTemp;
        private double _transLineTemp;
        private TdsGasType _gasType;
        private TdsGasType _blowingGas;
        private bool _waitingDesorbtion;
        private bool _waitingReady;
        private double _leakless;
        private bool _buzzer;
        private bool _configSaving;
        private double _tubeTempPreparing;
        private double _trapTempLow;
        private double _pressureGn;
        private int _stabTime;
        private double _tubeTempDesorbtion;
        private double _flowDesorbtion;
        private int _desorbtionTime;
        private double _trapTempHigh;
        private int _heatingSpeed;
        private int _heatingTime;
        private double _tubeTempCleaning;
        private double _cleaningFlow;
        private int _cleaningTime;
        private int _tdsWaitingTime;
        /// <summary>
        /// Backing fields for the measured readings, filled through the state packet mapping.
        /// </summary>
        private double _tt;
        private double _bt;
        private double _rt;
        private double _lt;
        private double _ft;
        private double _pt;
        private int _stage;
        private TdsAlarm _alarm;

        /// <summary>
        /// Walks every nonzero TdsAlarm member and, for each whose bits are all present in alarms,
        /// adds a parameter under Id, Number and the member's name, marks it Wrong and passes it to
        /// the watcher. Zero is skipped because HasFlag(0) is true for any value. For example, if
        /// two flags are set, two parameters are marked. Members absent from alarms are skipped,
        /// and this method never sets Wrong back to false.
        /// </summary>
        private void ProcessAlarms(TdsAlarm alarms) {
            foreach (TdsAlarm alarm in Enum.GetValues(typeof(TdsAlarm))
                .OfType<TdsAlarm>().Where(a => a != 0)) {
                if (alarms.HasFlag(alarm)) {
                    // The factory lambda builds a wrapper bound to the instrument and this device,
                    // for AddParam to call when it needs one.
                    var paramPropertyWrapper = _instrument
                        .AddParam<ParamPropertyWrapper<byte>>(Id, Number, alarm.ToString(),
                            (s, i, arg3, arg4) => new ParamPropertyWrapper<byte>(s, i, arg3, arg4, _instrument, this));
                    paramPropertyWrapper.Wrong = true;
                    this._alarmWatcher.UpdateParam(paramPropertyWrapper);
                }
            }
        }

        /// <summary>
        /// sender is used directly as the mapper key, so it has to be one of the three mapped
        /// packets.
        /// </summary>
        private void PacketUpdated(object sender, EventArgs e) {
            _mapper[sender].ToOwner();
        }

        /// <summary>
        /// Yields the method and state packets, leaving out the caller-supplied configuration
        /// packet; being an iterator, it yields the same two instances on each enumeration.
        /// </summary>
        public IEnumerable<IPacket<byte>> Packets {
            get {
                yield return _modePacket;
                yield return _statePacket;
            }
        }

        public FlatParams<byte> FlatParams { get; private set; }
        /// <summary>
        /// Implemented explicitly, so this Id is reached only through INamedDevice&lt;byte&gt;;
        /// inside the class, Id still means the constant.
        /// </summary>
        string INamedDevice<byte>.Id {
            get { return Id; }
        }
        /// <summary>
        /// Set once in the constructor and combined with Id to name alarm parameters.
        /// </summary>
        public int Number { get; private set; }
        /// <summary>
        /// As an iterator, the body runs only when the caller starts enumerating. ToMember
        /// therefore runs just before the mode packet is yielded, and calling TransferMode without
        /// iterating leaves the packet untouched.
        /// </summary>
        public IEnumerable<IPacket<byte>> TransferMode() {
            _mapper[_modePacket].ToMember();
            yield return _modePacket;
        }
        /// <summary>
        /// Removes each handler the constructor attached. Without this, the caller-supplied
        /// configuration packet keeps a reference to this device and keeps invoking PacketUpdated
        /// and StartChannelUpdated.
        /// </summary>
        public void Dispose() {
            _modePacket.Updated -= PacketUpdated;
            _statePacket.Updated -= PacketUpdated;
            _configPacket.Updated -= PacketUpdated;
            _configPacket.StartChannelUpdated -= StartChannelUpdated;
        }
    }
}
