/*
 * Turns a payload into one wire frame: a start byte, the escaped payload, its escaped CRC16, an
 * end byte, and a zero pad if needed to make the length even. The stream is reused, so a returned
 * segment is valid only until the next Compose or Dispose.
 */
using System;
using System.IO;
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Msd.Communication.Connections
{
    internal class FrameComposer : IDisposable
    {
        private readonly MemoryStream stream = new MemoryStream(4096);

        public void Dispose()
        {
            stream.Close();
        }

        protected void Escape(byte item)
        {
            const byte startOfFrameByte = 0xC0;
            const byte endOfFrameByte = 0xC1;
            const byte escapeByte = 0x7D;
            const int escapeXOR = 32;

            // A delimiter or escape byte becomes the escape byte followed by the value XOR 32, so
            // 0xC0 becomes 0x7D 0xE0.
            if (item == startOfFrameByte || item == endOfFrameByte || item == escapeByte)
            {
                stream.WriteByte(escapeByte);
                stream.WriteByte((byte)(item ^ escapeXOR));
            } else
                stream.WriteByte(item);
        }

        public ArraySegment<byte> Compose(System.Collections.Generic.IEnumerable<byte> bytes)
        {
            stream.SetLength(0);
            stream.WriteByte(0xC0);
            var crc16 = new Crc16();
            foreach (var data in bytes)
            {
                // The CRC covers the unescaped payload, which is what FrameParser checks.
                crc16.Add(data);
                Escape(data);
            }
            foreach (var checksum in BitConverter.GetBytes(crc16.Result))
                Escape(checksum);
            stream.WriteByte(0xC1);
            if (stream.Length % 2 != 0)
                stream.WriteByte(0);
            return new ArraySegment<byte>(stream.GetBuffer(), 0, (int)stream.Length);
        }
    }
}
