/*
 * Holds firmware metadata and converts it to and from a fixed 452-byte block. The layout is Name
 * 51, Version 21, Comment 256, an 8-byte OLE Automation date, KeyHex 51, CmdRst 51 and two zero
 * bytes. Flags, FrameLen and FlashSize follow as 4-byte integers. ToBytes and FromBytes must keep
 * the same order and widths, and PropertiesSize lists the text widths too.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Welnovel.Periphery.FirmwareLoader.Helpers;

namespace Welnovel.Periphery.FirmwareLoader.Models.Firmware
{
    [Serializable]
    public class Info
    {
        private string _rst;
        private string _key;

        public string Name { get; set; }
        public string Version { get; set; }
        public string Comment { get; set; }
        public DateTime BuildDate { get; set; }
        public string KeyHex
        {
            get { return HexStringFormatHelper.Format(_key); }
            set { _key = HexStringFormatHelper.Format(value); }
        }
        public string CmdRst
        {
            get { return HexStringFormatHelper.Format(_rst); }
            set { _rst = HexStringFormatHelper.Format(value); }
        }
        public int Flags { get; set; }
        public int FrameLen { get; set; }
        public int FlashSize { get; set; }

        /// <summary>
        /// Sums the field widths to 452, the length that ToBytes produces.
        /// </summary>
        public int Size => 256 + 51 + 51 + 51 + 21 + 8 + 4 + 4 + 4 + 2;

        public override string ToString()
        {
            return $"Периферия: {Name}\r\nВерсия: {Version}\r\nДата: {BuildDate}\r\n{Comment}";
        }

        /// <summary>
        /// Strings are ASCII, padded with zeros or cut to width, so a 60-character name keeps only
        /// its first 51 bytes. The date written is DateTime.Now at the time of the call, not
        /// BuildDate.
        /// </summary>
        public byte[] ToBytes()
        {
            return Resize(Encoding.ASCII.GetBytes(Name), 51).Concat(
                Resize(Encoding.ASCII.GetBytes(Version), 21)).Concat(
                    Resize(Encoding.ASCII.GetBytes(Comment), 256)).Concat(
                        BitConverter.GetBytes(DateTime.Now.ToOADate())).Concat(
                            Resize(Encoding.ASCII.GetBytes(KeyHex), 51)).Concat(
                                Resize(Encoding.ASCII.GetBytes(CmdRst), 51)).Concat(
                                    new byte[2]).Concat(
                                        BitConverter.GetBytes(Flags)).Concat(
                                            BitConverter.GetBytes(FrameLen)).Concat(
                                                BitConverter.GetBytes(FlashSize)).ToArray();
        }

        /// <summary>
        /// Needs at least 452 bytes, since FlashSize is read from offsets 448 to 451. Name, Version
        /// and Comment keep their zero padding, while KeyHex and CmdRst lose it through Format.
        /// </summary>
        public void FromBytes(byte[] bytes)
        {
            Name = Encoding.ASCII.GetString(bytes.Take(51).ToArray()); 
            bytes = bytes.Skip(51).ToArray();
            Version = Encoding.ASCII.GetString(bytes.Take(21).ToArray());
            bytes = bytes.Skip(21).ToArray();
            Comment = Encoding.ASCII.GetString(bytes.Take(256).ToArray());
            bytes = bytes.Skip(256).ToArray();
            BuildDate = DateTime.FromOADate(BitConverter.ToDouble(bytes.Take(8).ToArray(), 0));
            bytes = bytes.Skip(8).ToArray();
            KeyHex = Encoding.ASCII.GetString(bytes.Take(51).ToArray());
            bytes = bytes.Skip(51).ToArray();
            CmdRst = Encoding.ASCII.GetString(bytes.Take(51).ToArray());
            // Skips the 51 bytes of CmdRst plus the two zero bytes.
            bytes = bytes.Skip(53).ToArray();
            Flags = BitConverter.ToInt32(bytes, 0);
            bytes = bytes.Skip(4).ToArray();
            FrameLen = BitConverter.ToInt32(bytes, 0);
            bytes = bytes.Skip(4).ToArray();
            FlashSize = BitConverter.ToInt32(bytes, 0);
        }

        private byte[] Resize(byte[] bytes, int newSize)
        {
            Array.Resize(ref bytes, newSize);
            return bytes;
        }
    }
}
