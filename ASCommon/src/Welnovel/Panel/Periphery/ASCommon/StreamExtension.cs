/*
 * Extension methods for a binary format over any Stream. Each WriteX puts a value's bytes at the
 * current position and returns how many it wrote, and the matching ReadX consumes the same number,
 * so data must be read back in the order and with the types it was written. Fixed-size values use
 * BitConverter in the machine's byte order, nullable values use sentinels, and lengths are stored
 * with a position-based check value.
 */
using System;
using System.IO;
using System.Text;

namespace Welnovel.Panel.Periphery.ASCommon
{
    public static class StreamExtension
    {
        private static readonly StringBuilder StringBuilder = new StringBuilder();

        public static int Write(this Stream stream, byte[] value)
        {
            stream.Write(value, 0, value.Length);
            // Returns the length so callers can sum the sizes of several fields.
            return value.Length;
        }

        public static byte[] Read(this Stream stream, int count)
        {
            byte[] res = new byte[count];
            // Reads until count bytes are read; bytes past the end of the stream stay zero in the
            // returned array.
            var offset = 0;
            while (offset < count)
            {
                var read = stream.Read(res, offset, count - offset);
                if (read <= 0)
                    break;
                offset += read;
            }
            return res;
        }

        public static int WriteShort(this Stream stream, short value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }

        public static short ReadShort(this Stream stream)
        {
            return BitConverter.ToInt16(stream.Read(2), 0);
        }

        public static int WriteUShort(this Stream stream, ushort value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }

        public static ushort ReadUShort(this Stream stream)
        {
            return BitConverter.ToUInt16(stream.Read(2), 0);
        }

        public static int Write3Byte(this Stream stream, int value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            // Only the first three of the four bytes are written; on a little-endian machine these
            // are the low 24 bits, so 0x123456 is written as 56 34 12 and any higher bits are
            // lost.
            stream.Write(bytes, 0, 3);
            return 3;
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

        public static int WriteUInt(this Stream stream, uint value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }

        public static uint ReadUInt(this Stream stream)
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

        public static int WriteCount(this Stream stream, int value)
        {
            // The left operand runs first, so the check value XORs the count with the position
            // just after it: count 5 at position 0 writes 5, then 5 ^ 4 = 1, eight bytes in all.
            return stream.WriteInt(value) + stream.WriteInt(value ^ (int)stream.Position);
        }

        public static int ReadCount(this Stream stream)
        {
            int value = stream.ReadInt();
            // Position is read after the first int, matching the writer, so data moved to another
            // offset fails this check and a plain Exception with an empty message is thrown.
            if ((value ^ (int)stream.Position) != stream.ReadInt())
                throw new Exception("");
            return value;
        }

        public static int WriteInt(this Stream stream, int? value)
        {
            // -2147483647 marks null, so a real value of -2147483647 also reads back as null
            // through ReadIntQ.
            return stream.WriteInt(value ?? -2147483647);
        }

        public static int? ReadIntQ(this Stream stream)
        {
            int value = BitConverter.ToInt32(stream.Read(4), 0);
            if (value == -2147483647)
                return null;
            return value;
        }


        public static int WriteDouble(this Stream stream, double value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }

        public static double ReadDouble(this Stream stream)
        {
            return BitConverter.ToDouble(stream.Read(8), 0);
        }

        public static int WriteDouble(this Stream stream, double? value)
        {
            // NaN marks null, so a real NaN also reads back as null through ReadDoubleQ.
            return stream.WriteDouble(value ?? double.NaN);
        }

        public static double? ReadDoubleQ(this Stream stream)
        {
            double value = BitConverter.ToDouble(stream.Read(8), 0);
            if (double.IsNaN(value))
                return null;
            return value;
        }


        public static int WriteSByte(this Stream stream, sbyte value)
        {
            return stream.Write(new byte[] { (byte)value });
        }

        public static sbyte ReadSByte(this Stream stream)
        {
            // ReadByte returns -1 at end of stream, which this cast keeps as -1.
            return (sbyte)stream.ReadByte();
        }

        public static int WriteEnum(this Stream stream, object val)
        {
            // The boxed enum must have int as its underlying type for this unboxing; only the low
            // byte is written, so 300 is stored as 44.
            return stream.Write(new byte[] { (byte)(int)val });
        }

        public static int ReadEnum(this Stream stream)
        {
            return stream.ReadByte();
        }

        public static int WriteUByte(this Stream stream, byte value)
        {
            return stream.Write(new byte[] {value});
        }

        public static byte ReadUByte(this Stream stream)
        {
            // At end of stream, the -1 from ReadByte becomes 255.
            return (byte)stream.ReadByte();
        }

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

        public static int WriteString(this Stream stream, string value)
        {
            if (String.IsNullOrEmpty(value))
                return stream.WriteCount(0);
            // The prefix counts chars, not bytes; UTF-16 little-endian takes two bytes per char,
            // so "ab" writes 8 prefix bytes plus 4 text bytes and returns 12. Null and empty are
            // both written as count 0 and read back as an empty string.
            return stream.WriteCount(value.Length) + stream.Write(Encoding.Unicode.GetBytes(value));
        }

        public static string ReadString(this Stream stream)
        {
            int count = stream.ReadCount();
            string res = null;
            // A count that is negative or larger than the bytes left returns null and leaves the
            // stream just after the prefix.
            if (count < 0 || count > stream.Length - stream.Position)
                return res;
            byte[] bytes = new byte[count << 1];
            stream.Read(bytes, 0, bytes.Length);
            return Encoding.Unicode.GetString(bytes);
        }

        public static int WriteBool(this Stream stream, bool? value)
        {
            // Stored in one byte as -1 for null, 1 for true and 0 for false.
            return stream.WriteSByte(value == null ? (sbyte)-1 : value.Value ? (sbyte)1 : (sbyte)0);
        }

        public static bool? ReadBoolQ(this Stream stream)
        {
            sbyte r = stream.ReadSByte();
            // The -1 returned at end of stream also reads as null.
            if (r == -1)
                return null;
            return r != 0;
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
