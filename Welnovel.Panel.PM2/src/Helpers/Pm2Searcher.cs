/*
 * Finds PM2 chromatographs by probing every Moxa TCP endpoint and every serial port. Each client
 * is sent a serialized SetTime command, and the searcher waits for a VersionsPacket1 reply whose
 * Index is 67. Each client that answers is reported once through the caller's callback as
 * ConnectionParameters, on whichever thread delivered the data. The serializer and the probe
 * packet are static and shared by all clients. Every client is closed when it answers, when the
 * next search starts, or about 17 seconds after this search started.
 */
#region Using Directives

using System.Threading;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Communication;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Converter.Logger;
using Welnovel.MoxaManagement;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text.RegularExpressions;

#endregion

namespace Welnovel.Panel.PM2.Helpers
{
    public static class Pm2Searcher
    {
        #region Static and Constant Fields

        /// <summary>
        /// The one probe packet is serialized again on every send, for every client.
        /// </summary>
        private static readonly CommandPacket CommandPacket = new CommandPacket {Command = Command.SetTime};

        private static readonly VersionsPacket1 VersionPacket = new VersionsPacket1();

        /// <summary>
        /// Packets are read with a Pm2HeaderPacket header and VersionPacket as the known body. Any
        /// reply that does not deserialize to VersionsPacket1 is dropped in Search&lt;T&gt;.
        /// </summary>
        private static readonly PacketSerializer<byte> Serializer = new PacketSerializer<byte>(
            () => new Pm2HeaderPacket(), VersionPacket);

        private static bool _isSearching;

        /// <summary>
        /// Holds the clients of the last search so that the next call to Search can close them
        /// first.
        /// </summary>
        private static Client[] _clients;

        internal const int DefaultMoxaPort = 4001;

        #endregion

        public static void Search(Action<ConnectionParameters> result)
        {
            // A call that arrives while _isSearching is true returns at once without reporting
            // anything.
            if (_isSearching) return;
            try
            {
                if (_clients != null)
                    _clients.ProcessAll(client => client.Close());

                _isSearching = true;

                var moxaManager = MoxaManager.Instance;

                var tcpClients = moxaManager.Select(moxa => new ClientTcp(PrepareConnectionHelper.PrepareConnection)
                {
                    Ip = moxa.IpAddress,
                    Port = moxa.GetOperationPort()
                }).ToList();


                foreach (var tcpClient in tcpClients)
                    Search(tcpClient, (client, packet) =>
                    {
                        // FindMoxa can return null; the reported port then falls back to
                        // DefaultMoxaPort (4001).
                        var moxa = MoxaManager.Instance.FindMoxa(client.Ip);
                        result(
                            new ConnectionParameters
                                {
                                    ConnectionType = ConnectionType.Lan,
                                    Address = client.Ip.ToInt(),
                                    Port = moxa == null ? DefaultMoxaPort : moxa.GetOperationPort(),
                                    Serial = CorrectVersion(packet.Version),
                                    DeviceType = DeviceType.Chromatograph,
                                });
                    });

                var comports = SerialPort.GetPortNames().Select(p => new ClientCom
                {
                    BaudRate = 115200,
                    Port = p,
                    HandShake = Handshake.RequestToSend
                }).ToArray();

                foreach (var com in comports)
                    Search(com, (client, packet) =>
                        result(new ConnectionParameters
                        {
                            ConnectionType = ConnectionType.Com,
                            ComPort = Convert.ToInt32(client.Port.Replace(ClientCom.PortName, "")),
                            Serial = CorrectVersion(packet.Version),
                            DeviceType = DeviceType.Chromatograph,
                            Port = DefaultMoxaPort,
                            PluginId = "PM2",
                        }));

                _clients = comports.OfType<Client>().Concat(tcpClients).ToArray();

                PanelThreadHelper.QueueUserWorkItem(() =>
                {
                    // Clients that have not answered within 17 seconds of the search start are
                    // closed. Each Close runs on its own work item, so one slow close does not
                    // hold up the rest.
                    Thread.Sleep(17000);
                    foreach (var client1 in comports.OfType<Client>().Concat(tcpClients))
                    {
                        var client = client1;
                        PanelThreadHelper.QueueUserWorkItem(() => client.Close());
                    }
                });
            }
            finally
            {
                _isSearching = false;
            }
        }

        /// <summary>
        /// Returns the first run of digits in the version text. For example, "V2.15" gives "2", and
        /// text with no digits gives "unknown".
        /// </summary>
        private static string CorrectVersion(string source)
        {
            var regex = new Regex(@"([0-9]+)");
            var matches = regex.Match(source);
            return matches.Success ? matches.Groups[0].Value : "unknown";
        }

        /// <summary>
        /// Opens one client and feeds incoming bytes through a Pm2FrameProcessor. Once the client
        /// connects, a thread sends at most one probe, and the client is closed after a valid
        /// reply.
        /// </summary>
        private static void Search<T>(T client, Action<T, VersionsPacket1> finded) where T : Client
        {
            var received = false;
            var frameProcessor = new Pm2FrameProcessor
            {
                PacketReaded = segment =>
                {
                    // Set before parsing, so any frame that arrives, even one that cannot be
                    // parsed, stops the pending probe from being sent.
                    received = true;
                    if (segment.Array == null) return;
                    using (var stream = new MemoryStream(segment.Array))
                    {
                        var packet = Serializer.Deserialize(stream) as VersionsPacket1;
                        if (packet == null) return;
                        // Only a VersionsPacket1 whose Index is 67 counts as an answer. The client
                        // is closed right after it is reported.
                        if (packet.Index != 67) return;
                        finded(client, packet);
                        client.Close();
                    }
                }
            };
            // If Open fails, no handlers are attached, and the client is left to the 17-second
            // close.
            if (!client.Open()) return;


            // The lock keeps frame decoding serialized when data events overlap.
            client.DataReceived1 += data => { lock (frameProcessor) frameProcessor.Read(data); };

            client.Connected +=
                (sender, args) => PanelThreadHelper.StartThread(() =>
                {
                    // Runs exactly once. It waits one second, then sends the probe only if no
                    // frame has arrived and the client is still connected.
                    for (var j = 0; j < 1; j++)
                    {
                        if (received) break;
                        Thread.Sleep(1000);
                        if (!client.IsConnected) continue;
                        using (var stream = new MemoryStream())
                        {
                            Serializer.Serialize(stream, CommandPacket);
                            // PacketEncoder rewrites the serialized bytes in the stream before
                            // they are sent.
                            PacketEncoder.Encode(stream);
                            // GetBuffer returns the whole backing array, which can be longer than
                            // the data. That is why only the first stream.Length bytes are logged
                            // and written.
                            var buffer = stream.GetBuffer();
                            "WRITING!".Info(string.Join(" ", buffer.Take((int) stream.Length).Select(b => b.ToString("X2"))));
                            client.Write(new ArraySegment<byte>(buffer, 0, (int)stream.Length));
                        }
                    }
                }, client.ToString());
        }

        private static uint ToInt(this System.Net.IPAddress ip)
        {
            return BitConverter.ToUInt32(ip.GetAddressBytes().ToArray(), 0);
        }
    }
}
