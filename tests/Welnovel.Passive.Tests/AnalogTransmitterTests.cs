/*
 * The tests run against an in-process IoLogikDevice, which exposes holding registers and discrete
 * inputs on a local port. The E1241 and E12 connections are opened on that port. Opening does not
 * wait for the connection, so each test polls IsConnected before using it. The tests cover the
 * analog output an OutputChannel drives from a value, the absence of any reconnect after Close,
 * digital input reading, and a WriteWrapper/ReadWrapper round trip, which needs no device.
 */
using System;
using System.Threading;
using IoLogikE1200;
using Welnovel.AnalogTransmitter;
using Welnovel.AnalogTransmitter.Connection;
using Xunit;

namespace Welnovel.Passive.Tests
{
    public class AnalogTransmitterTests
    {
        [Fact]
        public void OutputChannelDrivesTheModuleOutputFromTheProviderValue()
        {
            using (var module = new IoLogikDevice())
            {
                var e1241 = new E1241 { IpAddressAsString = "127.0.0.1", Port = (ushort)module.Port, Password = "" };
                try
                {
                    e1241.Open();
                    // The loop polls up to 50 times at 100 ms, giving the connection about 5 s.
                    for (int i = 0; i < 50 && !e1241.IsConnected; i++) Thread.Sleep(100);
                    Assert.True(e1241.IsConnected);

                    // The channel maps values from 0 to 100 onto output 2 and must be active to
                    // drive it.
                    var channel = new OutputChannel { Number = 2, ScaleMin = 0, ScaleMax = 100, IsChannelActive = true, E1241 = e1241 };

                    // 50 of 0..100 is half of the 12-bit output span
                    channel.SetLastValue(50);

                    // Worked value: 50 of 100 is half of 4095, or 2047.5. The module holds 2047,
                    // so the fraction is dropped.
                    Assert.Equal(2047, module.HoldingRegisters[2]);
                    // Reading the output back over the connection gives the same register value.
                    Assert.Equal(2047, e1241.GetValue(2));
                }
                finally
                {
                    e1241.Close();
                }
            }
        }

        [Fact]
        public void ClosedConnectionIsNotMadeAgain()
        {
            using (var module = new IoLogikDevice())
            {
                var e1241 = new E1241 { IpAddressAsString = "127.0.0.1", Port = (ushort)module.Port, Password = "" };
                e1241.Open();
                Assert.True(SpinWait.SpinUntil(() => e1241.IsConnected, 5000));

                // Closing while connected is the case under test.
                e1241.Close();

                // The guard polls every 1.5 s; once closed it does not connect again.
                Assert.False(SpinWait.SpinUntil(() => e1241.IsConnected, 3000));
            }
        }

        [Fact]
        public void DigitalModuleReadsEachInputStateOfItsChannels()
        {
            using (var module = new IoLogikDevice())
            {
                // The device is created with 4 channels, which sets the length of the input array
                // read below.
                var device = DigitalDevice.Create(Welnovel.AnalogTransmitter.Helpers.MoxaType.E1212, 4);
                device.Ip = "127.0.0.1";
                device.Password = "";
                var e12 = (E12)device.Connection;
                // The port is set on the connection before Open, so the connection goes to the
                // local module.
                e12.Port = (ushort)module.Port;
                try
                {
                    e12.Open();
                    Assert.True(SpinWait.SpinUntil(() => e12.IsConnected, 5000));
                    // The inputs are set after connecting, so the read below reflects the module's
                    // current state.
                    module.DiscreteInputs[1] = module.DiscreteInputs[3] = true;

                    // Entries follow channel order from 0: channels 1 and 3 read true.
                    Assert.Equal(new[] { false, true, false, true }, e12.GetDigitalInputSatus());
                }
                finally
                {
                    device.Dispose();
                }
            }
        }

        // A string field of two registers written with WriteWrapper reads back with ReadWrapper, and the field after it
        // stays in place.
        [Fact]
        public void StringFieldWrittenAndReadWithTheSameLengthKeepsTheNextField()
        {
            var stream = new System.IO.MemoryStream();
            var writer = new WriteWrapper(stream);
            // The 2 is the field's length in registers. Four characters fill the two registers
            // exactly.
            writer.AsString(() => "ABCD", null, 2);
            writer.AsUInt16(() => (ushort)1234, null);

            string name = null;
            ushort value = 0;
            // The stream is rewound so the reader starts at the string field.
            stream.Position = 0;
            var reader = new ReadWrapper(stream);
            // The reader must pass the same length 2. With any other length, the UInt16 after it
            // would be read from the wrong offset.
            reader.AsString(null, s => name = s, 2);
            reader.AsUInt16<ushort>(null, v => value = v);
            Assert.Equal("ABCD", name);
            Assert.Equal(1234, value);
        }
    }
}
