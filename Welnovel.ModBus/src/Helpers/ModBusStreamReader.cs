/*
 * Reads numbers and strings from a stream in Modbus register order, each the mirror of the
 * matching ModBusStreamWriter call. Every reader fills a fixed-size buffer through ReadFully and
 * hands it to ModBusBitConverter, which swaps each byte pair before decoding. The optional inverse
 * path reorders the bytes first, so the whole value is read big-endian. ReadValue dispatches on
 * the runtime type of a sample value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Welnovel.ModBus.Helpers
{
    public static class ModBusStreamReader
    {
        /// <summary>
        /// Loops because Stream.Read may return fewer bytes than asked; if the stream ends first,
        /// the unread tail of the buffer keeps its zeros and no error is raised.
        /// </summary>
        private static void ReadFully(Stream stream, byte[] buffer, int count)
        {
            var offset = 0;
            while (offset < count)
            {
                var read = stream.Read(buffer, offset, count - offset);
                if (read <= 0)
                    break;
                offset += read;
            }
        }

        /// <summary>
        /// Read int32 from stream with whith byte swaping in two bytes
        /// </summary>
        public static int ReadInt32(this Stream stream)
        {
            var buffer = new byte[4];
            // Reads repeat until the buffer is filled or the stream ends.
            ReadFully(stream, buffer, buffer.Length);
            return ModBusBitConverter.ToInt32(buffer);
        }

        public static Int16 ReadInt16(this Stream stream)
        {
            var buffer = new byte[2];
            ReadFully(stream, buffer, buffer.Length);
            return ModBusBitConverter.ToInt16(buffer);
        }

        public static UInt32 ReadUInt32(this Stream stream)
        {
            var buffer = new byte[4];
            ReadFully(stream, buffer, buffer.Length);
            return ModBusBitConverter.ToUInt32(buffer);
        }

        public static UInt16 ReadUInt16(this Stream stream)
        {
            var buffer = new byte[2];
            ReadFully(stream, buffer, buffer.Length);
            return ModBusBitConverter.ToUInt16(buffer);
        }

        /// <summary>
        /// On a little-endian host, bytes 11 22 33 44 decode as the bit pattern 0x33441122 by
        /// default, low register first; with inverse, reversing the buffer and swapping pairs
        /// (undone by the converter's own swap) yields 0x11223344, plain big-endian.
        /// </summary>
        public static float ReadSingle(this Stream stream, bool inverse = false)
        {
            var buffer = new byte[4];
            ReadFully(stream, buffer, buffer.Length);
            if (inverse)
                buffer = ModBusStreamWriter.Inverse(buffer.Reverse().ToArray());
            return ModBusBitConverter.ToSingle(buffer);
        }

        public static double ReadDouble(this Stream stream, bool inverse = false)
        {
            var buffer = new byte[8];
            ReadFully(stream, buffer, buffer.Length);
            if (inverse)
                buffer = ModBusStreamWriter.Inverse(buffer.Reverse().ToArray());
            return ModBusBitConverter.ToDouble(buffer);
        }

        /// <summary>
        /// Decodes exactly length bytes as UTF-8, so length counts bytes, not characters.
        /// </summary>
        public static string ReadString(this Stream stream, int length)
        {
            var buffer = new byte[length];
            ReadFully(stream, buffer, length);
            return Encoding.UTF8.GetString(buffer);
        }

        /// <summary>
        /// Same inverse handling as ReadSingle, over eight bytes.
        /// </summary>
        public static long ReadInt64(this Stream stream, bool inverse = false)
        {
            var buffer = new byte[8];
            ReadFully(stream, buffer, buffer.Length);
            if (inverse)
                buffer = ModBusStreamWriter.Inverse(buffer.Reverse().ToArray());
            return ModBusBitConverter.ToInt64(buffer);
        }

        /// <summary>
        /// The type of the value passed in selects the read, and the value is replaced by what is
        /// read. The string branch uses the UTF-8 byte count of the current string, as WriteValue
        /// writes it.
        /// </summary>
        public static void ReadValue(this Stream stream, ref object value)
        {
            // Types without a branch, such as long, bool or null, leave value unchanged and read
            // nothing.
            if (value is int)
                value = stream.ReadInt32();
            if (value is Int16)
                value = stream.ReadInt16();
            if (value is UInt32)
                value = stream.ReadUInt32();
            if (value is UInt16)
                value = stream.ReadUInt16();
            if (value is Single)
                value = stream.ReadSingle();
            if (value is Double)
                value = stream.ReadDouble();
            if (value is DateTime)
                value = DateTime.FromOADate(stream.ReadDouble());
            if (value is Enum)
            {
                // The enum is read as its numeric value in an Int16, as WriteValue writes it.
                var key = stream.ReadInt16();
                value = Enum.ToObject(value.GetType(), key);
            }
            // The current string only supplies the byte count, e.g. "abc" reads 3 bytes, so the
            // caller must pass a placeholder of the expected encoded length.
            if (value is string)
                value = stream.ReadString(Encoding.UTF8.GetByteCount((string)(value)));
        }
    }
}
