/*
 * Models one numbered valve as a device that exposes measured parameters and the packets used to
 * talk to it. The valve creates its own setup, output, sequence and control packets but receives
 * the status packet from the caller. It reads its on-state from that packet at index number - 1,
 * so one status packet can serve several valves. Each packet's Updated event runs PacketUpdated,
 * which looks up the maps registered for that packet and copies packet values into the valve's
 * properties.
 */
using System;
using System.Collections.Generic;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia.Model
{
    class Valve : NotifyPropertyChanged, INamedDevice, IConfigDevice, IModeDevice
    {
        private readonly ValveProgramSetupPacket _valveProgramSetupPacket;
        private readonly ValveOutputPacket _valveOutputPacket;
        private readonly ValveStatusPacket _valveStatusNotificationPacket;
        private readonly ValveSequenceSetupPacket _valveSequenceSetupPacket;

        private readonly PropertyMapper _mapper = new PropertyMapper();

        public Valve(int number, Instrument instrument, ValveStatusPacket valvesStatusPacket)
        {
            Number = number;
            FlatParams = new FlatParams(this, instrument);
            // Number is 1-based: valve 3 sends ValveNo 2 and reads ValvesIsOn[2].
            _valveProgramSetupPacket = new ValveProgramSetupPacket() {ValveNo = (byte) (number - 1)};

            _valveProgramSetupPacket.Updated += PacketUpdated;
            _valveOutputPacket = new ValveOutputPacket();
            _valveOutputPacket.Updated += PacketUpdated;
            _valveStatusNotificationPacket = valvesStatusPacket;
            _valveStatusNotificationPacket.Updated += PacketUpdated;

            // Links the valve's ValveStatus to the status packet's field, so a status update
            // refreshes it.
            _mapper[_valveStatusNotificationPacket].AddMap(
                () => ValveStatus,
                s => ValveStatus = s,
                () => _valveStatusNotificationPacket.ValveStatus,
                s => _valveStatusNotificationPacket.ValveStatus = s);

            // The lambdas capture number, so each valve reads only its own slot of the shared
            // ValvesIsOn.
            _mapper[_valveStatusNotificationPacket].AddMap(
                () => IsValveOn,
                s => IsValveOn = s,
                () => _valveStatusNotificationPacket.ValvesIsOn[number - 1],
                s => _valveStatusNotificationPacket.ValvesIsOn[number - 1] = s);

            _valveSequenceSetupPacket = new ValveSequenceSetupPacket();
            _valveSequenceSetupPacket.Updated += PacketUpdated;

            _valveControlPacket = new ValveControlPacket();
            _valveControlPacket.Updated += PacketUpdated;
        }

        private void PacketUpdated(object sender, EventArgs e)
        {
            // The sender decides which set of maps runs; both status maps belong to the status
            // packet.
            _mapper[sender].ToOwner();
        }

        public void Dispose()
        {
            foreach (var packet in Packets)
            {
                packet.Updated -= PacketUpdated;
            }
        }

        /// <summary>
        /// Yields a fresh enumeration on each use; Dispose walks this sequence to detach its
        /// handlers.
        /// </summary>
        public IEnumerable<IPacket> Packets
        {
            get
            {
                yield return _valveProgramSetupPacket;
                yield return _valveOutputPacket;
                yield return _valveStatusNotificationPacket;
                yield return _valveSequenceSetupPacket;
            }
        }

        public FlatParams FlatParams { get; private set; }

        public IEnumerable<IDevicePart> DeviceParts { get; private set; }

        public bool IsReady => true;

        /// <summary>
        /// Every valve shares this id; Number tells them apart.
        /// </summary>
        public string Id => "V";

        public int Number { get; private set; }

        [MeasuredParameter]
        public bool IsValveOn
        {
            get { return _isValveOn; }
            set { SetProperty(ref _isValveOn, value); }
        }

        private readonly ValveControlPacket _valveControlPacket;
        public const string IsValveOnPropertyName = "IsValveOn";
        private bool _isValveOn;
        public const string ValveStatusPropertyName = "ValveStatus";
        private ValveStatus _valveStatus;

        [MeasuredParameter]
        public ValveStatus ValveStatus
        {
            get { return _valveStatus; }
            set { SetProperty(ref _valveStatus, value); }
        }

        /// <summary>
        /// A new clear-time-program packet is created on each enumeration.
        /// </summary>
        public IEnumerable<IPacket> TransferConfig()
        {
            yield return new ValveClearTimeProgramPacket();
        }

        public IEnumerable<IPacket> TransferMode()
        {
            // Returns null rather than an empty sequence, so callers must check for null before
            // enumerating.
            return null;
        }
    }
}
