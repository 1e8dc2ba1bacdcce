/*
 * Cuts a firmware image into fixed-size packets. BuildPackets makes 128-byte SectorPacket items
 * numbered from 0 and can keep only the requested sector numbers. BuildAmpPackets makes 64-byte
 * AmpFirmwarePacket items with a running byte counter. The Split methods read a MemoryStream over
 * the image in order until it ends.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Welnovel.Panel.PM2.Helpers
{
    internal static class FirmwareBuilder
    {
        private const int BytesPerSector = 128;

        public static IEnumerable<SectorPacket> BuildPackets (byte[] data, ushort[] sectors = null)
        {
            var result = new List<SectorPacket>();
            using (var memory = new MemoryStream(data))
            {
                SplitFirmware(memory, result);
                // When a sector list is given, only packets whose Number appears in it are
                // returned, in image order. A null list returns every packet.
                if (sectors != null)
                {
                    return result.Where(p => sectors.Contains(p.Number));
                }
            }

            return result;
        }

        public static IEnumerable<AmpFirmwarePacket> BuildAmpPackets(byte[] data)
        {
            var result = new List<AmpFirmwarePacket>();
            using (var memory = new MemoryStream(data))
            {
                SplitAmpFirmware(memory, result);                
            }

            return result;
        }

        private static void SplitFirmware(Stream stream, List<SectorPacket> packets)
        {
            var number = 0;
            while (stream.Position < stream.Length)
            {
                // Each chunk gets a new zeroed buffer, so a short final read leaves the tail zero.
                // For example, 300 bytes give sectors 0, 1 and 2, and the last one holds 44 image
                // bytes and 84 zeros.
                var buffer = new byte[BytesPerSector];
                stream.Read(buffer, 0, buffer.Length);
                // Numbers are cast to ushort, so they wrap after 65535 sectors.
                var packet = new SectorPacket
                {
                    Data = buffer,
                    Number = (ushort)number++
                };
                packets.Add(packet);
            }
        }

        private static void SplitAmpFirmware(Stream stream, List<AmpFirmwarePacket> packets)
        {
            byte counter = 0;
            while (stream.Position < stream.Length)
            {
                var buffer = new byte[64];
                stream.Read(buffer, 0, buffer.Length);
                // The byte counter wraps from 255 back to 0, so images larger than 16384 bytes
                // (256 chunks) repeat counter values.
                var packet = new AmpFirmwarePacket
                {
                    Data = buffer,
                    Counter = counter++                    
                };
                packets.Add(packet);
            }
        }
    }
}
