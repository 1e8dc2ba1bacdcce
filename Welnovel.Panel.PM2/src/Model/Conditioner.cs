/*
 * Ties one conditioner channel to three packets: its start value in the shared config packet's
 * Starts array, its raw bytes in a data packet it creates itself, and a not-ready flag in the
 * shared state packet. Packet Updated events, and the config packet's StartChannelUpdated, copy
 * values onto Start, Data and Stage through the mapper. Setting Start pushes it back into the
 * config packet and kicks that packet's update. Stage drives StageWarning, and Dispose detaches
 * all four handlers.
 */
using System;
using System.Collections.Generic;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2.Model
{
    internal class Conditioner : NotifyPropertyChanged, INamedDevice<byte>
    {
        private readonly ConfigPacket _configPacket;
        private readonly StatePacket _statePacket;
        private readonly PropertyMapper _mapper = new PropertyMapper();
        private DataPacket _dataPacket;

        public Conditioner(IInstrument instrument, int number, int channel, ConfigPacket configPacket, StatePacket statePacket)
        {
            _configPacket = configPacket;
            _statePacket = statePacket;
            _configPacket.Updated += PacketUpdated;
            _configPacket.StartChannelUpdated += StartChannelUpdated;
            // The byte cast wraps out-of-range channels, e.g. 260 becomes 4.
            _dataPacket = new DataPacket {Channel = (byte)channel};
            _dataPacket.Updated += PacketUpdated;
            _statePacket.Updated += PacketUpdated;
            _mapper[_configPacket].AddMap(d => Start = (int)d, () => (Start)Start, d => _configPacket.Starts[channel] = d, () => _configPacket.Starts[channel]);
            _mapper[_dataPacket].AddMap(d => Data = d, () => Data, d => _dataPacket.Data = d, () => _dataPacket.Data);
            // The packet-side setter does nothing, so the state packet is never written; the
            // packet-side value is 1 when ConditionerNotReady is set and 0 otherwise.
            _mapper[_statePacket].AddMap(b => Stage = b, () => Stage, b => { }, () => _statePacket.Periphery2.HasFlag(Periphery2.ConditionerNotReady) ? 1 : 0);
            Number = number;
            FlatParams = new FlatParams<byte>(this, instrument);
        }

        /// <summary>
        /// Refreshes only the config maps, that is Start, when the start channels change.
        /// </summary>
        private void StartChannelUpdated(object sender, EventArgs e)
        {
            _mapper[_configPacket].ToOwner();
        }

        [WarningParameter(Alias = StagePropertyName)]
        public bool StageWarning
        {
            get { return _stageWarning; }
            // Passes the name constant explicitly instead of relying on the caller's member name.
            set { SetProperty(ref _stageWarning, value, StageWarningPropertyName); }
        }

        public static string DataPropertyName = "Data";
        public static string StageWarningPropertyName = "StageWarning";

        private void PacketUpdated(object sender, EventArgs e)
        {
            _mapper[sender].ToOwner();
        }

        public void Dispose()
        {
            _configPacket.Updated -= PacketUpdated;
            _configPacket.StartChannelUpdated -= StartChannelUpdated;
            _statePacket.Updated -= PacketUpdated;
            // The data packet is subscribed in the constructor, so its handler is removed here too.
            _dataPacket.Updated -= PacketUpdated;
        }

        public IEnumerable<IPacket<byte>> Packets
        {
            get
            {
                // Only the data packet is listed; the config and state packets are passed in and
                // not reported here.
                yield return _dataPacket;
            }
        }

        public FlatParams<byte> FlatParams { get; private set; }

        public string Id
        {
            get { return "Conditioner"; }
        }

        public int Number { get; private set; }

        /// <summary>
        /// Стадия
        /// </summary>
        public const string StagePropertyName = "Stage";

        private int _start;
        public const string StartPropertyName = "Start";
    
        /// <summary>
        /// Состояние
        /// </summary>
        private bool _stageWarning;
        [AssignedParameter(Alias = StartPropertyName)]
        public int Start
        {
            get
            {
                return _start;
            }

            set
            {
                // SetProperty returns false for an unchanged value, so writing the same start back
                // through the config map neither pushes nor kicks the packet again.
                if(!SetProperty(ref _start, value)) return;
                // Start is written into Starts[channel] before KickUpdated, so the kicked update
                // carries the new value.
                _mapper[_configPacket].ToMember();
                _configPacket.KickUpdated();
            }
        }

        /// <summary>
        /// Состояние 
        /// </summary>
        private byte[] _data;
        public byte[] Data
        {
            get
            {
                return _data;
            }

            set
            {
                SetProperty(ref _data, value);
            }
        }

        

        private int _stage;
        [MeasuredParameter]
        public int Stage
        {
            get
            {
                return _stage;
            }
            set
            {
                SetProperty(ref _stage, value);
                // Set on every write, even when Stage is unchanged: any value above 0, such as 1
                // from the not-ready flag, turns the warning on.
                StageWarning = (value > 0);
            }
        }
    }
}
