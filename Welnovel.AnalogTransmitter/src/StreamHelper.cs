/*
 * Reads and writes values on a stream laid out as a sequence of two-byte words, with addresses
 * counted in words. Each 16-bit value is stored high byte first, and each 32-bit value as two such
 * words with the low word first. The float helpers are fixed-point: they scale an integer by a
 * coefficient and do not use an IEEE format.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Welnovel.AnalogTransmitter
{
    public static class StreamHelper
    {
        public static string ReadString(this Stream stream, int length)
        {
            var buf = new byte[length*2];
            // length counts words, so 2*length bytes are read. The count that Read returns is not
            // checked, so bytes past a short read stay zero.
            stream.Read(buf, 0, buf.Length);

            return Encoding.ASCII.GetString(buf);
        }

        public static void WriteString(this Stream stream, int length, string value)
        {
            var buf = Encoding.ASCII.GetBytes(value);
            // Exactly length bytes of the encoded value are written; a value shorter than length
            // makes Stream.Write throw.
            stream.Write(buf, 0, length);
        }

        public static ushort ReadUShort(this Stream stream)
        {
            var buf = new byte[2];
            stream.Read(buf, 0, buf.Length);

            // Reversing the bytes before BitConverter makes the read big-endian on a little-endian
            // host: bytes 0x12 0x34 give 0x1234.
            return BitConverter.ToUInt16(Enumerable.Reverse(buf).ToArray(), 0);
        }

        public static void WriteUShort(this Stream stream, ushort value)
        {
            var buf = BitConverter.GetBytes(value);
            var nb = Enumerable.Reverse(buf).ToArray();
            stream.Write(nb, 0, nb.Length);
        }

        public static uint ReadUInt32(this Stream stream)
        {
            var a = new byte[4];
            stream.Read(a, 0, a.Length);
            // Word-swapped order: bytes 00 01 00 02 become 00 02 00 01, which the loop assembles
            // into 0x00020001 = 131073.
            var data = new[] {a[2], a[3], a[0], a[1]};

            uint result = 0;
            foreach (var b in data)
            {
                result <<= 8;
                result += b;
            }

            return result;
        }

        public static void WriteUInt32(this Stream stream, uint value)
        {
            var data = new byte[4];
            for (var i = 0; i < 4; i++)
            {
                data[i] = (byte) ((value >> (i*8)) & 0xff);
            }

            // Inverse of ReadUInt32: 0x00020001 first fills data as 01 00 02 00, and the swap
            // writes 00 01 00 02.
            data = new[] {data[1], data[0], data[3], data[2]};
            stream.Write(data, 0, data.Length);
        }

        public static float ReadFloat32(this Stream stream, float coef = 1)
        {
            var v = stream.ReadUInt32();
            return ((float) v)/coef;
        }

        public static void WriteFloat32(this Stream stream, float value, float coef = 1)
        {
            // The cast truncates toward zero: 123.45 with coef 10 is written as 1234 and read back
            // as 123.4.
            var v = (uint) (value*coef);
            stream.WriteUInt32(v);
        }

        public static float ReadFloat16(this Stream stream, float coeff = 1)
        {
            var value = stream.ReadUShort();
            return value/coeff;
        }

        public static void WriteFloat16(this Stream stream, float value, float coeff = 1)
        {
            var v = (ushort) (value*coeff);
            stream.WriteUShort(v);
        }

        public static bool ReadBool(this Stream stream)
        {
            // Only the lowest bit counts: 0x0003 reads as true, and 0x0002 as false.
            return (stream.ReadUShort() & 0x0001) == 1;
        }

        public static void WriteBool(this Stream stream, bool value)
        {
            var v = (ushort) (value ? 0x01 : 0x00);
            stream.WriteUShort(v);
        }

        public static ushort GetAdress(this Stream stream, ushort offset = 0)
        {
            // Position 20 with offset 100 gives address 110, and SetAddress with 110 and 100 moves
            // the position back to 20. An address below offset gives a negative position, which
            // the Position setter rejects.
            return (ushort) ((stream.Position/2) + offset);
        }

        public static void SetAddress(this Stream stream, ushort address, ushort offset = 0)
        {
            stream.Position = (address - offset)*2;
        }
    }
}
