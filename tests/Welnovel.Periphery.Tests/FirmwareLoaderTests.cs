using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Welnovel.Periphery.FirmwareLoader;
using Welnovel.Periphery.FirmwareLoader.Client;
using Welnovel.Periphery.FirmwareLoader.Models.Firmware;
using Xunit;

namespace Welnovel.Periphery.Tests
{
    public class FirmwareLoaderTests
    {
        // Intel HEX: 16 bytes at 0x0000, 4 bytes at 0x0010, end of file.
        private const string Hex =
            ":10000000000102030405060708090A0B0C0D0E0F78\r\n" +
            ":0400100010111213A6\r\n" +
            ":00000001FF\r\n";

        private static Firmware NewFirmware() => new Firmware
        {
            Info = new Info { Name = "AS24", Version = "1.0", Comment = "", KeyHex = "AA BB", CmdRst = "", FrameLen = 16, FlashSize = 256 }
        };

        [Fact]
        public void HexIsPackedThenLoadedIntoTheBootloaderOverTcp()
        {
            // GetTempFileName creates an empty file. Save overwrites it, and the finally block
            // deletes it.
            var prg = Path.GetTempFileName();
            using (var device = new Bootloader.Bootloader("AS24", new byte[] { 0xAA, 0xBB }, 16, 256))
            {
                try
                {
                    // Open the HEX, save it packed as .prg, open the .prg: it is then ready to load.
                    var loader = FirmwareLoaderManager.GetFirmwareLoader();
                    loader.Firmware = NewFirmware();
                    loader.FromByteArray(Encoding.ASCII.GetBytes(Hex));
                    Assert.True(loader.IsHex);
                    Assert.False(loader.ReadyForLoad);
                    loader.Save(prg);
                    loader.FromFile(prg);
                    Assert.True(loader.ReadyForLoad);

                    var done = new ManualResetEventSlim();
                    object state = null;
                    // The first state other than InProcess ends the wait, whether it is success or
                    // failure.
                    loader.LogService.StateUpdated += s =>
                    {
                        state = s;
                        if (!Equals(s, UpdateState.InProcess))
                            done.Set();
                    };
                    loader.Load(new ConnectionData { Type = ConnectionType.Tcp, IP = "127.0.0.1", SocketPort = device.Port });

                    // Load returns at once. Its result arrives through StateUpdated within 20 s.
                    Assert.True(done.Wait(20000));
                    Assert.Equal(UpdateState.Success, state);
                    Assert.True(device.Updated);
                    // The 16 + 4 data bytes of the two records land at flash 0..19, in order.
                    Assert.Equal(Enumerable.Range(0, 20).Select(i => (byte)i), device.Flash.Take(20));
                }
                finally
                {
                    File.Delete(prg);
                }
            }
        }
    }
}
