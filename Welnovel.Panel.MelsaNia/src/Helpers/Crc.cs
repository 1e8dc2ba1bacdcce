/*
 * Computes, checks and writes a one-byte packet checksum: the bytes of a segment are summed modulo
 * 256, the checksum slot is skipped, and the sum is complemented.
 */
using System;

namespace Welnovel.Panel.MelsaNia.Helpers
{
    public static class Crc
    {
        /// <summary>
        /// Position of the checksum byte, relative to the segment offset; it is left out of the
        /// sum, so checking a stored value gives the same result as computing it.
        /// </summary>
        private const byte CRCIndex = 3;

        /// <summary>
        /// 计算CRC
        /// </summary>
        /// <param name="source">数据包</param>
        public static byte CalcCrc(ArraySegment<byte> source)
        {
            byte sum = 0;
            if (source.Array == null)
                return 0;

            for (int i = source.Offset; i < source.Offset + source.Count; i++)
            {
                if (i != CRCIndex + source.Offset)
                {
                    sum += source.Array[i];
                }
            }
            // Example: the bytes 1, 2, 3, X, 4 sum to 10 whatever X is, and ~10 gives 245.
            return (byte)~sum;
        }

        /// <summary>
        /// 检查CRC
        /// </summary>
        /// <param name="source">数据包</param>
        public static bool CheckCrc(ArraySegment<byte> source)
        {
            if (source.Array == null)
                return false;
            return CalcCrc(source) == source.Array[CRCIndex + source.Offset];
        }

        /// <summary>
        /// 创建CRC
        /// </summary>
        /// <param name="source">数据包</param>
        public static void MakeCrc(ArraySegment<byte> source)
        {
            if (source.Array == null)
                return;
            source.Array[CRCIndex + source.Offset] = CalcCrc(source);
        }
    }
}
