// Stand-in for the UPS power service (a device): a websocket server that answers every message of
// UPSMonitor's poll ("hello") with one binary BatteryInfo message (PowerInfo.proto: 1 line, 2 flag,
// 3 life_percent, 4 name, 5 manufacture, 6 serial), as UPSMonitor's PowerInfo reads it.
using System;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;

namespace SystemPowerService
{
    public class UpsDevice : IDisposable
    {
        // BatteryInfo.ACLineStatus values.
        public const int LineOnline = 1;
        public const int LineOffline = 2;
        // SYSTEM_POWER_STATUS battery flag: no system battery.
        public const uint FlagNoSystemBattery = 0x80;

        private readonly HttpListener _listener = new HttpListener();

        public int Line { get; set; } = LineOnline;
        // The UPS is not a battery Windows sees, so UPSMonitor follows the line state this service reports.
        public uint Flag { get; set; } = FlagNoSystemBattery;
        public uint LifePercent { get; set; } = 100;
        public string Name { get; set; } = "UPS stand-in";
        public string Manufacture { get; set; } = "Welnovel";
        public string Serial { get; set; } = "000001";

        public void SetMains(bool online)
        {
            Line = online ? LineOnline : LineOffline;
        }

        public void Start(int port)
        {
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            Task.Run(AcceptAsync);
        }

        private async Task AcceptAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                if (!context.Request.IsWebSocketRequest)
                {
                    context.Response.StatusCode = 400;
                    context.Response.Close();
                    continue;
                }
                var webSocket = (await context.AcceptWebSocketAsync(null)).WebSocket;
                var _ = Task.Run(() => ServeAsync(webSocket));
            }
        }

        private async Task ServeAsync(WebSocket webSocket)
        {
            var buffer = new byte[256];
            try
            {
                while (webSocket.State == WebSocketState.Open)
                {
                    var result = await webSocket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        await webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Bye", CancellationToken.None);
                        break;
                    }
                    if (!result.EndOfMessage)
                        continue;
                    var reply = Encode();
                    await webSocket.SendAsync(new ArraySegment<byte>(reply), WebSocketMessageType.Binary, true, CancellationToken.None);
                }
            }
            catch (Exception)
            {
            }
            webSocket.Dispose();
        }

        private byte[] Encode()
        {
            using (var stream = new MemoryStream())
            {
                var output = new CodedOutputStream(stream);
                output.WriteTag(1, WireFormat.WireType.Varint);
                output.WriteEnum(Line);
                output.WriteTag(2, WireFormat.WireType.Varint);
                output.WriteUInt32(Flag);
                output.WriteTag(3, WireFormat.WireType.Varint);
                output.WriteUInt32(LifePercent);
                output.WriteTag(4, WireFormat.WireType.LengthDelimited);
                output.WriteString(Name);
                output.WriteTag(5, WireFormat.WireType.LengthDelimited);
                output.WriteString(Manufacture);
                output.WriteTag(6, WireFormat.WireType.LengthDelimited);
                output.WriteString(Serial);
                output.Flush();
                return stream.ToArray();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
