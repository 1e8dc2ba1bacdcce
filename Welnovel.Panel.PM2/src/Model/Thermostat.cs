/*
 * Models one temperature zone of the instrument and keeps its properties in step with device
 * packets. The constructor picks the zone's Id, Number and address from the temperature type.
 * CreatePackets then creates the zone's own measured and programming packets, subscribes to the
 * shared method, state, blowing, blocking, cooling, power and heater packets, and registers
 * property maps for them in a PropertyMapper. Packet Updated events either write readings into
 * properties or run that packet's maps through ToOwner, while TransferConfig and TransferMode run
 * ToMember on fixed sets of packets. FlatParams stays null until the first measured packet
 * arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;
using Welnovel.Panel.PM2.Helpers;
namespace Welnovel.Panel.PM2.Model
{
    class Thermostat : NotifyPropertyChanged, INamedDevice<byte>, IModeDevice<byte>, IConfigDevice
    {
        private readonly byte _address;
        private readonly AfterBlowingPacket _afterBlowingPacket;
        private readonly BlockingPacket _blockingPacket;
        private readonly CoolingPacket _coolingPacket;
        private readonly IInstrument _instrument;
        /// <summary>
        /// Starts with one element because index 0 holds the isotherm temperature mapped from the
        /// method packet and the programming packet's steps follow from index 1, so Program[0]
        /// exists before any packet arrives.
        /// </summary>
        private List<double> _program = new List<double> { 0.0 };
        private readonly MethodPacket _methodPacket;
        private readonly PowerLimitingPacket _powerLimitingPacket;
        private readonly HeatersPacket _heatersPacket;
        private readonly Pm2DeviceType _instrumentType;

        /// <summary>
        /// Holds the delegate pairs registered in CreatePackets, looked up by the packet object
        /// itself, including the sender of an Updated event.
        /// </summary>
        private readonly PropertyMapper _mapper = new PropertyMapper();
        /// <summary>
        /// Only the packets this thermostat creates itself, measured and programming, are listed
        /// here and exposed through Packets; the shared packets passed to the constructor are
        /// subscribed to but not listed.
        /// </summary>
        private readonly List<IPacket<byte>> _packets = new List<IPacket<byte>>();
        private readonly StatePacket _statePacket;
        private readonly Temperatures _tempType;
        private readonly Thermostats _thermostatType;

        private double _adcValue;
        private double _assignedTemperature;
        private double _blowingTemp;
        private double _controlledTemperature;
        private double _coolingTemp;
        private double _dacValue;
        private double _endTargetTemperature;
        private int _inputPower;
        private bool _isInitialized;
        private bool _isOutOfNorm;
        private double _maxTemp;
        private MeasuredPacket<SensorSample> _measuredPacket;
        private double _measuredTemperature;
        private int _outPower;
        private int _powerLimit;
        private TemperatureProgrammingPacket _programmingPacket;

        public Thermostat(Temperatures tempType, IInstrument instrument, MethodPacket methodPacket, StatePacket statePacket, AfterBlowingPacket afterBlowingPacket, BlockingPacket blockingPacket,
                          CoolingPacket coolingPacket, PowerLimitingPacket powerLimitingPacket, HeatersPacket heatersPacket, Pm2DeviceType instrumentType)
        {
            _tempType = tempType;
            _instrument = instrument;
            _methodPacket = methodPacket;
            _statePacket = statePacket;
            _afterBlowingPacket = afterBlowingPacket;
            _blockingPacket = blockingPacket;
            _coolingPacket = coolingPacket;
            _powerLimitingPacket = powerLimitingPacket;
            _heatersPacket = heatersPacket;
            _instrumentType = instrumentType;
            // Type and address both derive from the temperature type; the address becomes the
            // measured packet's Id.
            _thermostatType = AddressHelper.GetThermostat(tempType);
            _address = AddressHelper.GetAddress(tempType);
            switch (_thermostatType)
            {
                case Thermostats.Oven:
                    Id = "O";
                    Number = 1;
                    break;
                case Thermostats.InletThermostat1:
                    Id = "TI";
                    Number = 1;
                    break;
                case Thermostats.DetectorThermostat1:
                    Id = "TD";
                    Number = 1;
                    break;
                case Thermostats.InletThermostat2:
                    Id = "TI";
                    Number = 2;
                    break;
                case Thermostats.DetectorThermostat2:
                    Id = "TD";
                    Number = 2;
                    break;
                // Any other thermostat type throws here, before any packet is created or any
                // handler attached.
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // Must run after the type is set, because the maps index packet arrays by the
            // thermostat type and the Oven and instrument branches read these fields.
            CreatePackets();
        }

        public Temperatures ThermType
        {
            get { return _tempType; }
        }

        [MeasuredParameter(Alias = "Temperature")]
        public double MeasuredTemperature
        {
            get { return _measuredTemperature; }
            set
            {
                // Measured values bypass SetProperty, so a change is raised for every sample, even
                // when the value is unchanged.
                _measuredTemperature = value;
                RaisePropertyChanged("MeasuredTemperature");
            }
        }

        [MeasuredParameter]
        public double ControlledTemperature
        {
            get { return _controlledTemperature; }
            set
            {
                _controlledTemperature = value;
                RaisePropertyChanged("ControlledTemperature");
            }
        }

        [WarningParameter(Alias = "Temperature")]
        public bool IsOutOfNorm
        {
            get { return _isOutOfNorm; }
            set { SetProperty(ref _isOutOfNorm, value, "IsOutOfNorm"); }
        }

        [AssignedParameter(Alias = "IsoTherm")]
        public List<double> Program
        {
            get { return _program; }
            set { SetProperty(ref _program, value, "Program"); }
        }

        /// <summary>
        /// Shares the IsoTherm alias with Program, but ParamFilter keeps this property out of the
        /// flat parameters.
        /// </summary>
        [AssignedParameter(Alias = "IsoTherm")]
        public double AssignedTemperature
        {
            get { return _assignedTemperature; }
            set
            {
                SetProperty(ref _assignedTemperature, value, "AssignedTemperature");
            }
        }

        [AssignedParameter]
        public double BlowingTemp
        {
            get { return _blowingTemp; }
            set { SetProperty(ref _blowingTemp, value, "BlowingTemp"); }
        }

        [MeasuredParameter]
        public double AdcValue
        {
            get { return _adcValue; }
            set
            {
                _adcValue = value;
                RaisePropertyChanged("AdcValue");
            }
        }

        [MeasuredParameter]
        public double DacValue
        {
            get { return _dacValue; }
            set
            {
                _dacValue = value;
                RaisePropertyChanged("DacValue");
            }
        }

        [ControlledParameter(Alias = "Temperature")]
        public double EndTargetTemperature
        {
            get { return _endTargetTemperature; }
            set { SetProperty(ref _endTargetTemperature, value, "EndTargetTemperature"); }
        }

        [AssignedParameter]
        public double MaxTemp
        {
            get { return _maxTemp; }
            set { SetProperty(ref _maxTemp, value, "MaxTemp"); }
        }

        [AssignedParameter]
        public double CoolingTemp
        {
            get { return _coolingTemp; }
            set { SetProperty(ref _coolingTemp, value, "CoolingTemp"); }
        }

        [AssignedParameter]
        public int InputPower
        {
            get { return _inputPower; }
            set
            {
                SetProperty(ref _inputPower, value, "InputPower");
                // Derives the output power from the new input and the current limit, e.g. input
                // 500 with limit 40 gives 200; the field is written directly so PowerLimit is not
                // recomputed from the truncated output.
                _outPower = value * PowerLimit / 100;
                RaisePropertyChanged("OutPower");
            }
        }

        [AssignedParameter]
        public int PowerLimit
        {
            get { return _powerLimit; }
            set
            {
                // Clamps before storing, e.g. 150 becomes 100 and -5 becomes 0, and then derives
                // OutPower from the clamped value: input 500 with limit 100 gives 500.
                if (value < 0) value = 0;
                if (value > 100) value = 100;
                SetProperty(ref _powerLimit, value, "PowerLimit");
                _outPower = value * InputPower / 100;
                RaisePropertyChanged("OutPower");
            }
        }

        public const string IsStreamPropertyName = "IsStream";

        private int _isStream;
        [MeasuredParameter]
        public int IsStream
        {
            get { return _isStream; }
            set
            {
                SetProperty(ref _isStream, value, IsStreamPropertyName);
            }
        }

        [AssignedParameter]
        public int OutPower
        {
            get { return _outPower; }
            set
            {
                SetProperty(ref _outPower, value, "OutPower");
                // Inverse of the PowerLimit derivation with integer division: output 200 with
                // input 500 gives 40, output 333 with input 1000 gives 33, and a zero input gives
                // 0 instead of dividing by zero.
                _powerLimit = InputPower == 0 ? 0 : value * 100 / InputPower;
                RaisePropertyChanged("PowerLimit");
            }
        }

        [MeasuredParameter]
        public bool IsInitialized
        {
            get { return _isInitialized; }
            set
            {
                // Only the first false-to-true change builds the flat parameters, with this
                // thermostat as source and ParamFilter as filter; later true values keep them.
                if (value && !_isInitialized)
                {
                    FlatParams = new FlatParams<byte>(this, _instrument, ParamFilter);

                    // Runs after FlatParams exists, because AdjustDeviceNumber does nothing while
                    // it is null, so a HeaterType set earlier is applied here.
                    AdjustDeviceNumber();
                }
                SetProperty(ref _isInitialized, value, "IsInitialized");
            }
        }

        private void AdjustDeviceNumber()
        {
            // Only ModGasochrom instruments keep HeaterType in their flat parameters; heater type
            // 0 gives that parameter device number 2, and any other type sets it to null.
            if (FlatParams != null && _instrumentType == Pm2DeviceType.ModGasochrom)
            {
                FlatParams
                    .Where(p => p.Id.ParamId == HeaterTypePropertyName)
                    .ProcessAll(p => p.DeviceNumberEx = _heaterType == 0 ? 2 : (int?)null);
            }
        }

        public Thermostats ThermostatType
        {
            get { return _thermostatType; }
        }

        #region IDevice Members

        /// <summary>
        /// Runs ToMember for the blocking, power-limiting and cooling maps, which hold MaxTemp,
        /// InputPower, PowerLimit and CoolingTemp.
        /// </summary>
        void IConfigDevice.TransferConfig()
        {
            _mapper[_blockingPacket].ToMember();
            _mapper[_powerLimitingPacket].ToMember();
            _mapper[_coolingPacket].ToMember();
        }

        /// <summary>
        /// Runs ToMember for the method, programming and after-blowing maps but returns only the
        /// programming packet; the after-blowing map is registered only for the oven.
        /// </summary>
        IEnumerable<IPacket<byte>> IModeDevice<byte>.TransferMode()
        {
            _mapper[_methodPacket].ToMember();
            _mapper[_programmingPacket].ToMember();
            _mapper[_afterBlowingPacket].ToMember();
            return new[] { _programmingPacket };
        }

        public IEnumerable<IPacket<byte>> Packets
        {
            get { return _packets; }
        }

        public FlatParams<byte> FlatParams { get; private set; }

        #endregion

        #region INamedDevice Members

        public string Id { get; private set; }

        public int Number { get; private set; }

        #endregion

        /// <summary>
        /// Detaches every handler CreatePackets attached, so the shared packets stop updating this
        /// object; removing the heaters handler has no effect on instruments where it was never
        /// attached.
        /// </summary>
        public void Dispose()
        {
            _measuredPacket.Updated -= MeasuredPacketUpdated;
            _programmingPacket.Updated -= PacketUpdated;
            _methodPacket.Updated -= PacketUpdated;
            _statePacket.Updated -= StatePacketUpdated;
            _afterBlowingPacket.Updated -= PacketUpdated;
            _blockingPacket.Updated -= PacketUpdated;
            _coolingPacket.Updated -= PacketUpdated;
            _powerLimitingPacket.Updated -= PacketUpdated;
            _heatersPacket.Updated -= PacketUpdated;
        }

        /// <summary>
        /// Drops AssignedTemperature always, HeaterType unless the instrument is ModGasochrom, and
        /// BlowingTemp unless the thermostat type's underlying value is 0; every other property
        /// passes.
        /// </summary>
        private bool ParamFilter(PropertyInfo info)
        {
            if (info.Name == "BlowingTemp" && _thermostatType != 0) return false;
            if (info.Name == "AssignedTemperature") return false;
            if (info.Name == HeaterTypePropertyName && _instrumentType != Pm2DeviceType.ModGasochrom) return false;
            return true;
        }

        private void CreatePackets()
        {
            // Created and subscribed first; its Updated event drives IsInitialized and all
            // measured values.
            _packets.Add(_measuredPacket = new MeasuredPacket<SensorSample>(5) { Id = _address });
            _measuredPacket.Updated += MeasuredPacketUpdated;

            _packets.Add(_programmingPacket = new TemperatureProgrammingPacket { Heater = _thermostatType });
            _programmingPacket.Updated += PacketUpdated;
            // Maps the packet's step array to Program through SetProgram and GetProgramForPacket,
            // which shift it by one to leave Program[0] for the isotherm temperature.
            _mapper[_programmingPacket].AddMap<double[]>(SetProgram, GetProgramForPacket, ds => _programmingPacket.Program = ds, () => _programmingPacket.Program);
            
            _methodPacket.Updated += PacketUpdated;
            // Program[0] is written in place, so the Program setter never runs and the change has
            // to be raised explicitly.
            _mapper[_methodPacket].AddMap<double>(d =>
            {
                Program[0] = d;
                RaisePropertyChanged("Program");
            }, () => Program[0],
            d => _methodPacket.Thermostats[(int)_thermostatType].Temperature = d,
            () => _methodPacket.Thermostats[(int)_thermostatType].Temperature);

            _statePacket.Updated += StatePacketUpdated;

            _afterBlowingPacket.Updated += PacketUpdated;

            _blockingPacket.Updated += PacketUpdated;
            // Each shared packet holds one slot per thermostat, indexed by the thermostat type's
            // integer value.
            _mapper[_blockingPacket].AddMap<double>(d => MaxTemp = d, () => MaxTemp, d => _blockingPacket.TemperatureBlockings[(int)_thermostatType] = d,
                                                    () => _blockingPacket.TemperatureBlockings[(int)_thermostatType]);

            // Only the oven maps BlowingTemp; for the other types the after-blowing packet is
            // subscribed but has no map.
            if (_thermostatType == Thermostats.Oven)
            {
                _mapper[_afterBlowingPacket].AddMap<double>(d => BlowingTemp = d, () => BlowingTemp, d => _afterBlowingPacket.OvenTemperature = d,
                                                            () => _afterBlowingPacket.OvenTemperature);
            }

            _coolingPacket.Updated += PacketUpdated;
            _mapper[_coolingPacket].AddMap<double>(d => CoolingTemp = d, () => CoolingTemp,
                ThermostTCoolingSetter, () => _coolingPacket.ThermostatsValues[(int)_thermostatType]);

            _powerLimitingPacket.Updated += PacketUpdated;
            // For the oven the packet holds a tenth of InputPower: packet 150 becomes 1500, and on
            // the way back 1505 is sent as 150. Other types copy the value unchanged.
            _mapper[_powerLimitingPacket].AddMap<int>(d => InputPower = _thermostatType == Thermostats.Oven ? d*10 : d, 
                () => _thermostatType == Thermostats.Oven ? InputPower/10 : InputPower,
                d => _powerLimitingPacket.Powers[(int)_thermostatType].NominalPower = d,
                () => _powerLimitingPacket.Powers[(int)_thermostatType].NominalPower);
            // Goes through the PowerLimit setter, so packet values outside 0..100 are clamped and
            // OutPower is recomputed from the current InputPower.
            _mapper[_powerLimitingPacket].AddMap<int>(d => PowerLimit = d, () => PowerLimit,
                d => _powerLimitingPacket.Powers[(int)_thermostatType].Limiting = d,
                () => _powerLimitingPacket.Powers[(int)_thermostatType].Limiting);

            if (_instrumentType == Pm2DeviceType.ModGasochrom)
            {
                _heatersPacket.Updated += PacketUpdated;
                // The packet's byte is cast to HeaterType and converted by Heater.HeaterTypeToByte
                // before it is stored; this map and its handler exist only on ModGasochrom
                // instruments.
                _mapper[_heatersPacket].AddMap<int>(d => HeaterType = Heater.HeaterTypeToByte((HeaterType)d),
                                                    () => HeaterType,
                                                    d => _heatersPacket.Heaters[(int)_thermostatType].Type = (byte)d,
                                                    () => _heatersPacket.Heaters[(int)_thermostatType].Type);
            }
        }

        private int _heaterType;
        [AssignedParameter(Alias = HeaterTypePropertyName)]
        public int HeaterType
        {
            get { return _heaterType; }
            set
            {
                // Bypasses SetProperty, so every write reruns AdjustDeviceNumber and raises a
                // change even for an equal value.
                _heaterType = value;
                AdjustDeviceNumber();
                RaisePropertyChanged(HeaterTypePropertyName);
            }
        }
        public const string HeaterTypePropertyName = "HeaterType";

        private double[] GetProgramForPacket()
        {
            // Sized to the packet's own program length, so Program entries past it are dropped and
            // missing ones stay 0; e.g. Program {50, 100, 5, 200} with packet length 6 gives {100,
            // 5, 200, 0, 0, 0}.
            var res = new double[_programmingPacket.Program.Length];
            for (int i = 0; i < Math.Min(Program.Count - 1, res.Length); i++)
            {
                res[i] = Program[i + 1];
            }
            return res;
        }

        private void SetProgram(double[] program)
        {
            // Prepends the method packet's temperature, then keeps everything up to the last
            // nonzero entry but never fewer than two. For example, temperature 50 and packet {100,
            // 5, 0, 0} give {50, 100, 5, 0, 0}, with last nonzero index 2, so Program is {50, 100,
            // 5}; all zeros give {0, 0}.
            List<double> real = new[] { _methodPacket.Thermostats[(int)_thermostatType].Temperature }.Concat(program).ToList();
            int inx = 0;
            for (int i = 0; i < real.Count; i++)
            {
                if (Math.Abs(real[i]) > double.Epsilon)
                {
                    inx = i;
                }
            }
            Program = real.Take(Math.Max(inx + 1, 2)).ToList();
        }

        private void ThermostTCoolingSetter(double coolingTemperature)
        {
            // Changes under 0.1 are ignored, e.g. stored 120.0 and new 120.05, so
            // IsChangedManually is set only when the value really moves.
            if (Math.Abs(_coolingPacket.ThermostatsValues[(int)_thermostatType] - coolingTemperature) < 0.1)
            {
                return;
            }
            _coolingPacket.ThermostatsValues[(int) _thermostatType] = coolingTemperature;
            _coolingPacket.IsChangedManually = true;
        }

        private bool IsDetectorThermostat()
        {
            return _thermostatType == Thermostats.DetectorThermostat1 || _thermostatType == Thermostats.DetectorThermostat2;
        }

        /// <summary>
        /// Each zone reads its own bit from the same shared tolerance flags.
        /// </summary>
        private void StatePacketUpdated(object sender, EventArgs e)
        {
            switch (_thermostatType)
            {
                case Thermostats.Oven:
                    IsOutOfNorm = _statePacket.TemperatureTolerance.HasFlag(TemperatureTolerance.ToOutOfNorm);
                    break;
                case Thermostats.InletThermostat1:
                    IsOutOfNorm = _statePacket.TemperatureTolerance.HasFlag(TemperatureTolerance.Ti1OutOfNorm);
                    break;
                case Thermostats.DetectorThermostat1:
                    IsOutOfNorm = _statePacket.TemperatureTolerance.HasFlag(TemperatureTolerance.Td1OutOfNorm);
                    break;
                case Thermostats.InletThermostat2:
                    IsOutOfNorm = _statePacket.TemperatureTolerance.HasFlag(TemperatureTolerance.Ti2OutOfNorm);
                    break;
                case Thermostats.DetectorThermostat2:
                    IsOutOfNorm = _statePacket.TemperatureTolerance.HasFlag(TemperatureTolerance.Td2OutOfNorm);
                    break;
            }
        }

        /// <summary>
        /// Shared by every mapped packet; the sender selects which maps the mapper runs through
        /// ToOwner.
        /// </summary>
        private void PacketUpdated(object sender, EventArgs e)
        {
            _mapper[sender].ToOwner();
        }

        private void MeasuredPacketUpdated(object sender, EventArgs e)
        {
            // Set before the samples are read, so the first packet builds FlatParams before any
            // measured value raises a change.
            IsInitialized = true;
            foreach (
                var item in
                    _measuredPacket.Samples)
            {
                // Sample codes 0 to 4 choose the target property and other codes are ignored; DAC
                // and end-target values are scaled by 1000, e.g. 0.25 becomes 250.
                switch (item.Ttt)
                {
                    case 0:
                        AdcValue = item.Value;
                        break;
                    case 1:
                        MeasuredTemperature = item.Value;
                        break;
                    case 2:
                        DacValue = item.Value*1000;
                        break;
                    case 3:
                        ControlledTemperature = item.Value;
                        break;
                    case 4:
                        EndTargetTemperature = item.Value * 1000;
                        if(EndTargetTemperature == 19660.8)
                        {
                            EventsLogger.Info(this, "!!!!!!!!!!!!!!!!!!!!!!! Ебать");
                        }
                        break;
                }
            }
        }
    }
}
