/*
 * Presents one gas channel, numbered from 1, as bindable properties. It owns a measured-sample
 * packet, a regulator packet and a programming packet, and it reads or writes this channel's slot
 * in the shared method, after-blowing, cooling, ignition, state and correction packets. Packet
 * updates go through PropertyMapper.ToOwner into the properties. Measured samples are sorted by
 * sensor type and slot, and each calibrated pressure recomputes Speed and Flow through a
 * GasCalculator. Setting IrgdCalibration or ResetIrgdCalibration rewrites this channel's offset
 * and sends the correction packet at once. TransferConfig and TransferMode push properties back
 * with ToMember, and Dispose removes every handler.
 */
#region Using

using System;
using System.Linq;
using System.Collections.Generic;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;
using Welnovel.Panel.PM2.Helpers;

#endregion

namespace Welnovel.Panel.PM2.Model
{
    internal class Gas : NotifyPropertyChanged, INamedDevice<byte>, IConfigDevice, IModeDevice<byte>
    {
        /// <summary>
        /// Base id of the measured packets. Channel n gets Id 0x10 + n - 1, so channel 1 is 0x10
        /// and channel 6 is 0x15.
        /// </summary>
        const byte GasLowerAddress=0x10;
        protected const string Id = "Gas";

        private MeasuredPacket<SensorSample> _measuredPacket;
        private GasProgrammingPacket _programmingPacket;
        /// <summary>
        /// Protected, so derived types can reach the regulator packet. SetupCalculator reads its
        /// Vacuum and Pressure directly instead of the mapped properties.
        /// </summary>
        protected GasRegulatorPacket RegulatorPacket;
        private readonly MethodPacket _methodPacket;
        private readonly AfterBlowingPacket _afterBlowingPacket;
        private readonly CoolingPacket _coolingPacket;
        protected readonly Column Column;
        private readonly IgnitionPacket _ignitionPacket;
        protected readonly TemperatureModule TempModule;
        private readonly IrgdCorrectionPacket _irgdCorrectionPacket;
        protected readonly InstrumentSettings _settings;
        protected readonly Instrument _instrument;
        private readonly StatePacket _statePacket;
        private readonly byte _number;
        /// <summary>
        /// Holds only the three packets created in CreatePackets. The shared packets passed to the
        /// constructor are not listed.
        /// </summary>
        private List<IPacket<byte>> _packets;

        private GasSensorType _gasSensorType;
        private double _pressureAdcValue;
        private double _irgdCalibration;
        private bool _resetIrgdCalibration;
        private double _pressureAdcCalibratedValue;
        private double _pressureDacInputValue;
        private double _pressureRegulatorTargetValue;
        private double _consumptionAdcValue;
        private double _consumptionAdcCalibratedValue;
        private double _speed;
        private double _flow;
        private double _consumptionDacInputValue;
        private double _consumptionRegulatorTargetValue;

        private readonly PropertyMapper _mapper = new PropertyMapper();
        private double _flowDivision;
        protected const string ProgramPropertyName = "Program";
        /// <summary>
        /// Starts with one element so that the method packet map can write Program[0] before any
        /// programming packet has arrived.
        /// </summary>
        private List<double> _program = new List<double> { 0 };
        private int _regulatorType;
        private int _gasType;
        protected const string GasTypePropertyName = "GasType";
        private int _gasMode;
        protected const string GasModePropertyName = "GasMode";
        private double _impermeability;
        private double _savingsTime, _savings;
        private bool _isEconomyOn;
        private bool _isImpermeabilityOn;
        private bool _isCoefSearchOn;
        private bool _ignoreTroubles;
        private double _pressure;
        private int _vacuum;
        private bool _isOutOfNorm;
        private double _compensation;
        private double _beforeBlowingValue;
        private double _afterBlowingValue;
        private double _coolingValue;
        private double _ignitionValue;

        string INamedDevice<byte>.Id { get { return Id; } }

        /// <summary>
        /// One-based channel number. Shared packets are indexed with Number - 1, and the regulator
        /// and programming packets get that same zero-based index.
        /// </summary>
        public int Number
        {
            get { return _number; }
        }

        public IEnumerable<IPacket<byte>> Packets
        {
            get { return _packets; }
        }

        public FlatParams<byte> FlatParams { get; private set; }

