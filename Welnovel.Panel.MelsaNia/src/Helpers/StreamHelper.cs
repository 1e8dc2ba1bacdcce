/*
 * Stream extensions for marker-delimited reading and fixed-size binary values. Each numeric reader
 * and writer reverses the bytes twice, so values travel in BitConverter's host byte order. On a
 * little-endian host, WriteUInt16(0x1234) writes 34 12 and ReadUInt16 reads the same bytes back as
 * 0x1234.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;

namespace Welnovel.Panel.MelsaNia.Helpers
{
    public static class StreamHelper
    {
        /// <summary>
        /// Reads until it hits the marker or the end. On a hit the position steps back onto the
        /// marker, so the next read starts there; otherwise the position stays at the end.
        /// </summary>
        public static bool SeekTo(this Stream stream, byte marker)
        {
            var b = -1;
            while (b != marker && stream.Length > stream.Position)
                b = stream.ReadByte();
            if (b == marker)
                stream.Position--;
            return b == marker;
        }
        /// <summary>
        /// The returned bytes include the marker. Without a marker, the position goes back to where
        /// reading began (Length minus bytes read) and null is returned.
        /// </summary>
        public static byte[] ReadToMarker(this Stream stream, byte marker)
        {
            var result = new List<byte>();
            var b = -1;
            while (b != marker && stream.Length > stream.Position)
            {
                b = stream.ReadByte();
                result.Add((byte)b);
            }
            if (b != marker)
                stream.Position = stream.Length - result.Count;
            return b == marker ? result.ToArray() : null;
        }

        /// <summary>
        /// Example with delimiter 7E: the stream 01 7E 02 7E 03 yields 01 7E 02 7E and leaves the
        /// position on 03, the incomplete tail.
        /// </summary>
        public static byte[] ReadFrames(this Stream stream, byte delimeter)
        {
            var result = new List<byte>();
            byte[] frame;
            while ((frame = stream.ReadToMarker(delimeter)) != null)
                result.AddRange(frame);
            return result.ToArray();
        }
        public static byte[] ReadToEnd(this Stream stream)
        {
            // The size comes from Length minus Position, so the stream must support both.
            var result = new byte[stream.Length - stream.Position];
            stream.Read(result, 0, result.Length);
            return result;
        }
        public static byte[] ReadBytes(this Stream stream, int count, bool reverse = false)
        {
            var data = new byte[count];
            stream.Read(data, 0, count);
            return reverse ? data.Reverse().ToArray() : data;
        }
        public static void WriteBytes(this Stream stream, byte[] bytes, bool reverse = false)
        {
            stream.Write(reverse ? bytes.Reverse().ToArray() : bytes, 0, bytes.Length);
        }

        public static ushort ReadUInt16(this Stream stream)
        {
            return BitConverter.ToUInt16(stream.ReadBytes(2, true).Reverse().ToArray(), 0);
        }
        public static void WriteUInt16(this Stream stream, ushort value)
        {
            var bytes = BitConverter.GetBytes(value).Reverse().ToArray();
            WriteBytes(stream, bytes, true);
        }
        public static short ReadInt16(this Stream stream)
        {
            return BitConverter.ToInt16(stream.ReadBytes(2, true).Reverse().ToArray(), 0);
        }
        public static void WriteInt16(this Stream stream, short value)
        {
            var bytes = BitConverter.GetBytes(value).Reverse().ToArray();
            WriteBytes(stream, bytes, true);
        }
        public static uint ReadUInt32(this Stream stream)
        {
            return BitConverter.ToUInt32(stream.ReadBytes(4, true).Reverse().ToArray(), 0);
        }
        public static void WriteUInt32(this Stream stream, uint value)
        {
            var bytes = BitConverter.GetBytes(value).Reverse().ToArray();
            WriteBytes(stream, bytes, true);
        }

        public static int ReadInt32(this Stream stream)
        {
            return BitConverter.ToInt32(stream.ReadBytes(4, true).Reverse().ToArray(), 0);
        }
        public static void WriteInt32(this Stream stream, int value)
        {
            var bytes = BitConverter.GetBytes(value).Reverse().ToArray();
            WriteBytes(stream, bytes, true);
        }

        public static float ReadSingle(this Stream stream)
        {
            return BitConverter.ToSingle(stream.ReadBytes(4, true).Reverse().ToArray(), 0);
        }
        public static void WriteSingle(this Stream stream, float value)
        {
            var bytes = BitConverter.GetBytes(value);
            WriteBytes(stream, bytes.Reverse().ToArray(), true);
        }
    }
}
