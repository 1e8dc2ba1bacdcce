/*
 * Models one stream valve, addressed by its one-based number, through a PropertyMapper. The mapper
 * binds the valve's properties to the fields of its entry in a StreamValvePacket and to its
 * three-bit field in the StatePacket. When either packet raises Updated, the maps registered for
 * that packet run, and TransferMode runs the valve-packet maps. StreamValveEx differs only in the
 * Id it reports.
 */
using System;
using System.Collections.Generic;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;
using Welnovel.Panel.PM2.Helpers;

namespace Welnovel.Panel.PM2.Model
{
    /// <summary>
    /// Changes nothing but the reported device Id, by overriding the virtual Id property.
    /// </summary>
    class StreamValveEx : StreamValve
    {
        private const string ID = "StreamValveEx";

        public StreamValveEx(int number, IInstrument instrument, StatePacket statepacket, StreamValvePacket valvePacket)
            : base(number, instrument, statepacket, valvePacket)
        {
        }

        #region Overrides of StreamValve

        public override string Id
        {
            get { return ID; }
        }

        #endregion
    }

    class StreamValve : ValveBase, INamedDevice<byte>, IModeDevice<byte>, IConfigDevice
    {
        private readonly StatePacket _statepacket;
        private readonly StreamValvePacket _valvePacket;
        private const string ID = "StreamValve";

        public const string CurrentPositionPropertyName = "CurrentPosition";
        private int _currentPosition;

        public const string TurnOffTimePropertyName = "TurnOffTime";
        private double _turnOffTime;

        public const string WaitingTimePropertyName = "WaitingTime";
        private double _waitingTime;
        

        /// <summary>
        /// Holds the map sets, keyed by packet. Each AddMap below takes a property setter and
        /// getter, followed by a packet-field setter and getter.
        /// </summary>
        private readonly PropertyMapper _mapper = new PropertyMapper();

        public StreamValve(int number, IInstrument instrument, StatePacket statepacket, StreamValvePacket valvePacket)
        {
            Number = number;

            _statepacket = statepacket;
            _statepacket.Updated += PacketUpdated;



            _valvePacket = valvePacket;
            // number is one-based, so valve 1 uses entry 0. The captured entry backs every
            // valve-packet map below.
            var valve = valvePacket.StreamValves[number - 1];

            // On the property side the program goes through SetProgram and GetProgramForPacket,
            // and on the packet side through the entry's Times array.
            _mapper[_valvePacket].AddMap<double[]>
                (d => SetProgram(d),
                () => GetProgramForPacket(),
                d => valve.Times = d,
                () => valve.Times);

            _mapper[_valvePacket].AddMap<bool>
                (d =>
                {
                    IsPrelaunch = d;
                },
                () => IsPrelaunch,
                d =>
                {
                    // The packet stores prelaunch as a ushort: 1 for true, 0 for false. Any
                    // nonzero value reads back as true.
                    valve.Prelaunch = (ushort)(d ? 1 : 0);
                },
                () =>
                {
                    return valve.Prelaunch > 0;
                });


            _mapper[_valvePacket].AddMap<int>
                (d =>
                {
                    StartPosition = d;
                },
                () => StartPosition,
                i =>
                {
                    // The start position goes into the valve entry's InitialPosition rather than
                    // into a config packet.
                    valve.InitialPosition = (ushort)i;
                },
                () =>
                {
                    return valve.InitialPosition;
                });

            _mapper[_valvePacket].AddMap<double>
                (d =>
                 {
                     TurnOffTime = d;
                 },
                () =>
                {
                    return TurnOffTime;
                },
                d =>
                 {
                     valve.TurnOffTime = d;
                 },
                () =>
                {
                    return valve.TurnOffTime;
                });


            _mapper[_valvePacket].AddMap<double>
                (d =>
                {
                    WaitingTime = d;
                },
                () =>
                {
                    return WaitingTime;
                },
                d =>
                {
                    valve.WaitingTime = d;
                },
                () =>
                {
                    return valve.WaitingTime;
                });

            // Each valve owns three bits of the Valves word: valve 1 uses bits 0-2, valve 2 uses
            // bits 3-5, and so on.
            var shift = (number - 1) * 3;

            // This map only reads the packet, because its property getter returns 0 and its packet
            // setter does nothing. Example for valve 2 (shift 3) with Valves 42: 42 & 56 = 40, and
            // 40 shifted right by 3 gives position 5.
            _mapper[_statepacket].AddMap<int>
                (d =>
                {
                    CurrentPosition = (d & (7 << shift)) >> shift;
                },
                () =>
                {
                    return 0;
                },
                i =>
                {

                },
                () =>
                {
                    return (int)_statepacket.Valves;
                });


            _valvePacket.Updated += PacketUpdated;

            FlatParams = new FlatParams<byte>(this, instrument);
        }

        #region Valves' properties

        [MeasuredParameter(Alias = CurrentPositionPropertyName)]
        public int CurrentPosition
        {
            get
            {
                return _currentPosition;
            }
            set
            {
                _currentPosition = value;
                RaisePropertyChanged(CurrentPositionPropertyName);                
            }
        }

        /// <summary>
        /// sender selects which map set runs, so one handler serves both the state packet and the
        /// valve packet.
        /// </summary>
        private void PacketUpdated(object sender, EventArgs e)
        {
            _mapper[sender].ToOwner();
        }

        [AssignedParameter(Alias = TurnOffTimePropertyName)]
        public double TurnOffTime
        {
            get
            {
                return _turnOffTime;
            }
            set
            {
                SetProperty(ref _turnOffTime, value, TurnOffTimePropertyName);
            }
        }

        [AssignedParameter(Alias = WaitingTimePropertyName)]
        public double WaitingTime
        {
            get
            {
                return _waitingTime;
            }
            set
            {
                SetProperty(ref _waitingTime, value, WaitingTimePropertyName);
            }
        }


        #endregion

        #region Overrides of INamedDevice

        /// <summary>
        /// Detaches from the Updated events of both packets subscribed in the constructor.
        /// </summary>
        public override void Dispose()
        {
            _statepacket.Updated -= PacketUpdated;
            _valvePacket.Updated -= PacketUpdated;
        }

        #endregion

        #region overrides of Device
        public override IEnumerable<IPacket<byte>> Packets
        {
            get { return null; }
        }

        public override FlatParams<byte> FlatParams { get; protected set; }

        #endregion

        #region Implementation of INamedDevice
        public virtual string Id
        {
            get { return ID; }
        }
        #endregion

        #region Implementation of IModeDevice
        /// <summary>
        /// Runs the valve-packet maps and returns an empty array rather than the packet itself.
        /// </summary>
        public IEnumerable<IPacket<byte>> TransferMode()
        {
            _mapper[_valvePacket].ToMember();
            return new IPacket<byte>[0];

        }
        #endregion

        #region Implementation of IConfigDevice

        /// <summary>
        /// Has nothing to do, because a stream valve's start position is mapped to the valve
        /// packet, not to a config packet.
        /// </summary>
        void IConfigDevice.TransferConfig()
        {
        }
        #endregion
    }
}
