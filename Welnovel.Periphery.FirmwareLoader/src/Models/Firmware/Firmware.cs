/*
 * Holds a firmware image with its settings and serializes it as a 4-byte MagicKey, the 452 Info
 * bytes, four zero bytes, a 4-byte DataSize, then the first DataSize bytes of Data, with integers
 * in machine byte order.
 */
using System;
using System.Linq;
using Welnovel.Periphery.FirmwareLoader.Helpers;

namespace Welnovel.Periphery.FirmwareLoader.Models.Firmware
{
    public class Firmware
    {
        private string _aes128;
        public Info Info { get; set; } = new Info();
        /// <summary>
        /// Normalized by HexStringFormatHelper.Format on both set and get.
        /// </summary>
        public string Aes128
        {
            get { return HexStringFormatHelper.Format(_aes128); }
            set { _aes128 = HexStringFormatHelper.Format(value); }
        }
        public bool IsSendRst { get; set; }
        public bool IsAes { get; set; }
        public uint Crc { get; set; }
        public byte[] Data { get; set; }
        public int DataSize { get; set; }
        public uint MagicKey { get; set; } = 0x19450509;

        public byte[] ToBytes()
        {
            return BitConverter.GetBytes(MagicKey).Concat(Info.ToBytes()).Concat(new byte[4]).Concat(BitConverter.GetBytes(DataSize)).Concat(Data.Take(DataSize)).ToArray();
        }
    }
}
