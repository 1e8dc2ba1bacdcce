using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Welnovel.Passive.Tests
{
    public class FrameProcessorTests
    {
        [Fact]
        public void PressureGaugeLooksForTheFrameHeaderAgainAfterAResetMidFrame()
        {
            var type = typeof(Welnovel.Panel.PassiveDevices.DigitalPressureGaugeDM5002M.Plugin).Assembly
                .GetType("Welnovel.Panel.PassiveDevices.DigitalPressureGaugeDM5002M.PgFrameProcessor");
            var processor = Activator.CreateInstance(type, true);
            var frames = new List<byte[]>();
            type.GetProperty("PacketReaded").SetValue(processor, new Action<ArraySegment<byte>>(s => frames.Add(s.ToArray())));
            Action<byte[]> read = bytes => type.GetMethod("Read").Invoke(processor, new object[] { new ArraySegment<byte>(bytes) });
            var frame = new byte[] { 0xff, 0xff, 0xff, 0x86 }.Concat(Enumerable.Range(1, 15).Select(b => (byte)b)).ToArray();

            // the connection drops after a header and a few bytes; the new one starts with the
            // tail of a frame before the next whole one
            read(frame.Take(8).ToArray());
            type.GetMethod("Reset").Invoke(processor, null);
            read(new byte[] { 0x0d, 0x0e, 0x0f }.Concat(frame).ToArray());

            Assert.Equal(frame, Assert.Single(frames));
        }
    }
}
