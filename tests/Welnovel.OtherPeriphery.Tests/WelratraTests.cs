using System;
using System.Linq;
using System.Threading.Tasks;
using Welnovel.VirtualChromatograph.Welratra.ModBus;
using Xunit;

namespace Welnovel.OtherPeriphery.Tests
{
    /// <summary>
    /// The serial line to a Welratra autosampler as seen by ModBusAscii: it reads ":" + hex + LRC + CRLF
    /// frames and answers function 03 from its holding registers and 06 by storing the value and echoing.
    /// </summary>
    internal class WelratraLine : ModBusConnection
    {
        public readonly ushort[] Registers = new ushort[64];
        public override bool Open() => true;
        public override void Close() { }
        public override event EventHandler Connected { add { } remove { } }
        public override event EventHandler Disconnected { add { } remove { } }
        public override bool IsConnected => true;

        public override void WriteData(byte[] data)
        {
            var text = System.Text.Encoding.ASCII.GetString(data).TrimStart(':').TrimEnd('\r', '\n');
            var request = Enumerable.Range(0, (text.Length - 2) / 2).Select(i => Convert.ToByte(text.Substring(i * 2, 2), 16)).ToArray();
            var address = request[2] << 8 | request[3];
            var value = (ushort)(request[4] << 8 | request[5]);
            byte[] answer;
            if (request[1] == 0x03)
                answer = new byte[] { request[0], 3, (byte)(value * 2) }
                    .Concat(Registers.Skip(address).Take(value).SelectMany(r => new[] { (byte)(r >> 8), (byte)r })).ToArray();
            else
            {
                Registers[address] = value;
                answer = request.Take(6).ToArray();
            }
            var frame = ":" + string.Concat(answer.Select(b => b.ToString("X2"))) + ModBusAscii.CalcLrc(answer) + "\r\n";
            // The answer arrives in two pieces, as on a serial line.
            var bytes = System.Text.Encoding.ASCII.GetBytes(frame);
            Task.Run(() => { OnDataReceived(bytes.Take(5).ToArray()); OnDataReceived(bytes.Skip(5).ToArray()); });
        }
    }

    public class WelratraTests
    {
        [Fact]
        public void AutosamplerRegistersAreReadAndWrittenOverModbusAscii()
        {
            var line = new WelratraLine();
            line.Registers[10] = 0x1234;
            line.Registers[11] = 7;
            var master = new ModBusAscii(line, 15);

            Assert.Equal(ModBusFuncResult.Ok, master.ReadHoldingRegisters(10, 2, out var registers));
            Assert.Equal(new byte[] { 0x12, 0x34, 0, 7 }, registers);
            Assert.Equal(ModBusFuncResult.Ok, master.WriteSingleRegister(12, 500));
            Assert.Equal(500, line.Registers[12]);
        }
    }
}
