/*
 * Sector packet (id 0x3f): a UInt16 sector Number followed by the raw sector Data, with Updated
 * raised after each read. The current length of Data, 128 bytes by default, sets how many bytes
 * are read or written. Assigning an array of another size therefore changes the wire size, and
 * MaxLength follows it because it is recomputed per instance.
 */
using System.ComponentModel;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2
{
    internal class SectorPacket : NotifyPropertyChanged, IPacket<byte>,INotifyPropertyChanged,IBinarySerializable
    {
        private const byte Id = 0x3f;

        public void Serialize(Wrapper wrapper)
        {
            wrapper.AsUInt16(() => Number, i => Number = i);
            // Reading replaces Data with the bytes just read.
            wrapper.AsBytes(Data.Length, () => Data, bytes => Data = bytes);
            if (wrapper is ReaderWrapper) Updated.RaiseUpdated(this);
        }

        byte IPacket<byte>.Id
        {
            get { return Id; }
        }

        private ushort _number;
        public ushort Number
        {
            get { return _number; }
            set
            {
                SetProperty(ref _number, value);
            }
        }

        private byte[] _data = new byte[128];
        public byte[] Data
        {
            get { return _data; }
            set
            {
                SetProperty(ref _data, value);
            }
        }

        public byte MaxLength
        {
            get { return this.Length(); }
        }

        public event System.EventHandler Updated;
    }
}
