/*
 * Converts a firmware stream into the flash image held by a Firmware, and writes a Firmware out as
 * a container file with a trailing CRC. CheckHex packs each text line as a count byte followed by
 * its decoded bytes. CheckSave reads the container layout and checks its CRC. LoadBin reads a raw
 * image that starts with its size. Prepare unpacks the packed records into hex lines with BinToHex
 * and places them by address with UpdateBin. PrepareFinal then pads the flash with 0xFF, appends
 * two check bytes, rounds the size to frames and optionally encrypts. Every method changes the
 * Firmware passed in, in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Welnovel.Periphery.FirmwareLoader.Helpers;
using Welnovel.Periphery.FirmwareLoader.Models.Firmware;
using Welnovel.Periphery.FirmwareLoader.Properties;

namespace Welnovel.Periphery.FirmwareLoader.Services
{
    /// <summary>
    ///     Сервис для работы с файлами
    /// </summary>
    public class FileService: IFileService
    {
        private readonly ILoadingLogService _logService;

        /// <summary>
        ///     Объект прошивки
        /// </summary>
        public Firmware Firmware { get; set; }

        public FileService(ILoadingLogService logService)
        {
            _logService = logService;
            Firmware = new Firmware();
        }
        /// <summary>
        ///     Разбирает прошивку имеющую формат HEX
        /// </summary>
        /// <param name="stream">Поток с файлом прошивки</param>
        /// <param name="firmware">Объект прошивки</param>
        /// <returns>Результат разбора</returns>
        public bool CheckHex(Stream stream, Firmware firmware)
        {
            // Reads from the current position to the end and leaves the stream there, which is why
            // CheckSave and LoadBin rewind to 0. Input with no lines gives an empty array, and
            // HexToBin then succeeds with DataSize 0.
            var bytes = new StreamReader(stream).ReadToEnd();
            // Only CRLF separates lines, so a file with bare LF line ends is taken as a single
            // line.
            var strings = bytes.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            return HexToBin(strings, firmware);
        }
        /// <summary>
        ///     Разбирает прошивку имеющую формат PRG
        /// </summary>
        /// <param name="stream">Поток с файлом прошивки</param>
        /// <param name="firmware">Объект прошивки</param>
        /// <returns>Результат разбора</returns>
        public bool CheckSave(Stream stream, Firmware firmware)
        {
            // Rewinds because CheckHex has already read the stream to its end.
            stream.Position = 0;
            firmware.MagicKey = (uint)BytesReadHelper.ReadInt(stream);
            firmware.Info.FromBytes(BytesReadHelper.ReadBytes(stream, firmware.Info.Size));
            // Flag bit 0 selects encryption and bit 1 the reset command. For example, Flags 3 sets
            // both and Flags 2 sets only IsSendRst. SaveToPrg rebuilds Flags from these same two
            // bits.
            firmware.IsAes = 1 == (firmware.Info.Flags & 1);
            firmware.IsSendRst = 2 == (firmware.Info.Flags & 2);

            BytesReadHelper.ReadBytes(stream, 4);
            firmware.DataSize = BytesReadHelper.ReadInt(stream);
            // The file must be exactly as long as key, info block, the skipped 4 bytes, size, data
            // and CRC, the 16 covering those four fixed fields. The long cast keeps a DataSize
            // near int.MaxValue from overflowing the sum, and a negative size is refused before
            // ReadBytes sees it.
            if (firmware.DataSize < 0 || stream.Length != (long)firmware.DataSize + firmware.Info.Size + 16)
            {
                _logService.WriteLog("Error", Resource.FirmwareLoader_ОшибкаРазмераФайла);
                return false;
            }

            // Data keeps the stored payload as it is; Prepare later treats it as the packed
            // records that CheckHex produces.
            firmware.Data = BytesReadHelper.ReadBytes(stream, firmware.DataSize);
            firmware.Crc = (uint)BytesReadHelper.ReadInt(stream);
            // The CRC covers the whole stream but its last 4 bytes, the stored CRC itself.
            if (firmware.Crc != CrcHelper.GetRcr32(stream, 4))
            {
                _logService.WriteLog("Error", Resource.FirmwareLoader_ОшибкаCRC);
                return false;
            }
            _logService.WriteLog("Info", Resource.FirmwareLoader_ПрошивкаЗагружена);
            return true;
        }
        /// <summary>
        ///     Разбирает прошивку имеющую формат BIN
        /// </summary>
        /// <param name="stream">Поток с файлом прошивки</param>
        /// <param name="firmware">Объект прошивки</param>
        /// <returns>Результат разбора</returns>
        public bool LoadBin(Stream stream,Firmware firmware)
        {
            // Rewinds for the same reason as CheckSave; a raw image is a size followed by that
            // many bytes.
            stream.Position = 0;
            try
            {
                firmware.DataSize = BytesReadHelper.ReadInt(stream);
                // The upper bound keeps two bytes of flash free for the check bytes PrepareFinal
                // writes after the data; for example, FlashSize 1024 allows at most 1022.
                if (firmware.DataSize < 0 || firmware.DataSize > firmware.Info.FlashSize - 2)
                {
                    _logService.WriteLog("Error", Resource.FirmwareLoader_ОшибкаЗагрузкиBin);
                    return false;
                }
                // Data is only DataSize long here; PrepareFinal extends it to FlashSize with 0xFF.
                firmware.Data = BytesReadHelper.ReadBytes(stream, firmware.DataSize);
                PrepareFinal(firmware);
            }
            catch (Exception ex)
            {
                // A short or unreadable stream ends here as false instead of throwing to the
                // caller.
                _logService.WriteLog("Error", Resource.FirmwareLoader_ОшибкаЗагрузкиBin);
                _logService.WriteLog("Debug", ex.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        ///     Подготавливает прошивку
        /// </summary>
        /// <param name="firmware">Объект прошивки</param>
        /// <returns>Результат подготовки</returns>
        public bool Prepare(Firmware firmware)
        {
            // Resets DataSize so that UpdateBin can grow it to the highest end address any data
            // record reaches.
            firmware.DataSize = 0;
            if (!UpdateBin(firmware))
            {
                _logService.WriteLog("Error", "Update bin error");
                return false;
            }
            PrepareFinal(firmware);
            return true;
        }
        /// <summary>
        ///     Создает программу с подготовленной прошивкой
        /// </summary>
        /// <param name="filePath">Путь до файла</param>
        /// <param name="firmware">Объект прошивки</param>
        public void SaveToPrg(string filePath, Firmware firmware)
        {
            // OpenOrCreate keeps an existing file, so SetLength(0) is what drops its old contents.
            // Without it, a shorter image would leave a stale tail, and CheckSave would reject the
            // length.
            var stream = File.Open(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            stream.SetLength(0);
            // Flags is rebuilt from IsSendRst and IsAes alone, so any other bit read from a loaded
            // container is cleared before writing.
            firmware.Info.Flags = 0;
            if (firmware.IsSendRst)
            {
                firmware.Info.Flags |= 2;
            }
            if (firmware.IsAes)
            {
                firmware.Info.Flags |= 1;
            }
            var bytes = firmware.ToBytes();
            stream.Write(bytes, 0, bytes.Length);
            // The CRC is taken over everything just written, which is what CheckSave checks.
            stream.Write(BitConverter.GetBytes(CrcHelper.GetRcr32(stream, 0)), 0, 4);
            stream.Close();
            _logService.WriteLog("Info", string.Format(Resource.FirmwareLoader_ПрошивкаСохранена,filePath));
        }

        /// <summary>
        /// Packs each line into a fresh FlashSize buffer from offset 0 as one count byte followed
        /// by the bytes its hex digits decode to. The colon is dropped, and address, type and
        /// checksum digits stay as ordinary bytes. For example, ":0A0B" writes 2, 0x0A, 0x0B and
        /// moves pos from 0 to 3.
        /// </summary>
        private bool HexToBin(string[] strings, Firmware firmware)
        {
            firmware.Data = new byte[firmware.Info.FlashSize];
            var pos = 0;
            foreach (var hexString in strings)
            {
                // Any line not starting with ':' rejects the whole input, and the caller then
                // tries the other formats.
                if (hexString.First() != ':')
                {
                    return false;
                }

                var dataLen = hexString.Length - 1;
                // Checks room for the count byte plus the decoded bytes before writing, rounding
                // an odd digit count up; for example, 5 digits need 1 + 3 bytes.
                if (pos + 1 + (dataLen + 1) / 2 > firmware.Data.Length)
                {
                    return false;
                }
                AddToMus(firmware.Data, ref pos, (byte) (dataLen / 2));
                for (var i = 1; i < hexString.Length; i += 2)
                {
                    try
                    {
                        // With an odd digit count the last pair indexes past the line end, and the
                        // caught exception rejects the input.
                        AddToMus(firmware.Data, ref pos, ByteHelper.CharToByte(hexString[i], hexString[i + 1]));
                    }
                    catch
                    {
                        return false;
                    }
                }
            }

            // DataSize is the packed length, not a flash address range.
            firmware.DataSize = pos;

            return true;
        }

        private void AddToMus(byte[] ouMus, ref int pos, byte bt)
        {
            ouMus[pos] = bt;
            ++pos;
        }

        /// <summary>
        /// Turns Data[0..DataSize) into a full FlashSize image: 0xFF padding, two check bytes at
        /// DataSize, a size rounded to whole frames, then optional encryption. The frame rounding
        /// divides by FrameLen, so FrameLen must be nonzero.
        /// </summary>
        private void PrepareFinal(Firmware firmware)
        {
            // Running CRC of the payload, seeded with 0xffff and carried into the check bytes
            // below.
            UInt16 crc = 0xffff;

            for (var i = 0; i < firmware.DataSize; i++)
            {
                crc = CrcHelper.AddToCrc(crc, firmware.Data[i]);
            }

            UInt16 choice_crc = 0;
            // Walks backward from the last flash byte down to DataSize + 2, feeding one 0xFF per
            // position into SubFromCrc starting from 0. For example, FlashSize 1024 and DataSize
            // 1000 give 22 steps, one for each position padded next.
            for (int i = firmware.Info.FlashSize - 1; i >= firmware.DataSize + 2; i--)
            {
                choice_crc = CrcHelper.SubFromCrc(choice_crc, 0xff);
            }

            var firmwareData = firmware.Data.ToList();

            // Sets every byte from DataSize to FlashSize to 0xFF, including the two check-byte
            // slots overwritten below. Existing entries, as in UpdateBin's FlashSize buffer, are
            // replaced, and the shorter array LoadBin leaves is extended.
            for (var i = firmware.DataSize; i < firmware.Info.FlashSize; i++)
            {
                if (i < firmwareData.Count)
                {
                    firmwareData[i] = 0xff;
                }
                else
                {
                    firmwareData.Add(0xff);
                }
            }
            firmware.Data = firmwareData.ToArray();

            int swaped_crc = 0;
            // Two more steps with byte 0 give the check values, gathered into swaped_crc with the
            // first step's result in the high byte.
            for (var i = 0; i < 2; i++)
            {
                choice_crc = CrcHelper.SubFromCrc(choice_crc, 0);
                swaped_crc = swaped_crc << 8 | (choice_crc & 0xff);
            }

            // Each check byte is the low byte of the running CRC XOR swaped_crc, whose low byte is
            // used first. Each is fed into the CRC as it is stored at DataSize and then DataSize +
            // 1.
            for (var i = 0; i < 2; i++)
            {
                var bcrc = (byte) (crc ^ swaped_crc);
                swaped_crc = swaped_crc >> 8;
                firmware.Data[firmware.DataSize + i] = bcrc;
                crc = CrcHelper.AddToCrc(crc, bcrc);
            }

            // DataSize now includes the two check bytes, which fit because UpdateBin and LoadBin
            // cap the data at FlashSize - 2.
            firmware.DataSize += 2;

            crc = 0xffff;

            // Recomputes the CRC over the whole FlashSize image; a result of 0 is logged as Crc
            // ok, and nothing else depends on it.
            for (var i = 0; i < firmware.Info.FlashSize; i++)
            {
                crc = CrcHelper.AddToCrc(crc, firmware.Data[i]);
            }

            if (crc == 0)
            {
                _logService.WriteLog("Debug", "Crc ok");
            }

            // Rounds up to whole frames; for example, DataSize 1002 with FrameLen 128 becomes 8 ×
            // 128 = 1024.
            if (firmware.DataSize % firmware.Info.FrameLen != 0)
            {
                firmware.DataSize = ((firmware.DataSize + firmware.Info.FrameLen - 1) / firmware.Info.FrameLen) *
                                    firmware.Info.FrameLen;
            }

            // An odd frame count gets one more frame; for example, 300 rounds to 384, which is 3
            // frames, so it becomes 512.
            if ((firmware.DataSize / firmware.Info.FrameLen % 2) == 1) // data size must be next to the even address
            {
                firmware.DataSize += firmware.Info.FrameLen;
            }

            _logService.WriteLog("Info", firmware.Info.ToString());

            // Encrypts in place over the rounded DataSize, only when IsAes is set and the key text
            // is not empty. The key bytes come from the Aes128 hex text.
            if (firmware.IsAes && firmware.Aes128 != string.Empty)
            {
                Helpers.Aes128.AesEncBlock(firmware.Data, ByteHelper.HexStringArrToBytes(HexStringFormatHelper.Format(firmware.Aes128).Split(' ')),
                   firmware.DataSize,128);
            }
        }

        /// <summary>
        /// Rebuilds Data from the packed records: BinToHex turns them back into ':' lines, and each
        /// line is parsed as an addressed record. Data becomes a zeroed FlashSize buffer, so gaps
        /// between records stay 0, because PrepareFinal pads only beyond DataSize.
        /// </summary>
        private bool UpdateBin(Firmware firmware)
        {
            try
            {
                var hexList = new List<string>();

                if (!BinToHex(firmware.Data, hexList))
                {
                    return false;
                }

                firmware.Data = new byte[firmware.Info.FlashSize];

                var upperAddressBin = 0;
                foreach (var hexLine in hexList)
                {
                    // Holds dataLen + 5 bytes once the length test below passes: count, two
                    // address bytes, type, data and checksum.
                    var dataBin = new byte[hexLine.Length / 2];
                    if (hexLine[0] != ':')
                    {
                        return false;
                    }
                    var dataLen = ByteHelper.CharToByte(hexLine[1], hexLine[2]);

                    // A record is the colon plus 2 digits each for count, type and checksum, 4 for
                    // the address and 2 per data byte: 11 + 2 × count characters. For example,
                    // count 16 needs 43.
                    if (hexLine.Length != dataLen * 2 + 11)
                    {
                        return false;
                    }

                    byte bt = 0;

                    int i;
                    // Decodes every record byte, checksum included, and their sum modulo 256 must
                    // be 0. For example, 01 00 00 00 41 sum to 0x42, and checksum BE brings the
                    // total to 0x100, which wraps to 0.
                    for (i = 0; i <= dataLen + 4; i++)
                    {
                        dataBin[i] = ByteHelper.CharToByte(hexLine[i + i + 1], hexLine[i + i + 2]);
                        bt += dataBin[i];
                    }

                    if (bt != 0)
                    {
                        return false;
                    }

                    int address;

                    // Record type: 0 is data, 1 ends with success, 2 sets a segment base, 4 fails
                    // the parse, and any other type is skipped.
                    var cmd = ByteHelper.CharToByte(hexLine[7], hexLine[8]);
                    switch (cmd)
                    {
                        case 0:
                            // The 16-bit record address plus the segment base; for example, base
                            // 0x10000 and address 0x0100 place the data at 0x10100.
                            address = ByteHelper.CharToByte(hexLine[3], hexLine[4]) * 256
                                      + ByteHelper.CharToByte(hexLine[5], hexLine[6]) + upperAddressBin;

                            if (address + dataLen > firmware.Data.Length)
                            {
                                return false;
                            }

                            for (i = 0; i < dataLen; i++)
                            {
                                firmware.Data[address + i] = dataBin[4 + i];
                            }

                            Array.Copy(dataBin, 4, firmware.Data, address, dataLen);

                            // DataSize tracks the highest end address written, not a byte count,
                            // and must leave 2 bytes for the check bytes.
                            if (firmware.DataSize < address + dataLen)
                            {
                                firmware.DataSize = address + dataLen;
                                if (firmware.DataSize > firmware.Info.FlashSize - 2)
                                {
                                    return false;
                                }
                            }

                            break;

                        case 1:
                            // Lines after the end record are never parsed, such as the bare ':'
                            // lines BinToHex makes from trailing zero bytes.
                            return true;

                        case 2:
                            // The segment value from the data field is multiplied by 16; for
                            // example, 0x1000 gives base 0x10000 for later data records.
                            upperAddressBin = (ByteHelper.CharToByte(hexLine[9], hexLine[10]) * 256 +
                                               ByteHelper.CharToByte(hexLine[11], hexLine[12])) * 16;
                            break;

                        case 4:
                            return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions, such as a short line indexed past its end, are logged with their
                // message and give false.
                _logService.WriteLog("Error", string.Format(Resource.FirmwareLoader_ОшибкаПодготовкиПрошивки, ex.Message));
                return false;
            }

            // Running out of lines without an end record still counts as success.
            return true;
        }

        /// <summary>
        /// Reverses HexToBin's packing. data[0] is the first count, and startBlock is the index of
        /// the current record's last byte. The byte after it is the next count, which is not copied
        /// and opens a new ':' line. For example, [2, 0x0A, 0x0B, 1, 0xFF] yields ":0A0B" and
        /// ":FF", and a count of 0 yields ":" alone.
        /// </summary>
        private bool BinToHex(byte[] data, List<string> hexList)
        {
            try
            {
                var result = ":";

                int startBlock = data[0];

                for (var i = 1; i < data.Length; i++)
                {
                    if (i <= startBlock)
                    {
                        // BitConverter.ToString of one byte gives two uppercase hex digits; for
                        // example, 0x0A becomes "0A".
                        result += BitConverter.ToString(new[] { data[i] });
                    }
                    else
                    {
                        hexList.Add(result);
                        result = ":";

                        startBlock = i + data[i];
                    }
                }

                if (result != string.Empty)
                {
                    hexList.Add(result);
                }
            }
            catch (Exception ex)
            {
                // An empty data array fails at data[0] and ends here.
                _logService.WriteLog("Debug", string.Format(Resource.FirmwareLoader_ОшибкаПриобразованияПрошивкиBinHex, ex.Message));
                return false;
            }

            return true;
        }
    }
}
