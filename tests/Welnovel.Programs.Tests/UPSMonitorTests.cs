using System;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using SystemPowerService;
using SystemPowerTransport;
using UPSMonitor.Models;
using Xunit;

namespace Welnovel.Programs.Tests
{
    // UPSMonitor's PowerInfo (a WPF timer and window messages) sends "hello" in a 256-byte text frame every tick and
    // reads the service's BatteryInfo into a BatteryState; with no system battery the reported line drives cool mode.
    public class UPSMonitorTests
    {
        [Fact]
        public void TheMonitorReadsTheLineStateOfTheUpsServiceAndSeesTheMainsLoss()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using (var device = new UpsDevice())
            using (var webSocket = new ClientWebSocket())
            {
                device.Start(port);
                webSocket.ConnectAsync(new Uri("ws://127.0.0.1:" + port), CancellationToken.None).Wait();

                var state = Poll(webSocket);
                Assert.Equal(ACLineStatus.Online, state.line);
                Assert.Equal(0x80u, state.flag & 0x80u);
                Assert.Equal(100u, state.life);

                device.SetMains(false);
                Assert.Equal(ACLineStatus.Offline, Poll(webSocket).line);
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
