using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Welnovel.VirtualChromatograph.Welratra.Autosampler;
using Welnovel.VirtualChromatograph.Welratra.Helpers;
using Welnovel.VirtualChromatograph.Welratra.ModBus;
using Welnovel.Welratra.Device;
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

    /// <summary>
    /// The serial line from Welnovel.VirtualChromatograph.Welratra's Autosampler to the Welratra stand-in, in process: Mono's System.IO.Ports opens
    /// no pseudo-terminal and raises no DataReceived.
    /// </summary>
    internal class StandInLine : ModBusConnection
    {
        private readonly WelratraDevice _device;
        private bool _open;
        public StandInLine(WelratraDevice device) { _device = device; }
        public override bool Open() { _open = true; Connected?.Invoke(this, EventArgs.Empty); return true; }
        public override void Close() => _open = false;
        public override event EventHandler Connected;
        public override event EventHandler Disconnected { add { } remove { } }
        public override bool IsConnected => _open;

        public override void WriteData(byte[] data)
        {
            var answer = _device.Answer(data);
            if (answer != null) Task.Run(() => OnDataReceived(answer));
        }
    }

    public class WelratraTests
    {
        // The host example runs Welnovel.VirtualChromatograph.Welratra's device on the stand-in: identity and status, a two-vial program whose
        // injections come as external starts, and an injection outside the tray that the device refuses.
        [Fact]
        public void HostExampleRunsATwoVialProgramAndReportsTheRefusedCommand()
        {
            var line = new StandInLine(new WelratraDevice());
            var device = new Autosampler(line, WelratraDevice.DeviceId);
            var log = new StringWriter();
            line.Open();
            try
            {
                Assert.True(Welnovel.LcHost.Example.Program.Run(device, log), log.ToString());
            }
            finally
            {
                line.Close();
            }
            Assert.Contains("Welratra AS, serial 0001, periphery id EvrelioAutosampler", log.ToString());
            Assert.Contains("Status: sequence stopped, vial error 0, injection valve cycles 0, tray 10 x 10", log.ToString());
            Assert.Contains("Injection 1: vial 1", log.ToString());
            Assert.Contains("Injection 2: vial 2", log.ToString());
            Assert.Contains("Program done: injection valve cycles 4", log.ToString());
            Assert.Contains("Inject vial 101: refused by the device", log.ToString());
        }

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

        // The active program (input registers from 0x90) is the program number followed by the
        // analysis program's registers, so the syringe speeds come back as the program wrote them.
        [Fact]
        public void ActiveProgramReadsTheSyringeSpeedsAsTheAnalysisProgramWritesThem()
        {
            var image = new MemoryStream();
            image.Write(new byte[4], 0, 4);
            new AutosamplerAnalysisProgram { SyringeSampleSpeed = 50, SyringeWashSpeed = 20 }.Serialize(new WriteWrapper(image));
            image.Position = 0;
            var active = new AutosamplerActiveAnalysisProgram();
            active.Serialize(new ReadWrapper(image));
            Assert.Equal(50, active.SyringeSpeedSample, 1);
            Assert.Equal(20, active.SyringeSpeedWash, 1);
        }
    }
}
