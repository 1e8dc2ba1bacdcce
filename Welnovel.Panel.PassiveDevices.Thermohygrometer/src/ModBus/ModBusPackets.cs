/*
 * Splits a raw response into a three-byte header and a payload. Each subclass runs the base header
 * parse first, then fills Data only when at least four bytes arrived; otherwise Data stays null.
 * One subclass keeps the raw bytes, and the other packs byte pairs into big-endian words.
 */
using System;
using System.Linq;

namespace Welnovel.Panel.PassiveDevices.Thermohygrometer.ModBus
{
    /// <summary>
    /// Header of a response. If the source is shorter than 3 bytes, every field stays 0.
    /// </summary>
    public class ReceivedPacket
    {
        public ReceivedPacket(byte[] source)
        {
            if (source.Length < 3)
            {
                return;
            }

            DeviceId = source[0];
            FuncId = source[1];
            ByteCount = source[2];
        }

        public byte DeviceId { get; private set; }
        public byte FuncId { get; private set; }
        public byte ByteCount { get; private set; }
    }

    public class BytesReceivedPacket : ReceivedPacket
    {
        public BytesReceivedPacket(byte[] source)
            : base(source)
        {
            if (source.Length < 4)
            {
                return;
            }

            // Data starts at index 2, so its first byte is the byte count.
            Data = source.Skip(2).ToArray();
        }

        public byte[] Data { get; private set; }
    }

    public class RegistersReceivedPacket : ReceivedPacket
    {
        public RegistersReceivedPacket(byte[] source)
            : base(source)
        {
            if (source.Length < 4)
            {
                return;
            }
            
            var dataList = new System.Collections.Generic.List<ushort>();

            // Pairs are read from index 3 and stop at the byte count or at the end of the source,
            // so an odd last byte is dropped. Example: ByteCount 4 with bytes 01 02 03 04 gives
            // 0x0102 and 0x0304.
            for (int i = 3; i + 1 < 3 + ByteCount && i + 1 < source.Length; i += 2)
            {
                dataList.Add((ushort)((source[i] << 8) | source[i + 1]));
            }

            Data = dataList.ToArray();
        }

        public ushort[] Data { get; private set; }
    }
}
