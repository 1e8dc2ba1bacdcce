using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.SimplePM3;
using Welnovel.Periphery.TDS2;
using Welnovel.Tds2.Device;
using Xunit;

namespace Welnovel.OtherPeriphery.Tests
{
    /// <summary>The Panel's direct channel to a TDS2 on loopback, as DirectPeripheralManager hands it to the plugin.</summary>
    internal class Tds2Line : IPeripheralCommunication, IPeripheralChannel
    {
        private readonly TcpClient _client;
        public string SerialNumber;
        public Tds2Line(TcpClient client) { _client = client; }
        public void Open()
        {
            new Thread(() =>
            {
                var buffer = new byte[4096];
                int read;
                try { while ((read = _client.GetStream().Read(buffer, 0, buffer.Length)) > 0) DataReceived?.Invoke(buffer.Take(read).ToArray()); }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            ConnectedStateChanged?.Invoke(this, true);
        }
        public IPeripheralChannel Channel => this;
        public IPeripheralMaster Master => null;
        public event Action<byte[]> DataReceived;
        public void SendData(byte[] data) => _client.GetStream().Write(data, 0, data.Length);
        public bool IsConnected => _client.Connected;
        public string Name => "127.0.0.1:2019";
        public event Action<IPeripheralChannel, bool> ConnectedStateChanged;
        public IPeripheralPlugin Owner => null;
        public void Reset() { }
    }

    public class Tds2DeviceTests
    {
        private static void WaitFor(Func<bool> condition, string what)
        {
            var until = DateTime.Now.AddSeconds(15);
            while (!condition())
            {
                Assert.True(DateTime.Now < until, "timed out waiting for " + what);
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// The TDS2 answers the Panel's identification request from its TDSA device, its plugin takes it, the
        /// PM3 driver the plugin runs on the channel loads the TDS2's parameters (serial number) and a run
        /// started through it is confirmed by the device.
        /// </summary>
        [Fact]
        public void Tds2IsIdentifiedLoadsItsParametersAndStartsARun()
        {
            using (var tds2 = new Tds2Device())
            using (var client = new TcpClient())
            {
                tds2.Start(IPAddress.Loopback, 0);
                client.Connect(IPAddress.Loopback, tds2.Port);
                var request = new byte[] { 0xC0, 0x01, 0xF1, 0xE1, 0xC1 };
                client.GetStream().Write(request, 0, request.Length);
                var buffer = new byte[4096];
                var answer = buffer.Take(client.GetStream().Read(buffer, 0, buffer.Length)).ToArray();
                var plugin = PeripheralPluginManager.Instance[TdsPlugin.ID];
                Assert.True(plugin.CheckSupport(answer));

                // What TdsDevice's InstrumentWrapper does with the channel (TdsDevice itself cannot be built yet:
                // 254 ships no Resources.resx for its Properties.Resources).
                var line = new Tds2Line(client);
                var instrument = new Instrument();
                instrument.AllParametersLoaded += loaded => line.SerialNumber = loaded.SerialNumber;
                instrument.Connect(new ClientWrapper(line, wrapper => { }));
                try
                {
                    line.Open();
                    WaitFor(() => line.SerialNumber == "TDS2-00001", "all parameters loaded");
                    instrument.Start(1);
                    WaitFor(() => instrument.IsOnAnalysis(1), "run started");
                }
                finally
                {
                    instrument.Disconnect();
                }
            }
        }
    }
}
