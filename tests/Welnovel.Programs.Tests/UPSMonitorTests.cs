using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using SystemPowerService;
using SystemPowerTransport;
using UPSMonitor.Models;
using Xunit;

namespace Welnovel.Programs.Tests
{
    // UPSMonitor's PowerInfo (a WPF timer and window messages) connects to the WSConnect setting and sends "hello" in a
    // 256-byte text frame every tick, reading the service's BatteryInfo into a BatteryState; with no system battery the
    // reported line drives cool mode. Its window and App (WPF) do not load under Mono, so the poll is made here.
    public class UPSMonitorTests
    {
        [Fact]
        public void TheMonitorReadsTheLineStateOfTheUpsServiceItsSettingNamesAndSeesTheMainsLoss()
        {
            // Mono puts ApplicationData, where Settings writes its defaults, under XDG_CONFIG_HOME.
            var config = Path.Combine(Path.GetTempPath(), "ups-" + Guid.NewGuid().ToString("N")) + "/";
            var previous = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            try
            {
                var address = new Uri(Settings.Instance.WSConnect);
                Assert.Equal("127.0.0.1", address.Host);
                using (var device = new UpsDevice())
                using (var webSocket = new ClientWebSocket())
                {
                    device.Start(address.Port);
                    webSocket.ConnectAsync(address, CancellationToken.None).Wait();

                    var state = Poll(webSocket);
                    Assert.Equal(ACLineStatus.Online, state.line);
                    Assert.Equal(0x80u, state.flag & 0x80u);
                    Assert.Equal(100u, state.life);

                    device.SetMains(false);
                    Assert.Equal(ACLineStatus.Offline, Poll(webSocket).line);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", previous);
                Directory.Delete(config, true);
            }
        }

        private static BatteryState Poll(ClientWebSocket webSocket)
        {
            var sendBuffer = new byte[256];
            var recvBuffer = new byte[256];
            Encoding.ASCII.GetBytes("hello").CopyTo(sendBuffer, 0);
            webSocket.SendAsync(new ArraySegment<byte>(sendBuffer), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
            var result = webSocket.ReceiveAsync(new ArraySegment<byte>(recvBuffer), CancellationToken.None).Result;
            Assert.True(result.EndOfMessage);
            return new BatteryState(BatteryInfo.Parser.ParseFrom(recvBuffer, 0, result.Count));
        }
    }
}
