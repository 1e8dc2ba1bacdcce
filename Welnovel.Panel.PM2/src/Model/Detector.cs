/*
 * Models one detector channel of an amplifier as a set of bindable properties kept in step with
 * several shared instrument packets. The constructor stores the packets, and CreatePackets fills a
 * PropertyMapper whose per-packet maps pair a property with a field of that packet. Which fields
 * are chosen depends on the detector type and on the channel's index. When a subscribed packet
 * raises Updated, its map copies packet values into the properties; TransferConfig and
 * TransferMode copy property values back into the config-style and method packets. Raw samples
 * from the channel's own measured packet are converted into scaled values by a type-specific
 * formula, using a correction mode taken from settings, the amplifier version or the unique
 * number, and Dispose detaches every Updated handler attached at construction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;
namespace Welnovel.Panel.PM2.Model
{
    /// <summary>
    /// Each instance wraps one AmplifierRecognitionPacket.Detector entry. Id is the detector type
    /// name and Number is the one-based channel number; together they prefix the keys of the values
    /// this class keeps in InstrumentSettings, so every type and channel gets its own keys.
    /// </summary>
    internal class Detector : NotifyPropertyChanged, INamedDevice<byte>, INotifyPropertyChanged, IDisposable, IConfigDevice, IModeDevice<byte>
    {
        /// <summary>
        /// Indexed by packet object, and each indexed ObjectMap holds the property-to-packet pairs
        /// for that packet. PacketUpdated looks a map up by the event sender, so the sender must be
        /// the same packet instance that was used as the key in CreatePackets.
        /// </summary>
        private readonly PropertyMapper _mapper = new PropertyMapper();
        private readonly AmplifierRecognitionPacket.Detector _detector;
        private readonly IInstrument _instrument;
        private readonly ConfigPacket _configPacket;
        private readonly InstrumentSettings _settings;
        private readonly MethodPacket _methodPacket;
        private readonly StatePacket _statePacket;
        private readonly VersionsPacket1 _versionPacket;

        /// <summary>
        /// Starts at 1 and is overwritten by the AmpVersion setter from the parity of the version's
        /// last component. It only affects samples when UniqueNumber is zero and AutoCorrection is
        /// on.
        /// </summary>
        private int _correction = 1;
        /// <summary>
        /// These strings must match the property names exactly, because PropertyFilter compares
        /// them with PropertyInfo.Name and the setters pass them to SetProperty as change
        /// notification names.
        /// </summary>
        public string PolarityPropertyName = "Polarity";
        public string UniqueNumberPropertyName = "UniqueNumber";
        public string SerialPropertyName = "Serial";
        public string DetectorTypePropertyName = "DetectorType";
        public string DetectorSubTypePropertyName = "DetectorSubType";
        public string HardVersionPropertyName = "HardVersion";
        public string ModuleNamePropertyName = "ModuleName";
        public string VersionPropertyName = "Version";
        public string LoaderIdPropertyName = "LoaderId";
        public string GainPropertyName = "Gain";

        /// <summary>
        /// Contains only the measured packet created in CreatePackets; the config, method, state
        /// and other packets passed to the constructor are not listed here.
        /// </summary>
        public IEnumerable<IPacket<byte>> Packets
        {
            get
            {
                return _packets;
            }
        }
        /// <summary>
        /// Built from this instance with PropertyFilter, so which properties appear in it depends
        /// on the detector type and on UniqueNumber.
        /// </summary>
        public FlatParams<byte> FlatParams
        {
            get { return _flatParams; }
        }
        public string Id { get; private set; }
        /// <summary>
        /// One-based. The per-type arrays of the detectors, ignition, state and additional packets
        /// are indexed with Number - 1, while the config and method packets are indexed with
        /// _detector.Index instead.
        /// </summary>
        public int Number { get; private set; }
        private readonly List<IPacket<byte>> _packets;
        private readonly FlatParams<byte> _flatParams;
        private MeasuredPacket<DetectorSample> _measuredPacket;
        private readonly DetectorsPacket _detectorsPacket;
        private readonly IgnitionPacket _ignitionPacket;
        private readonly AdditionalDetectorsPacket _additionalDetectorsPacket;
        private readonly AmpSpecialInformationPacket _ampSpecialInformationPacket;

        public Detector(AmplifierRecognitionPacket.Detector detector, IInstrument instrument,
            ConfigPacket configPacket, DetectorsPacket detectorsPacket, IgnitionPacket ignitionPacket, AdditionalDetectorsPacket additionalDetectorsPacket,
            InstrumentSettings settings, MethodPacket methodPacket, StatePacket statePacket, VersionsPacket1 versionPacket, AmpSpecialInformationPacket ampSpecialInformationPacket)
        {
            _detector = detector;
            _instrument = instrument;
            _configPacket = configPacket;
            _detectorsPacket = detectorsPacket;
            _ignitionPacket = ignitionPacket;
            _additionalDetectorsPacket = additionalDetectorsPacket;
            _settings = settings;
            _methodPacket = methodPacket;
            _statePacket = statePacket;
            _versionPacket = versionPacket;
            _ampSpecialInformationPacket = ampSpecialInformationPacket;
            // The enum name of the type, e.g. FID. It is part of every settings key built by
            // GetSettingName.
            Id = detector.Type.ToString();
            // detector.Number is zero-based: a value of 0 becomes 1 here and is turned back into
            // index 0 wherever the packet arrays are read.
            Number = detector.Number + 1;

            _packets = new List<IPacket<byte>>();
            // The filter reads _ampSpecialInformationPacket and _detector, and both are assigned
            // above, before FlatParams receives the filter.
            _flatParams = new FlatParams<byte>(this, instrument, PropertyFilter);
            // CreatePackets subscribes this instance to the packets' Updated events, so Dispose
            // has to be called to release it from them.
            CreatePackets();
        }

        /// <summary>
        /// Returns false for properties that do not apply to this detector so that FlatParams
        /// leaves them out, and true for any name no rule mentions. For a TCD, for example, Lamp,
        /// Current, SupplyMPT, the flame properties, Supply, Voltage, Polarity and Gain are hidden,
        /// while Power, Offset, Spiral, Inversion and Correction stay visible.
        /// </summary>
        private bool PropertyFilter(PropertyInfo prop)
        {
            try
            {
                // A zero UniqueNumber hides Version and LoaderId. Any exception thrown while
                // reading it is swallowed, and the type rules below still run.
                if (_ampSpecialInformationPacket.UniqueNumber == 0)
                {
                    if (prop.Name == VersionPropertyName || prop.Name == LoaderIdPropertyName)
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            {
            }
            // Power, Offset, Spiral, Inversion and the two readiness warnings are kept only for
            // TCD and CCD. These are the types for which CreatePackets maps them.
            if (_detector.Type != AmplifierDetectors.TCD && _detector.Type != AmplifierDetectors.CCD)
            {
                if (prop.Name == PowerPropertyName || prop.Name == OffsetPropertyName || prop.Name == SpiralPropertyName
                    || prop.Name == InversionPropertyName || prop.Name == IsNotReadyPropertyName || prop.Name == IsSpiralOffPropertyName)
                {
                    return false;
                }
            }
            // Lamp is mapped only for PID, and Current only for ECD, so each is hidden for every
            // other type.
            if (_detector.Type != AmplifierDetectors.PID)
            {
                if (prop.Name == LampPropertyName)
                {
                    return false;
                }
            }
            if (_detector.Type != AmplifierDetectors.ECD)
            {
                if (prop.Name == CurrentPropertyName)
                {
                    return false;
                }
            }
            // ADC hides only Correction; AutoCorrection and ManualCorrection stay visible for it.
            if (_detector.Type == AmplifierDetectors.ADC)
            {
                if (prop.Name == CorrectionPropertyName)
                {
                    return false;
                }
            }
            // FID hides all three correction properties. CalcSampleValue applies the squared
            // formula to FID whatever the correction mode is.
            if (_detector.Type == AmplifierDetectors.FID)
            {
                if (prop.Name == ManualCorrectionProperty || prop.Name == CorrectionPropertyName || prop.Name == AutoCorrectionProperty)
                {
                    return false;
                }
            }
            // The photomultiplier supply and the two background values are mapped only for FPD.
            if (_detector.Type != AmplifierDetectors.FPD)
            {
                if (prop.Name == SupplyMptPropertyName || prop.Name == ZeroBackgroundAPropertyName || prop.Name == ZeroBackgroundBPropertyName)
                {
                    return false;
                }
            }
            // The flame properties are kept for FID, FPD and NPD, which are the types that get
            // ignition maps in CreatePackets.
            if (_detector.Type != AmplifierDetectors.FID && _detector.Type != AmplifierDetectors.FPD && _detector.Type != AmplifierDetectors.NPD)
            {
                if (prop.Name == IgnitionFlameIncrementPropertyName || prop.Name == NoFlamePropertyName)
                {
                    return false;
                }
            }
            // Supply and Voltage belong to the HID-only maps on the additional detectors packet.
            if (_detector.Type != AmplifierDetectors.HID)
            {
                if (prop.Name == SupplyPropertyName || prop.Name == VoltagePropertyName)
                {
                    return false;
                }
            }
            // Polarity and Gain are shown only for ADC. Both also drive the ADC branch of
            // CalcSampleValue.
            if (_detector.Type != AmplifierDetectors.ADC)
            {
                if (prop.Name == PolarityPropertyName)
                {
                    return false;
                }
            }
            if (_detector.Type != AmplifierDetectors.ADC)
            {
                if (prop.Name == GainPropertyName)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Registers every property-to-packet pair. Each AddMap takes a property setter, a property
        /// getter, a packet setter and a packet getter, and casts inside the lambdas convert
        /// between the int or bool properties and the packet's enum or field types. Maps shared by
        /// all types come first, then the type-specific ones, then the special information and
        /// version maps, and finally the Updated subscriptions and the measured packet.
        /// </summary>
        private void CreatePackets()
        {
            // Config entries are selected by _detector.Index, not by Number.
            ObjectMap configMap = _mapper[_configPacket];
            // Frequency, Start and Thermostat are kept as ints on this class and cast to the
            // packet's enums in the getters.
            configMap.AddMap(
                d => Frequency = (int) d,
                () => (Frequency) Frequency,
                d => _configPacket.Detectors[_detector.Index].Frequency = d,
                () => _configPacket.Detectors[_detector.Index].Frequency);
            configMap.AddMap(
                d => Start = (int) d,
                () => (DetectorStart) Start,
                d => _configPacket.Detectors[_detector.Index].Start = d,
                () => _configPacket.Detectors[_detector.Index].Start);
            configMap.AddMap(
                d => Thermostat = (int) d,
                () => (DetectorThermostat) Thermostat,
                d => _configPacket.Detectors[_detector.Index].Thermostat = d,
                () => _configPacket.Detectors[_detector.Index].Thermostat);
            // Activity is this detector's flag inside the shared method packet; only TransferMode
            // pushes it back to the packet.
            _mapper[_methodPacket].AddMap(
                d => Activity = d,
                () => Activity,
                b => _methodPacket.DetectorsActivity[_detector.Index] = b,
                () => _methodPacket.DetectorsActivity[_detector.Index]);

            ObjectMap detMap = _mapper[_detectorsPacket];
            ObjectMap statesMap = _mapper[_statePacket];
            // Only the detectors-packet fields of the matching type are mapped. Types without a
            // case here, such as FID, NPD and HID, add nothing to detMap.
            switch (_detector.Type)
            {
                // Polarity and Gain are stored as ints and cast to the packet's Polarity and Gain
                // enums on the way in and out.
                case AmplifierDetectors.ADC:
                    detMap.AddMap(
                        d => Polarity = d,
                        () => Polarity,
                        i => _detectorsPacket.Adcs[Number - 1].Polarity = (Polarity) i,
                        () => (int) _detectorsPacket.Adcs[Number - 1].Polarity
                    );
                    detMap.AddMap(
                        d => Gain = d,
                        () => Gain,
                        i => _detectorsPacket.Adcs[Number - 1].Gain = (Gain) i,
                        () => (int) _detectorsPacket.Adcs[Number - 1].Gain
                    );
                    break;
                // Power holds the gas type as an int. TCD and CCD map the same four properties,
                // each to its own array.
                case AmplifierDetectors.TCD:
                    detMap.AddMap(
                        d => Power = (int) d,
                        () => (DetectorGasType) Power,
                        d => _detectorsPacket.Tcds[Number - 1].GasType = d,
                        () => _detectorsPacket.Tcds[Number - 1].GasType
                        );
                    detMap.AddMap(
                        d => Offset = d,
                        () => Offset,
                        d => _detectorsPacket.Tcds[Number - 1].Offset = d,
                        () => _detectorsPacket.Tcds[Number - 1].Offset);
                    detMap.AddMap(
                        d => Spiral = d,
                        () => Spiral,
                        d => _detectorsPacket.Tcds[Number - 1].Spiral = d,
                        () => _detectorsPacket.Tcds[Number - 1].Spiral);
                    detMap.AddMap(
                        d => Inversion = d,
                        () => Inversion,
                        d => _detectorsPacket.Tcds[Number - 1].Inversion = d,
                        () => _detectorsPacket.Tcds[Number - 1].Inversion);
                    // The packet-side setter is empty, so state flags only flow from the state
                    // packet into the property.
                    statesMap.AddMap(
                        d => IsNotReady = d,
                        () => IsNotReady,
                        b => { },
                        () => _statePacket.TcdNotReady[Number - 1]);
                    // IsSpiralOff is the negation of the packet's spiral-on flag, so true means
                    // the spiral is reported off.
                    statesMap.AddMap(
                        d => IsSpiralOff = d,
                        () => IsSpiralOff,
                        b => { },
                        () => !_statePacket.TcdSpiralIsOn[Number - 1]);
                    break;
                case AmplifierDetectors.CCD:
                    detMap.AddMap(
                        d => Power = (int) d,
                        () => (DetectorGasType) Power,
                        d => _detectorsPacket.Ccds[Number - 1].GasType = d,
                        () => _detectorsPacket.Ccds[Number - 1].GasType
                        );
                    detMap.AddMap(
                        d => Offset = d,
                        () => Offset,
                        d => _detectorsPacket.Ccds[Number - 1].Offset = d,
                        () => _detectorsPacket.Ccds[Number - 1].Offset);
                    detMap.AddMap(
                        d => Spiral = d,
                        () => Spiral,
                        d => _detectorsPacket.Ccds[Number - 1].Spiral = d,
                        () => _detectorsPacket.Ccds[Number - 1].Spiral);
                    detMap.AddMap(
                        d => Inversion = d,
                        () => Inversion,
                        d => _detectorsPacket.Ccds[Number - 1].Inversion = d,
                        () => _detectorsPacket.Ccds[Number - 1].Inversion);
                    statesMap.AddMap(
                        d => IsNotReady = d,
                        () => IsNotReady,
                        b => { },
                        () => _statePacket.CcdNotReady[Number - 1]);
                    statesMap.AddMap(
                        d => IsSpiralOff = d,
                        () => IsSpiralOff,
                        b => { },
                        () => !_statePacket.CcdSpiralIsOn[Number - 1]);
                    break;
                case AmplifierDetectors.ECD:
                    detMap.AddMap(
                        d => Current = d,
                        () => Current,
                        d => _detectorsPacket.Ecds[Number - 1].Current = d,
                        () => _detectorsPacket.Ecds[Number - 1].Current);
                    break;
                case AmplifierDetectors.PID:
                    // The PID lamp and the FPD fields below are single packet fields, not arrays
                    // indexed by Number.
                    detMap.AddMap(
                        d => Lamp = d,
                        () => Lamp,
                        d => _detectorsPacket.PidLamp = d,
                        () => _detectorsPacket.PidLamp);
                    break;
                case AmplifierDetectors.FPD:
                    detMap.AddMap(
                        d => SupplyMPT = d,
                        () => SupplyMPT,
                        d => _detectorsPacket.Fpd800V = d,
                        () => _detectorsPacket.Fpd800V
                    );
                    detMap.AddMap(
                        d => ZeroBackgroundA = d,
                        () => ZeroBackgroundA,
                        d => _detectorsPacket.Fey1Background = d,
                        () => _detectorsPacket.Fey1Background
                    );
                    detMap.AddMap(
                        d => ZeroBackgroundB = d,
                        () => ZeroBackgroundB,
                        d => _detectorsPacket.Fey2Background = d,
                        () => _detectorsPacket.Fey2Background
                    );
                    break;
            }
            ObjectMap ignitionMap = _mapper[_ignitionPacket];
            // Ignition increments are per-channel arrays for FID and FPD but a single field for
            // NPD. FID and FPD also get a NoFlame state flag, while NPD does not.
            switch (_detector.Type)
            {
                case AmplifierDetectors.FID:
                    ignitionMap.AddMap(
                        d => IgnitionFlameIncrement = d,
                        () => IgnitionFlameIncrement,
                        d => _ignitionPacket.FidsFlameIncrement[Number - 1] = d,
                        () => _ignitionPacket.FidsFlameIncrement[Number - 1]);
                    statesMap.AddMap(
                        d => NoFlame = d,
                        () => NoFlame,
                        b => { },
                        () => _statePacket.FidNoFlame[Number - 1]);
                    break;
                case AmplifierDetectors.FPD:
                    ignitionMap.AddMap(
                        d => IgnitionFlameIncrement = d,
                        () => IgnitionFlameIncrement,
                        d => _ignitionPacket.FpdsFlameIncrement[Number - 1] = d,
                        () => _ignitionPacket.FpdsFlameIncrement[Number - 1]);
                    statesMap.AddMap(
                        d => NoFlame = d,
                        () => NoFlame,
                        b => { },
                        () => _statePacket.FpdNoFlame[Number - 1]);
                    break;
                case AmplifierDetectors.NPD:
                    ignitionMap.AddMap(
                        d => IgnitionFlameIncrement = d,
                        () => IgnitionFlameIncrement,
                        d => _ignitionPacket.NpdFlameIncrement = d,
                        () => _ignitionPacket.NpdFlameIncrement);
                    break;
            }

            // HID alone maps to the additional detectors packet, using per-channel power and
            // voltage arrays.
            if (_detector.Type == AmplifierDetectors.HID)
            {
                ObjectMap additionalMap = _mapper[_additionalDetectorsPacket];
                additionalMap.AddMap(
                    d => Supply = d,
                    () => Supply,
                    b => _additionalDetectorsPacket.HidsPower[Number - 1] = b,
                    () => _additionalDetectorsPacket.HidsPower[Number - 1]);
                additionalMap.AddMap(
                    d => Voltage = d,
                    () => Voltage,
                    d => _additionalDetectorsPacket.HidsVoltage[Number - 1] = d,
                    () => _additionalDetectorsPacket.HidsVoltage[Number - 1]);
            }

            // The special information maps are added for every type. The string ones pass through
            // NormalizeString on the way into the properties, so NUL padding is cut off.
            _mapper[_ampSpecialInformationPacket].AddMap(
                n => UniqueNumber = n,
                 () => UniqueNumber,
                 u => _ampSpecialInformationPacket.UniqueNumber = u,
                 () => _ampSpecialInformationPacket.UniqueNumber);
            _mapper[_ampSpecialInformationPacket].AddMap(
                s => Serial = NormalizeString(s),
                () => Serial,
                s => _ampSpecialInformationPacket.Serial = s,
                () => _ampSpecialInformationPacket.Serial);
            // The (byte) casts narrow the int properties; in the default unchecked context a value
            // above 255 keeps only its low byte.
            _mapper[_ampSpecialInformationPacket].AddMap(
                b => DetectorType = b,
                () => (byte)DetectorType,
                b => _ampSpecialInformationPacket.Type = b,
                () => _ampSpecialInformationPacket.Type);
            _mapper[_ampSpecialInformationPacket].AddMap(
                b => DetectorSubType = b,
                () => (byte)DetectorSubType,
                b => _ampSpecialInformationPacket.SubType = b,
                () => _ampSpecialInformationPacket.SubType);
            _mapper[_ampSpecialInformationPacket].AddMap(
                u => HardVersion = u,
                () => HardVersion,
                obj => _ampSpecialInformationPacket.HardVersion = obj,
                () => _ampSpecialInformationPacket.HardVersion);
            _mapper[_ampSpecialInformationPacket].AddMap(
                s => ModuleName = NormalizeString(s),
                () => ModuleName,
                s => _ampSpecialInformationPacket.ModuleName = s,
                () => _ampSpecialInformationPacket.ModuleName);
            _mapper[_ampSpecialInformationPacket].AddMap(
                s => Version = NormalizeString(s),
                () => Version,
                s => _ampSpecialInformationPacket.SoftVersion = s,
                () => _ampSpecialInformationPacket.SoftVersion);
            _mapper[_ampSpecialInformationPacket].AddMap(
                s => LoaderId = NormalizeString(s),
                () => LoaderId,
                s => _ampSpecialInformationPacket.LoaderId = s,
                () => _ampSpecialInformationPacket.LoaderId);

            // The version packet can carry any amplifier's version. Its packet getter is therefore
            // VersionReceived, which filters by address, and its packet setter is empty.
            _mapper[_versionPacket].AddMap(
                s => AmpVersion = s,
                () => AmpVersion,
                s => { },
                VersionReceived
            );

            // Every mapped packet shares PacketUpdated. The sender picks the map, so one packet's
            // update only refreshes that packet's properties.
            _ampSpecialInformationPacket.Updated += PacketUpdated;
            _methodPacket.Updated += PacketUpdated;
            _configPacket.Updated += PacketUpdated;
            _detectorsPacket.Updated += PacketUpdated;
            // The measured packet is the only packet this instance creates. It is tagged with the
            // physical address, and its updates go to MeasuredPacketUpdated instead of the mapper.
            _packets.Add(_measuredPacket = new MeasuredPacket<DetectorSample>(0x04) { Id = _detector.PhysicalAddress });
            _measuredPacket.Updated += MeasuredPacketUpdated;
            _ignitionPacket.Updated += PacketUpdated;
            _additionalDetectorsPacket.Updated += PacketUpdated;
            _statePacket.Updated += PacketUpdated;
            _versionPacket.Updated += PacketUpdated;
        }

        /// <summary>
        /// Keeps the characters up to the first NUL. Null or empty input returns null, while a
        /// string that begins with a NUL returns an empty string, not null. For example "AB"
        /// followed by two NULs gives "AB".
        /// </summary>
        private static string NormalizeString(string source)
        {
            if (!String.IsNullOrEmpty(source))
            {
                return new string(source.TakeWhile(c => c != '\0').ToArray());
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// When the packet's Index is some other detector's address, this returns the current
        /// AmpVersion so the transfer leaves the property as it is. Otherwise it removes every NUL
        /// anywhere in the string, not only the trailing ones as NormalizeString does.
        /// </summary>
        private string VersionReceived()
        {
            if (_versionPacket.Index != _detector.PhysicalAddress)
            {
                return AmpVersion;
            }
            return _versionPacket.Version.Replace("\0", "");
        }

        private string _ampVersion;
        [MeasuredParameter]
        public string AmpVersion
        {
            get { return _ampVersion; }
            set
            {
                SetProperty(ref _ampVersion, value, "AmpVersion");
                // Derives Correction from the last dot-separated part. "1.4.7" ends in 7, which is
                // odd, so Correction becomes 1, and "2.10" gives 0. A last part that does not
                // parse, such as "1.0b", leaves Correction unchanged, and null or empty input
                // skips the parse.
                if (!string.IsNullOrEmpty(value))
                {
                    int version;
                    if (int.TryParse(value.Split('.').Last(), out version))
                    {
                        Correction = version % 2 == 0 ? 0 : 1;
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the map registered for the sender and copies that packet's values into the
        /// mapped properties.
        /// </summary>
        private void PacketUpdated(object sender, EventArgs e)
        {
            _mapper[sender].ToOwner();
        }

        /// <summary>
        /// M is true when at least one sample in the batch has IsAnalysis set. Signal is replaced
        /// by a new array of converted samples, so an empty batch gives M false and an empty
        /// Signal.
        /// </summary>
        private void MeasuredPacketUpdated(object sender, EventArgs e)
        {
            M = _measuredPacket.Samples.Any(s => s.IsAnalysis);
            Signal = _measuredPacket.Samples.Select(s => CalcSampleValue(s.Value)).ToArray();
        }



        private double[] _signal;
        [MeasuredParameter(Alias = "S")]
        public double[] Signal
        {
            get { return _signal; }
            // Assigns and notifies without comparing, so each measured update raises a Signal
            // change even when the values are unchanged.
            set
            {
                _signal = value;
                RaisePropertyChanged("Signal");
            }
        }

        private bool _m;
        [MeasuredParameter]
        public bool M
        {
            get { return _m; }
            set { SetProperty(ref _m, value, "M"); }
        }

        public event Action<Detector> Started;

        protected virtual void RaiseStarted(Detector obj)
        {
            var handler = Started;
            if (handler != null) handler(obj);
        }

        public event Action<Detector> Stopped;

        protected virtual void RaiseStopped(Detector obj)
        {
            var handler = Stopped;
            if (handler != null) handler(obj);
        }

        private int _frequency;
        [AssignedParameter]
        public int Frequency
        {
            get { return _frequency; }
            set
            {
                SetProperty(ref _frequency, value, "Frequency");
            }
        }

        private int _start;
        [AssignedParameter]
        public int Start
        {
            get { return _start; }
            set
            {
                // StartChanged is raised only when SetProperty reports an actual change, and only
                // after the property change notification.
                if (SetProperty(ref _start, value, "Start"))
                {
                    RaiseStartChanged();
                }
            }
        }

        private bool _activity;
        [AssignedParameter]
        public bool Activity
        {
            get { return _activity; }
            set { SetProperty(ref _activity, value, "Activity"); }
        }

        private int _thermostat;
        [AssignedParameter]
        public int Thermostat
        {
            get { return _thermostat; }
            set { SetProperty(ref _thermostat, value, "Thermostat"); }
        }

        /// <summary>
        /// Scale and the two correction settings are read from and written to InstrumentSettings
        /// under a per-detector key, not held in a field. Scale defaults to 1000 and divides every
        /// converted sample; a Scale of 0 yields infinity or NaN, because the division is done in
        /// double.
        /// </summary>
        private const string ScaleProperty = "Scale";
        [AssignedParameter()]
        public double Scale
        {
            get { return _settings.GetValue(GetSettingName(ScaleProperty), 1000.0); }
            set
            {
                _settings.SetValue(GetSettingName(ScaleProperty), value);
                RaisePropertyChanged(ScaleProperty);
            }
        }

        private const string AutoCorrectionProperty = "AutoCorrection";
        /// <summary>
        /// Defaults to true. When it is on, CalcSampleValue uses the version-derived Correction;
        /// when it is off, CalcSampleValue uses ManualCorrection.
        /// </summary>
        [AssignedParameter()]
        public bool AutoCorrection
        {
            get { return _settings.GetValue(GetSettingName(AutoCorrectionProperty), true); }
            set
            {
                _settings.SetValue(GetSettingName(AutoCorrectionProperty), value);
                RaisePropertyChanged(AutoCorrectionProperty);
            }
        }

        private const string ManualCorrectionProperty = "ManualCorrection";
        /// <summary>
        /// Defaults to 0. It is used only when AutoCorrection is off and UniqueNumber is zero.
        /// </summary>
        [AssignedParameter()]
        public int ManualCorrection
        {
            get { return _settings.GetValue(GetSettingName(ManualCorrectionProperty), 0); }
            set
            {
                _settings.SetValue(GetSettingName(ManualCorrectionProperty), value);
                RaisePropertyChanged(ManualCorrectionProperty);
            }
        }

        private const string CorrectionPropertyName = "Correction";
        /// <summary>
        /// In this class it is set only from the AmpVersion setter, not from any packet map.
        /// </summary>
        [MeasuredParameter]
        public int Correction
        {
            get { return _correction; }
            set
            {
                SetProperty(ref _correction, value, CorrectionPropertyName);
            }
        }

        private int _polarity;
        [AssignedParameter]
        public int Polarity
        {
            get { return _polarity; }
            set
            {
                SetProperty(ref _polarity, value, PolarityPropertyName);
            }
        }

        private const string PowerPropertyName = "Power";
        private int _power;
        [AssignedParameter]
        public int Power
        {
            get { return _power; }
            set
            {
                SetProperty(ref _power, value, PowerPropertyName);
            }
        }

        private const string OffsetPropertyName = "Offset";
        private double _offset;
        [AssignedParameter]
        public double Offset
        {
            get { return _offset; }
            set
            {
                SetProperty(ref _offset, value, OffsetPropertyName);
            }
        }

        private const string IsNotReadyPropertyName = "IsNotReady";
        private bool _isNotReady;
        /// <summary>
        /// The readiness, spiral and flame flags come from the state packet maps and carry
        /// WarningParameter.
        /// </summary>
        [WarningParameter]
        public bool IsNotReady
        {
            get { return _isNotReady; }
            set
            {
                SetProperty(ref _isNotReady, value, IsNotReadyPropertyName);
            }
        }

        private const string IsSpiralOffPropertyName = "IsSpiralOff";
        private bool _isSpiralOff;
        [WarningParameter]
        public bool IsSpiralOff
        {
            get { return _isSpiralOff; }
            set
            {
                SetProperty(ref _isSpiralOff, value, IsSpiralOffPropertyName);
            }
        }

        private const string NoFlamePropertyName = "NoFlame";
        private bool _noFlame;
        [WarningParameter]
        public bool NoFlame
        {
            get { return _noFlame; }
            set
            {
                SetProperty(ref _noFlame, value, NoFlamePropertyName);
            }
        }

        private const string CurrentPropertyName = "Current";
        private double _current;
        [AssignedParameter]
        public double Current
        {
            get { return _current; }
            set
            {
                SetProperty(ref _current, value, CurrentPropertyName);
            }
        }

        private const string SpiralPropertyName = "Spiral";
        private bool _spiral;
        [AssignedParameter]
        public bool Spiral
        {
            get { return _spiral; }
            set
            {
                SetProperty(ref _spiral, value, SpiralPropertyName);
            }
        }

        private const string InversionPropertyName = "Inversion";
        private bool _inversion;
        [AssignedParameter]
        public bool Inversion
        {
            get { return _inversion; }
            set
            {
                SetProperty(ref _inversion, value, InversionPropertyName);
            }
        }

        private const string LampPropertyName = "Lamp";
        private bool _lamp;
        [AssignedParameter]
        public bool Lamp
        {
            get { return _lamp; }
            set
            {
                SetProperty(ref _lamp, value, LampPropertyName);
            }
        }

        private const string SupplyMptPropertyName = "SupplyMPT";
        private bool _supplyMpt;
        [AssignedParameter]
        public bool SupplyMPT
        {
            get { return _supplyMpt; }
            set
            {
                SetProperty(ref _supplyMpt, value, SupplyMptPropertyName);
            }
        }

        private const string ZeroBackgroundAPropertyName = "ZeroBackgroundA";
        private double _zeroBackgroundA;
        [AssignedParameter]
        public double ZeroBackgroundA
        {
            get { return _zeroBackgroundA; }
            set
            {
                SetProperty(ref _zeroBackgroundA, value, ZeroBackgroundAPropertyName);
            }
        }

        private const string ZeroBackgroundBPropertyName = "ZeroBackgroundB";
        private double _zeroBackgroundB;
        [AssignedParameter]
        public double ZeroBackgroundB
        {
            get { return _zeroBackgroundB; }
            set
            {
                SetProperty(ref _zeroBackgroundB, value, ZeroBackgroundBPropertyName);
            }
        }

        private const string IgnitionFlameIncrementPropertyName = "IgnitionFlameIncrement";
        private double _ignitionFlameIncrement;
        [AssignedParameter]
        public double IgnitionFlameIncrement
        {
            get { return _ignitionFlameIncrement; }
            set
            {
                SetProperty(ref _ignitionFlameIncrement, value, IgnitionFlameIncrementPropertyName);
            }
        }

        private const string SupplyPropertyName = "Supply";
        private bool _supply;
        [AssignedParameter]
        public bool Supply
        {
            get { return _supply; }
            set
            {
                SetProperty(ref _supply, value, SupplyPropertyName);
            }
        }

        private const string VoltagePropertyName = "Voltage";
        private double _voltage;
        [AssignedParameter]
        public double Voltage
        {
            get { return _voltage; }
            set
            {
                SetProperty(ref _voltage, value, VoltagePropertyName);
            }
        }

        [MeasuredParameter]
        public string Address
        {
            get { return _detector.PhysicalAddress.ToString("X2"); }
        }

        public byte AddressB
        {
            get
            {
                return _detector.PhysicalAddress;
            }
        }

        private uint _uniqueNumber;
        [MeasuredParameter]
        public uint UniqueNumber
        {
            get { return _uniqueNumber; }
            set
            {
                SetProperty(ref _uniqueNumber, value, UniqueNumberPropertyName);
            }
        }

        private string _serial;
        /// <summary>
        /// Carries both the measured and the assigned attribute. It is mapped to the special
        /// information packet's Serial after NUL trimming.
        /// </summary>
        [MeasuredParameter]
        [AssignedParameter]
        public string Serial
        {
            get { return _serial; }
            set
            {
                SetProperty(ref _serial, value, SerialPropertyName);
            }
        }

        private int _detectorType;
        [MeasuredParameter]
        public int DetectorType
        {
            get { return _detectorType; }
            set
            {
                SetProperty(ref _detectorType, value, DetectorTypePropertyName);
            }
        }

        private int _detectorSubType;
        [MeasuredParameter]
        public int DetectorSubType
        {
            get { return _detectorSubType; }
            set
            {
                SetProperty(ref _detectorSubType, value, DetectorSubTypePropertyName);
            }
        }

        private ushort _hardVersion;
        [MeasuredParameter]
        public ushort HardVersion
        {
            get { return _hardVersion; }
            set
            {
                SetProperty(ref _hardVersion, value, HardVersionPropertyName);
            }
        }

        private string _moduleName;
        [MeasuredParameter]
        public string ModuleName
        {
            get { return _moduleName; }
            set
            {
                SetProperty(ref _moduleName, value, ModuleNamePropertyName);
            }
        }

        private string _version;
        [MeasuredParameter(Alias = "Version")]
        public string Version
        {
            get { return _version; }
            set
            {
                SetProperty(ref _version, value, VersionPropertyName);
            }
        }

        private string _loaderId;
        [MeasuredParameter]
        public string LoaderId
        {
            get { return _loaderId; }
            set
            {
                SetProperty(ref _loaderId, value, LoaderIdPropertyName);
            }
        }

        private int _gain;
        [AssignedParameter]
        public int Gain
        {
            get { return _gain; }
            set
            {
                SetProperty(ref _gain, value, GainPropertyName);
            }
        }

        /// <summary>
        /// Converts one raw sample into a value divided by Scale. A nonzero UniqueNumber forces
        /// correction 1; otherwise AutoCorrection picks the version-derived Correction, and with
        /// AutoCorrection off ManualCorrection is used. That number is cast to DetectorCorrection
        /// and chooses between the linear and the squared formula for the types that use it.
        /// </summary>
        private double CalcSampleValue(double source)
        {
            var correction = _ampSpecialInformationPacket.UniqueNumber != 0
                ? 1
                : AutoCorrection
                    ? Correction
                    : ManualCorrection;
            switch (_detector.Type)
            {
                // A detector of type None passes the raw value through without dividing by Scale.
                case AmplifierDetectors.None:
                    return source;
                // FID always uses the squared formula and ignores the correction value.
                case AmplifierDetectors.FID:
                    return source*source*88.6759025724/100000.0/Scale;
                case AmplifierDetectors.NPD:
                case AmplifierDetectors.PID:
                case AmplifierDetectors.ECD:
                case AmplifierDetectors.PDD:
                case AmplifierDetectors.HID:
                    switch ((DetectorCorrection) correction)
                    {
                        case DetectorCorrection.Linear:
                            // For example, a source of 10.48575 with Scale 1000 gives 10.48575 *
                            // 100 / 10.48575 / 1000 = 0.1.
                            return source*100.0/10.48575/Scale;
                        case DetectorCorrection.Quadratic:
                            return source*source*88.6759025724/100000.0/Scale;
                    }
                    break;
                // For example, a source of 1048575 gives v = 10,000,000. BiPolar subtracts
                // 5,000,000, leaving 5,000,000; Gain 1 divides by 1 << 1 = 2, giving 2,500,000,
                // and Scale 1000 yields 2500. A polarity matching neither case leaves v unchanged
                // before the division.
                case AmplifierDetectors.ADC:
                    var v = source/0.1048575;
                    var gain = 1 << Gain;
                    switch ((DetectorPolarity)Polarity)
                    {
                        case DetectorPolarity.MonoPolar:
                            v /= 2.0;
                            break;
                        case DetectorPolarity.BiPolar:
                            v -= 5.0e6;
                            break;
                    }
                    return v/gain/Scale;
                case AmplifierDetectors.FPD:
                    switch ((DetectorCorrection) correction)
                    {
                        case DetectorCorrection.Linear:
                            return source*100.0/10.48575/Scale;
                        case DetectorCorrection.Quadratic:
                            return source*source*90.9496436499/100000.0/Scale;
                    }
                    break;
                // TCD and CCD use the same squared factor as FPD, but they divide by 1,000,000
                // instead of 100,000.
                case AmplifierDetectors.TCD:
                    switch ((DetectorCorrection) correction)
                    {
                        case DetectorCorrection.Linear:
                            return source*100.0/10.48575/Scale;
                        case DetectorCorrection.Quadratic:
                            return source*source*90.9496436499/1000000.0/Scale;
                    }
                    break;
                case AmplifierDetectors.CCD:
                    switch ((DetectorCorrection) correction)
                    {
                        case DetectorCorrection.Linear:
                            return source*100.0/10.48575/Scale;
                        case DetectorCorrection.Quadratic:
                            return source*source*90.9496436499/1000000.0/Scale;
                    }
                    break;
            }
            // Reached for types with no case here and for correction values matching neither
            // branch. The source is then returned as is, without dividing by Scale.
            return source;
        }

        /// <summary>
        /// Pushes property values into the config, detectors, ignition and additional detectors
        /// packets. The method, state, special information and version maps are not transferred
        /// here.
        /// </summary>
        void IConfigDevice.TransferConfig()
        {
            _mapper[_configPacket].ToMember();
            _mapper[_detectorsPacket].ToMember();
            _mapper[_ignitionPacket].ToMember();
            _mapper[_additionalDetectorsPacket].ToMember();
        }

        /// <summary>
        /// Detaches all nine handlers attached in CreatePackets; after this, packet updates no
        /// longer reach this instance.
        /// </summary>
        public void Dispose()
        {
            _configPacket.Updated -= PacketUpdated;
            _measuredPacket.Updated -= MeasuredPacketUpdated;
            _detectorsPacket.Updated -= PacketUpdated;
            _ignitionPacket.Updated -= PacketUpdated;
            _additionalDetectorsPacket.Updated -= PacketUpdated;
            _methodPacket.Updated -= PacketUpdated;
            _statePacket.Updated -= PacketUpdated;
            _ampSpecialInformationPacket.Updated -= PacketUpdated;
            _versionPacket.Updated -= PacketUpdated;
        }

        /// <summary>
        /// For example, Id "FID", Number 2 and "Scale" give "FID2Scale", so each type and channel
        /// keeps its own settings.
        /// </summary>
        private string GetSettingName(string propertyName)
        {
            return string.Format("{0}{1}{2}", Id, Number, propertyName);
        }

        /// <summary>
        /// Pushes Activity into the shared method packet and returns an empty array, so this
        /// detector adds no packet of its own to the mode transfer.
        /// </summary>
        public IEnumerable<IPacket<byte>> TransferMode()
        {
            _mapper[_methodPacket].ToMember();
            return new IPacket<byte>[0];
        }
        public event EventHandler StartChanged;

        protected virtual void RaiseStartChanged()
        {
            var handler = StartChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
