/*
 * Holds valve sequence settings: total sequences, current sequence number, injection count and
 * injection interval. They are laid out in twelve bytes with a leading zero byte, one skipped byte
 * after the sequence numbers and four trailing skipped bytes. Serialize runs the same order for
 * writing and reading and raises an update once after a read.
 */
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia
{
    /// <summary>阀序列设定</summary>
    internal class ValveSequenceSetupPacket : PacketBase
    {
        private byte _totalNumberOfSequence;
        public string TotalNumberOfSeqiencePropertyName = "TotalNumberOfSequence";
        private byte _currentSequenceNumber;
        public string CurrentSequenceNumberPropertyName = "CurrentSequenceNumber";
        private ushort _numberOfInjection;
        public string NumberOfInjectionUsortPropertyName = "NumberOfInjection";

        private double _injectionInterval;
        public string InjectionIntervalPropertyName = "InjectionInterval";
        protected override byte P
        {
            get { return 0x00; }
        }

        protected override byte C
        {
            get { return 0x22; }
        }

        public override void Serialize(Wrapper wrapper)
        {
            // Always written as zero; the incoming byte is discarded.
            wrapper.AsByte(() => 0, i => { });
            wrapper.AsByte(() => TotalNumberOfSequence, b => TotalNumberOfSequence = b);
            wrapper.AsByte(() => CurrentSequenceNumber, b => CurrentSequenceNumber = b);
            // This one skipped byte puts the 16-bit injection count at offset 4.
            wrapper.Skip(1);
            wrapper.AsUInt16(() => NumberOfInjection, usort => NumberOfInjection = usort);
            // The interval travels in tenths: 2.5 is sent as 25, and a read value is divided by
            // 10, so the 16 bits hold intervals only up to 6553.5.
            wrapper.AsUInt16(() => InjectionInterval * 10, d => InjectionInterval = d / 10);
            wrapper.Skip(4);

            if (wrapper is ReaderWrapper)
                RaiseUpdated();
        }

        /// <summary>序列总数</summary>
        public byte TotalNumberOfSequence
        {
            get { return _totalNumberOfSequence; }
            set { SetProperty(ref _totalNumberOfSequence, value, TotalNumberOfSeqiencePropertyName); }
        }

        /// <summary>当前序列编号</summary>
        public byte CurrentSequenceNumber
        {
            get { return _currentSequenceNumber; }
            set { SetProperty(ref _currentSequenceNumber, value, CurrentSequenceNumberPropertyName); }
        }

        /// <summary>进样次数</summary>
        public ushort NumberOfInjection
        {
            get { return _numberOfInjection; }
            // Passes the name held by NumberOfInjectionUsortPropertyName, whose value is
            // "NumberOfInjection".
            set { SetProperty(ref _numberOfInjection, value, NumberOfInjectionUsortPropertyName); }
        }

        /// <summary>进样间隔</summary>
        public double InjectionInterval
        {
            get { return _injectionInterval; }
            set
            {
                SetProperty(ref _injectionInterval, value, InjectionIntervalPropertyName);
            }
        }
    }
}
