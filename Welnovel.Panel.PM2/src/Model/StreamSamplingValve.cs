/*
 * Represents one stream sampling valve whose start setting, method values (delay, analysis time,
 * injections count) and state values (executed injections, flags) are mapped onto three supplied
 * packets. The channel argument selects the slot in the config packet's Starts, while Number only
 * identifies the device. Updates from any packet, and the config packet's StartChannelUpdated
 * event, refresh this object's properties from the packets. Setting Start to a new value writes it
 * into the config packet and calls KickUpdated on it. TransferMode fills and returns only the
 * method packet.
 */
using System.Collections.Generic;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;
using INamedDevice = Welnovel.Panel.Common.ParamsModelPresenter.INamedDevice<byte>;
using IDevice = Welnovel.Panel.Common.ParamsModelPresenter.IDevice<byte>;
using IPacket = Welnovel.Panel.Common.ParamsModelPresenter.IPacket<byte>;
using IModeDevice = Welnovel.Panel.Common.ParamsModelPresenter.IModeDevice<byte>;

namespace Welnovel.Panel.PM2.Model
{
    internal class StreamSamplingValve : NotifyPropertyChanged, INamedDevice, IModeDevice
    {
        private readonly StreamTapsMethodPacket _methodPacket;
        private readonly StreamTapsStatePacket _statePacket;
        private readonly ConfigPacket _configPacket;
        private const string Id = "StreamSamplingValve";
        private readonly PropertyMapper _mapper = new PropertyMapper();
        private int _executedInjectionsCount;
        private StreamTapsFlags _flags;
        private double _delay;
        private double _analysisTime;
        private int _injectionsCount;
        private int _start;

        public StreamSamplingValve(IInstrument instrument, int number, int channel, StreamTapsMethodPacket methodPacket, StreamTapsStatePacket statePacket, ConfigPacket configPacket)
        {
            _configPacket = configPacket;
            _configPacket.Updated += PacketUpdated;
            _configPacket.StartChannelUpdated += StartChannelUpdated;
            // The casts convert between the int property and the Start type used on this map, in
            // both directions.
            _mapper[_configPacket].AddMap(
                d => Start = (int)d,
                () => (Start)Start,
                d => _configPacket.Starts[channel] = d,
                () => _configPacket.Starts[channel]);
            _methodPacket = methodPacket;
            _methodPacket.Updated += PacketUpdated;
            ObjectMap map;
            map = _mapper[_methodPacket];
            map.AddMap(
                d => Delay = d,
                () => Delay,
                d => _methodPacket.DelayTime = d,
                () => _methodPacket.DelayTime);
            map.AddMap(
                d => AnalysisTime = d,
                () => AnalysisTime,
                d => _methodPacket.AnalysisTime = d,
                () => _methodPacket.AnalysisTime);
            map.AddMap(
                d => InjectionsCount = d,
                () => InjectionsCount,
                d => _methodPacket.InjectionsCount = d,
                () => _methodPacket.InjectionsCount);
            _statePacket = statePacket;
            map = _mapper[_statePacket];
            map.AddMap(
                i => ExecutedInjectionsCount = i,
                () => ExecutedInjectionsCount,
                d => _statePacket.ExecutedInjectionsCount = d,
                () => _statePacket.ExecutedInjectionsCount);
            map.AddMap<StreamTapsFlags>(
                d => Flags = d,
                () => Flags,
                d => _statePacket.Flags = d,
                () => _statePacket.Flags);
            _statePacket.Updated += PacketUpdated;

            Number = number;
            FlatParams = new FlatParams<byte>(this, instrument);
        }

        /// <summary>
        /// Refreshes only the config map, so a start-channel change leaves method and state values
        /// untouched.
        /// </summary>
        private void StartChannelUpdated(object sender, System.EventArgs e)
        {
            _mapper[_configPacket].ToOwner();
        }

        [MeasuredParameter]
        public int ExecutedInjectionsCount
        {
            get { return _executedInjectionsCount; }
            set { SetProperty(ref _executedInjectionsCount, value); }
        }

        [MeasuredParameter]
        public StreamTapsFlags Flags
        {
            get { return _flags; }
            set { SetProperty(ref _flags, value); }
        }

        [AssignedParameter]
        public double Delay
        {
            get { return _delay; }
            set { SetProperty(ref _delay, value); }
        }

        [AssignedParameter]
        public double AnalysisTime
        {
            get { return _analysisTime; }
            set { SetProperty(ref _analysisTime, value); }
        }

        [AssignedParameter]
        public int InjectionsCount
        {
            get { return _injectionsCount; }
            set { SetProperty(ref _injectionsCount, value); }
        }

        [AssignedParameter]
        public int Start
        {
            get { return _start; }
            set
            {
                // Returns early when the value is unchanged. If KickUpdated leads back here
                // through Updated and ToOwner, the same value arrives and the chain stops at this
                // point.
                if (!SetProperty(ref _start, value))
                    return;
                // Starts[channel] is written before KickUpdated, so the kick already carries the
                // new value.
                _mapper[_configPacket].ToMember();
                _configPacket.KickUpdated();
            }
        }

        private void PacketUpdated(object sender, System.EventArgs e)
        {
            _mapper[sender].ToOwner();
        }

        public IEnumerable<IPacket> Packets
        {
            get
            {
                // Yields nothing, because the packets are supplied from outside and only
                // TransferMode returns one of them.
                yield break;
            }
        }

        public FlatParams<byte> FlatParams { get; private set; }

        string INamedDevice.Id
        {
            get { return Id; }
        }

        public int Number { get; private set; }

        public IEnumerable<IPacket> TransferMode()
        {
            // Delay, AnalysisTime and InjectionsCount are written into the method packet before it
            // is returned; the config and state packets are not included.
            _mapper[_methodPacket].ToMember();
            return new[] { _methodPacket };
        }

        public void Dispose()
        {
            // The packets are supplied from outside, and their events keep references to this
            // object until these four handlers are removed.
            _methodPacket.Updated -= PacketUpdated;
            _statePacket.Updated -= PacketUpdated;
            _configPacket.Updated -= PacketUpdated;
            _configPacket.StartChannelUpdated -= StartChannelUpdated;
        }
    }
}
