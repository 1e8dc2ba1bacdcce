/*
 * Keeps one channel's measured data and assigned start value in step with two packets: a data
 * packet it creates for the channel, and a config packet supplied by the caller. When either
 * packet raises Updated, the property mapper copies that packet's values into the bindable
 * properties. A data-packet update then also fires DataReceived. TransferConfig goes the other
 * way, writing Start into the config packet's Starts entry for this channel. Dispose detaches both
 * Updated handlers.
 */
namespace Welnovel.Panel.PM2.Model
{
    using System;
    using System.Collections.Generic;

    using Welnovel.Panel.Common;
    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.ParamsModelPresenter;

    internal class As : NotifyPropertyChanged, INamedDevice<byte>, IConfigDevice
    {
        private const string Id = "AS";

        private readonly IInstrument _instrument;
        private readonly byte _channel;

        private readonly ConfigPacket _configPacket;
        private readonly DataPacket _dataPacket;
        private readonly List<IPacket<byte>> _packets = new List<IPacket<byte>>();
        private readonly PropertyMapper _mapper = new PropertyMapper();

        private byte[] _data;
        private int _start;

        public As(IInstrument instrument, byte channel, ConfigPacket configPacket)
        {
            _instrument = instrument;
            _channel = channel;
            _configPacket = configPacket;
            // Only the data packet is listed in Packets; the config packet is passed in and not
            // added here.
            _packets.Add(_dataPacket = new DataPacket { Channel = channel });
            _dataPacket.Updated += PacketUpdated;
            _mapper[_dataPacket].AddMap(
                d => Data = d,
                () => Data,
                d => _dataPacket.Data = d,
                () => _dataPacket.Data);

            _configPacket.Updated += this.PacketUpdated;
            // Start is kept as an int while the packet holds Start values, so the casts convert
            // both ways. The channel indexes Starts, so it must be a valid index into that
            // collection.
            _mapper[_configPacket].AddMap<Start>(
                d => this.Start = (int)d,
                () => (Start)this.Start,
                d => _configPacket.Starts[channel] = d,
                () => _configPacket.Starts[channel]);

            this.FlatParams = new FlatParams<byte>(this, instrument);
        }

        public DataPacket DataPacket { get { return _dataPacket; } }

        public byte Channel { get { return _channel; } }

        private void PacketUpdated(object sender, EventArgs e)
        {
            // Copying the packet values into the properties first means DataReceived handlers
            // already see the new Data.
            _mapper[sender].ToOwner();
            if (sender == _dataPacket)
            {
                RaiseDataReceived();
            }
        }

        public void Dispose()
        {
            // After this, packet updates no longer reach the properties or DataReceived.
            _dataPacket.Updated -= PacketUpdated;
            _configPacket.Updated -= PacketUpdated;
        }

        public IEnumerable<IPacket<byte>> Packets { get { return _packets; } }

        public FlatParams<byte> FlatParams { get; private set; }

        string INamedDevice<byte>.Id
        {
            get
            {
                return Id;
            }
        }

        int INamedDevice<byte>.Number
        {
            get
            {
                // Number is one-based, so channel 0 reports 1.
                return this._channel + 1;
            }
        }

        #region Mapped Properties

        [MeasuredParameter]
        public byte[] Data
        {
            get { return _data; }
            set
            {
                SetProperty(ref _data, value, "Data");
            }
        }

        [AssignedParameter]
        public int Start
        {
            get { return _start; }
            set
            {
                SetProperty(ref _start, value, "Start");
            }
        }

        #endregion

        public event Action<As> DataReceived;

        protected virtual void RaiseDataReceived()
        {
            // Copying to a local keeps the null check and the call on the same delegate, even if
            // handlers unsubscribe in between.
            var handler = DataReceived;
            if (handler != null) handler(this);
        }

        public void TransferConfig()
        {
            // This only writes Start into the config packet's Starts[channel]; nothing is sent
            // from here.
            _mapper[_configPacket].ToMember();
        }
    }
}
