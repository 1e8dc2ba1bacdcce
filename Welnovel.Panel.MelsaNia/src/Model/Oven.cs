/*
 * Models the oven as a named device that owns a heater and two post-run packets. The constructor
 * links four properties to fields of the main post-run packet through the PropertyMapper. When
 * either packet raises Updated, PacketUpdated runs that packet's maps in the ToOwner direction.
 * TransferMode runs the ToMember direction before it hands the packet out. Dispose reaches both
 * packets through Packets and removes the handlers the constructor attached.
 */
using System.Collections.Generic;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia.Model
{
    [DeviceAlias(Alias = "O")]
    class Oven : NotifyPropertyChanged, INamedDevice
    {
        /// <summary>
        /// Carries post-run time, temperature and two channel flows; it is the only packet with
        /// mapped properties and the only one TransferMode yields.
        /// </summary>
        private readonly PostRunPacket _postRunPacket;
        private readonly PostRunExtendPacket _postRunPacketEx;

        /// <summary>
        /// Keeps one set of maps per packet, looked up by packet instance both in the constructor
        /// and, through the event sender, in PacketUpdated.
        /// </summary>
        private readonly PropertyMapper _mapper = new PropertyMapper();

        #region Construcor

        public Oven(Instrument instrument, InstrumentSettings settings)
        {
            Heater = new Heater(Heaters.Oven, instrument, settings);
            FlatParams = new FlatParams(this, instrument, null);

            _postRunPacket = new PostRunPacket();
            _postRunPacket.Updated += PacketUpdated;
            // Time is kept in minutes on this object and in milliseconds on the packet: 2 minutes
            // is written as 2 * 1000 * 60 = 120000, and 120000 read back becomes 2. The (uint)
            // cast drops any fraction of a millisecond.
            _mapper[_postRunPacket].AddMap(() => PostRunTime * 1000 * 60, i => PostRunTime = i / 1000 / 60, () => _postRunPacket.PostRunTime, 
                i => _postRunPacket.PostRunTime = (uint) i);
            _mapper[_postRunPacket].AddMap(() => PostRunTemperature, i => PostRunTemperature = i, () => _postRunPacket.PostRunTemperature,
                i => _postRunPacket.PostRunTemperature = i);
            _mapper[_postRunPacket].AddMap(() => Channel1Flow, i => Channel1Flow = i, () => _postRunPacket.Channel1Flow,
                i => _postRunPacket.Channel1Flow = i);
            _mapper[_postRunPacket].AddMap(() => Channel2Flow, i => Channel2Flow = i, () => _postRunPacket.Channel2Flow,
                i => _postRunPacket.Channel2Flow = i);

            _postRunPacketEx = new PostRunExtendPacket();
            _postRunPacketEx.Updated += PacketUpdated;
        }

        #endregion

        #region INamed implementation

        public string Id { get { return "O"; } }

        public int Number { get { return 1; } }

        #endregion

        #region IDisposable implementation

        public void Dispose()
        {
            if (Packets == null) return;
            // Detaches PacketUpdated from both packets yielded by Packets, undoing the two
            // subscriptions made in the constructor.
            Packets.ProcessAll(p => p.Updated -= PacketUpdated);
        }

        #endregion

        private void PacketUpdated(object sender, System.EventArgs e)
        {
            // The sender is the packet that raised Updated, so it selects which packet's maps run.
            _mapper[sender].ToOwner();
        }

        #region IDevice implementation

        public IEnumerable<IPacket> Packets
        {
            get
            {
                yield return _postRunPacket;
                yield return _postRunPacketEx;
            }
        }

        public FlatParams FlatParams { get; private set; }

        /// <summary>
        /// The heater is the only part and IsReady here is always true, so in a readiness check
        /// that also tests parts, the heater's IsReady decides for this device.
        /// </summary>
        public IEnumerable<IDevicePart> DeviceParts
        {
            get
            {
                yield return Heater;
            }
        }

        public bool IsReady { get { return true; } }

        public Heater Heater
        {
            get { return _heater; }
            set { SetProperty(ref _heater, value, HeaterPropertyName); }
        }
        
        #endregion

        #region IConfigDevice implementation

        /// <summary>
        /// Returns null rather than an empty sequence, so callers must check for null before
        /// enumerating.
        /// </summary>
        public IEnumerable<IPacket> TransferConfig()
        {
            return null;
        }

        #endregion

        #region IModeDevice implementation

        /// <summary>
        /// Because this is an iterator, ToMember runs only when the caller starts enumerating, so
        /// the packet receives the property values current at that moment rather than at the call.
        /// </summary>
        public IEnumerable<IPacket> TransferMode()
        {
            _mapper[_postRunPacket].ToMember();
            yield return _postRunPacket;
        }

        #endregion

        #region Params

        public string HeaterPropertyName = "Heater";
        private Heater _heater;


        public const string PostRunTimePropertyName = "PostRunTime";
        private double _postRunTime;

        [AssignedParameter]
        public double PostRunTime
        {
            get
            {
                return _postRunTime;
            }

            set
            {
                SetProperty(ref _postRunTime, value, PostRunTimePropertyName);
            }
        }

        public const string PostRunTemperaturePropertyName = "PostRunTemperature";
        private double _postRunTemperature;

        [AssignedParameter]
        public double PostRunTemperature
        {
            get
            {
                return _postRunTemperature;
            }

            set
            {
                SetProperty(ref _postRunTemperature, value, PostRunTemperaturePropertyName);
            }
        }

        public const string Channel1FlowPropertyName = "Channel1Flow";
        private double _channel1Flow;

        [AssignedParameter]
        public double Channel1Flow
        {
            get
            {
                return _channel1Flow;
            }

            set
            {
                SetProperty(ref _channel1Flow, value, Channel1FlowPropertyName);
            }
        }

        public const string Channel2FlowPropertyName = "Channel2Flow";
        private double _channel2Flow;

        [AssignedParameter]
        public double Channel2Flow
        {
            get
            {
                return _channel2Flow;
            }

            set
            {
                SetProperty(ref _channel2Flow, value, Channel2FlowPropertyName);
            }
        }

        /// <summary>
        /// Unlike the other three parameters, Channel3Flow has no map, so packet updates and
        /// TransferMode do not touch it.
        /// </summary>
        public const string Channel3FlowPropertyName = "Channel3Flow";
        private double _channel3Flow;

        [AssignedParameter]
        public double Channel3Flow
        {
            get
            {
                return _channel3Flow;
            }

            set
            {
                SetProperty(ref _channel3Flow, value, Channel3FlowPropertyName);
            }
        }

        #endregion
    }
}
