using System;
using System.IO;
using System.Linq;
using System.Text;
using Welnovel.Analytic31.CommonClasses.Properties;

namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// Содержит в себе доп.функционал для <see cref="Stream"/>
    /// </summary>
    public static class StreamExtension
    {
        /// <summary>
        /// Записывает в поток <paramref name="value"/>
        /// </summary>
        /// <requires>stream</requires>
        public static int Write(this Stream stream, byte[] value)
        {
            // Returns the byte count so callers can add up the sizes they write.
            stream.Write(value, 0, value.Length);
            return value.Length;
        }

        /// <summary>
        /// Читает из потока массив из <paramref name="count"/> байт.
        /// </summary>
        /// <param name="stream">Поток</param>
        /// <param name="count">Количество байт</param>
        public static byte[] Read(this Stream stream, int count)
        {
            var value = new byte[count];
            // Reads until count bytes are read; at end of stream the missing bytes stay zero.
            var offset = 0;
            while (offset < count)
            {
                var read = stream.Read(value, offset, count - offset);
                if (read <= 0)
                    break;
                offset += read;
            }
            return value;
        }

        /// <summary>
        /// Записывает в поток <paramref name="value"/>
        /// </summary>
        /// <requires>stream</requires>
        public static int WriteShort(this Stream stream, short value)
        {
           // BitConverter uses machine byte order, so data only reads back correctly on a machine
           // with the same endianness.
           return stream.Write(BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Читает из потока Short
        /// </summary>
        public static short ReadShort(this Stream stream)
        {
            return BitConverter.ToInt16(stream.Read(sizeof(short)), 0);
        }

         /// <summary>
        /// Записывает в поток <paramref name="value"/>
        /// </summary>
        /// <requires>stream</requires>
        public static int WriteUShort(this Stream stream, ushort value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Читает из потока UShort
        /// </summary>
        public static ushort ReadUShort(this Stream stream)
        {
            return BitConverter.ToUInt16(stream.Read(sizeof(ushort)), 0);
        }

        /// <summary>
        /// Записывает в поток <paramref name="value"/>
        /// </summary>
        /// <requires>stream</requires>
        public static int WriteULong(this Stream stream, ulong value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Читает из потока ULong
        /// </summary>
        public static ulong ReadULong(this Stream stream)
        {
            return BitConverter.ToUInt64(stream.Read(sizeof(ulong)), 0);
        }

        /// <summary>
        /// Записывает в поток <paramref name="value"/>
        /// </summary>
        /// <requires>stream</requires>
        public static int WriteLong(this Stream stream, long value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Читает из потока Long
        /// </summary>
        public static long ReadLong(this Stream stream)
        {
            return BitConverter.ToInt64(stream.Read(sizeof(long)), 0);
        }

        /// <summary>
        /// Записывает в поток <paramref name="value"/>
        /// </summary>
        /// <requires>stream</requires>
        public static int WriteUInt(this Stream stream, uint value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Читает из потока UInt
        /// </summary>
        public static uint ReadUInt(this Stream stream)
        {
            return BitConverter.ToUInt32(stream.Read(sizeof(uint)), 0);
        }

        /// <summary>
        /// Записывает в поток <paramref name="value"/>
        /// </summary>
        /// <requires>stream</requires>
        public static int WriteInt(this Stream stream, int value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Читает из потока Int
        /// </summary>
        public static int ReadInt(this Stream stream)
        {
            return BitConverter.ToInt32(stream.Read(sizeof (int)), 0);
        }

        /// <summary>
        /// Записывает в поток <paramref name="value"/> в формате значение + контрольная сумма
        /// </summary>
        /// <requires>stream</requires>
        public static int WriteCount(this Stream stream, int value)
        {
            // The check word is the value XORed with the position after the first int. A value of
            // 5 written at position 0 writes 5 and then 5^4=1.
            return stream.WriteInt(value) + stream.WriteInt(value ^ (int) stream.Position);
        }

        /// <summary>
        /// Читает из потока число + контрольная сумма. Если контрольные суммы не совпадают - надет исключение
        /// </summary>
        public static int ReadCount(this Stream stream)
        {
            var val1 = stream.ReadInt();
            // The position is taken before reading the check word so that it matches what
            // WriteCount used.
            var curPos = (int) stream.Position;
            var val2 = stream.ReadInt();
            // A mismatch means the bytes or the stream offset are corrupted.
            if (val1 != (val2 ^ curPos))
                throw new Analytic31Exception(Resources.StreamExtension_ReadCount_Ошибка_при_чтении_Count_из_потока__Возможно_данные_повреждены);
            return val1;
        }

        /// <summary>
        /// Записывает в поток <paramref name="value"/> с учетом того, что value может быть равно "null"
        /// </summary>
        /// <requires>stream</requires>
        public static int WriteInt(this Stream stream, int? value)
        {
            // int.MinValue+1 marks null, so a real value equal to it reads back as null.
            return stream.WriteInt(value == null ? int.MinValue + 1 : value.Value);
        }

        /// <summary>
        /// Читает из потока Int с учетом того, что в него могло быть записано null
        /// </summary>
        public static int? ReadIntQ(this Stream stream)
        {
            var res = BitConverter.ToInt32(stream.Read(sizeof(int)), 0);
            // Mirrors the null marker used by WriteInt(int?).
            return res != int.MinValue + 1 ? (int?) res : null;
        }

        /// <summary>
        /// Записывает в поток <paramref name="value"/>
        /// </summary>
        /// <requires>stream</requires>
        public static int WriteDouble(this Stream stream, double value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Читает из потока Double
        /// </summary>
        public static double ReadDouble(this Stream stream)
        {
            return BitConverter.ToDouble(stream.Read(sizeof(double)), 0);
        }

        /// <summary>
        /// Читает из потока DateTime
        /// </summary>
        public static DateTime ReadDateTime(this Stream stream)
        {
            // No matching writer here; the double is taken as an OLE Automation date.
            return DateTime.FromOADate(stream.ReadDouble());
        }

        /// <summary>
        /// Записывает в поток <paramref name="value"/> с учетом того, что value может быть равно "null"
        /// </summary>
        /// <requires>stream</requires>
        public static int WriteDouble(this Stream stream, double? value)
        {
            // NaN marks null, so a real NaN reads back as null.
            return stream.WriteDouble(value == null ? Double.NaN : value.Value);
        }

        /// <summary>
        /// Читает из потока Double  с учетом того, что в него могло быть записано null
        /// </summary>
        public static double? ReadDoubleQ(this Stream stream)
        {
            var res = BitConverter.ToDouble(stream.Read(sizeof(double)), 0);
            return !double.IsNaN(res) ? res : (double?)null;
        }

        /// <summary>
        /// Записывает в поток <paramref name="value"/>
        /// </summary>
        /// <requires>stream</requires>
        public static int WriteSByte(this Stream stream, sbyte value)
        {
            return stream.Write(new[] { (byte)value });
        }

        /// <summary>
        /// Читает из потока SByte
        /// </summary>
        public static sbyte ReadSByte(this Stream stream)
        {
            // ReadByte returns -1 at end of stream, which casts to -1.
            return (sbyte)stream.ReadByte();
        }

        /// <summary>
        /// Записывает в поток <paramref name="value"/>
        /// </summary>
        /// <requires>stream</requires>
        public static int WriteUByte(this Stream stream, byte value)
        {
            return stream.Write(new[] { value });
        }

        /// <summary>
        /// Читает из потока UByte
        /// </summary>
        public static byte ReadUByte(this Stream stream)
        {
            // At end of stream the -1 from ReadByte becomes 255.
            return (byte)stream.ReadByte();
        }

        /// <summary>
        /// Записывает в поток <paramref name="value"/>
        /// </summary>
        /// <requires>stream</requires>
        public static int WriteBool(this Stream stream, bool value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Читает из потока Boolean
        /// </summary>
        public static bool ReadBool(this Stream stream)
        {
            return BitConverter.ToBoolean(stream.Read(sizeof(bool)), 0);
        }

        /// <summary>
        /// Записывает в поток <paramref name="value"/>
        /// </summary>
        /// <requires>stream</requires>
        public static int WriteChar(this Stream stream, char value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Читает из потока Char
        /// </summary>
        public static char ReadChar(this Stream stream)
        {
            return BitConverter.ToChar(stream.Read(sizeof(char)), 0);
        }

        /// <summary>
        /// Записывает в поток <paramref name="value"/>
        /// </summary>
        /// <requires>stream</requires>
        public static int WriteString(this Stream stream, string value, bool compressed = false)
        {
            // Null and empty are both written as length 0 and read back as an empty string.
            // Compressed mode writes a plain int length without the check word, and each char
            // takes 2 bytes.
            return
                  String.IsNullOrEmpty(value)
                      ? (compressed ? stream.WriteInt(0) : stream.WriteCount(0))
                      : (
                        (compressed ? stream.WriteInt(value.Length) : stream.WriteCount(value.Length))
                        + value.Sum(chr => stream.WriteChar(chr)));
        }

        /// <summary>
        /// Записывает строку в кодировке utf8
        /// </summary>
        public static int WriteStringEx(this Stream stream, string value)
        {
            if (String.IsNullOrEmpty(value))
                return stream.WriteCount(0);

            var bytes = Encoding.UTF8.GetBytes(value);
            // The length counts UTF-8 bytes, not chars.
            return stream.WriteCount(bytes.Length) + stream.Write(bytes);
        }

        /// <summary>
        /// Читает из потока <paramref name="stream"/> строку
        /// </summary>
        public static string ReadString(this Stream stream, bool compressed = false)
        {
           var size = compressed ? stream.ReadInt() : stream.ReadCount();

           string res = null;
           // The uncompressed length is only checked against the remaining bytes. If the check
           // fails the result is null; compressed mode skips the check.
           if ((compressed || (size >= 0 && size <= stream.Length - stream.Position)))
            {
                var builder = new StringBuilder();
                for (var i = 0; i < size; i++)
                    builder.Append(stream.ReadChar());
                res = builder.ToString();   
            }
            return res;
        }

        /// <summary>
        /// Читает из потока строку в кодировке utf8
        /// </summary>
        public static string ReadStringEx(this Stream stream)
        {
            var size = stream.ReadCount();
            // Matches WriteStringEx, which writes 0 for both null and empty, so both read back as
            // empty.
            if (size == 0)
                return string.Empty;

            if (size < 0 || size > stream.Length - stream.Position)
                throw new Analytic31Exception(Resources.StreamExtension_ReadCount_Ошибка_при_чтении_Count_из_потока__Возможно_данные_повреждены);

            var arr = stream.Read(size);


            return Encoding.UTF8.GetString(arr);
        }

        /// <summary>
        /// Записывает в поток <paramref name="value"/>  с учетом того, что value может быть равно "null"
        /// </summary>
        /// <requires>stream</requires>
        public static int WriteBool(this Stream stream, bool? value)
        {
            // One signed byte: -1 for null, 1 for true, 0 for false.
            var val = (value == null) ? (sbyte)-1 : value.Value ? (sbyte)1 : (sbyte)0;
            return stream.WriteSByte(val);
        }

        /// <summary>
        /// Читает из потока Bool  с учетом того, что в него могло быть записано null
        /// </summary>
        public static bool? ReadBoolQ(this Stream stream)
        {
            var value = stream.ReadSByte();
            // Any non-zero byte other than -1 reads back as true.
            return value == -1 ? null : (bool?)(value != 0);
        }

        /// <summary>
        /// Записывает в поток <paramref name="value"/>
        /// </summary>
        /// <param name="stream">Поток</param>
        /// <param name="value">Записываемое значение</param>
        public static int WriteFloat(this Stream stream, float value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Читает из потока Float
        /// </summary>
        /// <param name="stream">Поток</param>
        /// <returns>Прочитанное значение</returns>
        public static float ReadFloat(this Stream stream)
        {
            return BitConverter.ToSingle(stream.Read(sizeof(float)), 0);
        }
    }
}
