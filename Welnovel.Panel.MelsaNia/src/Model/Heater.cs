/*
 * Models one heater zone of the instrument by binding its observable properties to three packets.
 * A working-pattern packet sets the heater's command and temperatures, a heating-status
 * notification reports live temperatures and status, and a temperature-program packet carries one
 * program step. A PropertyMapper links each property to a packet field, so an incoming update is
 * copied into the properties (ToOwner) and an outgoing send first copies properties into the
 * packet (ToMember). The temperature program is held in IsoTherm as a flat list of triples:
 * target, hold time, then the rate leading to the next target. Incoming program packets are merged
 * into that list one step at a time, and TransferMode splits it back into one packet per step,
 * placed after the working-pattern packet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia.Model
{
    /// <summary>
    /// Subscribes to the Updated event of each of its own packets in the constructor, and Dispose
    /// removes those handlers again.
    /// </summary>
    class Heater : NotifyPropertyChanged, IDevicePart, IModeDevice, IConfigDevice
    {
        private readonly Heaters _heaterType;
        private readonly Instrument _instrument;
        private readonly InstrumentSettings _settings;
        private readonly HeatingStatusNotificationPacket _heatingStatusNotificationPacket;
        private readonly TemperatureProgramSetupPacket _temperatureProgramSetupPacket;
        private readonly WorkingPatternPacket _workingPatternPacket;
        private double _targetTemperature;
        private double _currentTemperature;
        /// <summary>
        /// Indexed by packet, so each packet has its own set of property-to-field maps;
        /// PacketUpdated, TransferMode and the IsHeatingOn setter use it.
        /// </summary>
        protected readonly PropertyMapper Mapper;
        
        public Heater(Heaters heaterType, Instrument instrument, InstrumentSettings settings)
        {
            _heaterType = heaterType;
            _instrument = instrument;
            _settings = settings;
            Mapper = new PropertyMapper();

            _workingPatternPacket = new WorkingPatternPacket {Heater = _heaterType};
            _workingPatternPacket.Updated += PacketUpdated;
            Mapper[_workingPatternPacket].AddMap(() => WPCommand, val => WPCommand = val
                , () => _workingPatternPacket.Command, val => _workingPatternPacket.Command = (byte)val);
            Mapper[_workingPatternPacket].AddMap(() => WPTemperature, val => WPTemperature = val
                , () => _workingPatternPacket.Temperature, val => _workingPatternPacket.Temperature = val);
            Mapper[_workingPatternPacket].AddMap(() => WPExtremeTemperature, val => WPExtremeTemperature = val
                , () => _workingPatternPacket.ExtremeTemperature, val => _workingPatternPacket.ExtremeTemperature = val);
            // Shares the Command field with the WPCommand map. Outward it writes 9 when heating is
            // on and 0 when off. Inward it sets the backing field directly instead of going
            // through the IsHeatingOn setter, so an incoming packet does not trigger another send.
            Mapper[_workingPatternPacket].AddMap(() => (IsHeatingOn ? 9 : 0), val => { _isHeatingOn = val > 0; RaisePropertyChanged(IsHeatingOnPropertyName); }
                , () => _workingPatternPacket.Command, val => _workingPatternPacket.Command = (byte)val);

            _heatingStatusNotificationPacket = new HeatingStatusNotificationPacket { Heater = _heaterType };
            _heatingStatusNotificationPacket.Updated += PacketUpdated;
            Mapper[_heatingStatusNotificationPacket].AddMap(() => TargetTemperature, val => TargetTemperature = val
                , () => _heatingStatusNotificationPacket.TargetTemperature, val => _heatingStatusNotificationPacket.TargetTemperature = val);
            Mapper[_heatingStatusNotificationPacket].AddMap(() => CurrentTemperature, val => CurrentTemperature = val
                , () => _heatingStatusNotificationPacket.CurrentTemperature, val => _heatingStatusNotificationPacket.CurrentTemperature = val);
            // Besides storing the status, this recomputes heating-on from it through IsHeating,
            // again via the backing field so that no working-pattern packet is sent back.
            Mapper[_heatingStatusNotificationPacket].AddMap(() => HeaterStatus, val => { HeaterStatus = val; _isHeatingOn = IsHeating(HeaterStatus); RaisePropertyChanged(IsHeatingOnPropertyName); }
                , () => _heatingStatusNotificationPacket.Status, val => _heatingStatusNotificationPacket.Status = val);
            Mapper[_heatingStatusNotificationPacket].AddMap(() => HeaterCurrentStep, val => HeaterCurrentStep = val
                , () => _heatingStatusNotificationPacket.CurrentStep, val => _heatingStatusNotificationPacket.CurrentStep = (byte)val);
            Mapper[_heatingStatusNotificationPacket].AddMap(() => HeaterFanStatus, val => HeaterFanStatus = val
                , () => _heatingStatusNotificationPacket.FanStatus, val => _heatingStatusNotificationPacket.FanStatus = val);

            // Has no mapper entries; its updates are turned into IsoTherm entries by
            // UpdateTemperatureProgram instead.
            _temperatureProgramSetupPacket = new TemperatureProgramSetupPacket(){Heater = _heaterType};
            _temperatureProgramSetupPacket.Updated += PacketUpdated;
        }

        /// <summary>
        /// Stop and every fault status count as not heating, while NotReady, Ready and Running
        /// count as heating. A value outside the listed cases throws, and that also reaches IsReady
        /// and the status map.
        /// </summary>
        private bool IsHeating(HeaterStatus status)
        {
            switch (status)
            {
                case HeaterStatus.Stop:
                    return false;
                case HeaterStatus.NotReady:
                    return true;
                case HeaterStatus.Ready:
                    return true;
                case HeaterStatus.Running:
                    return true;
                case HeaterStatus.PlatinumResistanceShortOut:
                    return false;
                case HeaterStatus.PlatinumResistanceOpenCircuit:
                    return false;
                case HeaterStatus.OverLimitTemperature:
                    return false;
                case HeaterStatus.HeatingFailure:
                    return false;
                case HeaterStatus.TemperatureAnomalies:
                    return false;
                case HeaterStatus.DoorOpenOnHeating:
                    return false;
                case HeaterStatus.BackDoorAnomalies:
                    return false;
                case HeaterStatus.TemperatureDifferenceAnomalies:
                    return false;
                case HeaterStatus.ADCAnomalies:
                    return false;
                case HeaterStatus.AuxADCAnomalies:
                    return false;
                case HeaterStatus.HeatingPowerAnomalies:
                    return false;
                case HeaterStatus.FanAnomalies:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException("status", status, null);
            }
        }

        public Heaters HeaterType
        {
            get { return _heaterType; }
        }

        /// <summary>
        /// Dispatches by sender. A program step rebuilds IsoTherm; any other subscribed packet is
        /// copied into the properties. IsTemperatureWrong is then re-announced because it is
        /// derived from HeaterStatus.
        /// </summary>
        void PacketUpdated(object sender, EventArgs e)
        {
            var pp = sender as TemperatureProgramSetupPacket;
            if (pp != null)
            {
                UpdateTemperatureProgram();
                return;
            }

            Mapper[sender].ToOwner();
            RaisePropertyChanged(IsTemperatureWrongPropertyName);
        }

        /// <summary>
        /// Writes one step into the triple layout at offset SerialNumber*3. Serial 0 starts a new
        /// list, and later serials extend a copy of the current one, padding it with zeros.
        /// Example: serial 1 gives offset 3, so the list is padded to six entries. The rate goes to
        /// index 2, the target to 3 and the hold time to 4, while index 5 stays 0 until a later
        /// step arrives.
        /// </summary>
        void UpdateTemperatureProgram()
        {
            var s = _temperatureProgramSetupPacket.SerialNumber * 3;
            var isoTherm = s == 0 ? new List<double>() : _isoTherm.ToList();
            while (isoTherm.Count < s+3)
                isoTherm.Add(0);
            if (s != 0)
                isoTherm[s - 1] = _temperatureProgramSetupPacket.TemperatureRate;
            isoTherm[s] = _temperatureProgramSetupPacket.TargetTemperature;
            isoTherm[s + 1] = _temperatureProgramSetupPacket.HoldTime;
            // A fresh list is assigned so that its reference differs from the stored one, which
            // lets the setter raise its change and FullTimeChanged events.
            IsoTherm = isoTherm.ToList();
        }

        public virtual IEnumerable<IPacket> Packets
        {
            get
            {
                yield return _heatingStatusNotificationPacket;
                yield return _temperatureProgramSetupPacket;
                yield return _workingPatternPacket;
            }
        }

        public bool IsReady
        {
            // Checked case by case, this is false only for NotReady, because every fault status
            // passes through the !IsHeating term.
            get { return HeaterStatus == HeaterStatus.Ready || HeaterStatus == HeaterStatus.Running || HeaterStatus == HeaterStatus.Stop || !IsHeating(HeaterStatus); }
        }

        /// <summary>
        /// Returns the working-pattern packet followed by one program packet per step, numbered 0,
        /// 1, 2 from the list size at creation. The first step's packet is created at its target.
        /// Each later packet is created when its rate is read, then receives that step's target and
        /// hold. Example: IsoTherm [100, 5, 10, 200, 3] yields serial 0 {100, hold 5} and serial 1
        /// {rate 10, 200, hold 3}.
        /// </summary>
        public IEnumerable<IPacket> TransferMode()
        {
            // This is the same list instance as _isoTherm, so the detector branch below changes
            // the first target that the loop then sends.
            var isoTherm = IsoTherm;

            Mapper[_workingPatternPacket].ToMember();
            // Forces the command to 9 after the mapped values have been copied in.
            _workingPatternPacket.Command = 0x9;

            // For detector heaters the working-pattern temperature wins and overwrites the
            // program's first target. For other heaters the first target sets the working-pattern
            // temperature.
            if (_isoTherm.Count > 0)
                if (_heaterType == Heaters.AuxDetector || _heaterType == Heaters.FrontDetector || _heaterType == Heaters.BackDetector)
                    _isoTherm[0] = _workingPatternPacket.Temperature;
                else
                    _workingPatternPacket.Temperature = _isoTherm[0];

            var temp = new List<IPacket> { _workingPatternPacket };

            TemperatureProgramSetupPacket tp = null;
            for (int i = 0; i < isoTherm.Count; i++)
            {
                if (i%3 == 0)
                {
                    tp = tp ?? CreateTempPacket((byte) (temp.Count - 1), temp);
                    tp.TargetTemperature = isoTherm[i];
                }
                if (i%3 == 1)
                    tp.HoldTime = isoTherm[i];

                // A rate with no target after it, such as the trailing zero left by
                // UpdateTemperatureProgram, opens no packet.
                if (i%3 == 2 && isoTherm.Count - 1 > i)
                {
                    tp = CreateTempPacket((byte) (temp.Count - 1), temp);
                    tp.TemperatureRate = isoTherm[i];
                }
            }

            return temp;
        }

        private TemperatureProgramSetupPacket CreateTempPacket(byte serial, List<IPacket> cpllection)
        {
            var p = new TemperatureProgramSetupPacket { Heater = _heaterType, SerialNumber = serial };
            cpllection.Add(p);
            return p;
        }

        /// <summary>
        /// Contributes no configuration packets.
        /// </summary>
        public IEnumerable<IPacket> TransferConfig()
        {
            yield break;
        }

        public string TargetTemperaturePropertyName = "TargetTemperature";
        [ControlledParameter(Alias = "Temperature")]
        public double TargetTemperature
        {
            get { return _targetTemperature; }
            set { SetProperty(ref _targetTemperature, value, TargetTemperaturePropertyName); }
        }

        public string CurrentTemperaturePropertyName = "CurrentTemperature";
        [MeasuredParameter(Alias = "Temperature")]
        public double CurrentTemperature
        {
            get { return _currentTemperature; }
            // Raises a change on every assignment, even when the value is unchanged, unlike the
            // properties that use SetProperty.
            set
            {
                _currentTemperature = value;
                RaisePropertyChanged(CurrentTemperaturePropertyName);
            }
        }

        public const string HeaterStatusPropertyName = "HeaterStatus";
        private HeaterStatus _heaterStatus;
        [MeasuredParameter(Alias = "HeaterStatus")]
        public HeaterStatus HeaterStatus
        {
            get { return _heaterStatus; }
            // Also re-announces IsTemperatureWrong and IsHeatingOn, whose values follow the
            // status.
            set { SetProperty(ref _heaterStatus, value, HeaterStatusPropertyName, IsTemperatureWrongPropertyName, IsHeatingOnPropertyName); }
        }

        public const string IsTemperatureWrongPropertyName = "IsTemperatureWrong";
        [WarningParameter(Alias = "Temperature")]
        public bool IsTemperatureWrong
        {
            // True for every status except Ready and Stop, so Running and NotReady also count as
            // wrong.
            get { return HeaterStatus != HeaterStatus.Ready && HeaterStatus != HeaterStatus.Stop; }
        }

        public const string HeaterFanStatusPropertyName = "HeaterFanStatus";
        private FanStatus _heaterFanStatus;
        [MeasuredParameter(Alias = "HeaterFanStatus")]
        public FanStatus HeaterFanStatus
        {
            get { return _heaterFanStatus; }
            set { SetProperty(ref _heaterFanStatus, value, HeaterFanStatusPropertyName); }
        }

        public const string HeaterCurrentStepPropertyName = "HeaterCurrentStep";
        private int _heaterCurrentStep;
        [MeasuredParameter(Alias = "HeaterCurrentStep")]
        public int HeaterCurrentStep
        {
            get { return _heaterCurrentStep; }
            set { SetProperty(ref _heaterCurrentStep, value, HeaterCurrentStepPropertyName); }
        }

        public const string WPCommandPropertyName = "WPCommand";
        private int _wpCommand;
        [MeasuredParameter(Alias = "WPCommand")]
        public int WPCommand
        {
            get { return _wpCommand; }
            set { SetProperty(ref _wpCommand, value, WPCommandPropertyName); }
        }

        public const string WPTemperaturePropertyName = "WPTemperature";
        private double _wpTemperature;
        [AssignedParameter(Alias = "WPTemperature")]
        public double WPTemperature
        {
            get { return _wpTemperature; }
            set { SetProperty(ref _wpTemperature, value, WPTemperaturePropertyName); }
        }

        public const string WPExtremeTemperaturePropertyName = "WPExtremeTemperature";
        private double _wpExtremeTemperature;
        [AssignedParameter(Alias = "ExtremeTemperature")]
        public double WPExtremeTemperature
        {
            get { return _wpExtremeTemperature; }
            set { SetProperty(ref _wpExtremeTemperature, value, WPExtremeTemperaturePropertyName); }
        }

        public const string HeatingEquilibrationTimePropertyName = "HeatingEquilibrationTime";
        private int _heatingEquilibrationTime;
        [AssignedParameter(Alias = "HeatingEquilibrationTime")]
        public int HeatingEquilibrationTime
        {
            get { return _heatingEquilibrationTime; }
            set { SetProperty(ref _heatingEquilibrationTime, value, HeatingEquilibrationTimePropertyName); }
        }

        public const string IsoThermPropertyName = "IsoTherm";
        private List<double> _isoTherm = new List<double>();
        [AssignedParameter(Alias = "IsoTherm")]
        public List<double> IsoTherm
        {
            get { return _isoTherm; }
            // FullTimeChanged fires only when SetProperty reports a change, and it carries the
            // recomputed GetFullTime value.
            set { if (SetProperty(ref _isoTherm, value, IsoThermPropertyName)) RaiseFullTimeChanged(); }
        }

        public event Action<double> FullTimeChanged;

        private void RaiseFullTimeChanged()
        {
            var handler = FullTimeChanged;
            if (handler != null)
                handler(GetFullTime());
        }

        public const string IsHeatingOnPropertyName = "IsHeatingOn";
        private bool _isHeatingOn;
        [AssignedParameter(Alias = "IsHeatingOn")]
        public bool IsHeatingOn
        {
            get { return _isHeatingOn; }
            set
            {
                // Only a real change sends anything. The properties are copied into the
                // working-pattern packet, whose command follows this flag through the mapper, and
                // the packet is sent at once.
                if (!SetProperty(ref _isHeatingOn, value, IsHeatingOnPropertyName))
                    return;

                Mapper[_workingPatternPacket].ToMember();
                _instrument.SendPacket(_workingPatternPacket);
            }
        }

        public const string CoolingTemperaturePropertyName = "CoolingTemperature";

        [AssignedParameter(Alias = "CoolingTemperature")]
        public double CoolingTemperature
        {
            // Persisted per heater in the settings under the property name with the heater type
            // appended; the value is 20 when nothing is stored.
            get { return _settings.GetValue(CoolingTemperaturePropertyName + HeaterType, 20); }
            set { _settings.SetValue(CoolingTemperaturePropertyName + HeaterType, value); RaisePropertyChanged(CoolingTemperaturePropertyName); }
        }

        public virtual void Dispose()
        {
            // Detaches the handler from all three packets that the constructor attached it to.
            Packets.ProcessAll(p => p.Updated -= PacketUpdated);
        }

        /// <summary>
        /// Because this is an iterator, the packet's temperature and command change only when the
        /// sequence is enumerated.
        /// </summary>
        public IEnumerable<IPacket> Cooling()
        {
            _workingPatternPacket.Temperature = CoolingTemperature;
            _workingPatternPacket.Command = 0x9;
            yield return _workingPatternPacket;
        }

        /// <summary>
        /// Adds every hold time, plus, for each rate followed by a target, the ramp time |previous
        /// target - next target| / rate. Example: [100, 5, 10, 200, 3] gives 5 + 100/10 + 3 = 18.
        /// </summary>
        public double GetFullTime()
        {
            var isoTherm = IsoTherm;
            var result = 0d;
            for (var i = 0; i < isoTherm.Count; i++)
            {
                if (i % 3 == 1)
                    result += isoTherm[i];

                if (i % 3 == 2 && i + 1 < isoTherm.Count)
                    result += Math.Abs(isoTherm[i - 2] - isoTherm[i + 1]) / isoTherm[i];
            }

            // NaN arises, for instance, from a zero rate between equal targets (0/0), and 1 is
            // returned in that case.
            if (double.IsNaN(result))
                return 1;

            // Rounds to one decimal place, with midpoints going away from zero.
            return Math.Round(result, 1, MidpointRounding.AwayFromZero);
        }
    }
}
