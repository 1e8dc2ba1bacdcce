using System;
using System.Linq;
using System.Text;

namespace Welnovel.ModBus.Helpers
{
    /// <summary>
    /// Converts values to and from the register layout in which the bytes inside each 16-bit word
    /// are swapped but the word order stays that of BitConverter.
    /// </summary>
    public static class ModBusBitConverter
    {
        public static byte[] GetBytes(int value)
        {
            return Reverse(BitConverter.GetBytes(value));
        }

        /// <summary>
        /// A swapped copy of the input is converted, so the caller's buffer stays as received and
        /// values at other start indexes can still be read from it.
        /// </summary>
        public static int ToInt32(byte[] value, int startIndex = 0)
        {
            return BitConverter.ToInt32(Reverse(value), startIndex);
        }

        public static byte[] GetBytes(long value)
        {
            return Reverse(BitConverter.GetBytes(value));
        }

        public static long ToInt64(byte[] value, int startIndex = 0)
        {
            return BitConverter.ToInt64(Reverse(value), startIndex);
        }

        public static byte[] GetBytes(short value)
        {
            return Reverse(BitConverter.GetBytes(value));
        }

        public static short ToInt16(byte[] value, int startIndex = 0)
        {
            return BitConverter.ToInt16(Reverse(value), startIndex);
        }

        public static byte[] GetBytes(ushort value)
        {
            return Reverse(BitConverter.GetBytes(value));
        }

        public static ushort ToUInt16(byte[] value, int startIndex = 0)
        {
            return BitConverter.ToUInt16(Reverse(value), startIndex);
        }

        public static byte[] GetBytes(uint value)
        {
            return Reverse(BitConverter.GetBytes(value));
        }
        public static uint ToUInt32(byte[] value, int startIndex = 0)
        {
            return BitConverter.ToUInt32(Reverse(value), startIndex);
        }


        public static byte[] GetBytes(float value)
        {
            return Reverse(BitConverter.GetBytes(value));
        }

        public static float ToSingle(byte[] value, int startIndex = 0)
        {
            return BitConverter.ToSingle(Reverse(value), startIndex);
        }

        public static byte[] GetBytes(double value)
        {
            return Reverse(BitConverter.GetBytes(value));
        }

        public static double ToDouble(byte[] value, int startIndex = 0)
        {
            return BitConverter.ToDouble(Reverse(value), startIndex);
        }



        /// <summary>
        /// Swaps each adjacent byte pair of a copy and returns the copy, so callers' input buffers
        /// are left as they are. On a little-endian host, BitConverter's order 0x11223344 → 44 33
        /// 22 11 becomes 33 44 11 22: each 16-bit register comes out big-endian, with the low
        /// register first.
        /// </summary>
        static byte[] Reverse(this byte[] source)
        {
            // An odd-length array would make the final pair run past the end and throw, so lengths
            // must be even.
            source = (byte[])source.Clone();
            for (int i = 0; i < source.Length; i += 2)
                Array.Reverse(source, i, 2);
            return source;
        }

    }
}