        /// <summary>
        /// Fields are assigned before CreatePackets, because that method reads _number and
        /// subscribes to the shared packets stored here.
        /// </summary>
        public Gas(byte number,
            Instrument instrument,
            StatePacket statePacket,
            MethodPacket methodPacket,
            AfterBlowingPacket afterBlowingPacket,
            CoolingPacket coolingPacket,
            IgnitionPacket ignitionPacket,
            Column column,
            TemperatureModule tempModule,
            IrgdCorrectionPacket irgdCorrectionPacket)
        {
            // Settings and SendPacket are reached through the concrete Instrument, so this
            // constructor takes Instrument rather than IInstrument.
            _settings = instrument.Settings;
            _number = number;
            _instrument = instrument;
            _statePacket = statePacket;
            _methodPacket = methodPacket;
            _afterBlowingPacket = afterBlowingPacket;
            _coolingPacket = coolingPacket;
            Column = column;
            _ignitionPacket = ignitionPacket;
            TempModule = tempModule;
            _irgdCorrectionPacket = irgdCorrectionPacket;

            CreatePackets(number);
            FlatParams = new FlatParams<byte>(this, instrument);
        }

        private GasCalculator SetupCalculator()
        {
            // A new calculator is built on every calibrated pressure update, so it always uses the
            // current column, gas type, vacuum and environment readings.
            var res = new GasCalculator();
            // Column length is multiplied by 100 and the diameter is halved and divided by 10, so
            // the calculator gets the values in its own units.
            res.ColumnLength = Column.Length * 100;
            res.ColumnRadius = Column.Diameter / 2 / 10;
            // With no thermostat, ColumnTemp keeps the calculator's default. Otherwise the
            // measured temperature is converted from Celsius to kelvin.
            if (Column.Thermostat != null)
                res.ColumnTemp = Column.Thermostat.MeasuredTemperature + 273.15;
            // GasType is kept as an int and cast to the enum the calculator expects.
            res.GasType = (GasType) GasType;
            // The module's environment pressure is used only when vacuum is non-zero. Otherwise
            // the value is 101.3 kPa.
            var pressure = RegulatorPacket.Vacuum > 0 ? TempModule.EnvironmentPressure : 101.3;
            // Values outside 75.975 to 126.625 kPa fall back to 101.3.
            if (!IsInRange(pressure, 75.975, 126.625))
                pressure = 101.3;
            res.EnvironmentPressure = PressureConverter.Convert(pressure, PressureUnits.psuKPA, PressureUnits.psuDIN);
            // ColumnPressure follows the Vacuum property rather than the packet. On gives 0, Off
            // repeats the environment pressure, and Enother uses the regulator packet's pressure
            // converted from kPa. Any other value gets 1013*1000.
            switch ((GasVacuum)Vacuum)
            {
                case GasVacuum.On:
                    res.ColumnPressure = 0;
                    break;
                case GasVacuum.Off:
                    res.ColumnPressure = res.EnvironmentPressure;
                    break;
                case GasVacuum.Enother:
                    res.ColumnPressure = PressureConverter.Convert(RegulatorPacket.Pressure, PressureUnits.psuKPA, PressureUnits.psuDIN);
                    break;
                default:
                    res.ColumnPressure = 1013*1000;
                    break;
            }
            return res;
        }

        /// <summary>
        /// Both bounds are inclusive, so 75.975 and 126.625 themselves are accepted.
        /// </summary>
        protected static bool IsInRange(double value, double min, double max)
        {
            return value <= max && value >= min;
        }

        private void CreatePackets(int deviceNumber)
        {
            // The regulator and programming packets are addressed by the zero-based channel index.
            // For channel 3, RegulatorIndex is 2 and Regulator is (GasSensors)2.
            _packets = new List<IPacket<byte>>
                           {
                               (_measuredPacket = new MeasuredPacket<SensorSample>(8) { Id = (byte)(GasLowerAddress+deviceNumber-1) }),
                               (RegulatorPacket = new GasRegulatorPacket
                                                     {
                                                         RegulatorIndex = (byte) (_number - 1)
                                                     }),
                               (_programmingPacket = new GasProgrammingPacket()
                                                        {
                                                            Regulator = (GasSensors) (_number-1)
                                                        })
                           };
            // The measured packet has no mapper entry. MeasuredPacketUpdated unpacks its samples
            // by hand.
            _measuredPacket.Updated += MeasuredPacketUpdated;

            _methodPacket.Updated += PacketUpdated;
            // Each Map call registers the packet-to-property mapping right after subscribing, so
            // later Updated events find an entry in _mapper.
            MapMethodPacket();

            _programmingPacket.Updated += PacketUpdated;
            MapProgrammingPacket();

            RegulatorPacket.Updated += PacketUpdated;
            // The correction packet is only watched, not mapped, so its updates refresh the
            // displayed calibration without copying any fields.
            _irgdCorrectionPacket.Updated += IrgdPacketUpdated;
            MapRegulatorPacket();

            _afterBlowingPacket.Updated += PacketUpdated;
            MapAfterBlowing();

            _coolingPacket.Updated += PacketUpdated;
            MapCooling();

            // The state packet is also unmapped. StatePacketUpdated picks out this channel's
            // tolerance bit.
            _statePacket.Updated += StatePacketUpdated;

            _ignitionPacket.Updated += PacketUpdated;
            MapIgnition();
        }

