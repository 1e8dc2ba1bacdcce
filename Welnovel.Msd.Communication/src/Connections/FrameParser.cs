/*
 * Reassembles frames from a byte stream that may arrive in pieces. The stream field holds the
 * unescaped bytes of the frame in progress, and the started and escaped flags carry over between
 * ParseLoop calls. A frame split across several reads is therefore completed by later calls. At
 * the end byte the last two bytes are checked as a CRC16 of the rest. On a match FrameParsed gets
 * a segment over the internal buffer, valid only while the handler runs.
 */
using System;
using System.IO;
using System.Linq;
using Welnovel.Logger;
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Msd.Communication.Connections
{
    internal class FrameParser : IDisposable
    {
        public event Action<ArraySegment<byte>> FrameParsed;

        private readonly MemoryStream stream = new MemoryStream(4096);
        private bool escaped;
        private bool started;

        public void Dispose()
        {
            stream.Close();
        }

        private void LogError(ILogWriter log, string text)
        {
            log.Error(text + ": " + BitConverter.ToString(stream.GetBuffer(), 0, (int)stream.Length));
        }

        public void ParseLoop(System.Collections.Generic.IEnumerable<byte> bytes, ILogWriter log)
        {
            const byte startOfFrameByte = 0xC0;
            const byte endOfFrameByte = 0xC1;
            const byte escapeByte = 0x7D;
            const int escapeXOR = 32;

            foreach (var item in bytes)
            {
                // The byte after an escape is stored XOR 32, even if it then equals a delimiter,
                // so 0x7D 0x5D gives 0x7D.
                if (started && escaped)
                {
                    stream.WriteByte((byte)(item ^ escapeXOR));
                    escaped = false;
                    continue;
                }

                switch (item)
                {
                    case startOfFrameByte:
                        // A start byte inside a frame drops the partial frame and begins a new
                        // one.
                        if (started && stream.Length > 0)
                            LogError(log, "Unexpected start of frame");
                        stream.SetLength(0);
                        escaped = false;
                        started = true;
                        break;

                    case escapeByte:
                        // An escape byte outside a frame resets the state instead of escaping.
                        if (started)
                            escaped = true;
                        else
                        {
                            stream.SetLength(0);
                            escaped = false;
                            started = false;
                        }
                        break;

                    case endOfFrameByte:
                        if (started)
                        {
                            // A frame needs at least one payload byte plus two checksum bytes.
                            // With 5 bytes stored, bytes 0 to 2 are the data and bytes 3 and 4 are
                            // the CRC.
                            if (stream.Length < 3)
                                LogError(log, "Frame length is too small");
                            else
                            {
                                var frameBytes = stream.GetBuffer();
                                var dataLength = (int)stream.Length - 2 /* only checksum counts */;
                                var expected = Crc16.Calc(frameBytes.Take(dataLength));
                                var actual = BitConverter.ToUInt16(frameBytes, dataLength);
                                if (expected != actual)
                                    LogError(log, "Frame CRC is wrong");
                                else
                                    if (FrameParsed != null)
                                        try
                                        {
                                            // Handler exceptions are logged so the state reset
                                            // below still happens and parsing continues.
                                            FrameParsed(new ArraySegment<byte>(frameBytes, 0, dataLength));
                                        }
                                        catch (Exception e)
                                        {
                                            log.Error(e);
                                        }
                            }
                        }
                        stream.SetLength(0);
                        escaped = false;
                        started = false;
                        break;

                    default:
                        // Bytes are stored even before a start byte, and the next start byte
                        // discards them. At 1 MiB the byte is dropped and the frame abandoned;
                        // only the append path breaks out before the reset.
                        if (stream.Length >= 1048576)
                            LogError(log, "Frame length is too long");
                        else
                        {
                            stream.WriteByte(item);
                            break;
                        }

                        stream.SetLength(0);
                        escaped = false;
                        started = false;
                        break;
                }
            }
        }

        public static ArraySegment<byte> Parse(System.Collections.Generic.IEnumerable<byte> bytes, ILogWriter log)
        {
            var result = new ArraySegment<byte>();
            using (var parser = new FrameParser())
            {
                // Each completed frame replaces the result, so the last valid frame wins. With
                // none, the default segment with a null Array is returned.
                parser.FrameParsed += segment => result = segment;
                parser.ParseLoop(bytes, log);
            }
            return result;
        }
    }
}
