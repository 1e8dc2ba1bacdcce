/*
 * Models one channel's sampling valve as a device whose properties are kept in step with four
 * shared packets: taps state, taps, power limiting and config. The constructor subscribes to each
 * packet's update events and registers property/packet field pairs in a PropertyMapper keyed by
 * packet object. An update from a packet runs that packet's maps with ToOwner, while TransferMode
 * and TransferConfig run ToMember on their packets. Input power, limit and output power are kept
 * consistent in integer percent. Dispose removes the subscriptions and the flat parameters from
 * the instrument.
 */
using System;
using System.Collections.Generic;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2.Model
{
    class SamplingValve : NotifyPropertyChanged,
        INamedDevice<byte>, 
        IModeDevice<byte>,
        IConfigDevice
    {
        private readonly IInstrument _instrument;
        private readonly TapsStatePacket _tapsStatePacket;
        /// <summary>
        /// Selects which entry of the config packet's Starts array is mapped to Start.
        /// </summary>
        internal readonly int _channel;
        private readonly TapsPacket _tapsPacket;
        private readonly PowerLimitingPacket _powerLimitingPacket;
        private readonly ConfigPacket _configPacket;
        /// <summary>
        /// Holds a separate set of maps per packet, and its indexer takes the packet object itself,
        /// so PacketUpdated can look up maps by the event sender.
        /// </summary>
        private readonly PropertyMapper _mapper = new PropertyMapper();
        private const string Id = "SamplingValve";

        public SamplingValve(IInstrument instrument, 
            TapsStatePacket tapsStatePacket,
            int channel,
            TapsPacket tapsPacket, 
            PowerLimitingPacket powerLimitingPacket,
            ConfigPacket configPacket)
        {
            _instrument = instrument;
            _tapsStatePacket = tapsStatePacket;
            _channel = channel;
            // Every handler added in this constructor is removed in Dispose, so any new
            // subscription needs a matching removal there.
            _tapsStatePacket.Updated += PacketUpdated;
            _mapper[_tapsStatePacket].AddMap(d => MeasuredTemperature = d, () => MeasuredTemperature,
                d => _tapsStatePacket.SamplingValveTemperature = d, () => _tapsStatePacket.SamplingValveTemperature);
            _tapsPacket = tapsPacket;
            _powerLimitingPacket = powerLimitingPacket;
            _configPacket = configPacket;            
            _configPacket.Updated += PacketUpdated;
            _configPacket.StartChannelUpdated += StartChannelUpdated;
            // Only this channel's entry in Starts is mapped, and Start goes through a cast to
            // Start on the way to the packet.
            _mapper[_configPacket].AddMap(d => Start = (int)d, () => (Start)Start,
                d => _configPacket.Starts[channel] = d, () => _configPacket.Starts[channel]);
            _tapsPacket.Updated += PacketUpdated;            
            _mapper[_tapsPacket].AddMap(d => AssignedTemperature = d, () => AssignedTemperature,
                d => _tapsPacket.SamplingValveTemperature = d, () => _tapsPacket.SamplingValveTemperature);
            _mapper[_tapsPacket].AddMap(d => InjectionsCount = d, () => InjectionsCount,
                d => _tapsPacket.InjectionsCount = (ushort)d, () => _tapsPacket.InjectionsCount);
            _mapper[_tapsPacket].AddMap(d => SamplingTime = d, () => SamplingTime,
                d => _tapsPacket.SamplingTime = d, () => _tapsPacket.SamplingTime);
            _mapper[_tapsPacket].AddMap(d => AnalysisTime = d, () => AnalysisTime,
                d => _tapsPacket.AnalysisTime = d, () => _tapsPacket.AnalysisTime);
            _powerLimitingPacket.Updated += PacketUpdated;
            _mapper[_powerLimitingPacket].AddMap(d => InputPower = d, () => InputPower,
                d => _powerLimitingPacket.Powers[5].NominalPower = d, () => _powerLimitingPacket.Powers[5].NominalPower);
            _mapper[_powerLimitingPacket].AddMap(d => PowerLimit = d, () => PowerLimit,
                d => _powerLimitingPacket.Powers[5].Limiting = d, () => _powerLimitingPacket.Powers[5].Limiting);            
            FlatParams = new FlatParams<byte>(this, instrument);
        }

        /// <summary>
        /// Runs only the config packet's maps, with ToOwner, which include this channel's Start.
        /// </summary>
        private void StartChannelUpdated(object sender, EventArgs e)
        {
            _mapper[_configPacket].ToOwner();            
        }

        private double _measuredTemperature;
        [MeasuredParameter(Alias = "Temperature")]
        public double MeasuredTemperature
        {
            get { return _measuredTemperature; }
            set
            {
                _measuredTemperature = value;
                // WrongTemp is derived from this value, so its change is raised as well.
                RaisePropertyChanged("MeasuredTemperature", "WrongTemp");                
            }
        }

        [ControlledParameter(Alias = "Temperature")]
        public double ControlledTemperature
        {
            get { return AssignedTemperature; }
        }        

        private double _assignedTemperature;
        [AssignedParameter(Alias = "IsoTherm")]
        public double AssignedTemperature
        {
            get { return _assignedTemperature; }
            set
            {
                _assignedTemperature = value;
                // ControlledTemperature returns this value and WrongTemp compares against it, so
                // both are raised too.
                RaisePropertyChanged("AssignedTemperature", "WrongTemp", "ControlledTemperature");
            }
        }

        [WarningParameter(Alias = "Temperature")]
        public bool WrongTemp { get { return Math.Abs(MeasuredTemperature - AssignedTemperature) > 1; } }

        private int _injectionsCount;
        [AssignedParameter]
        public int InjectionsCount
        {
            get { return _injectionsCount; }
            set { SetProperty(ref _injectionsCount, value); }
        }

        private double _samplingTime;
        [AssignedParameter]
        public double SamplingTime
        {
            get { return _samplingTime; }
            set { SetProperty(ref _samplingTime, value); }
        }

        private double _analysisTime;
        [AssignedParameter]
        public double AnalysisTime
        {
            get { return _analysisTime; }
            set { SetProperty(ref _analysisTime, value); }
        }

        private int _inputPower;
        [AssignedParameter]
        public int InputPower
        {
            get { return _inputPower; }
            set
            {
                SetProperty(ref _inputPower, value);
                // Writes the field directly, so PowerLimit is not recomputed from the truncated
                // output. Example: input 7 and limit 50 give output 3, and the limit stays 50.
                _outPower = value * PowerLimit / 100;
                RaisePropertyChanged("OutPower");
            }
        }

        private int _powerLimit;
        [AssignedParameter]
        public int PowerLimit
        {
            get { return _powerLimit; }
            set
            {
                // Clamps to 0..100 before storing, so 150 becomes 100. The output uses integer
                // division: limit 33 and input 10 give 330 / 100 = 3.
                if (value < 0) value = 0;
                if (value > 100) value = 100;
                SetProperty(ref _powerLimit, value);
                _outPower = value * InputPower / 100;
                RaisePropertyChanged("OutPower");
            }
        }

        private int _outPower;
        [AssignedParameter]
        public int OutPower
        {
            get { return _outPower; }
            set
            {
                SetProperty(ref _outPower, value);
                // Writes the field directly, so the PowerLimit setter and its clamp are skipped.
                // Example: output 3 and input 7 give 300 / 7 = 42. An input of 0 gives a limit of
                // 0 instead of dividing by zero.
                _powerLimit = InputPower == 0 ? 0 : value * 100 / InputPower;
                RaisePropertyChanged("PowerLimit");
            }
        }

        private int _start;
        [AssignedParameter]
        public int Start
        {
            get { return _start; }
            set
            {
                // The packet is written only when the value actually changes: ToMember runs on the
                // config maps, then KickUpdated. Setting the same value again does nothing.
                if (SetProperty(ref _start, value))
                {
                    _mapper[_configPacket].ToMember();
                    _configPacket.KickUpdated();
                }
            }
        }

        private void PacketUpdated(object sender, EventArgs e)
        {
            // All four packets route their Updated event here, and each has maps registered in the
            // constructor.
            _mapper[sender].ToOwner(); 
        }

        public void Dispose()
        {
            _tapsStatePacket.Updated -= PacketUpdated;
            _tapsPacket.Updated -= PacketUpdated;
            _configPacket.Updated -= PacketUpdated;
            _configPacket.StartChannelUpdated -= StartChannelUpdated;
            _powerLimitingPacket.Updated -= PacketUpdated;

            // Each parameter held in FlatParams is removed from the instrument.
            foreach (var p in FlatParams)
            {
                _instrument.RemoveParam(p);
            }
        }

        public IEnumerable<IPacket<byte>> Packets
        {
            // Returns a new empty array on each call; the taps packet is reached through
            // TransferMode instead.
            get { return new IPacket<byte>[0]; }
        }

        public FlatParams<byte> FlatParams { get; private set; }

        string INamedDevice<byte>.Id
        {
            get { return Id; }
        }

        public int Number
        {
            // Always 1, whatever the channel.
            get { return 1; }
        }

        #region Implementation of IModeDevice

        public IEnumerable<IPacket<byte>> TransferMode()
        {
            // Runs the taps maps with ToMember before returning, and the taps packet is the only
            // packet returned.
            _mapper[_tapsPacket].ToMember();
            return new IPacket<byte>[] {_tapsPacket};
        }

        #endregion
        
        #region Implementation of IConfigDevice

        public void TransferConfig()
        {
            // Runs ToMember on the config and power-limiting maps only. Nothing is returned or
            // sent here, and the taps maps are left to TransferMode.
            _mapper[_configPacket].ToMember();
            _mapper[_powerLimitingPacket].ToMember();
        }

        #endregion
    }
}
