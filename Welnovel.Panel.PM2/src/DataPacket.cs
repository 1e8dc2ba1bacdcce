/*
 * Represents one data block tagged with a channel byte, serialized as the channel followed by the
 * block bytes; the block is 64 bytes by default. Packets that share the same Id are told apart by
 * channel. SelectPacket peeks at the incoming channel byte to pick the matching instance, and
 * IsEqualsWith treats two packets as the same when their channels match. The Length property
 * resizes the block from a total length that counts two bytes beyond the data.
 */
namespace Welnovel.Panel.PM2
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.Primitives;
    using Welnovel.Panel.Common.ParamsModelPresenter;


    public class DataPacket : NotifyPropertyChanged, IExtraIdPacket<Byte>, IVariableLengthPacket
    {
        #region Constants

        private const Byte Id = 0x55;

        /// <summary>
        /// The cast routes the call to the Length() measurement for IBinarySerializable, which the
        /// class's own Length property would otherwise hide; it measures the default 64-byte block.
        /// </summary>
        private static readonly Byte MaxLength = new Lazy<byte>(() => ((IBinarySerializable)new DataPacket()).Length()).Value;

        #endregion Constants

        #region Fields

        private Byte _channel;

        private Byte[] _data = new byte[DataBlockLength];

        #endregion Fields

        #region Properties
        #endregion Properties

        #region IBinarySerializable Members

        public void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => Channel, b => Channel = b);
            // The block is read or written at the current size of Data, so to read a block of a
            // different size, set Data or Length first.
            wrapper.AsBytes(Data.Length, () => Data, bytes => Data = bytes);
            if (wrapper is ReaderWrapper)
                PacketHelper.RaiseUpdated(Updated, this);
        }

        public const int DataBlockLength = 64;
        public Byte Channel
        {
            get { return _channel; }
            set
            {
                var oldValue = _channel;
                _channel = value;
                OnPropertyChanged("Channel");
            }
        }

        public Byte[] Data
        {
            get { return _data; }
            set
            {
                var oldValue = _data;
                _data = value;
                OnPropertyChanged("Data");
            }
        }
        #endregion IBinarySerializable Members

        #region Events

        public event EventHandler Updated;

        #endregion Events

        #region IPacket<byte> Members

        Byte IPacket<Byte>.Id
        {
            get { return Id; }
        }

        Byte IPacket<Byte>.MaxLength
        {
            get { return MaxLength; }
        }

        #endregion IPacket<byte> Members

        #region IExtraIdPacket<byte> Members

        public IPacket<byte> SelectPacket(IEnumerable<IPacket<byte>> source, Wrapper wrapper)
        {
            // Reads the channel byte, then steps back one byte, which leaves the stream where it
            // was so the chosen packet's Serialize reads the channel again. Returns null when no
            // DataPacket in source has that channel.
            Byte channel = 0;
            wrapper.AsByte(() => channel, b => channel = b);
            wrapper.Back(1);
            return source.OfType<DataPacket>().FirstOrDefault(p => p.Channel == channel);
        }

        bool IExtraIdPacket<byte>.IsEqualsWith(IPacket<byte> packet)
        {
            var p = packet as DataPacket;
            if (p == null)
                return false;
            return p.Channel == Channel;
        }

        #endregion IExtraIdPacket<byte> Members


        #region IVariableLengthPacket

        /// <summary>
        /// Counts two bytes more than Data holds. Setting it keeps Data's existing bytes up to the
        /// new size: Length = 66 gives a 64-byte Data, and Length = 2 gives an empty one, while a
        /// value below 2 makes Array.Resize throw. Resizing goes straight to the field, so no
        /// change notification is raised.
        /// </summary>
        public Int32 Length
        {
            get
            {
                return Data.Length + 2;
            }
            set
            {
                Array.Resize(ref _data, value - 2);
            }
        }

        #endregion
    }
}
