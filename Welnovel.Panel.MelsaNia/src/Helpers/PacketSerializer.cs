/*
 * Frames packets on a stream as a header followed by the packet body, and maps incoming headers
 * back to registered packet instances. Deserialize reads the header and picks the first registered
 * packet whose M, C and P match. An IExtraIdPacket may narrow that choice among packets of its own
 * type, and the body is then read into the chosen instance, which is returned. Registered packets
 * are therefore reused and overwritten on each read rather than created anew.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Welnovel.Panel.MelsaNia.Helpers
{
    public class PacketSerializer
    {
        private readonly List<IPacket> _packets = new List<IPacket>();
        private readonly HeaderPacket _headerPacketS = new HeaderPacket();
        private readonly HeaderPacket _headerPacketD = new HeaderPacket();

        public PacketSerializer(params IPacket[] packets)
        {
            _packets.AddRange(packets);
        }

        public void Serialize(Stream stream, params IPacket[] packets)
        {
            foreach (var packet in packets)
            {
                _headerPacketS.M = packet.M;
                _headerPacketS.P = packet.P;
                _headerPacketS.C = packet.C;
                // Variable-length packets report their own length; the others use MaxLength + 1,
                // so a 10-byte packet gets 11.
                _headerPacketS.Length = (byte) (packet is IVariableLengthPacket
                    ? ((IVariableLengthPacket) packet).Length
                    : packet.MaxLength + 1);
                var wrapper = new WriterWrapper(stream);
                _headerPacketS.Serialize(wrapper);
                packet.Serialize(wrapper);
            }
        }

        public IPacket Deserialize(Stream stream)
        {
            lock (_packets)
            {
                var wrapper = new ReaderWrapper(stream);
                _headerPacketD.Serialize(wrapper);
                // When M, C and P keys are duplicated, the packet registered earliest wins.
                var packet = _packets.ToArray().FirstOrDefault(
                    p => p.M == _headerPacketD.M && p.C == _headerPacketD.C && p.P == _headerPacketD.P);

                // A null match fails the is test and falls through to the null check below;
                // SelectPacket receives the wrapper positioned just after the header.
                if (packet is IExtraIdPacket)
                    packet = ((IExtraIdPacket) packet).SelectPacket(_packets.Where(p => p.GetType() == packet.GetType()).ToArray(), wrapper);

                // When nothing matches, the header bytes have already been consumed and the body
                // is left unread.
                if (packet == null)
                    return null;

                if(packet is IVariableLengthPacket)
                    ((IVariableLengthPacket)packet).Length = _headerPacketD.Length;

                packet.Serialize(wrapper);

                return packet;
            }
        }

        public void AddPackets(params IPacket[] packets)
        {
            lock (_packets)
            {
                _packets.AddRange(packets);
            }
        }

        public void RemovePackets(params IPacket[] packets)
        {
            lock (_packets)
            {
                foreach (var p in packets)
                {
                    _packets.Remove(p);
                }
            }
        }

        private static bool IsPacketsDistinct(IList<IPacket> packets)
        {
            return packets.Count == 0 || packets.All(
                   p => !packets.Where(p1 => p1 != p).Any(
                       p1 => p1.M == p.M && p1.C == p.C && p1.P == p.C));
        }

        
    }
}