        /// <summary>
        /// Any update to the correction packet, whichever channel it concerns, resets this
        /// channel's displayed target.
        /// </summary>
        private void IrgdPacketUpdated(object sender, EventArgs e)
        {
            UpdateIrgdCalibration();
        }

        private void UpdateIrgdCalibration()
        {
            // The displayed calibration target is reset to the current corrected pressure after
            // every measurement or correction packet. This assigns the field directly, so
            // SetIrgdCalibration is not triggered.
            _irgdCalibration = PressureAdcCalibratedValue;
            // Raising the change by name lets bound views refresh even though the field was set
            // without SetProperty.
            RaisePropertyChanged(IrgdCalibrationPropertyName);
        }

        public static string IrgdCalibrationPropertyName = "IrgdCalibration";

        public static string ResetIrgdCalibrationPropertyName = "ResetIrgdCalibration";

        /// <summary>
        /// Called only from the IrgdCalibration and ResetIrgdCalibration setters. Offsets are
        /// floats, so the target minus the pressure is narrowed to float.
        /// </summary>
        private void SetIrgdCalibration()
        {
            // The index is clamped to the last offset, so a channel number beyond the offsets
            // array writes to the last entry instead of throwing.
            var index = Math.Min(_number  - 1, _irgdCorrectionPacket.PressureSensorOffsets.Length - 1);
            // This subtracts the stored offset to get the pressure before correction. If the
            // result is negative, nothing is changed or sent.
            var realPressure = PressureAdcCalibratedValue - _irgdCorrectionPacket.PressureSensorOffsets[index];
            // Returning early also skips the log entry and the send.
            if (realPressure < 0) return;
            // A reset writes a zero offset. Otherwise the offset becomes the target
            // (IrgdCalibration) minus the uncorrected pressure. For example, a target of 100 and
            // an uncorrected 98.5 store an offset of 1.5.
            _irgdCorrectionPacket.PressureSensorOffsets[index] = ResetIrgdCalibration
                                                                     ? 0.0f
                                                                     : (float)(IrgdCalibration - realPressure);
            // Logs the values that produced the new offset, after the offset has been stored.
            EventsLogger.Debug(this,
                $"CalibratedValue: {PressureAdcCalibratedValue}; Offset: {_irgdCorrectionPacket.PressureSensorOffsets[index]}; IrgdCalibreation: {IrgdCalibration}; realPressure: {realPressure}");
            // The packet shared by all channels is sent with only this channel's offset changed.
            _instrument.SendPacket(_irgdCorrectionPacket);
        }

        /// <summary>
        /// The channel number picks the tolerance flag: 1 to 4 are make-up gases, 5 is hydrogen and
        /// 6 is air. Other numbers leave IsOutOfNorm unchanged. Any exception is swallowed.
        /// </summary>
        private void StatePacketUpdated(object sender, EventArgs e)
        {
            try
            {
                switch (_number)
                {
                    case 1:
                        IsOutOfNorm = _statePacket.GasTolerance.HasFlag(GasTolerance.MakeUpGas1OutOfNorm);
                        break;
                    case 2:
                        IsOutOfNorm = _statePacket.GasTolerance.HasFlag(GasTolerance.MakeUpGas2OutOfNorm);
                        break;
                    case 3:
                        IsOutOfNorm = _statePacket.GasTolerance.HasFlag(GasTolerance.MakeUpGas3OutOfNorm);
                        break;
                    case 4:
                        IsOutOfNorm = _statePacket.GasTolerance.HasFlag(GasTolerance.MakeUpGas4OutOfNorm);
                        break;
                    case 5:
                        IsOutOfNorm = _statePacket.GasTolerance.HasFlag(GasTolerance.HydrogenOutOfNorm);
                        break;
                    case 6:
                        IsOutOfNorm = _statePacket.GasTolerance.HasFlag(GasTolerance.AirOutOfNorm);
                        break;
                }
            }
            catch (Exception)
            {
                
            }
        }

        private ObjectMap MapAfterBlowing()
        {
            // AfterBlowingValue maps to the one MakeUpGas field that matches this channel, which
            // the getter and setter below choose.
            ObjectMap objectMap = _mapper[_afterBlowingPacket];
            objectMap.AddMap(value => AfterBlowingValue = value,
                             () => AfterBlowingValue,
                             AfterBlowingPacketSetter,
                             AfterBlowingPacketGetter);
            return objectMap;
        }

