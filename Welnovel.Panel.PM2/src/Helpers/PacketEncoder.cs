/*
 * Frames packets and parses them back. A frame is 0x55, a length byte, the payload and an XOR
 * checksum. Any 0x55 or 0xAA inside is escaped as 0xAA plus a byte that XORs back to the original:
 * 0xFF gives 0x55 and 0x00 gives 0xAA. Encode turns the bytes before a stream's position into a
 * frame. Decode splits a buffered stream into payloads and returns a trailing incomplete frame as
 * tale. DecodePacketEx cuts one raw frame off the front of a buffer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.PM2.Helpers
{
    public static class PacketEncoder
    {
        public const byte FrameBof = 0x55;
        public const byte FrameEscape = 0xAA;

        /// <summary>
        /// Scans the whole stream from position 0. Each result is the length byte plus payload,
        /// with the checksum removed. Decoding stops at the first incomplete frame and returns that
        /// frame's raw bytes from its start in tale; otherwise tale stays null.
        /// </summary>
        public static IList<byte[]> Decode(this Stream stream, out byte[] tale)
        {
            var result = new List<byte[]>();
            tale = null;

            stream.Position = 0;

            while (stream.Length > stream.Position)
            {
                bool aborted = false;

                //Ищем начало пакета
                if (!stream.SeekTo(FrameBof))
                    return result;

                //стартовая позиция
                var start = stream.Position;

                //Может это конец?
                if (stream.Length <= stream.Position)                
                    return result;
                
                // start is kept so that an incomplete frame can be copied whole into tale.
                stream.ReadByte();

                //считываем кол-во байт                
                byte length;

                if (!ReadByte(stream, out length))
                {
                    // If the length byte is an escape at the very end, this frame goes into tale.
                    stream.Position = start;
                    tale = new byte[stream.Length - stream.Position];
                    stream.Read(tale, 0, tale.Length);
                    return result;
                }


                // A frame needs length + 2 decoded bytes: the length byte, length payload bytes
                // and the checksum. For example, length 3 collects [3, a, b, c, cs].
                var reserved = new List<byte> { length };

                while (reserved.Count < length + 2 && stream.Length > stream.Position)
                {
                    var r = stream.ReadByte();
                    // An unescaped 0x55 can only begin a frame, so the partial frame is dropped
                    // and the position is stepped back so the next pass starts from that byte.
                    if (r == FrameBof)
                    {
                        stream.Position--;                        
                        aborted = true;
                        EventsLogger.Info("PacketEncoder", "Обнаруженно 0x55 в теле пакета !!!");
                        break;
                    }
                    else if (r == FrameEscape)
                    {
                        // An escape that is the very last byte cannot be decoded yet, so clearing
                        // reserved sends the frame down the tale path below.
                        if (stream.Position >= stream.Length)
                        {
                            
                            reserved.Clear();
                            break;
                        }
                        reserved.Add((byte)(r ^ stream.ReadByte()));
                    }
                    else
                    {
                        reserved.Add((byte)r);
                    }
                }

                if (reserved.Count < length + 2)
                {
                    // Aborted frames are discarded without touching tale, and scanning goes on.
                    if (!aborted)
                    {
                        stream.Position = start;
                        tale = new byte[stream.Length - stream.Position];
                        stream.Read(tale, 0, tale.Length);
                        return result;
                    }
                }
                else
                {
                    // The last decoded byte is the checksum, which CheckCs compares against the
                    // XOR of the length byte and payload. The remaining bytes are added to the
                    // result.
                    var crc = reserved[reserved.Count - 1];                    
                    reserved.RemoveAt(reserved.Count - 1);
                    CheckCs(reserved.ToArray(), crc);
                    result.Add(reserved.ToArray());
                }
            }

            return result;
        }        

        /// <summary>
        /// Works on the stream's underlying buffer, of which length bytes are valid. It copies
        /// byteLength raw bytes starting at the frame start byte, still escaped and including 0x55
        /// and the length byte. It then shifts the bytes after them to the front of the buffer,
        /// which also drops anything before the frame. For example, length 10, start 2 and
        /// byteLength 5 copy bytes 2..6 and move bytes 7..9 to 0..2. Returns null when no complete
        /// frame is found.
        /// </summary>
        public static ArraySegment<byte>? DecodePacketEx(MemoryStream stream, int length)
        {
            stream.Position = 0;

            //Ищем начало пакета
            if (!stream.SeekTo(FrameBof))
                return null;

            //Может это конец?
            if (stream.Position >= length)
                return null;

            stream.ReadByte();
            var start = (int)(stream.Position - 1);

            //считываем кол-во байт
            if (stream.Position >= length)
                return null;

            byte byteLength;
            if (!ReadByte(stream, out byteLength))
                return null;

            if (stream.Length - stream.Position < byteLength)
                return null;

            var packet = new byte[byteLength];
            Array.Copy(stream.GetBuffer(), start, packet, 0, byteLength);

            Array.Copy(stream.GetBuffer(), start + byteLength, stream.GetBuffer(), 0, length - start - byteLength);

            return new ArraySegment<byte>(packet, 0, byteLength);
        }

        /// <summary>
        /// Reads one byte and undoes an escape pair. Returns false only when an escape byte is the
        /// last byte in the stream.
        /// </summary>
        private static bool ReadByte(Stream stream, out byte result)
        {     
            result = (byte)stream.ReadByte();
            if (result == FrameEscape)
            {
                if (stream.Position >= stream.Length)
                {                    
                    return false;
                }
                result = (byte)(result ^ stream.ReadByte());
            }

            return true;
        }

        private static bool CheckCs(byte[] source, byte crc)
        {
            var calcCrc = CalcCs(source);

            if (crc == calcCrc)
                return true;

            var strSource = string.Join(", ", source.Select(b => string.Format("0x{0:X2}", b))) + ", 0x" + crc.ToString("X2");
            EventsLogger.Info("PecketEncoder", "Несоответствие контрольной суммы {0}", strSource);

            return false;
        }

        /// <summary>
        /// XOR of all bytes, for example 0x02 ^ 0x10 ^ 0x20 = 0x32.
        /// </summary>
        private static byte CalcCs(this byte[] source)
        {
            return source.Aggregate<byte, byte>(0, (current, b) => (byte)(current ^ b));
        }

        /// <summary>
        /// Frames the first Position bytes of the stream in place. It appends their XOR checksum,
        /// escapes every byte including the checksum, puts 0x55 in front and writes the result from
        /// offset 0.
        /// </summary>
        public static void Encode(this Stream stream)
        {
            var data = new byte[stream.Position + 1];

            stream.Position = 0;

            stream.Read(data, 0, data.Length - 1);

            // The trailing slot is still zero when CalcCs runs, so it does not change the
            // checksum.
            var crc = CalcCs(data);

            data[data.Length - 1] = crc;

            var reserved = new List<byte>{FrameBof};

            foreach (var d in data)
            {
                switch (d)
                {
                    case FrameBof:
                        reserved.Add(FrameEscape);
                        reserved.Add(0xFF);
                        break;
                    case FrameEscape:
                        reserved.Add(FrameEscape);
                        reserved.Add(0);
                        break;
                    default:
                        reserved.Add(d);
                        break;
                }
            }

            // The frame is longer than the bytes it replaces, so writing from offset 0 covers all
            // of them.
            stream.Position = 0;

            stream.Write(reserved.ToArray(), 0, reserved.Count);

        }

    }
}
