/*
 * Stream extensions for delimiter-framed reading and fixed-size number I/O. The marker methods
 * scan one byte at a time against Length and Position, so they need a seekable stream. Numeric
 * helpers go through BitConverter, which uses machine byte order. Their reverse flag swaps that
 * order, so on little-endian hosts the default true reads and writes big-endian values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Welnovel.Panel.Common.Helpers
{
    public static class StreamHelper
    {
        public static bool SeekTo(this Stream stream, byte marker)
        {
            int data = -1;
            while (data != marker && stream.Length > stream.Position)
                data = stream.ReadByte();
            // On success the position is stepped back onto the marker so it is read next. On
            // failure the position is left at the end.
            if (data == marker)
                stream.Position--;
            return (data == marker);
        }

        /// <summary>
        /// Читает данные до разделителя. Возвращает null, если данных нет, или если разделитель не найден
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="marker"></param>
        /// <returns></returns>
        public static Byte[] ReadToMarker(this Stream stream, byte marker)
        {
            List<byte> frame = new List<byte>();
            int data = -1;
            while (data != marker && stream.Length > stream.Position)
            {
                data = stream.ReadByte();
                frame.Add((byte) data);
            }
            // When no marker is found, the loop has read to the end, so Length minus the bytes
            // read restores the start. For example, length 10 and start 6 read 4 bytes and return
            // to position 6.
            if (data != marker)
                stream.Position = stream.Length - frame.Count;
            if (data != marker)
                return null;
            return frame.ToArray();
        }

        public static byte[] ReadFrames(this Stream stream, byte delimeter, int length = -1)
        {
            List<byte> bytes = new List<byte>();
            byte[] frame;
            // Concatenates complete frames, delimiters included, until none remains. A trailing
            // partial frame is left unread for a later call.
            while ((frame = ReadToMarker(stream, delimeter)) != null)
            {
                bytes.AddRange(frame);
            }
            return bytes.ToArray();
        } 

        public static byte[] ReadToEnd(this Stream stream)
        {
            var bytes = new byte[stream.Length - stream.Position];
            stream.Read(bytes, 0, bytes.Length);
            return bytes;
        }

        public static byte[] ReadBytes(this Stream stream, int count, bool reverse = false)
        {
            byte[] bytes = new Byte[count];
            stream.Read(bytes, 0, count);
            // If fewer than count bytes remain, the tail of the array stays zero before any
            // reversal.
            if (reverse)
                return bytes.Reverse().ToArray();
            return bytes;
        }

        public static void WriteBytes(this Stream stream, byte[] bytes, bool reverse = false)
        {
            stream.Write(reverse ? bytes.Reverse().ToArray() : bytes, 0, bytes.Length);
        }

        /// <summary>
        /// With reverse true on a little-endian host, bytes 01 02 read back as 258.
        /// </summary>
        public static UInt16 ReadUInt16(this Stream stream, bool reverse = true)
        {
            return BitConverter.ToUInt16(ReadBytes(stream, 2, reverse), 0);
        }

        public static void WriteUInt16(this Stream stream, UInt16 value, bool reverse = true)
        {
            var bytes = BitConverter.GetBytes(value);
            WriteBytes(stream, bytes, reverse);
        }

        public static Int16 ReadInt16(this Stream stream, bool reverse = true)
        {
            return BitConverter.ToInt16(ReadBytes(stream, 2, reverse), 0);
        }

        public static void WriteInt16(this Stream stream, Int16 value, bool reverse = true)
        {
            var bytes = BitConverter.GetBytes(value);
            WriteBytes(stream, bytes, reverse);
        }

        public static UInt32 ReadUInt32(this Stream stream, bool reverse = true)
        {
            return BitConverter.ToUInt32(ReadBytes(stream, 4, reverse), 0);
        }

        public static void WriteUInt32(this Stream stream, UInt32 value, bool reverse = true)
        {
            var bytes = BitConverter.GetBytes(value);
            WriteBytes(stream, bytes, reverse);
        }

        public static Int32 ReadInt32(this Stream stream, bool reverse = true)
        {
            return BitConverter.ToInt32(ReadBytes(stream, 4, reverse), 0);
        }

        public static void WriteInt32(this Stream stream, Int32 value, bool reverse = true)
        {
            var bytes = BitConverter.GetBytes(value);
            WriteBytes(stream, bytes, reverse);
        }

        public static Single ReadSingle(this Stream stream, bool reverse = true)
        {
            // The extra Reverse cancels the flag: with the default true, the four bytes are used
            // in machine order, unlike the other readers. Pass false to get the swapped order.
            return BitConverter.ToSingle(ReadBytes(stream, 4, reverse).Reverse().ToArray(), 0);
        }

        public static void WriteSingle(this Stream stream, Single value, bool reverse = true)
        {
            var bytes = BitConverter.GetBytes(value);
            // Mirrors ReadSingle, so the default true writes machine order.
            WriteBytes(stream, bytes.Reverse().ToArray(), reverse);
        }

        public static Double ReadDouble(this Stream stream, bool reverse = true)
        {
            return BitConverter.ToDouble(ReadBytes(stream, 8, reverse), 0);
        }

        public static void WriteDouble(this Stream stream, Double value, bool reverse = true)
        {
            var bytes = BitConverter.GetBytes(value);
            WriteBytes(stream, bytes, reverse);
        }
    }
}