        /// <summary>
        /// Channels 1 to 6 map to MakeUpGas1 to 6. Any other number reads 0, and the setter ignores
        /// it.
        /// </summary>
        private double AfterBlowingPacketGetter()
        {
            switch (_number)
            {
                case 1:
                    return _afterBlowingPacket.MakeUpGas1;
                case 2:
                    return _afterBlowingPacket.MakeUpGas2;
                case 3:
                    return _afterBlowingPacket.MakeUpGas3;
                case 4:
                    return _afterBlowingPacket.MakeUpGas4;
                case 5:
                    return _afterBlowingPacket.MakeUpGas5;
                case 6:
                    return _afterBlowingPacket.MakeUpGas6;
                default:
                    return 0;
            }
        }

        private void AfterBlowingPacketSetter(double val)
        {
            switch (_number)
            {
                case 1:
                    _afterBlowingPacket.MakeUpGas1 = val;
                    break;
                case 2:
                    _afterBlowingPacket.MakeUpGas2 = val;
                    break;
                case 3:
                    _afterBlowingPacket.MakeUpGas3 = val;
                    break;
                case 4:
                    _afterBlowingPacket.MakeUpGas4 = val;
                    break;
                case 5:
                    _afterBlowingPacket.MakeUpGas5 = val;
                    break;
                case 6:
                    _afterBlowingPacket.MakeUpGas6 = val;
                    break;
            }
        }

        private ObjectMap MapCooling()
        {
            // CoolingValue maps to GasValues[_number - 1]. Writes go through GasCoolingSetter
            // rather than a plain assignment.
            ObjectMap objectMap = _mapper[_coolingPacket];
            objectMap.AddMap(value => CoolingValue = value,
                             () => CoolingValue,
                             GasCoolingSetter, () => _coolingPacket.GasValues[_number - 1]);
            return objectMap;
        }

        private void GasCoolingSetter(double coolingTemperature)
        {
            // Changes smaller than 0.1 are ignored, so rounding noise does not mark the cooling
            // packet as manually changed.
            if (Math.Abs(_coolingPacket.GasValues[_number - 1] - coolingTemperature) < 0.1) return;
            // For example, a packet value of 150.0 and a new 150.04 differ by 0.04, so the new
            // value is ignored. A new 150.2 is written and sets IsChangedManually.
            _coolingPacket.GasValues[_number - 1] = coolingTemperature;
            _coolingPacket.IsChangedManually = true;
        }

        private ObjectMap MapIgnition()
        {
            ObjectMap objectMap = _mapper[_ignitionPacket];
            // IgnitionValue maps to this channel's slot, Gases[Number - 1], in the shared ignition
            // packet.
            objectMap.AddMap(value => IgnitionValue = value,
                             () => IgnitionValue,
                             value => _ignitionPacket.Gases[Number - 1] = value,
                             () => _ignitionPacket.Gases[Number - 1]);
            return objectMap;
        }

        private ObjectMap MapMethodPacket()
        {
            ObjectMap objectMap = _mapper[_methodPacket];
            // Only Program[0] is mapped to the method packet, through the Value of this channel's
            // Gases entry. The list is changed in place, which bypasses Program's setter, so the
            // change is raised by hand.
            objectMap.AddMap(value =>
                                 {
                                     Program[0] = value;
                                     RaisePropertyChanged(ProgramPropertyName);
                                 },
                             () => Program[0],
                             value => _methodPacket.Gases[_number - 1].Value = value,
                             () => _methodPacket.Gases[_number - 1].Value);
            return objectMap;
        }

        private void MapProgrammingPacket()
        {
            ObjectMap objectMap = _mapper[_programmingPacket];
            objectMap.AddMap(value => FlowDivision = value,
                             () => FlowDivision,
                             value => _programmingPacket.DivisionFactor = value,
                             () => _programmingPacket.DivisionFactor);
            // The programming steps go through SetProgram and GetProgramForPacket, which add the
            // leading method value and strip it again.
            objectMap.AddMap(SetProgram,
                             GetProgramForPacket,
                             value => _programmingPacket.Programming = value,
                             () => _programmingPacket.Programming);
        }

