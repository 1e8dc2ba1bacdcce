/*
 * Small extension helpers used by the storage code: null tests, invariant number formatting, range
 * checks and clamping, and paired Write/Read methods that put primitive values on a Stream with
 * BitConverter in the machine's byte order. Each writer returns the number of bytes it wrote, so
 * composite writers such as WriteString can add the sizes up. Nullable values are stored with a
 * sentinel (int.MinValue + 1, NaN, or -1 for bool). A reader must use the matching Q method to
 * turn that sentinel back into null.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Welnovel.A4MSD.Model.Classes;

namespace Welnovel.A4MSD.Data.StoreUtils
{
    /// <summary>
    /// Некоторые вспомогательные функции
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// An extension on object, so it can be called on a null reference without throwing; a
        /// value type passed in is boxed and is never null.
        /// </summary>
        public static bool IsNull(this Object value)
        {
            return (value == null);
        }
        public static bool IsNotNull(this Object value)
        {
            return !IsNull(value);
        }
        
        /// <summary>
        /// Shorthand for the overload below with the invariant culture.
        /// </summary>
        public static String ToString(double value)
        {
            return ToString(value, null);
        }
        public static String ToString(double value, IFormatProvider provider)
        {
            // The provider affects only NaN and infinity text; every finite number is formatted
            // with the invariant culture regardless of the provider.
            if (IsNull(provider))
                provider = CultureInfo.InvariantCulture;
            // NaN and infinities use the provider's symbols. The next branch catches only zero,
            // including -0.0, which comes out as "0" instead of "-0".
            if (double.IsNaN(value) || double.IsInfinity(value))
                return value.ToString(provider);
            else if (Math.Abs(value) < double.Epsilon)
                return "0";
            else
            {
                // преобразуем в строку со значимыми цифрами
                var text = value.ToString("F20", CultureInfo.InvariantCulture);
                // удаляем лишние нули, а также точку если после неё остались только нули
                var index = text.Length - 1;
                // Walk back from the end over trailing zeros; on reaching the point, drop it too
                // and stop. Example: 1.5 formats as "1.50000000000000000000" and trims to "1.5",
                // and 3 formats as "3.000…" and trims to "3".
                while (index > 0)
                {
                    var x = text[index];
                    if (x == '.')
                    {
                        index--;
                        break;
                    }
                    if (text[index] != '0')
                        break;
                    index--;
                }
                // index now points at the last character to keep.
                return text.Substring(0, index + 1);
            }
        }

        /// <summary>
        /// Получеить не "None" значения перечисления
        /// </summary>
        public static Array GetValues(Type enumType)
        {
            if (IsNull(enumType))
                return null;
            // The first member is dropped; Enum.GetValues orders members by their unsigned binary
            // value. The result is an object array of boxed members, not an array of the enum
            // type.
            var data = Enum.GetValues(enumType);
            var values = new Object[data.Length - 1];
            Array.Copy(data, 1, values, 0, data.Length - 1);
            return values;
        }

        /// <summary>
        /// Функция проверяет, находится ли значение в заданых пределах
        /// </summary>
        /// <param name="value">оно</param>
        /// <param name="min">начальное значение</param>
        /// <param name="max">конечное значение</param>
        public static bool In(this int value, int min, int max)
        {
            // Bounds may be given in either order and both ends are inclusive, so 5.In(10, 5) is
            // true.
            if (min > max)
            {
                var x = min;
                min = max;
                max = x;
            }
            return min <= value && value <= max;
        }
        /// <summary>
        /// Функция проверяет, находится ли значение в заданых пределах
        /// </summary>
        /// <param name="value">она</param>
        /// <param name="min">начальное значение</param>
        /// <param name="max">конечное значение</param>
        public static bool In(this int value, long min, long max)
        {
            if (min > max)
            {
                var x = min;
                min = max;
                max = x;
            }
            // A negative value is rejected even when min is negative. ReadString calls count.In(0,
            // remaining), so a negative stored length makes it return null.
            if (value < 0)
                return false;
            long lvalue = value;
            return min <= lvalue && lvalue <= max;
        }
        public static void GetMinMax<T>(T value1, T value2, out T min, out T max) where T : IComparable<T>
        {
            // Only when value1 compares greater are the values swapped; on a tie value1 becomes
            // min.
            if (value1.CompareTo(value2) > 0)
            {
                min = value2;
                max = value1;
            }
            else
            {
                min = value1;
                max = value2;
            }
        }
        /// <summary>
        /// Функция проверяет, находится ли значение в заданых пределах
        /// </summary>
        /// <param name="value">она</param>
        /// <param name="min">начальное значение</param>
        /// <param name="max">конечное значение</param>
        public static bool In(this double value, double min, double max)
        {
            // min and max are reused as the out targets, so they are swapped in place when given
            // in reverse order. A NaN value fails both comparisons and returns false.
            GetMinMax(min, max, out min, out max);
            return min <= value && value <= max;
        }
        /// <summary>
        /// Clamps into the inclusive range: with bounds 0 and 10, 12 gives 10 and -3 gives 0. A NaN
        /// value passes through unchanged because both comparisons are false.
        /// </summary>
        public static double MakeIn(this double value, double min, double max)
        {
            GetMinMax(min, max, out min, out max);
            if (value < min)
                value = min;
            if (value > max)
                value = max;
            return value;
        }


        /// <summary>
        /// Returns the byte count so callers can sum the sizes of composite records.
        /// </summary>
        public static int Write(this Stream stream, byte[] value)
        {
            stream.Write(value, 0, value.Length);
            return value.Length;
        }
        public static byte[] Read(this Stream stream, int count)
        {
            var result = new byte[count];
            stream.Read(result, 0, count);
            return result;
        }
        public static int WriteUShort(this Stream stream, ushort value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }
        public static ushort ReadUShort(this Stream stream)
        {
            var data = stream.Read(2);
            return BitConverter.ToUInt16(data, 0);
        }
        public static int WriteUInt(this Stream stream, uint value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }
        public static uint ReadUInt(this Stream stream)
        {
            var data = stream.Read(4);
            return BitConverter.ToUInt32(data, 0);
        }
        public static int WriteInt(this Stream stream, int value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }
        public static int ReadInt(this Stream stream)
        {
            var data = stream.Read(4);
            return BitConverter.ToInt32(data, 0);
        }
        /// <summary>
        /// A null is written as int.MinValue + 1, and ReadIntQ maps that value back to null, so
        /// that exact integer cannot round-trip as a number.
        /// </summary>
        public static int WriteInt(this Stream stream, int? value)
        {
            return stream.WriteInt(value ?? int.MinValue + 1);
        }
        public static int? ReadIntQ(this Stream stream)
        {
            var data = stream.Read(4);
            var value = BitConverter.ToInt32(data, 0);
            return value == int.MinValue + 1 ? null : (int?)value;
        }

        public static int WriteDouble(this Stream stream, double value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }
        public static double ReadDouble(this Stream stream)
        {
            var data = stream.Read(8);
            return BitConverter.ToDouble(data, 0);
        }
        /// <summary>
        /// A null is stored as NaN, and ReadDoubleQ returns null for any NaN it reads.
        /// </summary>
        public static int WriteDouble(this Stream stream, double? value)
        {
            return stream.WriteDouble(value ?? double.NaN);
        }
        public static double? ReadDoubleQ(this Stream stream)
        {
            var data = stream.Read(8);
            var result = BitConverter.ToDouble(data, 0);
            return double.IsNaN(result) ? null : (double?)result;
        }

        public static int WriteSByte(this Stream stream, sbyte value)
        {
            return stream.Write(new[] { (byte)value });
        }
        /// <summary>
        /// ReadByte gives -1 at the end of the stream, which becomes -1 here and 255 in ReadUByte.
        /// </summary>
        public static sbyte ReadSByte(this Stream stream)
        {
            return (sbyte)stream.ReadByte();
        }
        public static int WriteUByte(this Stream stream, byte value)
        {
            return stream.Write(new[] { value });
        }
        public static byte ReadUByte(this Stream stream)
        {
            return (byte)stream.ReadByte();
        }

        /// <summary>
        /// BitConverter writes a bool as one byte, 1 or 0. The nullable overload below uses a
        /// signed byte with -1 for null instead.
        /// </summary>
        public static int WriteBool(this Stream stream, bool value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }
        public static bool ReadBool(this Stream stream)
        {
            var data = stream.Read(1);
            return BitConverter.ToBoolean(data, 0);
        }
        public static int WriteChar(this Stream stream, char value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }
        public static char ReadChar(this Stream stream)
        {
            var data = stream.Read(2);
            return BitConverter.ToChar(data, 0);
        }
        /// <summary>
        /// Stores the length in UTF-16 code units as an int, then the UTF-16 little-endian bytes.
        /// Null and empty both store a zero length, and ReadString returns an empty string for
        /// that.
        /// </summary>
        public static int WriteString(this Stream stream, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return stream.WriteInt(0);
            }
            else
            {
                return stream.WriteInt(value.Length) +
                       stream.Write(Encoding.Unicode.GetBytes(value));
            }
        }
        public static string ReadString(this Stream stream)
        {
            var count = stream.ReadInt();
            // A negative length, or one greater than the bytes left in the stream, returns null
            // after the length has been read.
            if (!count.In(0, stream.Length - stream.Position))
                return null;
            // Each character takes two bytes, so a stored length of 3 reads 6 bytes.
            var data = new byte[count * 2];
            stream.Read(data, 0, data.Length);
            return Encoding.Unicode.GetString(data);
        }
        public static int WriteBool(this Stream stream, bool? value)
        {
            return stream.WriteSByte(value == null ? (sbyte)-1 : (value.Value ? (sbyte)1 : (sbyte)0));
        }
        /// <summary>
        /// Reverses WriteBool(bool?): -1 is null and any other nonzero value is true.
        /// </summary>
        public static bool? ReadBoolQ(this Stream stream)
        {
            var value = stream.ReadSByte();
            return value == -1 ? null : (bool?)(value != 0);
        }

        public static int WriteFloat(this Stream stream, float value)
        {
            return stream.Write(BitConverter.GetBytes(value));
        }
        public static float ReadFloat(this Stream stream)
        {
            var data = stream.Read(4);
            return BitConverter.ToSingle(data, 0);
        }
    }
}
