/*
 * Discovers devices over UDP in two rounds. Search sends a SearchCommandPacket to SearchAddress on
 * port 1500 from a new client. Each SearchResponsePacket received triggers a
 * ReadConfigurationPacket for that MAC. A reply that does not deserialize as a framed packet is
 * parsed as a ConfigPacket and reported as a Usr. The receive callback re-arms itself, so the
 * client keeps listening after the search.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.UsrManagement
{
    internal class SearchBundle
    {
        public UdpClient Client { get; set; }
        public Action<Usr> FindedAction { get; set; }
        public IPEndPoint MulticastEndPoint { get; set; }
    }

    public static class UsrProcessor
    {
        private const int MulticastPort = 1500;
        /// <summary>
        /// Where the search goes: the broadcast address, or the "UsrSearchAddress" application setting (or this
        /// field), e.g. 127.0.0.1 for a stand-in.
        /// </summary>
        public static string SearchAddress = System.Configuration.ConfigurationManager.AppSettings["UsrSearchAddress"] ?? IPAddress.Broadcast.ToString();
        private static readonly PacketSerializer<byte> PacketSerializer;
        static UsrProcessor()
        {
            SearchResponsePacket = new SearchResponsePacket();
            PacketSerializer = new PacketSerializer<byte>(() => new UsrHeaderPacket(), SearchResponsePacket);
        }

        private static readonly SearchResponsePacket SearchResponsePacket;
        private static Action<Usr> _finded;
        private static readonly object FindedLock = new object();
        /// <summary>
        /// Replies are reported through _finded, which holds the callback of the latest Search
        /// call, not the FindedAction kept in the bundle. The receive is posted before the request
        /// is sent.
        /// </summary>
        public static void Search(Action<Usr> finded)
        {
            _finded = finded;
            var multicastEndPoint = new IPEndPoint(IPAddress.Parse(SearchAddress), MulticastPort);
            var udpClient = new UdpClient(new IPEndPoint(IPAddress.Any, 0)) { EnableBroadcast = true };
            udpClient.BeginReceive(DataReceived, new SearchBundle { Client = udpClient, FindedAction = finded, MulticastEndPoint = multicastEndPoint });
            WritePacket(udpClient, multicastEndPoint, new SearchCommandPacket());
        }

        /// <summary>
        /// Serializes header and packet, then appends a checksum byte: the sum of every byte after
        /// the 0xff lead byte, each taken modulo 0xff, cut to its low 8 bits. For bytes FF 05 03
        /// the sum is 5 + 3 = 8, giving FF 05 03 08; 0x80 + 0x90 = 0x110 gives 0x10.
        /// </summary>
        private static void WritePacket(UdpClient udpClient, IPEndPoint multicastEndPoint, IPacket<byte> packet)
        {
            using (var ms = new MemoryStream())
            {
                PacketSerializer.Serialize(ms, packet);

                var buffer = new byte[ms.Length + 1];
                ms.Position = 0;
                // The buffer is one byte longer than the stream, so Read copies the whole stream
                // and leaves the last slot for the checksum.
                ms.Read(buffer, 0, buffer.Length);
                buffer[buffer.Length-1] = (byte)buffer.Skip(1).Take((int)ms.Length-1).Sum(b => b%0xff);
                udpClient.Send(buffer, buffer.Length, multicastEndPoint);
            }

        }

        private static void DataReceived(IAsyncResult ar)
        {
            SearchBundle searchBundle = ar.AsyncState as SearchBundle;
            // The port here is only a starting value; EndReceive replaces the endpoint with the
            // sender's.
            var iPEndPoint = new IPEndPoint(IPAddress.Any, 5000);
            var receive = searchBundle.Client.EndReceive(ar, ref iPEndPoint);
            // Receive is re-armed before parsing, so later replies keep arriving even when this
            // one is ignored.
            searchBundle.Client.BeginReceive(DataReceived, searchBundle);
            if (receive.All(b => b == 0)) return;
            using (var stream = new MemoryStream(receive))
            {
                var packet = PacketSerializer.Deserialize(stream);
                // A null result with more than 10 bytes is taken as a configuration block, read
                // from the first byte with no header.
                if (packet == null && receive.Length > 10)
                {
                    stream.Position = 0;
                    var reader = new ReaderWrapper(stream, "", 0);
                    var configrationPacket = new ConfigPacket();
                    configrationPacket.Serialize(reader);
                    var usr = configrationPacket.ToUsr();
                    // Devices with an empty name are dropped; the lock makes callbacks from
                    // concurrent receive completions run one at a time.
                    if (usr != null && !string.IsNullOrEmpty(usr.Name))
                        lock (FindedLock)
                            _finded(usr);
                }
                else
                {
                    var searchResponsePacket = packet as SearchResponsePacket;
                    if (searchResponsePacket != null)
                    {
                        WritePacket(searchBundle.Client,searchBundle.MulticastEndPoint, new ReadConfigurationPacket {MacAddress = searchResponsePacket.MacAddress});
                    }
                }
            }

        }

        private static Usr ToUsr(this ConfigPacket packet)
        {
            var usr = new Usr();
            usr.IpAddress = packet.ulStaticIP;
            usr.Name = packet.ucModName.Trim((char)0);
            usr.Port = packet.usTelnetLocalPort;
            // Each byte becomes uppercase hex without padding, so 0x0A, 0x1B gives A1B, not 0A1B.
            usr.MacAddress = string.Join("", packet.ucUserMAC.Select(b => b.ToString("X")));
            return usr;
        }
    }
}
