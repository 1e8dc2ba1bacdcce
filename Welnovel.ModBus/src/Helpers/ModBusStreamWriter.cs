/*
 * Writes numbers, dates, enums and strings to a stream in the byte order ModBusStreamReader
 * expects, using ModBusBitConverter for the per-register swap. WriteValue picks the writer from
 * the runtime type, and Inverse is shared with the reader for the big-endian variant.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Welnovel.ModBus.Helpers
{
    public static class ModBusStreamWriter
    {
        public static void WriteInt64(this Stream stream, long value, bool inverse = false)
        {
            // With inverse, Inverse undoes the converter's pair swap, leaving BitConverter's
            // order, and LINQ Reverse then flips the whole array, so the value goes out fully
            // big-endian, as ReadInt64 with inverse reads it.
            var bytes = inverse
                ? ModBusBitConverter.GetBytes(value).Inverse().Reverse().ToArray()
                : ModBusBitConverter.GetBytes(value);
            stream.Write(bytes, 0, bytes.Length);
        }

        public static void WriteInt32(this Stream stream, int value)
        {
            var bytes = ModBusBitConverter.GetBytes(value);
            stream.Write(bytes, 0, bytes.Length);
        }

        public static void WriteInt16(this Stream stream, short value)
        {
            var bytes = ModBusBitConverter.GetBytes(value);
            stream.Write(bytes, 0, bytes.Length);
        }

        public static void WriteUInt16(this Stream stream, ushort value)
        {
            var bytes = ModBusBitConverter.GetBytes(value);
            stream.Write(bytes, 0, bytes.Length);
        }

        public static void WriteUInt32(this Stream stream, uint value)
        {
            var bytes = ModBusBitConverter.GetBytes(value);
            stream.Write(bytes, 0, bytes.Length);
        }

        public static void WriteSingle(this Stream stream, float value, bool inverse = false)
        {
            var bytes = inverse ? ModBusBitConverter.GetBytes(value).Inverse().Reverse().ToArray() : ModBusBitConverter.GetBytes(value);
            stream.Write(bytes, 0, bytes.Length);
        }

        public static void WriteDouble(this Stream stream, double value, bool inverse = false)
        {
            var bytes = inverse ? ModBusBitConverter.GetBytes(value).Inverse().Reverse().ToArray() : ModBusBitConverter.GetBytes(value);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Writes raw UTF-8 bytes with no length prefix, so the reader must know the byte count in
        /// advance.
        /// </summary>
        public static void WriteString(this Stream stream, string value)
        {
            var bytes = Encoding.UTF8.GetBytes(value);
            stream.Write(bytes, 0, bytes.Length);
        }

        public static void WriteValue(this Stream stream, object value)
        {
            if (value is int)
                stream.WriteInt32((int)value);
            if (value is Int16)
                stream.WriteInt16((Int16)value);
            if (value is UInt32)
                stream.WriteUInt32((UInt32)value);
            if (value is UInt16)
                stream.WriteUInt16((UInt16)value);
            if (value is Single)
                stream.WriteSingle((Single)value);
            if (value is Double)
                stream.WriteDouble((Double)value);
            // Dates travel as OLE Automation doubles, matching DateTime.FromOADate in ReadValue.
            if (value is DateTime)
                stream.WriteDouble(((DateTime)value).ToOADate());
            // Enums go out as Int16; Convert.ToInt16 throws OverflowException for an underlying
            // value outside the Int16 range. Types without a branch, and null, write nothing.
            if (value is Enum)
                stream.WriteInt16(Convert.ToInt16(value));
            if (value is string)
                stream.WriteString(Convert.ToString(value));
        }

        /// <summary>
        /// Swaps adjacent bytes in place and returns the same array, so the caller's buffer
        /// changes; with an odd length the last byte stays put.
        /// </summary>
        internal static byte[] Inverse(this byte[] source)
        {
            for (int i = 0; i < source.Length - 1; i += 2)
            {
                var @byte = source[i];
                source[i] = source[i + 1];
                source[i + 1] = @byte;
            }
            return source;
        }
    }
}
