/*
 * Carries a one-byte index and a 16-bit value for the packet with id 0x4F. Serialize handles the
 * index first and the value second, and a ReaderWrapper pass raises Updated after both are set.
 */
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

using System;

namespace Welnovel.Panel.PM2
{
    public class ChangePacket : NotifyPropertyChanged, IPacket<byte>, IBinarySerializable
    {
        private const byte Id = 0x4F;

        private static readonly byte MaxLength = new Lazy<byte>(() => new ChangePacket().Length()).Value;

        private byte _index;

        private ushort _value;

        public byte Index
        {
            get => _index;
            set => SetProperty(ref _index, value);
        }

        public ushort Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }

        public void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => Index, b => Index = b);
            // Value is already a ushort, so it goes over unscaled, unlike the double fields of the
            // other packets.
            wrapper.AsUInt16(() => Value, d => Value = d);

            if (wrapper is ReaderWrapper) PacketHelper.RaiseUpdated(Updated, this);
        }

        public event EventHandler Updated;

        byte IPacket<byte>.Id => Id;

        byte IPacket<byte>.MaxLength => MaxLength;
    }
}
