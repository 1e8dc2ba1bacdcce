/*
 * Models one autosampler channel as bindable properties kept in step with three packets: a config
 * packet supplied by the caller, and AS and AS-state packets created here for the given channel. A
 * PropertyMapper, keyed by packet, links each property to a packet field in both directions. When
 * any of the three packets raises Updated, that packet's maps copy its fields into the properties,
 * and then DataReceived fires. TransferConfig and TransferMode go the other way, writing property
 * values into the config packet or the AS packet. Dispose detaches all three Updated handlers.
 */
using System;
using System.Collections.Generic;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2.Model
{
    internal class Autosampler : NotifyPropertyChanged, INamedDevice<byte>, IConfigDevice, IModeDevice<byte>
    {
        /// <summary>
        /// Exposed only through the explicit INamedDevice&lt;byte&gt;.Id implementation further
        /// down.
        /// </summary>
        const string Id = "Autosampler";

        /// <summary>
        /// Supplied by the caller rather than created here. Only its Starts entry for this channel
        /// is mapped.
        /// </summary>
        readonly ConfigPacket _configPacket;
        readonly AsPacket _asPacket;
        readonly AsStatePacket _asStatePacket;

        /// <summary>
        /// Holds only the AS and AS-state packets. The config packet is kept out of this list, so
        /// Packets does not yield it.
        /// </summary>
        readonly List<IPacket<byte>> _packets = new List<IPacket<byte>>();
        readonly FlatParams<byte> _flatParams;

        /// <summary>
        /// Indexed by packet: each indexer call returns the group of maps for that packet. ToOwner
        /// or ToMember on a group moves values for that packet only.
        /// </summary>
        readonly PropertyMapper _mapper = new PropertyMapper();

        /// <summary>
        /// Nothing in this class assigns it, so Number stays 1.
        /// </summary>
        int _number = 1;

        int _start;
        byte _channel;
        int _firstVial;
        int _lastVial;
        double _volume;
        int _fillSpeed;
        int _inputSpeed;
        int _rinseTime;
        int _injectionTime;
        int _pumpingCount;
        int _injectionsCount;
        double _topAirVolume;
        double _solventVolume;
        double _middleAirVolume;
        double _bottomAirVolume;
        int _rinsePumpingCount;
        double _rinseLinerVolume;
        int _syringeType;
        int _vialNumber;
        int _processedInjectionsCount;

        [AssignedParameter]
        public int Start
        {
            get { return _start; }
            set { SetProperty(ref _start, value); }
        }
        [MeasuredParameter]
        public byte Channel
        {
            get { return _channel; }
            set { SetProperty(ref _channel, value); }
        }
        [AssignedParameter]
        public int FirstVial
        {
            get { return _firstVial; }
            set { SetProperty(ref _firstVial, value); }
        }
        [AssignedParameter]
        public int LastVial
        {
            get { return _lastVial; }
            set { SetProperty(ref _lastVial, value); }
        }
        [AssignedParameter]
        public double Volume
        {
            get { return _volume; }
            set { SetProperty(ref _volume, value); }
        }
        [AssignedParameter]
        public int FillSpeed
        {
            get { return _fillSpeed; }
            set { SetProperty(ref _fillSpeed, value); }
        }
        [AssignedParameter]
        public int InputSpeed
        {
            get { return _inputSpeed; }
            set { SetProperty(ref _inputSpeed, value); }
        }
        [AssignedParameter]
        public int RinseTime
        {
            get { return _rinseTime; }
            set { SetProperty(ref _rinseTime, value); }
        }
        [AssignedParameter]
        public int InjectionTime
        {
            get { return _injectionTime; }
            set { SetProperty(ref _injectionTime, value); }
        }
        [AssignedParameter]
        public int PumpingCount
        {
            get { return _pumpingCount; }
            set { SetProperty(ref _pumpingCount, value); }
        }
        [AssignedParameter]
        public int InjectionsCount
        {
            get { return _injectionsCount; }
            set { SetProperty(ref _injectionsCount, value); }
        }
        [AssignedParameter]
        public double TopAirVolume
        {
            get { return _topAirVolume; }
            set { SetProperty(ref _topAirVolume, value); }
        }
        [AssignedParameter]
        public double SolventVolume
        {
            get { return _solventVolume; }
            set { SetProperty(ref _solventVolume, value); }
        }
        [AssignedParameter]
        public double MiddleAirVolume
        {
            get { return _middleAirVolume; }
            set { SetProperty(ref _middleAirVolume, value); }
        }
        [AssignedParameter]
        public double BottomAirVolume
        {
            get { return _bottomAirVolume; }
            set { SetProperty(ref _bottomAirVolume, value); }
        }
        [AssignedParameter]
        public int RinsePumpingCount
        {
            get { return _rinsePumpingCount; }
            set { SetProperty(ref _rinsePumpingCount, value); }
        }
        [AssignedParameter]
        public double RinseLinerVolume
        {
            get { return _rinseLinerVolume; }
            set { SetProperty(ref _rinseLinerVolume, value); }
        }
        [AssignedParameter]
        public int SyringeType
        {
            get { return _syringeType; }
            set { SetProperty(ref _syringeType, value); }
        }
        /// <summary>
        /// Filled from the AS-state packet when that packet updates.
        /// </summary>
        [MeasuredParameter]
        public int VialNumber
        {
            get { return _vialNumber; }
            set { SetProperty(ref _vialNumber, value); }
        }
        /// <summary>
        /// Backed by the state packet's InjectionsCount field. The assigned InjectionsCount
        /// property maps to the AS packet instead.
        /// </summary>
        [MeasuredParameter]
        public int ProcessedInjectionsCount
        {
            get { return _processedInjectionsCount; }
            set { SetProperty(ref _processedInjectionsCount, value); }
        }

        /// <summary>
        /// Packets are created and subscribed first, then every property map is registered.
        /// FlatParams is built from this instance after the maps exist.
        /// </summary>
        public Autosampler(IInstrument instrument, byte channel, ConfigPacket configPacket)
        {
            _configPacket = configPacket;
            _packets.Add(_asPacket = new AsPacket { Channel = channel });
            _asPacket.Updated += PacketUpdated;
            _packets.Add(_asStatePacket = new AsStatePacket{ Channel = channel });
            _asStatePacket.Updated += PacketUpdated;
            _configPacket.Updated += PacketUpdated;

            // The config packet keeps one start entry per channel, indexed by the channel byte.
            // The entry is stored on this side as an int and cast to the Start type when read for
            // writing back.
            _mapper[_configPacket]
                .AddMap(d => Start = (int)d, () => (Start)Start, d => _configPacket.Starts[channel] = d, () => _configPacket.Starts[channel]);
            // Byte casts like this one narrow the int. In the default unchecked context a value
            // above 255 wraps, for example 300 becomes 44.
            _mapper[_asPacket]
                .AddMap(d => FirstVial = d, () => FirstVial, d => _asPacket.FirstVial = (byte)d, () => _asPacket.FirstVial);
            _mapper[_asPacket]
                .AddMap(d => LastVial = d, () => LastVial, d => _asPacket.LastVial = (byte)d, () => _asPacket.LastVial);
            // Double-valued settings are copied with no conversion in either direction.
            _mapper[_asPacket]
                .AddMap(d => Volume = d, () => Volume, d => _asPacket.Volume = d, () => _asPacket.Volume);
            _mapper[_asPacket]
                .AddMap(d => FillSpeed = d, () => FillSpeed, d => _asPacket.FillSpeed = (byte)d, () => _asPacket.FillSpeed);
            _mapper[_asPacket]
                .AddMap(d => InputSpeed = d, () => InputSpeed, d => _asPacket.InputSpeed = (byte)d, () => _asPacket.InputSpeed);
            _mapper[_asPacket]
                .AddMap(d => RinseTime = d, () => RinseTime, d => _asPacket.RinseTime = (byte)d, () => _asPacket.RinseTime);
            _mapper[_asPacket]
                .AddMap(d => InjectionTime = d, () => InjectionTime, d => _asPacket.InjectionTime = (byte)d, () => _asPacket.InjectionTime);
            _mapper[_asPacket]
                .AddMap(d => PumpingCount = d, () => PumpingCount, d => _asPacket.PumpingCount = (byte)d, () => _asPacket.PumpingCount);
            _mapper[_asPacket]
                .AddMap(d => InjectionsCount = d, () => InjectionsCount, d => _asPacket.InjectionsCount = (byte)d, () => _asPacket.InjectionsCount);
            _mapper[_asPacket]
                .AddMap(d => TopAirVolume = d, () => TopAirVolume, d => _asPacket.TopAirVolume = d, () => _asPacket.TopAirVolume);
            _mapper[_asPacket]
                .AddMap(d => SolventVolume = d, () => SolventVolume, d => _asPacket.SolventVolume = d, () => _asPacket.SolventVolume);
            _mapper[_asPacket]
                .AddMap(d => MiddleAirVolume = d, () => MiddleAirVolume, d => _asPacket.MiddleAirVolume = d, () => _asPacket.MiddleAirVolume);
            _mapper[_asPacket]
                .AddMap(d => BottomAirVolume = d, () => BottomAirVolume, d => _asPacket.BottomAirVolume = d, () => _asPacket.BottomAirVolume);
            _mapper[_asPacket]
                .AddMap(d => RinsePumpingCount = d, () => RinsePumpingCount, d => _asPacket.RinsePumpingCount = (byte)d, () => _asPacket.RinsePumpingCount);
            _mapper[_asPacket]
                .AddMap(d => RinseLinerVolume = d, () => RinseLinerVolume, d => _asPacket.RinseLinerVolume = d, () => _asPacket.RinseLinerVolume);
            _mapper[_asPacket]
                .AddMap(d => SyringeType = d, () => SyringeType, d => _asPacket.SyringeType = (byte)d, () => _asPacket.SyringeType);
            // Volume and the air, solvent and liner volumes are each mapped a second time, to the
            // packet's Ex fields. Writing to the packet sets both the plain and the Ex field from
            // one property. Reading back assigns the property once for each of the two maps.
            _mapper[_asPacket]
                .AddMap(d => Volume = d, () => Volume, d => _asPacket.VolumeEx = d, () => _asPacket.VolumeEx);
            _mapper[_asPacket]
                .AddMap(d => TopAirVolume = d, () => TopAirVolume, d => _asPacket.TopAirVolumeEx = d, () => _asPacket.TopAirVolumeEx);
            _mapper[_asPacket]
                .AddMap(d => SolventVolume = d, () => SolventVolume, d => _asPacket.SolventVolumeEx = d, () => _asPacket.SolventVolumeEx);
            _mapper[_asPacket]
                .AddMap(d => MiddleAirVolume = d, () => MiddleAirVolume, d => _asPacket.MiddleAirVolumeEx = d, () => _asPacket.MiddleAirVolumeEx);
            _mapper[_asPacket]
                .AddMap(d => BottomAirVolume = d, () => BottomAirVolume, d => _asPacket.BottomAirVolumeEx = d, () => _asPacket.BottomAirVolumeEx);
            _mapper[_asPacket]
                .AddMap(d => RinseLinerVolume = d, () => RinseLinerVolume, d => _asPacket.RinseLinerVolumeEx = d, () => _asPacket.RinseLinerVolumeEx);
            // Only the two state values are mapped from this packet. Each is narrowed to byte when
            // written back.
            _mapper[_asStatePacket]
                .AddMap(d => VialNumber = d, () => VialNumber, d => _asStatePacket.VialNumber = (byte)d, () => _asStatePacket.VialNumber);
            _mapper[_asStatePacket]
                .AddMap(d => ProcessedInjectionsCount = d, () => ProcessedInjectionsCount, d => _asStatePacket.InjectionsCount = (byte)d, () => _asStatePacket.InjectionsCount);

            _flatParams = new FlatParams<byte>(this, instrument);

            RaiseDataReceived();
        }

        /// <summary>
        /// The sender selects the map group, so only properties backed by that packet are
        /// refreshed. DataReceived fires after the copy, so listeners read values that are already
        /// updated.
        /// </summary>
        void PacketUpdated(object sender, EventArgs e)
        {
            _mapper[sender].ToOwner();

            RaiseDataReceived();
        }

        /// <summary>
        /// Undoes the three subscriptions made in the constructor. The caller-supplied config
        /// packet's event would otherwise keep a reference to this instance.
        /// </summary>
        public void Dispose()
        {
            _asPacket.Updated -= PacketUpdated;
            _asStatePacket.Updated -= PacketUpdated;
            _configPacket.Updated -= PacketUpdated;
        }

        /// <summary>
        /// Yields the two per-channel packets in creation order: AS, then AS-state.
        /// </summary>
        public IEnumerable<IPacket<byte>> Packets { get { return _packets; } }
        public FlatParams<byte> FlatParams { get { return _flatParams; } }

        string INamedDevice<byte>.Id { get { return Id; } }

        public int Number { get { return _number; } }

        /// <summary>
        /// Writes Start into this channel's Starts slot of the shared config packet. The packet is
        /// not returned.
        /// </summary>
        public void TransferConfig()
        {
            _mapper[_configPacket].ToMember();
        }

        /// <summary>
        /// Because this is an iterator, ToMember runs only when the sequence is enumerated. Calling
        /// TransferMode without iterating the result leaves the AS packet unchanged.
        /// </summary>
        public IEnumerable<IPacket<byte>> TransferMode()
        {
            _mapper[_asPacket].ToMember();

            yield return _asPacket;
        }

        /// <summary>
        /// Passes this instance to handlers. It is raised after each packet update and once at the
        /// end of construction.
        /// </summary>
        public event Action<Autosampler> DataReceived;

        void RaiseDataReceived()
        {
            // Copies the delegate to a local, so an unsubscribe between the null check and the
            // call cannot make the call hit null.
            var handler = DataReceived;

            if (handler != null)
                handler(this);
        }
    }
}