        private ObjectMap MapRegulatorPacket()
        {
            ObjectMap objectMap = _mapper[RegulatorPacket];
            // The regulator packet stores GasType, GasMode, RegulatorType and Vacuum as enums. The
            // properties keep them as ints, and each map casts both ways.
            objectMap.AddMap(value => GasType = (int)value,
                             () => (GasType)GasType,
                             value => RegulatorPacket.GasType = value,
                             () => RegulatorPacket.GasType);
            objectMap.AddMap(value => GasMode = (int)value,
                             () => (GasMode)GasMode,
                             value => RegulatorPacket.GasMode = value,
                             () => RegulatorPacket.GasMode);
            objectMap.AddMap(value => RegulatorType = (int)value,
                             () => (RegulatorType)RegulatorType,
                             value => RegulatorPacket.RegulatorType = value,
                             () => RegulatorPacket.RegulatorType);
            objectMap.AddMap(value => Impermeability = value,
                             () => Impermeability,
                             value => RegulatorPacket.Impermeability = value,
                             () => RegulatorPacket.Impermeability);
            objectMap.AddMap(value => SavingsTime = value,
                             () => SavingsTime,
                             value => RegulatorPacket.SavingsTime = value,
                             () => RegulatorPacket.SavingsTime);
            objectMap.AddMap(value => Savings = value, () => Savings, value => RegulatorPacket.Savings = value,
                             () => RegulatorPacket.Savings);
            // The four flag properties travel as one Flags value, combined by FlagsGetter and
            // split by FlagsSetter.
            objectMap.AddMap(FlagsSetter,
                             FlagsGetter,
                             value => RegulatorPacket.Flags = value,
                             () => RegulatorPacket.Flags);
            objectMap.AddMap(value => Vacuum = (int)value,
                             () => (GasVacuum)Vacuum,
                             value => RegulatorPacket.Vacuum = value,
                             () => RegulatorPacket.Vacuum);
            // Pressure maps to the packet's Pressure, which SetupCalculator also reads directly in
            // the Enother case.
            objectMap.AddMap(value => Pressure = value,
                             () => Pressure,
                             value => RegulatorPacket.Pressure = value,
                             () => RegulatorPacket.Pressure);
            objectMap.AddMap(value => Compensation = value,
                             () => Compensation,
                             value => RegulatorPacket.Compensation = value,
                             () => RegulatorPacket.Compensation);
            return objectMap;
        }

        /// <summary>
        /// Builds the packet flags from the four switches. FlagsSetter is its exact inverse.
        /// </summary>
        private GasFlags FlagsGetter()
        {
            // For example, IsEconomyOn and IgnoreTroubles set to true give Savings |
            // IgnoreTroubles, and all four false give 0.
            var res = (GasFlags) 0;
            if (IsEconomyOn)
                res |= GasFlags.Savings;
            if (IsCoefSearchOn)
                res |= GasFlags.SearchCoeffs;
            if (IsImpermeabilityOn)
                res |= GasFlags.Tightness;
            if (IgnoreTroubles)
                res |= GasFlags.IgnoreTroubles;
            return res;
        }

        private void FlagsSetter(GasFlags flags)
        {
            // Each switch is set from its own bit, so any bits outside these four are not kept in
            // a round trip.
            IsEconomyOn = flags.HasFlag(GasFlags.Savings);
            IsCoefSearchOn = flags.HasFlag(GasFlags.SearchCoeffs);
            IsImpermeabilityOn = flags.HasFlag(GasFlags.Tightness);
            IgnoreTroubles = flags.HasFlag(GasFlags.IgnoreTroubles);
        }

        /// <summary>
        /// Copies the packet that raised the event into the mapped properties. The sender must be
        /// registered in _mapper.
        /// </summary>
        private void PacketUpdated(object sender, EventArgs e)
        {
            _mapper[sender].ToOwner();
        }

        private void MeasuredPacketUpdated(object sender, EventArgs e)
        {
            // Each sample's Rrrrr selects pressure or consumption, and Ttt selects the slot from 0
            // to 3. Other values are skipped. GasSensorType ends up holding the last sample's
            // type.
            foreach (SensorSample mes in _measuredPacket.Samples)
            {
                GasSensorType = (GasSensorType) mes.Rrrrr;
                switch (GasSensorType)
                {
                    case GasSensorType.Pressure:
                        switch (mes.Ttt)
                        {
                            case 0: PressureAdcValue = (double) mes.Value;
                                break;
                            // Ttt 1 sets PressureAdcCalibratedValue, whose setter also recomputes
                            // Speed and Flow.
                            case 1: PressureAdcCalibratedValue = (double) mes.Value;
                                break;
                            case 2: PressureDacInputValue = (double) mes.Value;
                                break;
                            case 3: PressureRegulatorTargetValue = (double) mes.Value;
                                break;
                        }
                        break;
                    case GasSensorType.Consumption:
                        switch (mes.Ttt)
                        {
                            case 0: ConsumptionAdcValue = (double) mes.Value;
                                break;
                            case 1: ConsumptionAdcCalibratedValue = (double) mes.Value;
                                break;
                            case 2: ConsumptionDacInputValue = (double) mes.Value;
                                break;
                            case 3: ConsumptionRegulatorTargetValue = (double) mes.Value;
                                break;
                        }
                        break;
                }
            }
            // This runs after all samples, so the calibration target reflects the final corrected
            // pressure.
            UpdateIrgdCalibration();
        }

        public GasSensorType GasSensorType
        {
            get { return _gasSensorType; }
            set { SetProperty(ref _gasSensorType, value); }
        }

