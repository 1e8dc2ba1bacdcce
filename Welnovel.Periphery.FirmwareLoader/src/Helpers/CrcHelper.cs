using System.IO;

namespace Welnovel.Periphery.FirmwareLoader.Helpers
{
    /// <summary>
    /// Контрольные суммы загрузчика: CRC16-CCITT образа флеш-памяти (отражённый полином 0x8408, как
    /// считает загрузчик AVR), CRC16 блока передачи (полином и начальное значение задаются) и CRC32 файла прошивки.
    /// </summary>
    public static class CrcHelper
    {
        /// <summary>
        /// Добавляет байт к CRC16 образа.
        /// </summary>
        public static ushort AddToCrc(ushort crc, byte data)
        {
            crc ^= data;
            for (var i = 0; i < 8; i++)
                crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0x8408) : (ushort)(crc >> 1);
            return crc;
        }

        /// <summary>
        /// Обратный шаг <see cref="AddToCrc"/>: значение CRC до добавления байта.
        /// </summary>
        public static ushort SubFromCrc(ushort crc, byte data)
        {
            for (var i = 0; i < 8; i++)
                crc = (crc & 0x8000) != 0 ? (ushort)(((crc ^ 0x8408) << 1) | 1) : (ushort)(crc << 1);
            return (ushort)(crc ^ data);
        }

        /// <summary>
        /// CRC16 первых length байт, старшим битом вперёд.
        /// </summary>
        public static ushort MaskCrc16(byte[] data, int length, ushort mask, ushort crc)
        {
            for (var i = 0; i < length; i++)
            {
                crc ^= (ushort)(data[i] << 8);
                for (var bit = 0; bit < 8; bit++)
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ mask) : (ushort)(crc << 1);
            }
            return crc;
        }

        /// <summary>
        /// CRC32 потока от начала без последних tail байт.
        /// </summary>
        public static uint GetRcr32(Stream stream, int tail)
        {
            var crc = 0xFFFFFFFF;
            stream.Position = 0;
            for (var i = 0L; i < stream.Length - tail; i++)
            {
                crc ^= (byte)stream.ReadByte();
                for (var bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }
    }
}
