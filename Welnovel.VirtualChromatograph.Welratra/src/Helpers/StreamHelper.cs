/*
 * Extension methods that treat a stream as a block of 16-bit registers, two bytes per register,
 * each stored big-endian. A 32-bit integer spans two registers with the low word first, the same
 * layout ModBusHelper uses. The float helpers store scaled integers (value times a coefficient)
 * rather than IEEE floats. GetAdress and SetAddress convert between byte position and register
 * address, and the Base64 pair dumps or loads the raw bytes.
 */
using System;
using System.Linq;
using System.Text;

namespace Welnovel.VirtualChromatograph.Welratra.Helpers
{
    public static class StreamHelper
    {
        public static string ReadString(this System.IO.Stream stream, int length)
        {
            var bytes = new byte[length];
            // Stream.Read may return fewer bytes than asked for. Any bytes it does not fill stay
            // zero and decode as '\0' characters.
            stream.Read(bytes, 0, bytes.Length);
            return Encoding.ASCII.GetString(bytes);
        }

        public static void WriteString(this System.IO.Stream stream, int length, string value)
        {
            // A null or empty value writes length zero bytes. Array.Resize then pads a shorter
            // string with zeros and cuts a longer one, so exactly length bytes are always written.
            var bytes = string.IsNullOrEmpty(value) ? new byte[length] : Encoding.ASCII.GetBytes(value);
            Array.Resize(ref bytes, length);
            stream.Write(bytes, 0, length);
        }

        public static ushort ReadUShort(this System.IO.Stream stream)
        {
            var bytes = new byte[2];
            stream.Read(bytes, 0, bytes.Length);
            // The bytes are reversed because the register is big-endian while BitConverter reads
            // host order; this gives the right value on a little-endian host.
            return BitConverter.ToUInt16(bytes.Reverse().ToArray(), 0);
        }

        public static void WriteUShort(this System.IO.Stream stream, ushort value)
        {
            var bytes = BitConverter.GetBytes(value).Reverse().ToArray();
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Два ushort как единое значение. старший в регистре с большим номером.
        /// 
        /// </summary>
        /// <param name="stream">Поток из которого читаем</param>
        /// <returns>Целочисленное 4х байтное значение</returns>
        public static uint ReadUInt32(this System.IO.Stream stream)
        {
            var bytes = new byte[4];
            stream.Read(bytes, 0, bytes.Length);
            // The second register is the high word. Bytes {00,01,00,02} become {00,02,00,01},
            // which gives 0x00020001.
            var temp = new[] { bytes[2], bytes[3], bytes[0], bytes[1] };

            uint value = 0;
            foreach (var data in temp)
            {
                value <<= 8;
                value += data;
            }
            return value;
        }

        public static void WriteUInt32(this System.IO.Stream stream, uint value)
        {
            var bytes = new byte[4];
            for (var i = 0; i < 4; i++)
            {
                bytes[i] = (byte)((value >> (i * 8)) & 0xFF);
            }
            // Uses the inverse order of ReadUInt32. For 0x12345678 the stream receives
            // {56,78,12,34}.
            var reverse = new byte[] { bytes[1], bytes[0], bytes[3], bytes[2] };
            stream.Write(reverse, 0, reverse.Length);
        }

        public static float ReadFloat32(this System.IO.Stream stream, float coef = 1.0f)
        {
            // Divides the raw integer by coef. For example, raw 1500 with coef 100 reads as 15.
            return ReadUInt32(stream) / coef;
        }
        public static void WriteFloat32(this System.IO.Stream stream, float value, float coef = 1.0f)
        {
            // The cast truncates toward zero, unlike WriteFloat16, which rounds.
            var data = (uint)(value * coef);
            WriteUInt32(stream, data);
        }

        public static float ReadFloat16(this System.IO.Stream stream, float coeff = 1.0f)
        {
            return ReadUShort(stream) / coeff;
        }
        public static void WriteFloat16(this System.IO.Stream stream, float value, float coeff = 1.0f)
        {
            // Convert.ToUInt16 rounds to the nearest integer, with ties going to even, so 2.57 *
            // 10 stores 26. A product outside 0..65535 throws OverflowException.
            stream.WriteUShort(Convert.ToUInt16(value * coeff));
        }

        public static bool ReadBool(this System.IO.Stream stream)
        {
            // Only the lowest bit counts, so a stored 2 reads as false and 3 reads as true.
            return (ReadUShort(stream) & 0x1) == 1;
        }
        public static void WriteBool(this System.IO.Stream stream, bool value)
        {
            WriteUShort(stream, (ushort)(value ? 1 : 0));
        }

        public static ushort GetAdress(this System.IO.Stream stream, ushort offset = 0)
        {
            // The stream position is in bytes, two per register. Position 10 with offset 100 gives
            // address 105, and a result above 65535 throws.
            return Convert.ToUInt16(stream.Position / 2 + offset);
        }

        public static void SetAddress(this System.IO.Stream stream, ushort address, ushort offset = 0)
        {
            // This is the inverse of GetAdress: address 105 with offset 100 moves the position to
            // byte 10.
            stream.Position = (address - offset) * 2;
        }

        public static string ToBase64(this System.IO.Stream stream)
        {
            // Rewinds to the start before reading the whole stream, and leaves the position at the
            // end.
            stream.Position = 0;
            var bytes = new byte[stream.Length];
            stream.Read(bytes, 0, bytes.Length);
            return Convert.ToBase64String(bytes);
        }

        public static void FromBase64(this System.IO.Stream stream, string source)
        {
            var bytes = Convert.FromBase64String(source);
            // Writes at the current position without rewinding first, so callers set Position
            // beforehand if they need to.
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