        [MeasuredParameter]
        public double PressureAdcValue
        {
            get { return _pressureAdcValue; }
            set
            {
                // These measured setters assign and raise PropertyChanged every time, even for an
                // equal value, unlike the properties built on SetProperty.
                _pressureAdcValue = value;
                RaisePropertyChanged("PressureAdcValue");
            }
        }

        [AssignedParameter]
        public double IrgdCalibration
        {
            get { return _irgdCalibration; }
            set
            {
                // The offset is only recalculated and sent when the value actually changes,
                // because SetProperty returns false for an equal value.
                if (SetProperty(ref _irgdCalibration, value, IrgdCalibrationPropertyName))
                    SetIrgdCalibration();
            }
        }

        [AssignedParameter]
        public bool ResetIrgdCalibration
        {
            get { return _resetIrgdCalibration; }
            set
            {
                // Setting true applies a zero offset and then clears itself, so the flag acts as a
                // one-shot command. The nested set to false does not recurse into
                // SetIrgdCalibration.
                SetProperty(ref _resetIrgdCalibration, value, ResetIrgdCalibrationPropertyName);
                if (value)
                {
                    SetIrgdCalibration();
                    ResetIrgdCalibration = false;
                }
            }
        }

        [MeasuredParameter(Alias = "Pressure")]
        public double PressureAdcCalibratedValue
        {
            get { return _pressureAdcCalibratedValue; }
            set
            {
                // The field is stored before the calculation, and UpdateIrgdCalibration later
                // copies it as the displayed target.
                _pressureAdcCalibratedValue = value;
                RaisePropertyChanged("PressureAdcCalibratedValue");
                // The calibrated pressure arrives in kPa and is converted to psuDIN before
                // SetPressure. Speed and Flow are then read from the calculator.
                var calc = SetupCalculator();
                calc.SetPressure(PressureConverter.Convert(value, PressureUnits.psuKPA, PressureUnits.psuDIN));
                Speed = calc.Speed;
                Flow = calc.Flow;
            }
        }

        [MeasuredParameter]
        public double PressureDacInputValue
        {
            get { return _pressureDacInputValue; }
            set
            {
                _pressureDacInputValue = value;
                RaisePropertyChanged("PressureDacInputValue");
            }
        }

        /// <summary>
        /// Shares the Pressure alias with PressureAdcCalibratedValue, but under a
        /// ControlledParameter attribute instead of MeasuredParameter.
        /// </summary>
        [ControlledParameter(Alias = "Pressure")]
        public double PressureRegulatorTargetValue
        {
            get { return _pressureRegulatorTargetValue; }
            set
            {
                _pressureRegulatorTargetValue = value;
                RaisePropertyChanged("PressureRegulatorTargetValue");
            }
        }

        [MeasuredParameter]
        public double ConsumptionAdcValue
        {
            get { return _consumptionAdcValue; }
            set
            {
                _consumptionAdcValue = value;
                RaisePropertyChanged("ConsumptionAdcValue");
            }
        }

        /// <summary>
        /// Stored as sent. Unlike the calibrated pressure, it does not trigger any calculation.
        /// </summary>
        [MeasuredParameter(Alias="Consumption")]
        public double ConsumptionAdcCalibratedValue
        {
            get { return _consumptionAdcCalibratedValue; }
            set
            {
                _consumptionAdcCalibratedValue = value;
                RaisePropertyChanged("ConsumptionAdcCalibratedValue");
            }
        }

        [MeasuredParameter]
        public double Speed
        {
            get { return _speed; }
            set
            {
                _speed = value;
                RaisePropertyChanged("Speed");
            }
        }

        [MeasuredParameter]
        public double Flow
        {
            get { return _flow; }
            set
            {
                _flow = value;
                RaisePropertyChanged("Flow");
            }
        }

        [MeasuredParameter]
        public double ConsumptionDacInputValue
        {
            get { return _consumptionDacInputValue; }
            set
            {
                _consumptionDacInputValue = value;
                RaisePropertyChanged("ConsumptionDacInputValue");
            }
        }

        [ControlledParameter(Alias = "Consumption")]
        public double ConsumptionRegulatorTargetValue
        {
            // Regulator type 1 reports NaN, so no consumption target is shown.
            get
            {
                if (RegulatorType == 1)
                    return double.NaN;
                // Any other regulator type returns the value last received, even if that value was
                // set while type 1 was active.
                return _consumptionRegulatorTargetValue;
            }
            set
            {
                _consumptionRegulatorTargetValue = value;
                RaisePropertyChanged("ConsumptionRegulatorTargetValue");
            }
        }

        #region Корректируемые параметры

        /// <summary>
        /// FlowDivision and Program are virtual. The maps read and write them through lambdas, so
        /// an override in a derived type is used.
        /// </summary>
        [AssignedParameter]
        public virtual double FlowDivision
        {
            get { return _flowDivision; }
            set { SetProperty(ref _flowDivision, value); }
        }

