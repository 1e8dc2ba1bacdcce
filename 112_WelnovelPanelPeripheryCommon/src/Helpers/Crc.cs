using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Panel.Common.Helpers
{
    /// <summary>
    /// CRC-16 of FrameProcessor frames (polynomial 0xA001, start 0xFFFF), appended low byte first.
    /// </summary>
    public static class Crc
    {
        public static ushort CalcCrc(IEnumerable<byte> data)
        {
            ushort crc = 0xFFFF;
            foreach (var b in data)
            {
                crc ^= b;
                for (var bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }

        /// <summary>
        /// True when the last two bytes are the CRC of the bytes before them.
        /// </summary>
        public static bool CheckCrc(IList<byte> data)
        {
            if (data.Count < 3)
                return false;
            var crc = CalcCrc(data.Take(data.Count - 2));
            return (byte)crc == data[data.Count - 2] && (byte)(crc >> 8) == data[data.Count - 1];
        }
    }
}
