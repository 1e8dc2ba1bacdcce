/*
 * Models one programmable inlet as a named device whose temperatures and temperature program are
 * kept in step with a method packet and a state packet that it creates itself. The constructor
 * registers maps in a PropertyMapper, and each map pairs this object's property with a packet
 * field. When either packet raises Updated, that packet's maps are run toward this object.
 * TransferMode runs the method packet's map the other way and returns only that packet. Dispose
 * detaches both Updated handlers.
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
    internal class ProgrammingInlet : NotifyPropertyChanged, INamedDevice, IModeDevice
    {
        /// <summary>
        /// Returned through the explicit INamedDevice.Id, so every inlet reports the same Id and
        /// only Number tells instances apart.
        /// </summary>
        private const string Id = "ProgrammingInlet";
        private readonly ProgrammingInletMethodPacket _methodPacket;
        private readonly ProgrammingInletStatePacket _statePacket;
        private readonly PropertyMapper _mapper = new PropertyMapper();
        private double _measuredTemperature;
        private double _controlledTemperature;
        private double[] _program;

        public ProgrammingInlet(IInstrument instrument, int number)
        {
            Number = number;
            _methodPacket = new ProgrammingInletMethodPacket();
            _statePacket = new ProgrammingInletStatePacket();
            // Each AddMap takes four delegates in this order: set this object's property, read it,
            // set the packet field, and read the packet field.
            _mapper[_methodPacket].AddMap(
                d =>
                    {
                        Program = d;
                    },
                () => Program,
                d =>
                    {
                        _methodPacket.Program = d;
                    },
                () => _methodPacket.Program);
            ObjectMap map;
            map = _mapper[_statePacket];
            map.AddMap(
                d =>
                    {
                        MeasuredTemperature = d;
                    },
                () => MeasuredTemperature,
                d =>
                    {
                        _statePacket.MeasuredTemperature = d;
                    },
                () => _statePacket.MeasuredTemperature);
            map.AddMap(
                d =>
                    {
                        ControlledTemperature = d;
                    },
                () => ControlledTemperature,
                d =>
                    {
                        _statePacket.ControlledTemperature = d;
                    },
                () => _statePacket.ControlledTemperature);
            _methodPacket.Updated += PacketUpdated;
            _statePacket.Updated += PacketUpdated;
            FlatParams = new FlatParams<byte>(this, instrument);
        }

        [MeasuredParameter(Alias = "Temperature")]
        public double MeasuredTemperature
        {
            get { return _measuredTemperature; }
            // Unlike the other properties, this setter raises PropertyChanged on every assignment,
            // even when the value does not change.
            set
            {
                _measuredTemperature = value;
                RaisePropertyChanged("MeasuredTemperature");
            }
        }

        [ControlledParameter(Alias = "Temperature")]
        public double ControlledTemperature
        {
            get { return _controlledTemperature; }
            set { SetProperty(ref _controlledTemperature, value); }
        }

        [AssignedParameter]
        public double[] Program
        {
            get { return _program; }
            set { SetProperty(ref _program, value); }
        }

        private void PacketUpdated(object sender, System.EventArgs e)
        {
            // The sender picks which packet's maps run, so one handler serves both packets.
            _mapper[sender].ToOwner();
        }

        public IEnumerable<IPacket> Packets
        {
            // Both packets are listed here, while TransferMode returns only the method packet.
            get { yield return _methodPacket; yield return _statePacket; }
        }

        public FlatParams<byte> FlatParams { get; private set; }

        string INamedDevice.Id
        {
            get { return Id; }
        }

        public int Number { get; private set; }

        public void Dispose()
        {
            _methodPacket.Updated -= PacketUpdated;
            _statePacket.Updated -= PacketUpdated;
        }

        public IEnumerable<IPacket> TransferMode()
        {
            // Program is copied into the method packet first, so the returned packet carries the
            // current program.
            _mapper[_methodPacket].ToMember();
            return new[] { _methodPacket };
        }
    }
}
