/*
 * Extension methods that write and read primitive values, nullable values and strings on a Stream
 * in the BitConverter byte layout of the running machine. Each writer returns the number of bytes
 * it wrote, so callers can sum sizes. Readers consume the same widths and must run in the order
 * the values were written. Nullable forms reserve a sentinel for null, and WriteCount and
 * ReadCount pair a count with a check value that depends on the stream position.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Welnovel.Analytic3
{
    // ReSharper disable once InconsistentNaming ( для того чтобы не затенять ексловы)
    public static class StreamExtension
    {
        /// <summary>
        /// Reports the array length, which the typed writers below pass on as their byte count.
        /// </summary>
        public static int Write(this Stream stream, byte[] value)
        {
            stream.Write(value, 0, value.Length);
            return value.Length;
        }

        /// <summary>
        /// Reads until count bytes are read; at end of stream the unread tail of the array stays
        /// zero.
        /// </summary>
        public static byte[] Read(this Stream stream, int count)
        {
            var bytes = new byte[count];
            var offset = 0;
            // Stream.Read may return fewer bytes than asked, so the loop keeps reading until count
            // bytes arrive or a read returns nothing.
            while (offset < count)
            {
                var read = stream.Read(bytes, offset, count - offset);
                if (read <= 0)
                    break;
                offset += read;
            }
            return bytes;
        }

        public static int WriteShort(this Stream stream, short value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }

        public static short ReadShort(this Stream stream)
        {
            return BitConverter.ToInt16(stream.Read(2), 0);
        }

        public static int WriteUShort(this Stream stream, UInt16 value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }

        public static UInt16 ReadUShort(this Stream stream)
        {
            return BitConverter.ToUInt16(stream.Read(2), 0);
        }

        public static int WriteULong(this Stream stream, ulong value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }

        public static ulong ReadULong(this Stream stream)
        {
            return BitConverter.ToUInt64(stream.Read(8), 0);
        }

        public static int WriteLong(this Stream stream, long value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }

        public static long ReadLong(this Stream stream)
        {
            return BitConverter.ToInt64(stream.Read(8), 0);
        }

        /// <returns>вызваращет также и length элемента</returns>
        public static int WriteUInt(this Stream stream, UInt32 value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }

        public static UInt32 ReadUInt(this Stream stream)
        {
            return BitConverter.ToUInt32(stream.Read(4), 0);
        }

        public static int WriteInt(this Stream stream, int value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }

        public static int ReadInt(this Stream stream)
        {
            return BitConverter.ToInt32(stream.Read(4), 0);
        }

        /// <summary>
        /// Writes the value, then the value XOR the position reached after the first int; the left
        /// operand runs first, so that position is start + 4. Example: 5 written at position 0
        /// stores 5 and 5 ^ 4 = 1, returning 8.
        /// </summary>
        public static int WriteCount(this Stream stream, int value)
        {
            return stream.WriteInt(value) + stream.WriteInt(value ^ (int)stream.Position);
        }

        /// <summary>
        /// After reading res the position is again start + 4, so the second int must equal res XOR
        /// that position or an exception is thrown; this matches only when reading at the offset
        /// the pair was written.
        /// </summary>
        public static int ReadCount(this Stream stream)
        {
            int res = stream.ReadInt();
            if (((int)stream.Position ^ res) != stream.ReadInt())
                throw new Exception("");

            return res;
        }

        /// <summary>
        /// Null is stored as -2147483647, which ReadIntQ turns back into null.
        /// </summary>
        public static int WriteInt(this Stream stream, int? value)
        {
            return stream.WriteInt(value ?? -2147483647);
        }

        public static int? ReadIntQ(this Stream stream)
        {
            var res = BitConverter.ToInt32(stream.Read(4), 0);
            return res == -2147483647 ? null : new int?(res);
        }

        public static int WriteDouble(this Stream stream, double value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }

        public static double ReadDouble(this Stream stream)
        {
            return BitConverter.ToDouble(stream.Read(8), 0);
        }

        public static DateTime ReadDateTime(this Stream stream)
        {
            return System.DateTime.FromOADate(stream.ReadDouble());
        }

        /// <summary>
        /// Null is stored as NaN, and ReadDoubleQ maps any NaN to null.
        /// </summary>
        public static int WriteDouble(this Stream stream, double? value)
        {
            return stream.WriteDouble(value ?? double.NaN);
        }

        public static double? ReadDoubleQ(this Stream stream)
        {
            var val = BitConverter.ToDouble(stream.Read(8), 0);
            return double.IsNaN(val) ? null : new double?(val);
        }

        public static int WriteSByte(this Stream stream, sbyte value)
        {
            return stream.Write(new[] { (byte)value });
        }

        /// <summary>
        /// ReadByte returns -1 at end of stream, so the cast yields -1, which ReadBoolQ treats as
        /// null.
        /// </summary>
        public static sbyte ReadSByte(this Stream stream)
        {
            return (sbyte)stream.ReadByte();
        }

        public static int WriteUByte(this Stream stream, byte value)
        {
            return stream.Write(new[] { value });
        }

        /// <summary>
        /// At end of stream the -1 from ReadByte becomes 255.
        /// </summary>
        public static byte ReadUByte(this Stream stream)
        {
            return (byte)stream.ReadByte();
        }

        /// <summary>
        /// BitConverter encodes a bool as one byte, matching the single byte ReadBool takes.
        /// </summary>
        public static int WriteBool(this Stream stream, bool value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }

        public static bool ReadBool(this Stream stream)
        {
            return BitConverter.ToBoolean(stream.Read(1), 0);
        }

        public static int WriteChar(this Stream stream, char value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }

        public static char ReadChar(this Stream stream)
        {
            return BitConverter.ToChar(stream.Read(2), 0);
        }

        /// <summary>
        /// Writes a length prefix, then two bytes per char. compressed only picks a plain int
        /// prefix over the checked WriteCount pair; null and empty both write a zero count and read
        /// back as an empty string. Example: "ab" uncompressed returns 8 + 2 + 2 = 12.
        /// </summary>
        public static int WriteString(this Stream stream, string value, bool compressed = false)
        {
            return string.IsNullOrEmpty(value)
                       ? compressed
                             ? stream.WriteInt(0)
                             : stream.WriteCount(0)
                       : (compressed ? stream.WriteInt(value.Length) : stream.WriteCount(value.Length)) +
                         value.Sum(chr => stream.WriteChar(chr));
        }

        public static string ReadString(this Stream stream, bool compressed = false)
        {
            var count = compressed ? stream.ReadInt() : stream.ReadCount();
            string res = null;
            // For a checked count, a negative value or one larger than the remaining byte count
            // makes the method return null without reading.
            if (compressed || (count >= 0 && count <= (stream.Length - stream.Position)))
            {
                var builder = new StringBuilder();
                for (var i = 0; i < count; i++)
                    builder.Append(stream.ReadChar());
                res = builder.ToString();
                return res;
            }

            return res;
        }

        /// <summary>
        /// Null, true and false become the bytes -1, 1 and 0.
        /// </summary>
        public static int WriteBool(this Stream stream, bool? value)
        {
            return stream.WriteSByte(value == null ? (sbyte)-1 : (value.Value ? (sbyte)1 : (sbyte)0));
        }

        public static bool? ReadBoolQ(this Stream stream)
        {
            sbyte val = stream.ReadSByte();
            return val == -1 ? null : new bool?(val != 0);
        }

        public static int WriteFloat(this Stream stream, float value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }

        public static float ReadFloat(this Stream stream)
        {
            return BitConverter.ToSingle(stream.Read(4), 0);
        }
    }
}