        /// <summary>
        /// Only assigning a new list goes through SetProperty. Editing elements in place bypasses
        /// it, which is why the method map raises the change by hand.
        /// </summary>
        [AssignedParameter(Alias = "Iso")]
        public virtual List<double> Program
        {
            get { return _program; }
            set { SetProperty(ref _program, value, ProgramPropertyName); }
        }

        private double[] GetProgramForPacket()
        {
            // The array takes the packet's current Programming length, so the packet decides how
            // many steps are sent. For example, Program {5, 3, 7} with four slots gives {3, 7, 0,
            // 0}.
            var res = new double[_programmingPacket.Programming.Length];
            // Program[0] comes from the method packet, so element i+1 goes into slot i. Slots past
            // the end of Program stay 0. Elements that don't fit into the packet's array are
            // dropped.
            for (int i = 0; i < Math.Min(Program.Count - 1, res.Length); i++)
                res[i] = Program[i + 1];
            return res;
        }

        private void SetProgram(double[] program)
        {
            // The first element is always the method packet's own value for this channel, and the
            // packet's programming steps follow it. So Program[0] is the start value and
            // Program[1..] are the steps. GetProgramForPacket drops that first element again when
            // it writes back.
            var prog = Program = new double[] { _methodPacket.Gases[_number - 1].Value }.Concat(program).ToList();
            // lastIndex marks the highest non-zero element and starts at 0, so an all-zero list
            // such as {0, 0, 0} still keeps two elements, {0, 0}. Program is assigned twice, first
            // with the full list and then with the trimmed one, and each assignment goes through
            // the Program setter.
            var lastIndex = 0;
            for (int i = 0; i < prog.Count; i++)
            {
                if (Math.Abs(prog[i]) > Double.Epsilon)
                    lastIndex = i;
            }
            // Trailing zero steps are trimmed, but at least two elements are always kept. For
            // example, {5, 3, 0, 0} becomes {5, 3}, and {5, 0, 0} becomes {5, 0}. Zero is tested
            // with Double.Epsilon, so only an exact zero counts as empty.
            Program = prog.Take(Math.Max(lastIndex + 1, 2)).ToList();
        }


        /// <summary>
        /// Pads with zeros or drops elements from the end until the list has exactly ten elements.
        /// The list passed in is changed and returned. For example, a list of three elements gains
        /// seven zeros.
        /// </summary>
        private List<double> CorrectProgram(List<double> source)
        {
            while (source.Count < 10)
                source.Add(0);
            while (source.Count > 10)
                source.RemoveAt(source.Count - 1);
            return source;
        }

        [AssignedParameter]
        public int RegulatorType
        {
            get { return _regulatorType; }
            set
            {
                // The GasMode change is raised even when SetProperty found no change.
                SetProperty(ref _regulatorType, value);
                // GasMode depends on RegulatorType, so its change is raised too.
                RaisePropertyChanged(GasModePropertyName);
            }
        }

        /// <summary>
        /// GasType feeds SetupCalculator as the calculator's gas type, so a change only affects
        /// Speed and Flow at the next calibrated pressure.
        /// </summary>
        [AssignedParameter]
        public int GasType
        {
            get { return _gasType; }
            set { SetProperty(ref _gasType, value, GasTypePropertyName); }
        }

        [AssignedParameter]
        public int GasMode
        {
            // Regulator type 5 always reports mode 0, whatever was stored.
            get
            {
                // The stored mode is kept. A mode of 2 set while the type is 5 reads as 0, then
                // reads as 2 again once RegulatorType changes.
                if (RegulatorType == 5)
                    return 0;
                return _gasMode;
            }
            set
            {
                // There is no equality check, so every assignment raises the change, and the value
                // is stored even while type 5 hides it.
                _gasMode = value;
                RaisePropertyChanged(GasModePropertyName);
            }
        }

        [AssignedParameter]
        public double Impermeability
        {
            get { return _impermeability; }
            set { SetProperty(ref _impermeability, value); }
        }

        [AssignedParameter]
        public double SavingsTime
        {
            get { return _savingsTime; }
            set { SetProperty(ref _savingsTime, value); }
        }

        [AssignedParameter]
        public double Savings
        {
            get { return _savings; }
            set { SetProperty(ref _savings, value); }
        }

        /// <summary>
        /// IsEconomyOn, IsImpermeabilityOn, IsCoefSearchOn and IgnoreTroubles are each one bit of
        /// the regulator packet's Flags.
        /// </summary>
        [AssignedParameter]
        public bool IsEconomyOn
        {
            get { return _isEconomyOn; }
            set { SetProperty(ref _isEconomyOn, value); }
        }

