using System;
using System.Linq;
using Welnovel.Panel.Common.Helpers;
using Xunit;

namespace Welnovel.Periphery.Tests
{
    public class FrameTests
    {
        [Fact]
        public void DirectPeripheryProbeIsByteOneWithItsCrc()
        {
            // The probe the scheduler sends to every direct device: C0 01 F1 E1 C1.
            byte[] payload = null;
            // PacketReaded hands over the payload without the C0 and C1 framing, but still with
            // its two CRC bytes.
            var reader = new FrameProcessor { PacketReaded = data => payload = data.ToArray() };
            reader.Read(new ArraySegment<byte>(new byte[] { 0xC0, 0x01, 0xF1, 0xE1, 0xC1 }));

            Assert.Equal(new byte[] { 0x01, 0xF1, 0xE1 }, payload);
            Assert.True(Crc.CheckCrc(payload));
            // CreatePacket appends the CRC itself, so framing payload 01 gives back the same
            // probe.
            Assert.Equal(new byte[] { 0xC0, 0x01, 0xF1, 0xE1, 0xC1 }, new FrameProcessor().CreatePacket(new byte[] { 0x01 }).ToArray());
        }
    }
}
