/*
 * Holds a firmware image in memory and stamps a serial number and device type into it. The
 * constructor reads the whole stream into Data and takes the text between the first DESCRIPTION
 * tags as Description. It also records, for every closing tag, the offset one byte past that tag.
 * Patch writes a serial block at each recorded offset and then has CalcCrc rewrite the trailing
 * 16-bit checksum.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.PM2.Helpers
{
    internal class FirmwareWrapper
    {
        private const string DescriptionTag = "DESCRIPTION";
        private static readonly string DescEnter = string.Format("<{0}>", DescriptionTag);
        private static readonly string DescExit = string.Format("</{0}>", DescriptionTag);

        private readonly List<int> _patchIndexes = new List<int>();

        public FirmwareWrapper(Stream source)
        {
            Data = new byte[source.Length];
            source.Read(Data, 0, Data.Length);

            // Windows-1251 is a single-byte encoding, so each character index in text equals the
            // byte offset in Data, and the patch offsets depend on that.
            var text = Encoding.GetEncoding("Windows-1251").GetString(Data);

            var descEnterIndex = text.IndexOf(DescEnter, StringComparison.InvariantCultureIgnoreCase);
            if (descEnterIndex < 0)
                return;

            descEnterIndex += DescEnter.Length;

            var descExitIndex = text.IndexOf(DescExit, StringComparison.InvariantCultureIgnoreCase);
            if (descExitIndex < 0)
                return;

            Description = SerialCorrector.CorrectSerial(text.Substring(descEnterIndex, descExitIndex - descEnterIndex));

            // The recorded offset is the tag start plus the tag's 14 characters plus one, so a
            // closing tag at 1000 gives 1015. Later tags are matched case-sensitively, and the
            // loop stops when IndexOf returns -1.
            var index = descExitIndex;
            while (index > 0)
            {
                _patchIndexes.Add(index + DescExit.Length + 1);
                index = text.IndexOf(DescExit, index + DescExit.Length, StringComparison.InvariantCulture);
            }
        }

        public byte[] Data { get; set; }

        public string Description { get; private set; }

        /// <summary>
        /// Returns false, without recomputing the checksum, when serial is not a uint or when any
        /// write throws. A serial shorter than 8 ASCII bytes throws, and so does a block that runs
        /// past Data, because the fixed-size MemoryStream cannot grow. Blocks written before the
        /// failure stay in Data.
        /// </summary>
        public bool Patch(string serial, Pm2DeviceType deviceType)
        {
            try
            {
                uint numSerial;

                if (!uint.TryParse(serial, out numSerial))
                    return false;

                using (var writer = new MemoryStream(Data))
                {
                    foreach (var index in _patchIndexes)
                    {
                        // Each block is 14 bytes: the numeric serial as 4 bytes, the first 8 ASCII
                        // characters of serial, a zero byte and the device type.
                        writer.Position = index;
                        writer.WriteUInt32(numSerial, true);
                        writer.Write(Encoding.ASCII.GetBytes(serial), 0, 8);
                        writer.WriteByte(0);
                        writer.WriteByte((byte)deviceType);
                    }
                }
            }
            catch
            {
                return false;
            }

            CalcCrc();

            return true;
        }

        /// <summary>
        /// Sums every 16-bit word before the last two bytes, read in machine byte order and
        /// wrapping at 65536, then stores the negated sum there, so all the words including the
        /// stored one add up to 0. For example, words 0x1234 and 0x0001 sum to 0x1235, and 0xEDCB
        /// is stored.
        /// </summary>
        private void CalcCrc()
        {
            ushort crc = 0;

            for (int i = 0; i < Data.Length - 2; i += 2)
                crc += BitConverter.ToUInt16(Data, i);

            crc = (ushort)(-crc);

            var crcBytes = BitConverter.GetBytes(crc);
            Array.Copy(crcBytes, 0, Data, Data.Length - 2, crcBytes.Length);
        }
    }
}
