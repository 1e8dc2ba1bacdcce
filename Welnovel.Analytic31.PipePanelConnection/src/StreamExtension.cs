using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Welnovel.Analytic31.PipePanelConnection
{
    /// <summary>
    /// Расширения для чтения/записи данных в сериализированном потоке через NamedPipe.
    /// </summary>
    public static class StreamExtension
    {

        /// <summary>
        /// Записывает вектор byte в поток.
        /// </summary>
        public static int Write(this Stream stream, byte[] value)
        {
            // Returns the number of bytes written, so callers can add up the size of a record they
            // build from several writes.
            stream.Write(value, 0, value.Length);
            return value.Length;
        }

        /// <summary>
        /// Читает указанное количество байт в вектор для последующего его использования.
        /// </summary>
        public static byte[] Read(this Stream stream, int count)
        {
            byte[] bytes = new byte[count];
            // Reads until count bytes are read; at end of stream the missing bytes stay zero.
            var offset = 0;
            while (offset < count)
            {
                var read = stream.Read(bytes, offset, count - offset);
                if (read <= 0)
                    break;
                offset += read;
            }
            return bytes;
        }

        #region integral

        /// <summary>
        /// Записывает в поток значение типа <code>short</code>.
        /// </summary>
        public static int WriteShort(this Stream stream, short value)
        {
            // BitConverter uses the byte order of the machine, so both ends of the pipe have to
            // run with the same byte order.
            return Write(stream, BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Читает из потока значение типа <code>short</code>.
        /// </summary>
        public static short ReadShort(this Stream stream)
        {
            return BitConverter.ToInt16(Read(stream, 2), 0);
        }

        /// <summary>
        /// Записывает в поток значение типа <code>ushort</code>.
        /// </summary>
        public static int WriteUShort(this Stream stream, ushort value)
        {
            return Write(stream, BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Читает из потока значение типа <code>ushort</code>.
        /// </summary>
        public static ushort ReadUShort(this Stream stream)
        {
            return BitConverter.ToUInt16(Read(stream, 2), 0);
        }

        /// <summary>
        /// Записывает в поток значение типа <code>ulong</code>.
        /// </summary>
        public static int WriteULong(this Stream stream, ulong value)
        {
            return Write(stream, BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Читает из потока значение типа <code>ulong</code>.
        /// </summary>
        public static ulong ReadULong(this Stream stream)
        {
            return BitConverter.ToUInt64(Read(stream, 8), 0);
        }

        /// <summary>
        /// Записывает в поток значение типа <code>long</code>.
        /// </summary>
        public static int WriteLong(this Stream stream, long value)
        {
            return Write(stream, BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Читает из потока значение типа <code>long</code>.
        /// </summary>
        public static long ReadLong(this Stream stream)
        {
            return BitConverter.ToInt64(Read(stream, 8), 0);
        }

        /// <summary>
        /// Записывает в поток значение типа <code>uint</code>.
        /// </summary>
        public static int WriteUInt(this Stream stream, uint value)
        {
            return Write(stream, BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Читает из потока значение типа <code>uint</code>.
        /// </summary>
        public static uint ReadUInt(this Stream stream)
        {
            return BitConverter.ToUInt32(Read(stream, 4), 0);
        }

        /// <summary>
        /// Записывает в поток значение типа <code>int</code>.
        /// </summary>
        public static int WriteInt(this Stream stream, int value)
        {
            return Write(stream, BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Читает из потока значение типа <code>int</code>.
        /// </summary>
        public static int ReadInt(this Stream stream)
        {
            return BitConverter.ToInt32(Read(stream, 4), 0);
        }

        /// <summary>
        /// Записывает в поток значение типа <code>int</code>
        /// с добавлением контрольного значения.
        /// </summary>
        public static int WriteCount(this Stream stream, int value)
        {
            // The check word is the value XORed with the stream position after the first int. For
            // example, writing 5 at position 0 gives a position of 4, so the second int is 5 ^ 4 =
            // 1.
            return
                stream.WriteInt(value)
                + stream.WriteInt(value ^ (int)stream.Position);
        }

        /// <summary>
        /// Читает из потока значение типа <code>int</code> и контрольное значение,
        /// сверяет их с учётом текущей позиции и, если они согласуются,
        /// возвращает прочитанное значение, в противном случае выбрасывает исключение.
        /// </summary>
        public static int ReadCount(this Stream stream)
        {
            // Every change to the layout in WriteCount has to be matched here: the value, then the
            // position, then the XORed check word.
            int val1 = stream.ReadInt();
            // The position is taken after the value has been read, which is the same point where
            // WriteCount took it. Any bytes added in between would make the check fail.
            int val2 = (int)stream.Position;
            if ((val1 ^ val2) != stream.ReadInt())
                throw new Exception("");
            return val1;
        }

        /// <summary>
        /// Записывает в поток значение типа <code>int?</code>.
        /// </summary>
        public static int WriteInt(this Stream stream, int? value)
        {
            // A null is stored as int.MinValue + 1. That means a real value equal to it cannot be
            // told apart from null when it is read back.
            return stream.WriteInt(value ?? int.MinValue + 1);
        }

        /// <summary>
        /// Читает из потока значение типа <code>int?</code>.
        /// </summary>
        public static int? ReadIntQ(this Stream stream)
        {
            var v = BitConverter.ToInt32(Read(stream, 4), 0);
            // Must use the same marker value as WriteInt(int?).
            return (v == int.MinValue + 1) ? (int?)null : v;
        }

        /// <summary>
        /// Записывает в поток значение типа <code>double</code>.
        /// </summary>
        public static int WriteDouble(this Stream stream, double value)
        {
            return Write(stream, BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Читает из потока значение типа <code>double</code>.
        /// </summary>
        public static double ReadDouble(this Stream stream)
        {
            return BitConverter.ToDouble(Read(stream, 8), 0);
        }

        public static DateTime ReadDateTime(this Stream stream)
        {
            // The date is sent as an OLE Automation date inside a double. FromOADate throws if the
            // value is outside the range it supports.
            return DateTime.FromOADate(stream.ReadDouble());
        }

        /// <summary>
        /// Записывает в поток значение типа <code>double?</code>.
        /// </summary>
        public static int WriteDouble(this Stream stream, double? value)
        {
            // A null is sent as NaN, so a real NaN value comes back as null.
            return stream.WriteDouble(value ?? double.NaN);
        }

        /// <summary>
        /// Читает из потока значение типа <code>double?</code>.
        /// </summary>
        public static double? ReadDoubleQ(this Stream stream)
        {
            var v = BitConverter.ToDouble(Read(stream, 8), 0);
            return double.IsNaN(v) ? (double?)null : v;
        }

        /// <summary>
        /// Записывает в поток значение типа <code>sbyte</code>.
        /// </summary>
        public static int WriteSByte(this Stream stream, sbyte value)
        {
            return stream.Write(new[] { (byte)value });
        }

        /// <summary>
        /// Читает из потока значение типа <code>sbyte</code>.
        /// </summary>
        public static sbyte ReadSByte(this Stream stream)
        {
            // ReadByte returns -1 at the end of the stream, and the cast turns that into -1 here,
            // which is also the null marker used by ReadBoolQ.
            return (sbyte)stream.ReadByte();
        }

        /// <summary>
        /// Записывает в поток значение типа <code>byte</code>.
        /// </summary>
        public static int WriteUByte(this Stream stream, byte value)
        {
            return stream.Write(new[] { value });
        }

        /// <summary>
        /// Читает из потока значение типа <code>byte</code>.
        /// </summary>
        public static byte ReadUByte(this Stream stream)
        {
            // At the end of the stream the -1 from ReadByte becomes 255.
            return (byte)stream.ReadByte();
        }

        /// <summary>
        /// Записывает в поток значение типа <code>bool</code>.
        /// </summary>
        public static int WriteBool(this Stream stream, bool value)
        {
            // BitConverter writes a bool as a single byte, 1 or 0.
            return Write(stream, BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Читает из потока значение типа <code>bool</code>.
        /// </summary>
        public static bool ReadBool(this Stream stream)
        {
            return BitConverter.ToBoolean(Read(stream, 1), 0);
        }

        /// <summary>
        /// Записывает в поток значение типа <code>char</code>.
        /// </summary>
        public static int WriteChar(this Stream stream, char value)
        {
            // Each char is written as two bytes (one UTF-16 code unit), so a string takes 2 bytes
            // per character plus its length prefix.
            return Write(stream, BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Читает из потока значение типа <code>char</code>.
        /// </summary>
        public static char ReadChar(this Stream stream)
        {
            return BitConverter.ToChar(Read(stream, 2), 0);
        }

        /// <summary>
        /// Записывает в поток значение типа <code>string</code>.
        /// </summary>
        public static int WriteString(this Stream stream, string value, bool compressed = false)
        {
            // Null and empty strings are both written with a length of 0, so either one reads back
            // as an empty string. When compressed is false, the length is stored with a check word
            // (8 bytes); when it is true, it is a plain int (4 bytes).
            return !string.IsNullOrEmpty(value)
                ? (!compressed ? stream.WriteCount(value.Length) : stream.WriteInt(value.Length))
                + value.Sum(chr => stream.WriteChar(chr))
                : (!compressed ? stream.WriteCount(0) : stream.WriteInt(0));
        }

        /// <summary>
        /// Читает из потока значение типа <code>string</code>.
        /// </summary>
        public static string ReadString(this Stream stream, bool compressed = false)
        {
            // The compressed flag must match the one used when the string was written, or the
            // length prefix will be read wrongly.
            int cnt = !compressed ? stream.ReadCount() : stream.ReadInt();
            string text = null;
            // In checked mode, a length that is negative or larger than the bytes left returns
            // null without reading the characters. This test counts characters against bytes, so
            // it is looser than the real size of 2 bytes per character. Compressed mode reads
            // without checking the length.
            if (compressed || (cnt >= 0 && cnt <= stream.Length - stream.Position))
            {
                var builder = new StringBuilder();
                for (int i = 0; i < cnt; i++)
                    builder.Append(stream.ReadChar());
                text = builder.ToString();
            }
            return text;
        }

        /// <summary>
        /// Записывает в поток значение типа <code>bool?</code>.
        /// </summary>
        public static int WriteBool(this Stream stream, bool? value)
        {
            // A bool? takes one signed byte: -1 means null, 1 means true, 0 means false.
            return stream.WriteSByte((sbyte)(!value.HasValue ? -1 : value.Value ? 1 : 0));
        }

        /// <summary>
        /// Читает из потока значение типа <code>bool?</code>.
        /// </summary>
        public static bool? ReadBoolQ(this Stream stream)
        {
            var v = stream.ReadSByte();
            // Any byte other than -1 or 0 reads as true.
            return (v == -1) ? (bool?)null : (v != 0);
        }

        /// <summary>
        /// Записывает в поток значение типа <code>float</code>.
        /// </summary>
        public static int WriteFloat(this Stream stream, float value)
        {
            return Write(stream, BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Читает из потока значение типа <code>float</code>.
        /// </summary>
        public static float ReadFloat(this Stream stream)
        {
            return BitConverter.ToSingle(Read(stream, 4), 0);
        }

        #endregion

    }

}
