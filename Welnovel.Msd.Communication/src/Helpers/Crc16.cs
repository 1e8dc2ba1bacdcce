using System.Collections.Generic;

namespace Welnovel.Msd.Communication.Helpers
{
    /// <summary>
    /// CRC16 of frames and flash records: CCITT polynomial 0x1021, initial value 0, most
    /// significant bit first, as the product's other CRC16 (the periphery firmware loader) uses.
    /// Bytes may be added one at a time or in runs; Result is the CRC of all bytes added so far.
    /// </summary>
    public class Crc16
    {
        private const ushort Polynomial = 0x1021;

        private static readonly ushort[] Table = CreateTable();

        private static ushort[] CreateTable()
        {
            var table = new ushort[256];
            for (var index = 0; index < table.Length; index++)
            {
                var value = (ushort)(index << 8);
                for (var bit = 0; bit < 8; bit++)
                    value = (value & 0x8000) != 0 ? (ushort)((value << 1) ^ Polynomial) : (ushort)(value << 1);
                table[index] = value;
            }
            return table;
        }

        public ushort Result { get; private set; }

        public void Add(byte value)
        {
            Result = (ushort)((Result << 8) ^ Table[(Result >> 8) ^ value]);
        }

        public void Add(IEnumerable<byte> bytes)
        {
            foreach (var value in bytes)
                Add(value);
        }

        public static ushort Calc(IEnumerable<byte> bytes)
        {
            var crc16 = new Crc16();
            crc16.Add(bytes);
            return crc16.Result;
        }
    }
}
