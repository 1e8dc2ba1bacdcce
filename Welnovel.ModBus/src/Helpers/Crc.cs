using System.Collections.Generic;

namespace Welnovel.ModBus.Helpers
{
    /// <summary>
    /// CRC-16 of ModBus RTU frames (polynomial 0xA001, start 0xFFFF), sent low byte first.
    /// </summary>
    public static class Crc
    {
        public static ushort CalcCrc(IList<byte> data)
        {
            return CalcCrc(data, data.Count);
        }

        private static ushort CalcCrc(IList<byte> data, int count)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < count; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }
            return crc;
        }

        public static byte[] GetCrcBytes(ushort crc)
        {
            return new[] { (byte)crc, (byte)(crc >> 8) };
        }

        /// <summary>
        /// True when the last two bytes are the CRC of the bytes before them.
        /// </summary>
        public static bool CheckCrc(IList<byte> data)
        {
            if (data.Count < 3)
            {
                return false;
            }
            var crc = GetCrcBytes(CalcCrc(data, data.Count - 2));
            return crc[0] == data[data.Count - 2] && crc[1] == data[data.Count - 1];
        }
    }
}
