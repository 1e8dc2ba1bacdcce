/*
 * Models one detector of an instrument as a bindable object that is kept in step with seven
 * packets. The constructor builds a heater and a gas part from the detector code, creates each
 * packet, subscribes to its Updated event and registers pairs of getters and setters in a
 * PropertyMapper, so that a packet field and a property of this object are linked. When a packet
 * raises Updated, PacketUpdated hands that packet's maps to the mapper, which writes the packet
 * values onto the properties; TransferConfig runs the other direction before it yields the
 * packets. The switch properties such as IsFlameOn send a new aux setup packet through the
 * instrument when their setter changes the value, while packet updates write their fields
 * directly. Start and Stop reuse one action packet and set its command before yielding it.
 */
using System.Collections.Generic;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia.Model
{
    /// <summary>
    /// Each instance owns its packet objects for its whole life: they are created once in the
    /// constructor, exposed through Packets and reused by TransferConfig, Start and Stop. A caller
    /// holding one of them therefore sees every later change to its fields.
    /// </summary>
    internal class Detector : NotifyPropertyChanged, INamedDevice, IConfigDevice, IModeDevice
    {
        /// <summary>
        /// Command byte that Start writes into the action packet; the Action setter compares
        /// incoming commands with it to derive M.
        /// </summary>
        private const byte MeasuringCommand = 33;
        /// <summary>
        /// Command byte that Stop writes; like any other Action value except MeasuringCommand, it
        /// leaves M false.
        /// </summary>
        private const byte OffCommand = 34;

        /// <summary>
        /// Passed to the status and data packets and returned as Id.
        /// </summary>
        private readonly DetectorType _detectorType;
        /// <summary>
        /// Used to send the switching packets from the on/off setters, and passed on to the heater
        /// and FlatParams.
        /// </summary>
        private readonly Instrument _instrument;
        /// <summary>
        /// Every packet of this detector is built with this code, as is each switching packet sent
        /// from the on/off setters; the code also chooses the heater slot and the gas channel.
        /// </summary>
        private readonly byte _detectorCode;

        /// <summary>
        /// The mapper finds the maps for an update by the packet instance that raised it, so these
        /// fields must stay the same objects that were registered in the constructor.
        /// </summary>
        private readonly DetectorParameterSetupPacket _detectorParameterSetupPacket;
        private readonly DetectorStatusPacket _detectorStatusPacket;
        private readonly DetectorFlameSetupPacket _flameSetupPacket;
        private readonly DetectorADParameterSetupPacket _adParameterSetupPacket;
        private readonly DetectorDataPacket _detectorDataPacket;
        private readonly DetectorAuxParameterSetupPacket _detectorAuxParameterSetupPacket;
        private readonly ActionNotificationPacket _actionNotificationPacket;

        /// <summary>
        /// Set once in the constructor through the private Heater setter.
        /// </summary>
        private Heater _heater;
        /// <summary>
        /// Built in the constructor; because the setter is public the instance can be replaced, and
        /// DeviceParts yields whichever instance it holds when enumerated.
        /// </summary>
        public Gas Gas { get; set; }

        /// <summary>
        /// Maps the detector code to its heater slot: 0x60 gives FrontDetector, 0x61 BackDetector
        /// and 0x62 AuxDetector. Any other code falls to Aux1, so an unknown code still gets a
        /// heater instead of failing.
        /// </summary>
        private Heaters GetHeater(byte detectorCode)
        {
            switch (detectorCode)
            {
                case 0x60: return Heaters.FrontDetector;
                case 0x61: return Heaters.BackDetector;
                case 0x62:
                    return Heaters.AuxDetector;
                default: return Heaters.Aux1;
            }
        }

        /// <summary>
        /// Groups the links added in the constructor by packet object; indexing with a packet
        /// returns the group that PacketUpdated and TransferConfig work on.
        /// </summary>
        private readonly PropertyMapper _mapper = new PropertyMapper();

        /// <summary>
        /// Heater, Gas and FlatParams are built first, then each packet is created, subscribed to
        /// PacketUpdated and given its maps. Number and the detector code must be set before this
        /// work because Heater and the packets are built from them.
        /// </summary>
        public Detector(DetectorType detectorType,
            int number,
            Instrument instrument,
            byte detectorCode,
            InstrumentInformationPacket instrumentInformationPacket,
            InstrumentSettings settings)
        {
            Number = number;
            _detectorType = detectorType;
            _instrument = instrument;
            _detectorCode = detectorCode;
            Heater = new Heater(GetHeater(detectorCode), instrument, settings);
            // i and j stay 0, so Gas gets GasChannel and GasChannel3 cast from 0; only the
            // extended channel l depends on the detector code.
            int i = 0;
            int j = 0;
            int l;

            // The gas channel follows the code differently from the heater: 0x60 uses Detector1,
            // 0x61 Detector2, and every other code, 0x62 included, uses Detector3. For example
            // code 0x62 gets Heaters.AuxDetector with Detector3, while 0x70 gets Heaters.Aux1 and
            // also Detector3.
            switch (detectorCode)
            {
                case 0x60:
                    {
                        l = (int)GasChannelEx.Detector1;

                        break;
                    }
                case 0x61:
                    l = (int)GasChannelEx.Detector2;

                    break;

                default:
                    l = (int)GasChannelEx.Detector3;
                    break;
            }

            Gas = new Gas((GasChannel)i, (GasChannel3)j, (GasChannelEx)l, instrumentInformationPacket);
            FlatParams = new FlatParams(this, instrument, null);

            // All maps from here to the flame setup packet share this one status packet, so a
            // single status update sets several properties, some of them from the same byte.
            _detectorStatusPacket = new DetectorStatusPacket(detectorCode, detectorType);
            _detectorStatusPacket.Updated += PacketUpdated;
            // IsFlameOnMeasured keeps the raw status byte as an int, beside the boolean IsFlameOn
            // map further down that reads the same field.
            _mapper[_detectorStatusPacket].AddMap(
                () => IsFlameOnMeasured,
                i => IsFlameOnMeasured = i,
                () => _detectorStatusPacket.IsFlameOn,
                k => _detectorStatusPacket.IsFlameOn = (byte)k);

            // In this warning map the owner getter is a constant 0 and the packet setter does
            // nothing, so copying toward the packet leaves IsFlameOn untouched. An update sets
            // IsFlameOnWrong from the byte alone: a status IsFlameOn of 0 makes it true, and 1
            // makes it false.
            _mapper[_detectorStatusPacket].AddMap(
                () => 0,
                i =>
                {
                    IsFlameOnWrong = i == 0;
                },
                () => _detectorStatusPacket.IsFlameOn,
                k => { });

            // Keeps the raw high-voltage byte as an int; the boolean IsHighVoltagesOn is set from
            // the same field by a later map.
            _mapper[_detectorStatusPacket].AddMap(
                () => IsHighVoltagesOfMeasured,
                i => IsHighVoltagesOfMeasured = i,
                () => _detectorStatusPacket.IsHighVoltagesOn,
                k => _detectorStatusPacket.IsHighVoltagesOn = (byte)k);

            // The success flags are copied as raw ints and cast back to bytes, so no value is
            // turned into a boolean here.
            _mapper[_detectorStatusPacket].AddMap(
                () => IsFlameOnSucceed,
                i => IsFlameOnSucceed = i,
                () => _detectorStatusPacket.FlameOnFlameOfSucceded,
                k => _detectorStatusPacket.FlameOnFlameOfSucceded = (byte)k);

            _mapper[_detectorStatusPacket].AddMap(
                () => IsHighVoltagesSucceed,
                i => IsHighVoltagesSucceed = i,
                () => _detectorStatusPacket.HighVoltagesTurnOnOffSucceded,
                k => _detectorStatusPacket.HighVoltagesTurnOnOffSucceded = (byte)k);

            _mapper[_detectorStatusPacket].AddMap(
                () => OpticalFilterHeatingSucceed,
                i => OpticalFilterHeatingSucceed = i,
                () => _detectorStatusPacket.TurnOnOffOpticalFilterHeatingSuccided,
                k => _detectorStatusPacket.TurnOnOffOpticalFilterHeatingSuccided = (byte)k);

            // Raw filter-heating byte, also read by the boolean IsOpticalFilterHeatingOn map
            // below.
            _mapper[_detectorStatusPacket].AddMap(
                () => IsOpticalFilterHeatingOnMeasured,
                i => IsOpticalFilterHeatingOnMeasured = i,
                () => _detectorStatusPacket.TurnOnOpticalFilterHeating,
                k => _detectorStatusPacket.TurnOnOpticalFilterHeating = (byte)k);

            // This map and the IsHighVoltagesOfMeasured map both read IsHighVoltagesOn from the
            // status packet. A status update therefore sets the boolean as well, through its field,
            // so an incoming status does not send an aux packet from the setter.
            _mapper[_detectorStatusPacket].AddMap(
                () => IsHighVoltagesOn ? 1 : 0,
                i => { _isHighVoltagesOn = i > 0; RaisePropertyChanged(IsHighVoltagesOnPropertyName); },
                () => _detectorStatusPacket.IsHighVoltagesOn,
                k => _detectorStatusPacket.IsHighVoltagesOn = (byte)k);

            // Like the high-voltage map, these maps set the switch booleans through their fields
            // and raise the notification by hand, so a reported state updates bindings without
            // running the setter that sends an aux packet. Any byte above 0 counts as on, so 2
            // becomes true just as 1 does.
            _mapper[_detectorStatusPacket].AddMap(
                () => IsOpticalFilterHeatingOn ? 1 : 0,
                i => { _isOpticalFilterHeatingOn = i > 0; RaisePropertyChanged(IsOpticalFilterHeatingOnPropertyName); },
                () => _detectorStatusPacket.TurnOnOpticalFilterHeating,
                k => _detectorStatusPacket.TurnOnOpticalFilterHeating = (byte)k);

            _mapper[_detectorStatusPacket].AddMap(
                () => IsFlameOn ? 1 : 0,
                i => { _isFlameOn = i > 0; RaisePropertyChanged(IsFlameOnPropertyName); },
                () => _detectorStatusPacket.IsFlameOn,
                k => _detectorStatusPacket.IsFlameOn = (byte)k);

            // The current switch follows the same rule, reading the CurrentOn byte.
            _mapper[_detectorStatusPacket].AddMap(
                () => IsCurrentOn ? 1 : 0,
                i => { _isCurrentOn = i > 0; RaisePropertyChanged(IsCurrentOnPropertyName); },
                () => _detectorStatusPacket.CurrentOn,
                k => _detectorStatusPacket.CurrentOn = (byte)k);

            // Flame settings are held as an int and a double on this side and cast to byte when
            // written into the packet.
            _flameSetupPacket = new DetectorFlameSetupPacket(detectorCode);
            _flameSetupPacket.Updated += PacketUpdated;
            _mapper[_flameSetupPacket].AddMap(
                () => AutoIgnition,
                i => AutoIgnition = i,
                () => _flameSetupPacket.AutoIgnition,
                k => _flameSetupPacket.AutoIgnition = (byte)k);

            _mapper[_flameSetupPacket].AddMap(
                () => IgnitionThreshold,
                i => IgnitionThreshold = i,
                () => _flameSetupPacket.IgnitionThreshold,
                k => _flameSetupPacket.IgnitionThreshold = (byte)k);

            // Frequency is held as the Frequencyes enum; FrequencyConverter.GetFrequency converts
            // it to the packet's value and back again.
            _adParameterSetupPacket = new DetectorADParameterSetupPacket(detectorCode);
            _adParameterSetupPacket.Updated += PacketUpdated;
            _mapper[_adParameterSetupPacket].AddMap(
                () => FrequencyConverter.GetFrequency(Frequency),
                u => Frequency = FrequencyConverter.GetFrequency(u),
                () => _adParameterSetupPacket.Frequency,
                u => _adParameterSetupPacket.Frequency = u);

            // The parameter setup packet also carries IsFlameOn, so the flag can arrive from this
            // packet or from the status packet; this map writes the field the same way and sends
            // nothing.
            _detectorParameterSetupPacket = new DetectorParameterSetupPacket(detectorCode);
            _detectorParameterSetupPacket.Updated += PacketUpdated;
            _mapper[_detectorParameterSetupPacket].AddMap(
                () => IsFlameOn ? 1 : 0,
                i => { _isFlameOn = i > 0; RaisePropertyChanged(IsFlameOnPropertyName); },
                () => _detectorParameterSetupPacket.IsFlameOn,
                k => _detectorParameterSetupPacket.IsFlameOn = (byte)k);

            // Current is an int here and is cast to ushort when written into the packet.
            _mapper[_detectorParameterSetupPacket].AddMap(
                () => Current,
                i => Current = i,
                () => _detectorParameterSetupPacket.Current,
                k => _detectorParameterSetupPacket.Current = (ushort)k);

            _mapper[_detectorParameterSetupPacket].AddMap(
                () => Polarity,
                i => Polarity = i,
                () => _detectorParameterSetupPacket.W3,
                k => _detectorParameterSetupPacket.W3 = (ushort)k);

            _mapper[_detectorParameterSetupPacket].AddMap(
                () => Range,
                i => Range = i,
                () => _detectorParameterSetupPacket.W3,
                k => _detectorParameterSetupPacket.W3 = (ushort)k);


            // The int OnOffControl property mirrors the aux packet's enum by casting. Only this
            // shared instance is mapped; the switching packets that the setters send are new
            // objects with no maps and raise nothing here.
            _detectorAuxParameterSetupPacket = new DetectorAuxParameterSetupPacket(detectorCode);
            _detectorAuxParameterSetupPacket.Updated += PacketUpdated;
            _mapper[_detectorAuxParameterSetupPacket].AddMap(
                () => OnOffControl,
                i => OnOffControl = i,
                () => (int)_detectorAuxParameterSetupPacket.OnOffControl,
                k => _detectorAuxParameterSetupPacket.OnOffControl = (OnOffControl)k);

            // Each data update sets S from the sampling value.
            _detectorDataPacket = new DetectorDataPacket(detectorType, 8);
            _detectorDataPacket.Updated += PacketUpdated;

            _mapper[_detectorDataPacket].AddMap(
                () => S,
                i => S = i,
                () => _detectorDataPacket.SamplingValue,
                k => _detectorDataPacket.SamplingValue = k);

            // The mapped Command feeds Action, whose setter derives M; Start and Stop write
            // Command on this same instance.
            _actionNotificationPacket = new ActionNotificationPacket(detectorCode);
            _actionNotificationPacket.Updated += PacketUpdated;

            _mapper[_actionNotificationPacket].AddMap(
                () => Action,
                i => Action = i,
                () => _actionNotificationPacket.Command,
                k => _actionNotificationPacket.Command = (byte)k);
        }

        /// <summary>
        /// The sender must be one of this detector's packets, because the mapper is indexed by that
        /// exact object.
        /// </summary>
        private void PacketUpdated(object sender, System.EventArgs e)
        {
            _mapper[sender].ToOwner();
        }

        /// <summary>
        /// Detaches the handler from all seven packets; afterwards, updates on them no longer reach
        /// this detector's properties.
        /// </summary>
        public void Dispose()
        {
            _detectorParameterSetupPacket.Updated -= PacketUpdated;
            _detectorStatusPacket.Updated -= PacketUpdated;
            _flameSetupPacket.Updated -= PacketUpdated;
            _adParameterSetupPacket.Updated -= PacketUpdated;
            _detectorDataPacket.Updated -= PacketUpdated;
            _detectorAuxParameterSetupPacket.Updated -= PacketUpdated;
            _actionNotificationPacket.Updated -= PacketUpdated;
        }

        /// <summary>
        /// The setter is private and used only by the constructor.
        /// </summary>
        public Heater Heater
        {
            get { return _heater; }
            private set { SetProperty(ref _heater, value, HeaterPropertyName); }
        }

        /// <summary>
        /// Yields the seven live packet instances in a fixed order, parameter setup first; these
        /// are the same objects the maps, Start and Stop use.
        /// </summary>
        public IEnumerable<IPacket> Packets
        {
            get
            {
                yield return _detectorParameterSetupPacket;

                yield return _detectorStatusPacket;
                yield return _flameSetupPacket;
                yield return _adParameterSetupPacket;
                yield return _detectorDataPacket;
                yield return _detectorAuxParameterSetupPacket;
                yield return _actionNotificationPacket;
            }
        }

        public FlatParams FlatParams { get; private set; }

        /// <summary>
        /// Yields Heater and Gas as they stand at enumeration time.
        /// </summary>
        public IEnumerable<IDevicePart> DeviceParts
        {
            get
            {
                yield return Heater;
                yield return Gas;
            }
        }


        /// <summary>
        /// Always true; no packet state is checked.
        /// </summary>
        public bool IsReady
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// As an iterator, this does nothing until enumeration starts. The first MoveNext copies
        /// property values into the AD and parameter setup packets and only then yields them, AD
        /// first. A caller that never enumerates sends no config, and both packets keep their old
        /// values.
        /// </summary>
        public IEnumerable<IPacket> TransferConfig()
        {
            _mapper[_adParameterSetupPacket].ToMember();
            _mapper[_detectorParameterSetupPacket].ToMember();

            yield return _adParameterSetupPacket;
            yield return _detectorParameterSetupPacket;
        }

        /// <summary>
        /// Yields no packets, so a mode transfer sends nothing for this detector.
        /// </summary>
        public IEnumerable<IPacket> TransferMode()
        {
            yield break;
        }

        /// <summary>
        /// Gives the detector type's enum name, so two detectors of the same type share an Id and
        /// differ only by Number.
        /// </summary>
        public string Id
        {
            get { return _detectorType.ToString(); }
        }

        public int Number { get; private set; }

        public string HeaterPropertyName = "Heater";
        public string SPropertyName = "S";
        /// <summary>
        /// Set from the data packet's sampling value.
        /// </summary>
        [MeasuredParameter]
        public double S
        {
            get { return _s; }
            set
            {
                // Unlike the SetProperty-based properties, this setter raises its notification on
                // every assignment, even when the value repeats.
                _s = value;
                RaisePropertyChanged(SPropertyName);
            }
        }

        public string FrequencyPropertyName = "Frequency";
        /// <summary>
        /// Stays F50 until an AD parameter packet update or a caller changes it.
        /// </summary>
        private Frequencyes _frequency = Frequencyes.F50;
        [AssignedParameter]
        public Frequencyes Frequency
        {
            get { return _frequency; }
            set { SetProperty(ref _frequency, value, FrequencyPropertyName); }
        }

        [AssignedParameter]
        public bool IsFlameOn
        {
            get { return _isFlameOn; }
            set
            {
                // The aux packet is sent only when SetProperty reports a change. Setting the
                // current value again sends nothing. A value that arrives from a status or setup
                // packet is set through the field, so it sends no switching packet.
                if (SetProperty(ref _isFlameOn, value, IsFlameOnPropertyName))
                    _instrument.SendPacket(new DetectorAuxParameterSetupPacket(_detectorCode)
                    {
                        OnOffControl = value ? Model.OnOffControl.FlameOn : Model.OnOffControl.FlameOff
                    });
            }
        }

        public string IsFlameOnPropertyName = "IsFlameOn";
        private double _s;
        private bool _isFlameOn;

        [AssignedParameter]
        public bool IsHighVoltagesOn
        {
            get { return _isHighVoltagesOn; }
            set
            {
                if (SetProperty(ref _isHighVoltagesOn, value, IsHighVoltagesOnPropertyName))
                    _instrument.SendPacket(new DetectorAuxParameterSetupPacket(_detectorCode)
                    {
                        OnOffControl = value ? Model.OnOffControl.TurnOnHighVoltages : Model.OnOffControl.TurnOffHighVoltages
                    });
            }
        }

        public string IsHighVoltagesOnPropertyName = "IsHighVoltagesOn";
        private bool _isHighVoltagesOn;

        /// <summary>
        /// Follows the send-on-change rule of IsFlameOn; the status map updates it through
        /// _isCurrentOn, not through this setter.
        /// </summary>
        [AssignedParameter]
        public bool IsCurrentOn
        {
            get { return _isCurrentOn; }
            set
            {
                if (SetProperty(ref _isCurrentOn, value, IsCurrentOnPropertyName))
                    _instrument.SendPacket(new DetectorAuxParameterSetupPacket(_detectorCode)
                    {
                        OnOffControl = value ? Model.OnOffControl.TurnOnCurrent : Model.OnOffControl.TurnOffCurrent
                    });
            }
        }

        public const string IsCurrentOnPropertyName = "IsCurrentOn";
        private bool _isCurrentOn;

        [AssignedParameter]
        public bool IsOpticalFilterHeatingOn
        {
            get { return _isOpticalFilterHeatingOn; }
            set
            {
                if (SetProperty(ref _isOpticalFilterHeatingOn, value, IsOpticalFilterHeatingOnPropertyName))
                    _instrument.SendPacket(new DetectorAuxParameterSetupPacket(_detectorCode)
                    {
                        OnOffControl = value ? Model.OnOffControl.TurnOnOpticalHeating : Model.OnOffControl.TurnOffOpticalHeating
                    });
            }
        }

        public string IsOpticalFilterHeatingOnPropertyName = "IsOpticalFilterHeatingOn";
        private bool _isOpticalFilterHeatingOn;

        public string CurrentPropertyName = "Current";
        private int _current;
        /// <summary>
        /// Set from the parameter setup packet and written back as a ushort by TransferConfig.
        /// </summary>
        [AssignedParameter]
        public int Current
        {
            get { return _current; }
            set { SetProperty(ref _current, value, CurrentPropertyName); }
        }

        public string PolarityPropertyName = "Polarity";
        private int _polarity;
        [AssignedParameter]
        public int Polarity
        {
            get { return _polarity; }
            set { SetProperty(ref _polarity, value, PolarityPropertyName); }
        }

        public string RangePropertyName = "Range";
        private int _range;
        [AssignedParameter]
        public int Range
        {
            get { return _range; }
            set { SetProperty(ref _range, value, RangePropertyName); }
        }

        public string AutoIgnitionPropertyName = "AutoIgnition";
        private int _autoIgnition;
        /// <summary>
        /// Linked to the flame setup packet, which is not part of TransferConfig, so changes here
        /// reach that packet only through the mapper.
        /// </summary>
        [AssignedParameter]
        public int AutoIgnition
        {
            get { return _autoIgnition; }
            set { SetProperty(ref _autoIgnition, value, AutoIgnitionPropertyName); }
        }

        public string IgnitionThresholdPropertyName = "IgnitionThreshold";
        private double _ignitionThreshold;
        [AssignedParameter]
        public double IgnitionThreshold
        {
            get { return _ignitionThreshold; }
            set { SetProperty(ref _ignitionThreshold, value, IgnitionThresholdPropertyName); }
        }

        /// <summary>
        /// Raw IsFlameOn byte from the status packet, the same byte that decides IsFlameOnWrong.
        /// </summary>
        public string IsFlameOnMeasuredPropertyName = "IsFlameOnMeasured";
        int _isFlameOnMeasured;
        [MeasuredParameter]
        public int IsFlameOnMeasured
        {
            get { return _isFlameOnMeasured; }
            set
            {
                SetProperty(ref _isFlameOnMeasured, value, IsFlameOnMeasuredPropertyName);
            }
        }

        public const string IsFlameOnWrongPropertyName = "IsFlameOnWrong";
        private bool _isFlameOnWrong;

        /// <summary>
        /// Set from the status packet by the constant-getter map and true exactly when IsFlameOn is
        /// reported as 0; the attribute names IsFlameOnMeasured as its alias.
        /// </summary>
        [WarningParameter(Alias = "IsFlameOnMeasured")]
        public bool IsFlameOnWrong
        {
            get { return _isFlameOnWrong; }
            set { SetProperty(ref _isFlameOnWrong, value, IsFlameOnWrongPropertyName); }
        }

        public string IsHighVoltagesOfMeasuredPropertyName = "IsHighVoltagesOfMeasured";
        int _isHighVoltagesOfMeasured;
        [MeasuredParameter]
        public int IsHighVoltagesOfMeasured
        {
            get { return _isHighVoltagesOfMeasured; }
            set
            {
                SetProperty(ref _isHighVoltagesOfMeasured, value, IsHighVoltagesOfMeasuredPropertyName);
            }
        }

        public string IsFlameOnSucceedPropertyName = "IsFlameOnSucceed";
        int _isFlameOnSucceed;
        /// <summary>
        /// Признак удачного разжигания
        /// </summary>
        [MeasuredParameter]
        public int IsFlameOnSucceed
        {
            get { return _isFlameOnSucceed; }
            set
            {
                SetProperty(ref _isFlameOnSucceed, value, IsFlameOnSucceedPropertyName);
            }
        }

        public string IsHighVoltagesSucceedPropertyName = "IsHighVoltagesSucceed";
        int _isHighVoltagesSucceed;
        /// <summary>
        /// Признак удачного включения высоковольтного блока питания
        /// </summary>
        [MeasuredParameter]
        public int IsHighVoltagesSucceed
        {
            get { return _isHighVoltagesSucceed; }
            set
            {
                SetProperty(ref _isHighVoltagesSucceed, value, IsHighVoltagesSucceedPropertyName);
            }
        }

        public string IsOpticalFilterHeatingOnMeasuredPropertyName = "IsOpticalFilterHeatingOnMeasured";
        int _isOpticalFilterHeatingOnMeasured;
        [MeasuredParameter]
        public int IsOpticalFilterHeatingOnMeasured
        {
            get { return _isOpticalFilterHeatingOnMeasured; }
            set
            {
                SetProperty(ref _isOpticalFilterHeatingOnMeasured, value, IsOpticalFilterHeatingOnMeasuredPropertyName);
            }
        }

        public string OpticalFilterHeatingSucceedPropertyName = "OpticalFilterHeatingSucceed";
        int _opticalFilterHeatingSucceed;
        /// <summary>
        /// Удачный нагрев оптического фильтра
        /// </summary>
        [MeasuredParameter]
        public int OpticalFilterHeatingSucceed
        {
            get { return _opticalFilterHeatingSucceed; }
            set
            {
                SetProperty(ref _opticalFilterHeatingSucceed, value, OpticalFilterHeatingSucceedPropertyName);
            }
        }

        public string CurrentOnSucceedPropertyName = "CurrentOnSucceed";
        public string OnOffControlPropertyName = "OnOffControl";

        int _currentOnMeasured;
        public int CurrentOnMeasured
        {
            get { return _currentOnMeasured; }
            set
            {
                SetProperty(ref _currentOnMeasured, value, CurrentOnMeasuredPropertyName);
            }
        }

        public const string CurrentOnMeasuredPropertyName = "CurrentOnMeasured";

        int _currentOnSucceed;
        [MeasuredParameter]
        public int CurrentOnSucceed
        {
            get { return _currentOnSucceed; }
            set
            {
                SetProperty(ref _currentOnSucceed, value, CurrentOnSucceedPropertyName);
            }
        }

        int _onOffControl;
        /// <summary>
        /// Holds the shared aux packet's control value as an int and changes only when that packet
        /// raises Updated.
        /// </summary>
        [MeasuredParameter]
        public int OnOffControl
        {
            get { return _onOffControl; }
            set
            {
                SetProperty(ref _onOffControl, value, OnOffControlPropertyName);
            }
        }

        public string ActionPropertyName = "Action";
        private int _action;
        [MeasuredParameter]
        public int Action
        {
            get { return _action; }
            set
            {
                SetProperty(ref _action, value, ActionPropertyName);
                // M is recomputed on every assignment, even when SetProperty sees no change:
                // Action 33 gives M true, while 34 or any other value gives false.
                M = value == MeasuringCommand;
            }
        }

        public const string MPropertyName = "M";
        private bool _m;
        [MeasuredParameter]
        public bool M
        {
            get { return _m; }
            set
            {
                SetProperty(ref _m, value, MPropertyName);
            }
        }

        /// <summary>
        /// Deferred: Command becomes 33 only when the caller enumerates. Stop yields this same
        /// instance, so a caller still holding it after Stop runs sees 34.
        /// </summary>
        public IEnumerable<IPacket> Start()
        {
            _actionNotificationPacket.Command = MeasuringCommand;
            yield return _actionNotificationPacket;
        }

        /// <summary>
        /// Same deferred pattern as Start, writing OffCommand into the shared action packet.
        /// </summary>
        public IEnumerable<IPacket> Stop()
        {
            _actionNotificationPacket.Command = OffCommand;
            yield return _actionNotificationPacket;
        }
    }
}
