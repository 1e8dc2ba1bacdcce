/*
 * Splits a byte array, with its checksum appended, into numbered packets of at most bytesPerPacket
 * bytes each.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Periphery.Common.Helpers;

namespace Welnovel.Panel.Periphery.Common.Helpers
{
    public static class MethodSplitter
    {
        public static IEnumerable<byte[]> SplitPeripheryMethod(byte[] source, int bytesPerPacket = 64)
        {
            if (source == null)
            {
                return new byte[0][];
            }

            var results = new List<byte[]>();
            // The CRC of the original bytes goes at the end, so it is split across packets along
            // with the data.
            source = source.Concat(BitConverter.GetBytes(Crc.CalcCrc(source))).ToArray();

            var buffer = new byte[bytesPerPacket];

            using (var stream = new MemoryStream(source))
            {
                while (stream.Position < stream.Length)
                {
                    buffer[0] = 0;
                    // Byte 0 is always zero and byte 1 is the packet index cast to byte, so
                    // indices wrap after 255.
                    buffer[1] = (byte)results.Count;
                    var readCount = stream.Read(buffer, 2, bytesPerPacket - 2);
                    var packet = buffer.Take(readCount + 2).ToArray();

                    results.Add(packet);
                }

                // A full last packet gets a header-only packet after it. For example, 124 bytes at
                // 64 per packet give two 64-byte packets and then {0, 2}.
                if (results.Count > 0 && results[results.Count - 1].Length == bytesPerPacket)
                {
                    buffer[1] = (byte)results.Count;
                    results.Add(buffer.Take(2).ToArray());
                }
            }

            return results;
        }
    }
}
