using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Periphery.Pal.Device;
using Xunit;
using PalPlugin = Welnovel.Periphery.PalRtc.Plugin;

namespace Welnovel.OtherPeriphery.Tests
{
    /// <summary>The project storage of the Panel as the PAL plugin sees it, and a channel that sends nothing.</summary>
    internal class Storage : IPeripheralStorage
    {
        public readonly Dictionary<string, string> Values = new Dictionary<string, string>();
        public string this[string id]
        {
            get { return Values.TryGetValue(id, out var value) ? value : string.Empty; }
            set { Values[id] = value; }
        }
        public event Action<IPeripheralStorage> Saving;
        public void Save() => Saving?.Invoke(this);
        public List<SerializableKeyValuePair<string, string>> Items => new List<SerializableKeyValuePair<string, string>>();
    }

    internal class Communication : IPeripheralMaster, IPeripheralCommunication, IPeripheralChannel
    {
        public readonly Storage ProjectStorage = new Storage();
        public bool StartAnalysis(int startChannel, IPeripheralDevice device) => true;
        public int GetStage(int startChannel) => 0;
        public void StopAnalysis(int startChannel) { }
        public int GetInletsCount() => 1;
        public bool GetIsGcConnected() => true;
        public int GetStartChannelsCount() => 1;
        public double GetStageTime(int startChannel) => 0;
        public double GetAnalysisTime(int startChannel) => 0;
        public IPeripheralStorage Storage => ProjectStorage;
        public IPeripheralSchedulerControl Scheduler => null;
        public void SetSuperReady(int startChannel, int val) { }
        public int GetDeviceNumber(IPeripheralDevice device) => 1;
        public IPeripheralChannel Channel => this;
        IPeripheralMaster IPeripheralCommunication.Master => this;
        public event Action<byte[]> DataReceived { add { } remove { } }
        public void SendData(byte[] data) { }
        public bool IsConnected => false;
        public string Name => "PAL";
        public event Action<IPeripheralChannel, bool> ConnectedStateChanged { add { } remove { } }
        public IPeripheralPlugin Owner => null;
        public void Reset() { }
    }

    public class PalTests
    {
        [Fact]
        public void PalOpensItsResourceOnThePalSystemAndKeepsTheClientId()
        {
            using (var system = new PalRtcSystem(IPAddress.Loopback, 0))
            using (var client = new TcpClient("127.0.0.1", system.Port))
            {
                var plugin = new PalPlugin();
                var request = plugin.GetRequest("127.0.0.1:" + system.Port);
                client.GetStream().Write(request, 0, request.Length);
                var reply = new byte[4096];
                client.ReceiveTimeout = 5000;
                var length = client.GetStream().Read(reply, 0, reply.Length);

                Assert.True(plugin.CheckSupport(reply.Take(length).ToArray()));
                Assert.Equal("client-1", plugin.ClientId);
                Assert.Equal(new[] { "Open" }, system.Received);
            }
        }

        [Fact]
        public void PalMethodsAreWrittenIntoTheProjectWhenItIsSaved()
        {
            var communication = new Communication();
            var plugin = new PalPlugin();
            var device = plugin.GetPeripheralDevice(communication, "pal1");
            Assert.NotNull(plugin.GetPeripheralSettings(device));
            communication.ProjectStorage.Values.Clear();

            communication.ProjectStorage.Save();

            Assert.False(string.IsNullOrEmpty(communication.ProjectStorage["pal1"]));
        }
    }
}
