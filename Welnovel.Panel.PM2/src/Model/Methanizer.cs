/*
 * Keeps a methanizer's temperature and power settings in step with three shared instrument
 * packets. The constructor registers PropertyMapper entries for each packet and subscribes to each
 * packet's Updated event, so incoming packet values are copied into the properties. TransferMode
 * and TransferConfig copy the properties back into the taps packet and the power-limiting packet.
 * The power values live in entry 7 of the power-limiting packet's Powers list, and OutPower is
 * derived from InputPower and PowerLimit. Dispose undoes the subscriptions and removes each
 * FlatParams parameter from the instrument.
 */
using System;
using System.Collections.Generic;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.ParamsModelPresenter;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.PM2.Model
{
    internal class Methanizer : NotifyPropertyChanged, INamedDevice<byte>, IModeDevice<byte>, IConfigDevice
    {
        private readonly IInstrument _instrument;
        private readonly TapsStatePacket _tapsStatePacket;
        private readonly TapsPacket _tapsPacket;
        private readonly PowerLimitingPacket _powerLimitingPacket;
        /// <summary>
        /// Holds one mapping group per packet, keyed by the packet object; PacketUpdated looks the
        /// group up by the event sender.
        /// </summary>
        private readonly PropertyMapper _mapper = new PropertyMapper();
        private const string Id = "Methanizer";
        private double _measuredTemperature;
        private double _assignedTemperature;
        private int _inputPower;
        private int _powerLimit;
        private int _outPower;
        public Methanizer(IInstrument instrument,
            TapsStatePacket tapsStatePacket, TapsPacket tapsPacket, PowerLimitingPacket powerLimitingPacket)
        {
            _instrument = instrument;
            _tapsStatePacket = tapsStatePacket;
            _tapsStatePacket.Updated += PacketUpdated;
            // Measured temperature comes from the state packet and assigned temperature from the
            // taps packet, both through the packet's methanizer field.
            _mapper[_tapsStatePacket].AddMap((double d) => MeasuredTemperature = d, () => MeasuredTemperature,
                d => _tapsStatePacket.MethanizerTemperature = d, () => _tapsStatePacket.MethanizerTemperature);

            _tapsPacket = tapsPacket;
            _powerLimitingPacket = powerLimitingPacket;
            _tapsPacket.Updated += PacketUpdated;
            _mapper[_tapsPacket].AddMap((double d) => AssignedTemperature = d, () => AssignedTemperature,
                d => _tapsPacket.MethanizerTemperature = d, () => _tapsPacket.MethanizerTemperature);


            _powerLimitingPacket.Updated += PacketUpdated;
            // Index 7 of Powers holds this device's nominal power and limiting percent. Both maps
            // share the power-limiting packet's group, so one ToOwner or ToMember call moves both
            // values.
            _mapper[_powerLimitingPacket].AddMap((int d) => InputPower = d, () => InputPower,
                d => _powerLimitingPacket.Powers[7].NominalPower = d, () => _powerLimitingPacket.Powers[7].NominalPower);

            _mapper[_powerLimitingPacket].AddMap((int d) => PowerLimit = d, () => PowerLimit,
                d => _powerLimitingPacket.Powers[7].Limiting = d, () => _powerLimitingPacket.Powers[7].Limiting);

            FlatParams = new FlatParams<byte>(this,instrument);
        }

        private void PacketUpdated(object sender, EventArgs e)
        {
            // The sender selects which packet's mappings run, so one handler serves all three
            // subscriptions.
            _mapper[sender].ToOwner();
        }

        [MeasuredParameter(Alias = "Temperature")]
        public double MeasuredTemperature
        {
            get
            {
                return _measuredTemperature;
            }
            set
            {
                _measuredTemperature = value;
                // There is no equality check, so every write from the packet raises change
                // notices, including the one for WrongTemp, which depends on this value.
                RaisePropertyChanged("MeasuredTemperature", "WrongTemp");
            }
        }

        /// <summary>
        /// Read-only mirror of AssignedTemperature; its change notice is raised by the
        /// AssignedTemperature setter.
        /// </summary>
        [ControlledParameter(Alias = "Temperature")]
        public double ControlledTemperature
        {
            get { return AssignedTemperature; }
        }

        [AssignedParameter(Alias = "IsoTherm")]
        public double AssignedTemperature
        {
            set
            {
                SetProperty(ref _assignedTemperature, value, "AssignedTemperature", "WrongTemp", "ControlledTemperature");
            }
            get
            {
                return _assignedTemperature;
            }
        }



        [WarningParameter(Alias = "Temperature")]
        public bool WrongTemp
        {
            get
            {
                // True when the gap exceeds one degree: measured 151.5 against assigned 150 gives
                // 1.5 and a warning, while a gap of exactly 1 gives none.
                return Math.Abs(MeasuredTemperature - AssignedTemperature) > 1;
            }
        }

        [AssignedParameter]
        public int InputPower
        {
            set
            {
                SetProperty(ref _inputPower, value);
                // Integer arithmetic truncates: an input of 250 at a limit of 33 gives 8250 / 100
                // = 82. OutPower is recomputed on every set, even when the value is unchanged.
                _outPower = value * PowerLimit / 100;
                RaisePropertyChanged("OutPower");
            }
            get
            {
                return _inputPower;
            }
        }

        [AssignedParameter]
        public int PowerLimit
        {
            set
            {
                // Clamped to 0..100 before storing, so 130 becomes 100 and -5 becomes 0.
                if (value < 0) { value = 0; }
                if (value > 100) { value = 100; }
                SetProperty(ref _powerLimit, value);
                _outPower = value * InputPower / 100;
                RaisePropertyChanged("OutPower");
            }
            get
            {
                return _powerLimit;
            }
        }

        [AssignedParameter]
        public int OutPower
        {
            get
            {
                return _outPower;
            }
            set
            {
                SetProperty(ref _outPower, value);
                // Inverts the OutPower formula with truncation: 100 out of 250 gives 40. Zero
                // input power yields 0 instead of dividing by zero. The field is written directly,
                // so PowerLimit's setter and its OutPower recalculation do not run.
                _powerLimit = InputPower == 0 ? 0 : value * 100 / InputPower;
                RaisePropertyChanged("PowerLimit");
            }
        }
        public void Dispose()
        {
            _tapsStatePacket.Updated -= PacketUpdated;
            _tapsPacket.Updated -= PacketUpdated;
            _powerLimitingPacket.Updated -= PacketUpdated;
            foreach (var param in FlatParams)
            {
                _instrument.RemoveParam(param);
            }
        }

        public IEnumerable<IPacket<byte>> Packets
        {
            // Returns an empty array; the shared packets are reached through TransferMode and
            // TransferConfig instead.
            get { return new IPacket<byte>[0]; }
        }

        public FlatParams<byte> FlatParams { get; private set; }
        string INamedDevice<byte>.Id
        {
            get { return Id; }
        }

        public int Number
        {
            get { return 1; }
        }

        IEnumerable<IPacket<byte>> IModeDevice<byte>.TransferMode()
        {
            // Pushes AssignedTemperature, the only mapping in the taps group, into the taps
            // packet, then returns that packet.
            _mapper[_tapsPacket].ToMember();
            return new IPacket<byte>[] { _tapsPacket };
        }

        /// <summary>
        /// Copies the power values into the shared power-limiting packet, which the instrument
        /// sends with the configuration.
        /// </summary>
        public void TransferConfig()
        {
            _mapper[_powerLimitingPacket].ToMember();
        }
    }
}
