/*
 * Tracks a gas module's firmware version and four measured voltages, exposed as measured
 * parameters. The constructor adds one measured packet to the device's packet list. It subscribes
 * to that packet and to a shared versions packet. Each update event copies fresh values into
 * properties that raise change notifications. Dispose removes both subscriptions so later packet
 * updates no longer reach this object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2.Model
{
    internal class GasModule :
        NotifyPropertyChanged,
        IDevice<byte>
    {
        private readonly VersionsPacket _versionsPacket;
        private readonly List<IPacket<byte>> _packets = new List<IPacket<byte>>();
        private readonly MeasuredPacket<SensorSample> _measuredPacket;

        public GasModule(IInstrument instrument, VersionsPacket versionsPacket)
        {
            _versionsPacket = versionsPacket;
            // Only the measured packet is exposed through Packets; the versions packet is passed
            // in and shared, so it is subscribed to but not listed here.
            _packets.Add(_measuredPacket = new MeasuredPacket<SensorSample>(4) {Id = 0x1E});

            _versionsPacket.Updated += VersionsPacketUpdated;
            _measuredPacket.Updated += PacketUpdated;

            FlatParams = new FlatParams<byte>(this, instrument);
        }

        private void VersionsPacketUpdated(object sender, EventArgs e)
        {
            // Updates carrying any index other than 0x10 are ignored, leaving Version unchanged.
            if (_versionsPacket.Index != 0x10)
                return;

            // Keeps the text from the first 'v' onward, so "build v1.2" becomes "v1.2"; a string
            // with no 'v' yields an empty version.
            Version = new string(_versionsPacket.Version.SkipWhile(c => c != 'v').ToArray());
        }

        private void PacketUpdated(object sender, EventArgs e)
        {
            foreach (var sample in _measuredPacket.Samples)
            {
                // Samples whose Ttt is zero are skipped, so the previous voltage stays in place.
                if (sample.Ttt == 0)
                    continue;

                // Rrrrr selects the target voltage, and values other than 0 to 3 have no effect.
                // If two samples in one update share an Rrrrr, the later one in Samples wins.
                switch (sample.Rrrrr)
                {
                    case 0:
                        PressureSupportVoltage = sample.Value;
                        break;
                    case 1:
                        PressureGroundVoltage = sample.Value;
                        break;
                    case 2:
                        ConsumptionSupportVoltage = sample.Value;
                        break;
                    case 3:
                        ConsumptionGroundVoltage = sample.Value;
                        break;
                }
            }
        }

        public void Dispose()
        {
            _measuredPacket.Updated -= PacketUpdated;
            _versionsPacket.Updated -= VersionsPacketUpdated;
        }

        public IEnumerable<IPacket<byte>> Packets
        {
            get { return _packets; }
        }

        public FlatParams<byte> FlatParams { get; private set; }

        [MeasuredParameter]
        public string Version
        {
            get { return _version; }
            set { SetProperty(ref _version, value); }
        }

        [MeasuredParameter]
        public double PressureSupportVoltage
        {
            get { return _pressureSupportVoltage; }
            // Assigns and notifies on every write, even when the value is unchanged, so listeners
            // see every incoming sample.
            set
            {
                _pressureSupportVoltage = value;
                RaisePropertyChanged("PressureSupportVoltage");
            }
        }

        [MeasuredParameter]
        public double PressureGroundVoltage
        {
            get { return _pressureGroundVoltage; }
            set
            {
                _pressureGroundVoltage = value;
                RaisePropertyChanged("PressureGroundVoltage");
            }
        }

        [MeasuredParameter]
        public double ConsumptionSupportVoltage
        {
            get { return _consumptionSupportVoltage; }
            set
            {
                _consumptionSupportVoltage = value;
                RaisePropertyChanged("ConsumptionSupportVoltage");
            }
        }

        [MeasuredParameter]
        public double ConsumptionGroundVoltage
        {
            get { return _consumptionGroundVoltage; }
            set
            {
                _consumptionGroundVoltage = value;
                RaisePropertyChanged("ConsumptionGroundVoltage");
            }
        }

        private string _version;
        private double _pressureSupportVoltage;

        private double _pressureGroundVoltage;
        private double _consumptionSupportVoltage;

        private double _consumptionGroundVoltage;
    }
}
