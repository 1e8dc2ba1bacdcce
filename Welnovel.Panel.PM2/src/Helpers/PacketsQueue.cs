/*
 * Queues packets as framed byte arrays. Each IPacket is serialized with a Pm2HeaderPacket header
 * and passed through PacketEncoder.Encode. The stream's bytes are then copied out and enqueued as
 * one item, in argument order.
 */
using System.IO;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2.Helpers
{
    internal class PacketsQueue : SyncQueue<byte[]>
    {
        private readonly PacketSerializer<byte> _packetSerializer =
            new PacketSerializer<byte>(() => new Pm2HeaderPacket());

        public void Enqueue(params IPacket<byte>[] packets)
        {
            if (packets.Length == 0)
                return;

            using (var stream = new MemoryStream())
                foreach (var packet in packets)
                {
                    // One MemoryStream is reused for every packet, and clearing its length keeps
                    // the previous packet's bytes out of this one.
                    stream.SetLength(0);

                    _packetSerializer.Serialize(stream, packet);
                    stream.Position = 0;
                    stream.Encode();
                    stream.Position = 0;

                    var data = new byte[stream.Length];

                    stream.Read(data, 0, data.Length);
                    Enqueue(data);
                }
        }
    }
}
