/*
 * Splits a raw Modbus reply into its address, function code and byte-count header, which stay 0
 * when fewer than three bytes arrive. The subclasses add the payload, one as raw bytes from the
 * count field onward and one as 16-bit registers read in big-endian pairs. Both leave Data null
 * for replies under four bytes.
 */
using System;
using System.Linq;

namespace Welnovel.Panel.PassiveDevices.ThermoHygrometerVympel.ModBus
{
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
            var data = new System.Collections.Generic.List<ushort>();
            // The loop runs from index 3 over ByteCount payload bytes and reads consecutive
            // big-endian pairs, one register per two bytes.
            for (int i = 3; i + 1 < 3 + ByteCount && i + 1 < source.Length; i += 2)
            {
                // For example, 01 03 04 00 0A 01 F4 gives ByteCount 4 and registers 0x000A and
                // 0x01F4; the i + 1 < source.Length bound stops early on a short reply.
                data.Add((ushort)((source[i] << 8) | source[i + 1]));
            }
            Data = data.ToArray();
        }

        public ushort[] Data { get; private set; }
    }
}
