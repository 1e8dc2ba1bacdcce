/*
 * Mirrors one channel's extended status as bindable properties. Serialize moves a channel byte and
 * two 32-bit counters through a Wrapper in both directions, and each property setter goes through
 * SetProperty so changes are announced. RaiseUpdated fires after a read. As an IExtraIdPacket, it
 * lets the caller pick the held instance for the channel named in the incoming bytes. Several
 * channels share the same fixed M, P and C header bytes and are told apart only by ChannelNumber.
 */
using System.Linq;
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia
{
    internal class ChannelStatusExtendedPacket : PacketBase, IExtraIdPacket
    {
        public string ChannelNumberPropertyName = "ChannelNumber";

        public string B1PropertyName = "B1";

        public string B2PropertyName = "B2";

        public string B3PropertyName = "B3";

        public string PostRunningTimePropertyName = "PostRunningTime";

        public string TotalPostRunningTimePropertyName = "TotalPostRunningTime";

        //通道号
        private byte _channelNumber;
        
        private byte _b1;

        private byte _b2;

        private byte _b3;

        //后运行时间
        private uint _postRunningTime;

        //总后运行时间
        private uint _totalPostRunningTime;

        protected override byte M
        {
            get { return 0x72; }
        }

        protected override byte P
        {
            get { return 0x00; }
        }

        protected override byte C
        {
            get { return 0x42; }
        }

        public override void Serialize(Wrapper wrapper)
        {
            // The wire order is channel, then post running time, then total post running time.
            // SelectPacket relies on the channel being the first byte of the body.
            wrapper.AsByte(() => ChannelNumber, b => ChannelNumber = b);           
            wrapper.AsUInt32(() => PostRunningTime, u => PostRunningTime = u);
            wrapper.AsUInt32(() => TotalPostRunningTime, u => TotalPostRunningTime = u);

            // Only a read announces the packet as updated, so writing it out does not report it as
            // fresh data.
            if (wrapper is ReaderWrapper)
                RaiseUpdated();
        }

        public byte ChannelNumber
        {
            get { return _channelNumber; }
            set { SetProperty(ref _channelNumber, value, () => ChannelNumber); }
        }
                
        public byte B1
        {
            get { return _b1; }
            set { SetProperty(ref _b1, value, () => B1); }
        }

        public byte B2
        {
            get { return _b2; }
            set { SetProperty(ref _b2, value, () => B2); }
        }

        public byte B3
        {
            get { return _b3; }
            set { SetProperty(ref _b3, value, () => B3); }
        }

        public uint PostRunningTime
        {
            get { return _postRunningTime; }
            set { SetProperty(ref _postRunningTime, value, () => PostRunningTime); }
        }

        public uint TotalPostRunningTime
        {
            get { return _totalPostRunningTime; }
            set { SetProperty(ref _totalPostRunningTime, value, () => TotalPostRunningTime); }
        }

        public IPacket SelectPacket(System.Collections.Generic.IEnumerable<IPacket> source, Wrapper wrapper)
        {
            byte channel = 0;
            // Peeks at the channel byte, then Back(1) rewinds so the chosen packet's Serialize
            // later reads the same byte from the start of the body.
            wrapper.AsByte(() => channel, b => channel = b);
            wrapper.Back(1);
            // Matching is done against ChannelStatusExtendedPacket instances by channel number;
            // returns null when none is present.
            return source.OfType<ChannelStatusExtendedPacket>().FirstOrDefault(p => p.ChannelNumber == channel);
        }

        /// <summary>
        /// True only for a ChannelStatusExtendedPacket with the same channel number; any other
        /// packet type compares unequal.
        /// </summary>
        public bool IsEqualsWith(IPacket packet)
        {
            var p = packet as ChannelStatusExtendedPacket;
            if (p == null)
                return false;
            return p.ChannelNumber == ChannelNumber;
        }
    }
}
