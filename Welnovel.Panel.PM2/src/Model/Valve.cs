/*
 * Models one of four numbered valves through a PropertyMapper keyed by packet. The mapper binds
 * the valve's program and prelaunch flag to its entry in a ValvePacket, and its start position to
 * flag bits in a ConfigPacket. Packet updates run the maps of whichever packet fired. TransferMode
 * runs the valve-packet maps and TransferConfig runs the config-packet maps.
 */
using System;
using System.Collections.Generic;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;
using Welnovel.Panel.PM2.Helpers;

namespace Welnovel.Panel.PM2.Model
{
    class Valve : ValveBase, INamedDevice<byte>, IModeDevice<byte>, IConfigDevice
    {
        private readonly StatePacket _statepacket;
        private readonly ConfigPacket _configPacket;
        private readonly ValvePacket _valvePacket;
        private const string Id = "Valve";

        private readonly PropertyMapper _mapper = new PropertyMapper();
        

        public Valve(int number, IInstrument instrument, StatePacket statepacket, ConfigPacket configPacket, ValvePacket valvePacket)
        {
            Number = number;
            
            _statepacket = statepacket;
            _statepacket.Updated += PacketUpdated;

            _configPacket = configPacket;
            _configPacket.Updated += PacketUpdated;



            _valvePacket = valvePacket;
            // Valve numbers are one-based, so valve n uses entry n-1. The same entry backs both
            // valve-packet maps below.
            var valve = valvePacket.Valves[number - 1];

            _mapper[_valvePacket].AddMap<double[]>
                (d => SetProgram(d),
                () => GetProgramForPacket(),
                d => valve.Times = d,
                () => valve.Times);

            // The packet keeps prelaunch as a ushort: 1 for true, 0 for false. Any nonzero value
            // reads back as true.
            _mapper[_valvePacket].AddMap<bool>
                (d => IsPrelaunch = d,
                () => IsPrelaunch,
                d => valve.Prelaunch = (ushort)(d ? 1 : 0),
                () => valve.Prelaunch > 0);


            // Valves 1 to 3 keep their start position in Sign2 and valve 4 keeps it in Sign3. Any
            // other number registers no start-position map.
            switch (number)
            {
                case 1:
                    _mapper[_configPacket].AddMap<int>
                        (d => StartPosition = d,
                        () => StartPosition,
                        d =>
                        {
                            // The Closed flag is requested for 0 and the Opened flag for any
                            // positive value. Reading back gives 1 only when the Opened flag is
                            // present, so a start position of 3 comes back as 1.
                            _configPacket.Sign2.SetFlag(ConfigSign2.Valve1Closed, d == 0);
                            _configPacket.Sign2.SetFlag(ConfigSign2.Valve1Opened, d > 0);
                        },
                        () => _configPacket.Sign2.HasFlag(ConfigSign2.Valve1Opened) ? 1 : 0);
                    break;
                case 2:
                    _mapper[_configPacket].AddMap<int>
                        (d => StartPosition = d,
                        () => StartPosition,
                        d =>
                        {
                            _configPacket.Sign2.SetFlag(ConfigSign2.Valve2Closed, d == 0);
                            _configPacket.Sign2.SetFlag(ConfigSign2.Valve2Opened, d > 0);
                        },
                        () => _configPacket.Sign2.HasFlag(ConfigSign2.Valve2Opened) ? 1 : 0);
                    break;
                case 3:
                    _mapper[_configPacket].AddMap<int>
                        (d => StartPosition = d,
                        () => StartPosition,
                        d =>
                        {
                            _configPacket.Sign2.SetFlag(ConfigSign2.Valve3Closed, d == 0);
                            _configPacket.Sign2.SetFlag(ConfigSign2.Valve3Opened, d > 0);
                        }, () => _configPacket.Sign2.HasFlag(ConfigSign2.Valve3Opened) ? 1 : 0);
                    break;
                case 4:
                    _mapper[_configPacket].AddMap<int>
                        (d => StartPosition = d,
                          () => StartPosition,
                        d =>
                        {
                            _configPacket.Sign3.SetFlag(ConfigSign3.Valve4Closed, d == 0);
                            _configPacket.Sign3.SetFlag(ConfigSign3.Valve4Opened, d > 0);
                        }, () => _configPacket.Sign3.HasFlag(ConfigSign3.Valve4Opened) ? 1 : 0);
                    break;
            }


            _valvePacket.Updated += PacketUpdated;
           
            FlatParams = new FlatParams<byte>(this, instrument);
        }


        /// <summary>
        /// sender picks the map set, so the same handler serves all three packets.
        /// </summary>
        private void PacketUpdated(object sender, EventArgs e)
        {
            _mapper[sender].ToOwner();
        }

        #region Overrides of INamedDevice

        /// <summary>
        /// Removes the three handlers added in the constructor.
        /// </summary>
        public override void Dispose()
        {
            _statepacket.Updated -= PacketUpdated;
            _configPacket.Updated -= PacketUpdated;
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

        /// <summary>
        /// The constant already takes the name Id, so the interface property can only be
        /// implemented explicitly.
        /// </summary>
        string INamedDevice<byte>.Id
        {
            get { return Id; }
        }
        #endregion

        #region Implementation of IModeDevice

        /// <summary>
        /// Runs the valve-packet maps and returns an empty array rather than a packet.
        /// </summary>
        public IEnumerable<IPacket<byte>> TransferMode()
        {
            _mapper[_valvePacket].ToMember();
            return new IPacket<byte>[0];
            
        }
        #endregion

        #region Implementation of IConfigDevice

        /// <summary>
        /// Runs the start-position map registered on the config packet. For a valve number outside
        /// 1 to 4 there is no such map.
        /// </summary>
        void IConfigDevice.TransferConfig()
        {
            _mapper[_configPacket].ToMember();
        }
        #endregion

    }
}