        [AssignedParameter]
        public bool IsImpermeabilityOn
        {
            get { return _isImpermeabilityOn; }
            set { SetProperty(ref _isImpermeabilityOn, value); }
        }

        [AssignedParameter]
        public bool IsCoefSearchOn
        {
            get { return _isCoefSearchOn; }
            set { SetProperty(ref _isCoefSearchOn, value); }
        }

        [AssignedParameter]
        public bool IgnoreTroubles
        {
            get { return _ignoreTroubles; }
            set { SetProperty(ref _ignoreTroubles, value); }
        }

        [AssignedParameter(Alias = "ColumnPressure")]
        public double Pressure
        {
            get { return _pressure; }
            set { SetProperty(ref _pressure, value); }
        }

        /// <summary>
        /// Holds a GasVacuum value as an int. SetupCalculator switches on it to choose
        /// ColumnPressure.
        /// </summary>
        [AssignedParameter()]
        public int Vacuum
        {
            get { return _vacuum; }
            set { SetProperty(ref _vacuum, value); }
        }

        /// <summary>
        /// Set only by StatePacketUpdated, from the state packet's tolerance bits.
        /// </summary>
        [WarningParameter(Alias="Consumption")]
        public bool IsOutOfNorm
        {
            get { return _isOutOfNorm; }
            set { SetProperty(ref _isOutOfNorm, value); }
        }

        [AssignedParameter]
        public double Compensation
        {
            get { return _compensation; }
            set { SetProperty(ref _compensation, value); }
        }

        [AssignedParameter]
        public double BeforeBlowingValue
        {
            get { return _beforeBlowingValue; }
            set { SetProperty(ref _beforeBlowingValue, value); }
        }

        /// <summary>
        /// Mapped to this channel's MakeUpGas field of the after-blowing packet.
        /// </summary>
        [AssignedParameter]
        public double AfterBlowingValue
        {
            get { return _afterBlowingValue; }
            set { SetProperty(ref _afterBlowingValue, value); }
        }

        /// <summary>
        /// Mapped to GasValues[_number - 1] of the cooling packet, through GasCoolingSetter.
        /// </summary>
        [AssignedParameter]
        public double CoolingValue
        {
            get { return _coolingValue; }
            set { SetProperty(ref _coolingValue, value); }
        }

        [AssignedParameter]
        public double IgnitionValue
        {
            get { return _ignitionValue; }
            set { SetProperty(ref _ignitionValue, value); }
        }

        public const string IsTransmitterPropertyName = "IsTransmitter";
        private int _isTransmitter;

        [AssignedParameter(Alias = "IsTransmitter")]
        public int IsTransmitter
        {
            get { return _isTransmitter; }
            set { SetProperty(ref _isTransmitter, value, IsTransmitterPropertyName); }
        }

        #endregion

        /// <summary>
        /// Pushes the configuration properties into the regulator, cooling and ignition packets,
        /// and clears any pending calibration reset.
        /// </summary>
        void IConfigDevice.TransferConfig()
        {
            // The regulator, cooling and ignition packets are written here. The method,
            // programming and after-blowing packets are written by TransferMode instead.
            _mapper[RegulatorPacket].ToMember();
            _mapper[_coolingPacket].ToMember();
            _mapper[_ignitionPacket].ToMember();
            // Since the value is false, the setter only stores it and neither recomputes nor sends
            // an offset.
            ResetIrgdCalibration = false;
        }

        #region IDisposable Members

        /// <summary>
        /// Detaches every handler attached in CreatePackets, including the correction packet.
        /// </summary>
        public void Dispose()
        {
            _measuredPacket.Updated -= MeasuredPacketUpdated;

            _methodPacket.Updated -= PacketUpdated;

            _programmingPacket.Updated -= PacketUpdated;

            RegulatorPacket.Updated -= PacketUpdated;

            _afterBlowingPacket.Updated -= PacketUpdated;

            _coolingPacket.Updated -= PacketUpdated;

            _statePacket.Updated -= StatePacketUpdated;

            _ignitionPacket.Updated -= PacketUpdated;

            _irgdCorrectionPacket.Updated -= IrgdPacketUpdated;
        }

        #endregion

        #region IModeDevice<> Members

        /// <summary>
        /// Writes the method, programming and after-blowing values into their packets. Only the
        /// programming packet is yielded for sending. Because this is an iterator, nothing runs
        /// until it is enumerated.
        /// </summary>
        public IEnumerable<IPacket<byte>> TransferMode()
        {
            // The three packets are written in this order on the first MoveNext, before the
            // programming packet is yielded.
            _mapper[_methodPacket].ToMember();
            _mapper[_programmingPacket].ToMember();
            _mapper[_afterBlowingPacket].ToMember();
            yield return _programmingPacket;
        }

        #endregion
    }
}
