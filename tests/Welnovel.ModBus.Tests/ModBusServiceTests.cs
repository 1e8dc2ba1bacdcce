using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using Welnovel.Logger;
using Welnovel.ModBus.Helpers;
using Xunit;

namespace Welnovel.ModBus.Tests
{
    /// <summary>
    /// The installed ModBusService run by mono-service, as shipped but for its address and port.
    /// </summary>
    public class ModBusServiceTests : IDisposable
    {
        private static readonly string[] Files =
        {
            "ModBusService.exe", "ModBusService.exe.config", "Welnovel.ModBusWcfServer.dll", "Welnovel.ModBus.dll",
            "Welnovel.ModBus.Slave.dll", "Welnovel.Wcf.dll", "Welnovel.Converter.Logger.dll", "Welnovel.Logger.dll"
        };

        /// <summary>
        /// A fresh folder per test instance, removed with its contents in Dispose.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "modbusservice-" + Guid.NewGuid().ToString("N"));
        private readonly string _logFolder = Path.Combine(LogManager.RootPath, "ModBusService");
        private readonly bool _hadLogFolder;

        public ModBusServiceTests()
        {
            // Remembered so Dispose deletes the log folder only when this test created it.
            _hadLogFolder = Directory.Exists(_logFolder);
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
            if (!_hadLogFolder && Directory.Exists(_logFolder))
                Directory.Delete(_logFolder, true);
        }

        [Fact]
        public void ServiceStartedByMonoServiceAnswersMasters()
        {
            var bin = Path.GetDirectoryName(typeof(ModBusServiceTests).Assembly.Location);
            // The shipped files are copied so the config can be edited without touching the build
            // output.
            foreach (var file in Files)
                File.Copy(Path.Combine(bin, file), Path.Combine(_folder, file));
            var port = Master.FreePort();
            var configFile = Path.Combine(_folder, "ModBusService.exe.config");
            var config = XDocument.Load(configFile);
            // Single throws if the key is missing or repeated.
            config.Descendants("add").Single(a => (string)a.Attribute("key") == "ModBusIp").SetAttributeValue("value", "127.0.0.1");
            config.Descendants("add").Single(a => (string)a.Attribute("key") == "ModBusPort").SetAttributeValue("value", port);
            config.Save(configFile);

            // --no-daemon keeps the service in this process so Kill stops it. The relative lock
            // file lands in the working folder and is deleted with it.
            var service = Process.Start(new ProcessStartInfo("mono-service", "--no-daemon -l:service.lock -d:" + _folder + " ModBusService.exe /log")
            {
                UseShellExecute = false,
                WorkingDirectory = _folder
            });
            try
            {
                Master master = null;
                // Up to 100 tries 200 ms apart, about 20 seconds for the service to start
                // listening.
                for (var i = 0; master == null && i < 100; i++)
                {
                    try
                    {
                        master = new Master(port);
                    }
                    catch (SocketException)
                    {
                        Thread.Sleep(200);
                    }
                }
                // master stays null only if no connection was made in time.
                Assert.NotNull(master);
                using (master)
                {
                    // No program has registered device 3 with the service.
                    Assert.Equal(new byte[] { 0, 9, 0, 0, 0, 3, 3, ModBusParser.FUNC_ERROR, ModBusParser.ERROR_SLAVE_DEVICE_FAILURE },
                        master.Send(Master.Tcp(9, 3, ModBusParser.FUNC_READ_HOLDING_REGISTERS, 0, 0, 0, 2)));
                }
            }
            finally
            {
                // Waiting for exit before Dispose deletes the folder the process runs from.
                service.Kill();
                service.WaitForExit();
            }
        }
    }
}
