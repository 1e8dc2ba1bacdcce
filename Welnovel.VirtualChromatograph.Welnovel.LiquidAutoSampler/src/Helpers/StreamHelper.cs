/*
 * Stream extension methods that encode and decode the autosampler's binary layout. They handle
 * fixed-width UTF-8 strings, big-endian 16-bit values, 32-bit values stored as two big-endian
 * words with the low word first, fixed-point floats scaled by a coefficient, and one-byte
 * booleans. Each read method undoes its matching write. Addresses count 16-bit words, so GetAdress
 * and SetAddress convert between byte positions and word addresses.
 */
using System;
using System.IO;
using System.Linq;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    public static class StreamHelper
    {
        #region Read and Write Primitives

        public static string ReadString(this Stream stream, int length)
        {
            var bytes = new byte[length];

            stream.Read(bytes, 0, bytes.Length);

            return System.Text.Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// Always writes exactly length bytes: a null or empty value writes zeros, a shorter
        /// encoding is zero-padded, and a longer one is cut to its first length bytes.
        /// </summary>
        public static void WriteString(this Stream stream, int length, string value)
        {
            var bytes = string.IsNullOrEmpty(value) ? new byte[length] : System.Text.Encoding.UTF8.GetBytes(value);
            if (bytes.Length < length)
            {
                Array.Resize(ref bytes, length);
            }

            stream.Write(bytes, 0, length);
        }

        public static UInt16 ReadUShort(this Stream stream)
        {
            var value = new byte[2];

            stream.Read(value, 0, value.Length);

            // The bytes are big-endian, so they are reversed before BitConverter; for example 0x12
            // 0x34 reads as 0x1234.
            return BitConverter.ToUInt16(Enumerable.Reverse(value).ToArray(), 0);
        }

        public static void WriteUShort(this Stream stream, UInt16 value)
        {
            var bytes = BitConverter.GetBytes(value);//  Get array of bytes from value from 'C' format
            var bytes2 = Enumerable.Reverse(bytes).ToArray();// Convert values to byte BIG format

            stream.Write(bytes2, 0, bytes2.Length);
        }

        public static UInt32 ReadUInt32(this Stream stream)
        {
            var value = new byte[4];
            stream.Read(value, 0, value.Length);
            // Word-swapped order: stream bytes 56 78 12 34 are rearranged to 12 34 56 78 and
            // shifted in one by one, giving 0x12345678.
            var fixedValue = new[] {value[2], value[3], value[0], value[1]};
            UInt32 fValue = 0;
            foreach (var val in fixedValue)
            {
                fValue <<= 8;
                fValue += val;
            }
            return fValue;
        }

        public static void WriteUInt32(this Stream stream, UInt32 value)
        {
            var bytes = new byte[4];
            for (var i = 0; i < 4; i++)
            {
                bytes[i] = (byte)((value >> (i * 8)) & 0xFF);
            }
            // Inverse of ReadUInt32: the little-endian bytes 78 56 34 12 of 0x12345678 are
            // reordered to 56 78 12 34.
            bytes = new[] { bytes[1], bytes[0], bytes[3], bytes[2] };
            stream.Write(bytes, 0, bytes.Length);
        }

        public static float ReadFloat32(this Stream stream, float coef = 1.0f)
        {
            // Fixed point: a raw value of 1234 with coef 100 reads as 12.34.
            return (float) ReadUInt32(stream)/coef;
        }

        public static void WriteFloat32(this Stream stream, float value, float coef = 1.0f)
        {
            // The cast truncates, so 12.345 with coef 100 is stored as 1234.
            var convValue = (uint) (value*coef);
            WriteUInt32(stream, convValue);
        }

        public static float ReadFloat16(this Stream stream, float coeff = 1.0f)
        {
            return ReadUShort(stream)/coeff;
        }

        public static void WriteFloat16(this Stream stream, float value, float coeff = 1.0f)
        {
            // Unlike WriteFloat32, Convert.ToUInt16 rounds to the nearest value and throws
            // OverflowException outside 0–65535.
            WriteUShort(stream, Convert.ToUInt16((value*coeff)));
        }

        public static bool ReadBool(this Stream stream)
        {
            // Only byte 1 reads as true; any other byte, or -1 at end of stream, reads as false.
            return stream.ReadByte() == 1;
        }

        public static void WriteBool(this Stream stream, bool value)
        {
            stream.WriteByte(Convert.ToByte(value ? 1 : 0));
        }

        #endregion

        #region Stream Management

        public static UInt16 GetAdress(this Stream stream, UInt16 offset = 0)
        {
            // Gives the position in 16-bit words plus offset: position 10 with offset 256 gives
            // 261, and an odd position rounds down.
            return Convert.ToUInt16((stream.Position/2) + offset);
        }

        public static void SetAddress(this Stream stream, UInt16 address, UInt16 offset = 0)
        {
            stream.Position = (address - offset)*2;
        }

        #endregion

        #region Conversions

        public static string ToBase64(this Stream stream)
        {
            // Rewinds first so the whole stream is encoded; afterwards the position is left at the
            // end.
            stream.Position = 0;
            var bytes = new byte[stream.Length];
            stream.Read(bytes, 0, bytes.Length);
            return Convert.ToBase64String(bytes);
        }

        public static void FromBase64(this Stream stream, string source)
        {
            var bytes = Convert.FromBase64String(source);
            // Writes at the current position without rewinding, so Position has to be reset before
            // the data is read back.
            stream.Write(bytes, 0, bytes.Length);
        }

        #endregion
    }
}
