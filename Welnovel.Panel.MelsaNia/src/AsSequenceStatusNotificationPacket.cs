/*
 * Holds a sequence-run status notification as a fixed 12-byte body. Serialize hands the wrapper a
 * getter and a setter for each field, so one ordered list of calls describes the layout in both
 * directions. The order is status, one unused byte, current sequence, total count, priority
 * sequence, then seven unused bytes. After a ReaderWrapper pass, every property has been assigned
 * through SetProperty, and RaiseUpdated fires once at the end.
 */
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia {

    public class AsSequenceStatusNotificationPacket : PacketBase {

        public const string RunningStatusPropertyName = "RunningStatus";
        public const string CurrentSequencePropertyName = "CurrentSequence";
        public const string TotalSequenceNumberPropertyName = "TotalSequenceNumber";
        public const string PrioritySequencePropertyName = "PrioritySequence";

        private SequenceRunningStatus _runningStatus;
        private byte _currentSequence;
        private byte _totalSequenceNumber;
        private byte _prioritySequence;

        protected override byte P { get { return 0x0B; } }
        protected override byte C { get { return 0x83; } }

        public override void Serialize(Wrapper wrapper) {
            wrapper.AsByte(
                () => (byte) RunningStatus,
                b => RunningStatus = (SequenceRunningStatus) b);
            wrapper.Skip(1);
            wrapper.AsByte(
                () => CurrentSequence,
                b => CurrentSequence = b);
            wrapper.AsByte(
                () => TotalSequenceNumber,
                b => TotalSequenceNumber = b);
            wrapper.AsByte(
                () => PrioritySequence,
                b => PrioritySequence = b);
            // Pads the body to 12 bytes; dropping or resizing either Skip shifts every field that
            // follows it.
            wrapper.Skip(7);

            // Placed after all fields so listeners never see a half-read packet; writing raises
            // nothing.
            if (wrapper is ReaderWrapper) {
                RaiseUpdated();
            }
        }

        public SequenceRunningStatus RunningStatus {
            get { return _runningStatus; }
            set { SetProperty(ref _runningStatus, value, RunningStatusPropertyName); }
        }

        public byte CurrentSequence {
            get { return _currentSequence; }
            set { SetProperty(ref _currentSequence, value, CurrentSequencePropertyName); }
        }

        public byte TotalSequenceNumber {
            get { return _totalSequenceNumber; }
            set { SetProperty(ref _totalSequenceNumber, value, TotalSequenceNumberPropertyName); }
        }

        public byte PrioritySequence {
            get { return _prioritySequence; }
            set { SetProperty(ref _prioritySequence, value, PrioritySequencePropertyName); }
        }
    }
}
