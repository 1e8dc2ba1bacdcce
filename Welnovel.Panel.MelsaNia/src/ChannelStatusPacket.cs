/*
 * Carries one channel's status as a twelve-byte record: channel number, status code, two raw
 * bytes, then two 32-bit counters. One Serialize routine reads or writes them in that order, and
 * Updated is raised after a read. Like ChannelConfigurationPacket, it implements IExtraIdPacket,
 * so an instance is chosen by peeking at the leading channel byte and compared by channel number
 * only.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia
{
    internal class ChannelStatusPacket : PacketBase, IExtraIdPacket
    {
        protected override byte M { get { return 0x72; } }
        protected override byte P { get { return 0x00; } }
        protected override byte C { get { return 0x41; } }

        public override void Serialize(Wrapper wrapper)
        {
            // The whole channel byte is stored here, unlike ChannelConfigurationPacket, which
            // keeps only the low two bits.
            wrapper.AsByte(() => ChannelNumber, b => ChannelNumber = b);
            // The status byte is cast without a range check, so a value with no named
            // ChannelStatus member is kept as it is.
            wrapper.AsByte(() => (byte)Status, b => Status = (ChannelStatus)b);
            wrapper.AsByte(() => B2, b => B2 = b);
            wrapper.AsByte(() => B3, b => B3 = b);
            // Each AsUInt32 covers four bytes; after the four single bytes before them, this gives
            // the twelve-byte total. The byte order is whatever Wrapper uses.
            wrapper.AsUInt32(() => RunningTime, u => RunningTime = u);
            wrapper.AsUInt32(() => TotalRunningTime, u => TotalRunningTime = u);

            // Updated is raised only on a read, once all six fields are set.
            if (wrapper is ReaderWrapper)
            {
                RaiseUpdated();
            }
        }

        #region Public Properties

        /// <summary>
        /// The name passed to SetProperty whenever ChannelNumber is set. The other ...PropertyName
        /// fields follow the same pattern and are just as writable.
        /// </summary>
        public string ChannelNumberPropertyName = "ChannelNumber";
        private byte _channelNumber;

        /// <summary>
        /// The <see cref="ChannelNumber" /> property's name.
        /// </summary>
        public byte ChannelNumber
        {
            get { return _channelNumber; }
            set { SetProperty(ref _channelNumber, value, ChannelNumberPropertyName); }
        }

        public string StatusPropertyName = "Status";
        private ChannelStatus _status;

        /// <summary>
        /// The <see cref="Status" /> property's name.
        /// </summary>
        public ChannelStatus Status
        {
            get { return _status; }
            set { SetProperty(ref _status, value, StatusPropertyName); }
        }

        public string B2PropertyName = "B2";
        private byte _b2;

        /// <summary>
        /// The <see cref="B2" /> property's name.
        /// </summary>
        public byte B2
        {
            get { return _b2; }
            set { SetProperty(ref _b2, value, B2PropertyName); }
        }

        public string B3PropertyName = "B3";
        private byte _b3;

        /// <summary>
        /// The <see cref="B3" /> property's name.
        /// </summary>
        public byte B3
        {
            get { return _b3; }
            set { SetProperty(ref _b3, value, B3PropertyName); }
        }

        public string RunningTimePropertyName = "RunningTime";
        private uint _runningTime;

        /// <summary>
        /// The <see cref="RunningTime" /> property's name.
        /// </summary>
        public uint RunningTime
        {
            get { return _runningTime; }
            set { SetProperty(ref _runningTime, value, RunningTimePropertyName); }
        }

        public string TotalRunningTimePropertyName = "TotalRunningTime";
        private uint _totalRunningTime;

        /// <summary>
        /// The <see cref="TotalRunningTime" /> property's name.
        /// </summary>
        public uint TotalRunningTime
        {
            get { return _totalRunningTime; }
            set { SetProperty(ref _totalRunningTime, value, TotalRunningTimePropertyName); }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Peeks at the first byte as a channel number and undoes the read with Back(1). It then
        /// returns the first ChannelStatusPacket in source for that channel, or null when none
        /// matches.
        /// </summary>
        public IPacket SelectPacket(IEnumerable<IPacket> source, Wrapper wrapper)
        {
            byte channel = 0x00;
            wrapper.AsByte(() => channel, b => channel = b);
            wrapper.Back(1);

            return source.OfType<ChannelStatusPacket>().FirstOrDefault(p => p.ChannelNumber == channel);
        }

        /// <summary>
        /// Only the channel number decides equality, so status and counters are ignored. A null or
        /// differently typed packet is never equal.
        /// </summary>
        public bool IsEqualsWith(IPacket packet)
        {
            var p = packet as ChannelStatusPacket;
            if (p == null)
            {
                return false;
            }

            return p.ChannelNumber == ChannelNumber;
        }

        #endregion
    }
}
