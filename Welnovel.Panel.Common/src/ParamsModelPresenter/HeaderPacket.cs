/*
 * Frames packets on a stream as a header followed by a body. PacketSerializer writes a packet by
 * filling its write header with the packet's Id and length, then serializing header and body
 * through one WriterWrapper. It reads by parsing a separate read header, choosing a registered
 * packet with that Id, giving it the header length if it is variable, and letting it read its own
 * body. One Serialize method per packet serves both directions, because the wrapper type decides
 * whether fields are written or read.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.Common.ParamsModelPresenter
{
    [SuppressMessage("Microsoft.Performance", "CA1820:TestForEmptyStringsUsingStringLength")]
    public abstract class HeaderPacket<T> : NotifyPropertyChanged, IPacket<T>
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public T Id { get; set; }
        public byte Length { get; set; }
        byte IPacket<T>.MaxLength
        {
            // Measured by serializing the header into a scratch stream.
            get { return BinarySerializableExtension.Length(this); }
        }

        public event EventHandler Updated;

        public abstract void Serialize(Wrapper wrapper);
    }

    public class PacketSerializer<TIdType>
    {
        public PacketSerializer(Func<HeaderPacket<TIdType>> headerPacketFactory, params IPacket<TIdType>[] packets)
        {
            _headerPacketD = headerPacketFactory();
            _headerPacketS = headerPacketFactory();
            _packets.AddRange(packets);
        }

        #region Reverse

        private ReverseFlag _reverse = ReverseFlag.All;

        public ReverseFlag Reverse
        {
            get { return _reverse; }
            set { _reverse = value; }
        }

        #endregion

        public string ProtocolVersion { get; set; }

        private readonly HeaderPacket<TIdType> _headerPacketS;

        private readonly HeaderPacket<TIdType> _headerPacketD;

        private readonly System.Collections.Generic.List<IPacket<TIdType>> _packets =
            new System.Collections.Generic.List<IPacket<TIdType>>();

        public void Serialize(System.IO.Stream stream, params IPacket<TIdType>[] packets)
        {
            foreach (var packet in packets)
            {
                _headerPacketS.Id = packet.Id;
                // A fixed packet that writes 6 bytes gets header Length 7, and the byte cast turns
                // 255 + 1 into 0.
                _headerPacketS.Length = (byte) (packet is IVariableLengthPacket
                    ? ((IVariableLengthPacket) packet).Length
                    : packet.MaxLength + 1);
                var wrapper = new WriterWrapper(stream, ProtocolVersion, Reverse);
                _headerPacketS.Serialize(wrapper);
                packet.Serialize(wrapper);
            }
        }
        public IPacket<TIdType> Deserialize(System.IO.Stream stream)
        {
            lock (_packets)
            {
                var wrapper = new ReaderWrapper(stream, ProtocolVersion, Reverse);
                // Preset to 255 converted to TIdType before the header is read; Convert.ChangeType
                // throws for an id type that cannot hold that value.
                _headerPacketD.Id = (TIdType) Convert.ChangeType(255, typeof (TIdType));
                _headerPacketD.Serialize(wrapper);
                // Takes the first registered packet, in registration order, that has the header's
                // Id and no Ignore flag set; the search runs over a copy of the list.
                var packet = _packets.ToArray()
                    .FirstOrDefault(
                        p =>
                            Equals(p.Id, _headerPacketD.Id) &&
                            !(p is IIgnorablePacket<TIdType> && ((IIgnorablePacket<TIdType>) p).Ignore));
                if (packet is IExtraIdPacket<TIdType>)
                {
                    // An extra-id packet picks the final packet from a fresh copy of the list,
                    // given the wrapper positioned just past the header.
                    packet = ((IExtraIdPacket<TIdType>) packet).SelectPacket(_packets.ToArray(), wrapper);
                }
                // The header has been consumed, but the body is left in the stream.
                if (packet == null)
                {
                    global::Welnovel.Converter.Logger.EventsLogger.Debug(this, $@"Неизвесный пакет ID: {_headerPacketD.Id}");
                    return null;
                }
                var variableLengthOfPacket = packet as IVariableLengthPacket;
                if (variableLengthOfPacket != null)
                {
                    variableLengthOfPacket.Length = _headerPacketD.Length;
                }
                packet.Serialize(wrapper);
                // The registered instance itself is returned, so the next read of the same Id
                // overwrites the object a caller may still hold.
                return packet;
            }
        }

        public void AddPackets(params IPacket<TIdType>[] packets)
        {
            lock (_packets)
            {
                _packets.AddRange(packets);
            }
        }

        public void RemovePackets(params IPacket<TIdType>[] packets)
        {
            lock (_packets)
            {
                foreach (var p in packets)
                {
                    // Removes the first Equals match; packets not in the list are skipped.
                    _packets.Remove(p);
                }
            }
        }

        private static bool IsPacketsDistinct(System.Collections.Generic.IList<IPacket<TIdType>> packets)
        {
            return packets.Count == 0
                   || packets.All(p => !packets.Where(p1 => p1 != p).Any(p1 => Equals(p1.Id, p.Id)
                                                                               && !(p is IExtraIdPacket<TIdType>
                                                                               && !((IExtraIdPacket<TIdType>) p)
                                                                                       .IsEqualsWith(p1))));
        }
    }
}
