/*
 * Binds the DAG on one channel to the shared config packet and to a DagPacket and DagStatePacket
 * it creates for that channel. Assigned values (injections count, temperature, sampling and
 * analysis time) map to the DagPacket, measured temperature and injection count map to the
 * DagStatePacket, and Start maps to Starts[channel] in the config packet. Updated events on any of
 * the three copy packet values onto the properties. The reverse direction runs only through
 * TransferMode for the DagPacket and TransferConfig for the config packet.
 */
using System.Collections.Generic;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2.Model
{
    internal class Dag : NotifyPropertyChanged, INamedDevice<byte>, IModeDevice<byte>, IConfigDevice
    {
        private readonly ConfigPacket _configPacket;
        private readonly DagPacket _dagPacket;
        private readonly DagStatePacket _dagStatePacket;
        private readonly FlatParams<byte> _flatParams;
        private byte _channel;
        private int _injectionsCount;
        private double _measuredTemperature;
        private double _assignedTemperature;
        private double _samplingTime;
        private double _analysisTime;
        private ushort _injectionsCountMeasured;
        private const string Id = "DAG";
        private int _start;
        private readonly PropertyMapper _mapper = new PropertyMapper();
        /// <summary>
        /// Never changed; Number has no setter.
        /// </summary>
        private int _number = 1;

        public Dag(Instrument instrument, byte channel, ConfigPacket configPacket)
        {
            _channel = channel;
            _configPacket = configPacket;
            _configPacket = configPacket;
            _configPacket.Updated += PacketUpdated;
            _dagPacket = new DagPacket { Channel = channel};
            _dagPacket.Updated += PacketUpdated;
            _dagStatePacket = new DagStatePacket { Channel = channel };
            _dagStatePacket.Updated += PacketUpdated;
            // Start and the config entry are tied by the same channel that the two packets are
            // created with.
            _mapper[_configPacket].AddMap(d => Start = (int) d, () => (Start) Start, 
                d => _configPacket.Starts[channel] = d, () => _configPacket.Starts[channel]);
            // Channel is itself a mapped value, so a packet update can change the Channel
            // property, while the config map above keeps the constructor's channel captured.
            _mapper[_dagPacket].AddMap(d => Channel = d, () => Channel, d => _dagPacket.Channel = d, () => _dagPacket.Channel);
            // The int is cast to ushort unchecked, so 70000 is sent as 4464 and -1 as 65535.
            _mapper[_dagPacket].AddMap(d => InjectionsCount = d, () => InjectionsCount, d => _dagPacket.InjectionsNumber = (ushort) d, () => _dagPacket.InjectionsNumber);
            _mapper[_dagPacket].AddMap(d => AssignedTemperature = d, () => AssignedTemperature, d => _dagPacket.Temperature = d, () => _dagPacket.Temperature);
            _mapper[_dagPacket].AddMap(d => SamplingTime = d, () => SamplingTime, d => _dagPacket.SamplingTime = d, () => _dagPacket.SamplingTime);
            _mapper[_dagPacket].AddMap(d => AnalysisTime = d, () => AnalysisTime, d => _dagPacket.AnalysisTime = d, () => _dagPacket.AnalysisTime);
            // The state-packet maps have packet-side setters too, but nothing here applies this
            // mapper toward the state packet.
            _mapper[_dagStatePacket].AddMap(d => MeasuredTemperature = d, () => MeasuredTemperature, d => _dagStatePacket.Temperature = d, () => _dagStatePacket.Temperature);
            _mapper[_dagStatePacket].AddMap(d => InjectionsCountMeasured = d, () => InjectionsCountMeasured, d => _dagStatePacket.InjectionsNumber = d, () => _dagStatePacket.InjectionsNumber);
            _flatParams = new FlatParams<byte>(this, instrument);
        }

        [AssignedParameter]
        public int Start
        {
            get
            {
                return _start;
            }
            set
            {
                // Setting Start does not touch the config packet; the value reaches
                // Starts[channel] only on TransferConfig.
                SetProperty(ref _start, value);
            }
        }

        [MeasuredParameter]
        public byte Channel
        {
            get
            {
                return _channel;
            }
            set
            {
                SetProperty(ref _channel, value);
            }
        }

        [AssignedParameter]
        public int InjectionsCount
        {
            get
            {
                return _injectionsCount;
            }
            set
            {
                SetProperty(ref _injectionsCount, value);
            }
        }

        /// <summary>
        /// Measured and assigned temperatures are told apart by alias: Temperature here and
        /// IsoTherm for the assigned value.
        /// </summary>
        [MeasuredParameter(Alias = "Temperature")]
        public double MeasuredTemperature
        {
            get
            {
                return _measuredTemperature;
            }
            set
            {
                SetProperty(ref _measuredTemperature, value);
            }
        }

        [AssignedParameter(Alias = "IsoTherm")]
        public double AssignedTemperature
        {
            get
            {
                return _assignedTemperature;
            }
            set
            {
                SetProperty(ref _assignedTemperature, value);
            }
        }

        [AssignedParameter]
        public double SamplingTime
        {
            get
            {
                return _samplingTime;
            }
            set
            {
                SetProperty(ref _samplingTime, value);
            }
        }

        [AssignedParameter]
        public double AnalysisTime
        {
            get
            {
                return _analysisTime;
            }
            set
            {
                SetProperty(ref _analysisTime, value);
            }
        }

        /// <summary>
        /// Shares the alias InjectionsCount with the assigned property's name; only the attribute
        /// kind tells them apart.
        /// </summary>
        [MeasuredParameter(Alias = "InjectionsCount")]
        public ushort InjectionsCountMeasured
        {
            get
            {
                return _injectionsCountMeasured;
            }
            set
            {
                SetProperty(ref _injectionsCountMeasured, value);
            }
        }

        private void PacketUpdated(object sender, System.EventArgs e)
        {
            _mapper[sender].ToOwner();
        }

        public void Dispose()
        {
            _configPacket.Updated -= PacketUpdated;
            _dagPacket.Updated -= PacketUpdated;
            _dagStatePacket.Updated -= PacketUpdated;
        }

        /// <summary>
        /// Each enumeration yields the DAG packet and then the state packet; the config packet is
        /// not included.
        /// </summary>
        public IEnumerable<IPacket<byte>> Packets
        {
            get
            {
                yield return _dagPacket;
                yield return _dagStatePacket;
            }
        }

        public FlatParams<byte> FlatParams
        {
            get
            {
                return _flatParams;
            }
        }

        string INamedDevice<byte>.Id => Id;

        public int Number
        {
            get { return _number; }
        }

        /// <summary>
        /// This is an iterator, so ToMember runs only when enumeration starts; calling TransferMode
        /// without enumerating leaves the DagPacket unchanged.
        /// </summary>
        public IEnumerable<IPacket<byte>> TransferMode()
        {
            _mapper[_dagPacket].ToMember();
            yield return _dagPacket;
        }

        public void TransferConfig()
        {
            // Copies Start into the config packet's Starts[channel] through the map; the packet is
            // not returned or sent here.
            _mapper[_configPacket].ToMember();
        }
    }
}
