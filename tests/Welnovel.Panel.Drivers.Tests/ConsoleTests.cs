using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.CommonPM3;
using Welnovel.Panel.CommonPM3.Helpers;
using Welnovel.Pm3.Device;
using Xunit;
using Serializer = Welnovel.Panel.Common.Serializer;

namespace Welnovel.Panel.Drivers.Tests
{
    /// <summary>The two Panel console tools, run as installed (mono X.exe) on files made here.</summary>
    public class ConsoleTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own folder and tests
        /// running side by side never share files. Dispose deletes the folder with everything the
        /// tools wrote into it.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "PanelDrivers" + Guid.NewGuid().ToString("N"));

        public ConsoleTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Runs a console tool under mono from the test assembly's folder, which is also its
        /// working directory. The exe path is quoted so a folder name with spaces still works.
        /// Returns everything the tool printed.
        /// </summary>
        private static string Run(string exe, string arguments)
        {
            var folder = Path.GetDirectoryName(typeof(ConsoleTests).Assembly.Location);
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(folder, exe) + "\" " + arguments)
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true, WorkingDirectory = folder
            };
            using (var process = System.Diagnostics.Process.Start(start))
            {
                // Output is read to the end before waiting. Waiting first could stall once the
                // tool fills the output pipe.
                var output = process.StandardOutput.ReadToEnd();
                // A tool still running after a minute fails the test instead of hanging it.
                Assert.True(process.WaitForExit(60000));
                return output;
            }
        }

        [Fact]
        public void ModeConverterMovesVaporizersToPortsOnceAndKeepsABackup()
        {
            var method = Path.Combine(_folder, "Gas.chrx");
            using (var @params = new Params { PluginId = "PM3" })
            {
                // This is the value the converter must move: afterwards it is P 2 Temp with
                // Vaporizer 2, and I 2 Temp is gone.
                @params.Add(new Welnovel.Panel.Common.Param("I", 2, "Temp", new ParamInfos()) { Assigned = 250.0 });
                var writer = new StringWriter();
                Serializer.Serialize(@params, new XmlTextWriter(writer), "PM3", "1");
                var chromatogram = new Welnovel.Chromatogram.Model.Chromatogram { Name = "Gas", IsMethod = true, InstrumentXml = writer.ToString() };
                ChromatogramPackageSerializer.Serialize(new ChromatogramPackage { Chromatogram = chromatogram }, method, DataFormat.Xml);
            }

            Assert.Contains("Methods completed", Run("Welnovel.Panel.ModeConverter.exe", "Methods=\"" + method + "\""));

            Assert.True(File.Exists(method + ".bak"));
            var converted = ChromatogramPackageSerializer.Deserialize(method).Chromatogram;
            Assert.Equal("596", converted.Extras.Item(new Extra { Key = "IsModeConverted" }).Value);
            using (var @params = new Params())
            {
                Serializer.Deserialize(@params, XmlReader.Create(new StringReader(converted.InstrumentXml)), new ParamInfos());
                Assert.Equal(250.0, Convert.ToDouble(@params["P", 2, "Temp"].Assigned));
                Assert.Equal(2, Convert.ToInt32(@params["P", 2, "Vaporizer"].Assigned));
                Assert.Null(@params["I", 2, "Temp"]);
            }

            // A second run leaves a converted method alone (File.Move would fail on the backup).
            Run("Welnovel.Panel.ModeConverter.exe", "Methods=\"" + method + "\"");
            Assert.True(File.Exists(method));
        }

        [Fact]
        public void ModeConverterPutsBackAMethodItCannotConvert()
        {
            var method = Path.Combine(_folder, "Flame.chrx");
            using (var @params = new Params { PluginId = "PM3" })
            {
                @params.Add(new Welnovel.Panel.Common.Param("FID", 1, "Regulator", new ParamInfos()) { Assigned = "H2" });
                var writer = new StringWriter();
                Serializer.Serialize(@params, new XmlTextWriter(writer), "PM3", "1");
                var chromatogram = new Welnovel.Chromatogram.Model.Chromatogram { Name = "Flame", IsMethod = true, InstrumentXml = writer.ToString() };
                ChromatogramPackageSerializer.Serialize(new ChromatogramPackage { Chromatogram = chromatogram }, method, DataFormat.Xml);
            }
            // Kept so the test can show a failed conversion leaves the file byte for byte as it
            // was.
            var original = File.ReadAllBytes(method);

            Assert.Contains("FormatException", Run("Welnovel.Panel.ModeConverter.exe", "Methods=\"" + method + "\""));

            // The regulator index is not a number: the method stays where it was, unchanged, and a rerun can retry it.
            Assert.Equal(original, File.ReadAllBytes(method));
            Assert.False(File.Exists(method + ".bak"));
        }

        [Fact]
        public void LogConverterReplaysRecordedPm3TrafficIntoAChromatogram()
        {
            var log = Path.Combine(_folder, "pm3.log");
            using (var device = new Pm3Device())
            using (var client = new TcpClient())
            {
                device.Start(IPAddress.Loopback, 0);
                client.Connect(IPAddress.Loopback, device.Port);
                var request = new MemoryStream();
                new ParamWriter().Write(new Welnovel.Panel.Common.Param("N", 1, "ReSendData", new ParamInfos()) { Measured = 1 }, ParamType.Measured, request);
                var packet = new FrameProcessor().CreatePacket(request.ToArray());
                client.GetStream().Write(packet.Array, packet.Offset, packet.Count);

                // Three seconds of what the instrument sent (its 200 ms ticks come late on a busy machine), then the trailer: C0 and the duration in minutes.
                var recorded = new MemoryStream();
                var buffer = new byte[65536];
                var watch = Stopwatch.StartNew();
                client.ReceiveTimeout = 5000;
                // The loop only ends after a Read returns, so the recording can run past three
                // seconds.
                while (watch.ElapsedMilliseconds < 3000)
                {
                    var read = client.GetStream().Read(buffer, 0, buffer.Length);
                    recorded.Write(buffer, 0, read);
                }
                recorded.WriteByte(0xC0);
                // Eight bytes is the size of the double, written in the machine's byte order.
                recorded.Write(BitConverter.GetBytes(watch.Elapsed.TotalMinutes), 0, 8);
                recorded.WriteByte(0);
                File.WriteAllBytes(log, recorded.ToArray());
            }

            Run("Welnovel.Panel.LogConverter.exe", "Path=\"" + log + "\" PluginId=PM3 /MultilineOut");

            // The converter's output sits next to the log, with .chrx appended to the full file
            // name.
            var chromatogram = ChromatogramPackageSerializer.Deserialize(log + ".chrx").Chromatogram;
            var detector = chromatogram.Channels.Single(channel => channel.Name == "Детектор-1");
            Assert.True(detector.IsIntegrable);
            // More than three samples over about three seconds of traffic.
            Assert.True(detector.Samples.Data.Count > 3);
        }
    }
}
