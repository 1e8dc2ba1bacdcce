namespace Welnovel.Panel.PM2
{
    using System;
    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.ParamsModelPresenter;

    /// <summary>
    /// State of the stream valve block on one periphery channel: which stream valves and switching
    /// taps are present (StreamTapsFlags) and how many injections were done. Id and field layout
    /// are this project's own (the first commit gives neither); the PM2 device stand-in uses the
    /// same.
    /// </summary>
    public class StreamTapsStatePacket : NotifyPropertyChanged, IPacket<byte>, IBinarySerializable
    {
        private const byte Id = 0x8B;

        private static readonly byte MaxLength = new Lazy<byte>(() => new StreamTapsStatePacket().Length()).Value;

        private byte _channel;
        private StreamTapsFlags _flags;
        private int _executedInjectionsCount;

        public void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => Channel, b => Channel = b);
            wrapper.AsUInt16(() => (int)Flags, d => Flags = (StreamTapsFlags)d);
            wrapper.AsUInt16(() => ExecutedInjectionsCount, d => ExecutedInjectionsCount = d);
            if (wrapper is ReaderWrapper)
                PacketHelper.RaiseUpdated(Updated, this);
        }

        public byte Channel { get { return _channel; } set { SetProperty(ref _channel, value); } }
        public StreamTapsFlags Flags { get { return _flags; } set { SetProperty(ref _flags, value); } }
        public int ExecutedInjectionsCount { get { return _executedInjectionsCount; } set { SetProperty(ref _executedInjectionsCount, value); } }

        byte IPacket<byte>.Id { get { return Id; } }

        byte IPacket<byte>.MaxLength { get { return MaxLength; } }

        public event EventHandler Updated;
    }
}
