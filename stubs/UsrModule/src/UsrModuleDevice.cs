// Stand-in for a USR serial-to-Ethernet module: it listens on UDP port 1500 of every local address, where
// the Panel's search broadcasts (a broadcast sent from this machine reaches it), and answers a search packet
// (Id 0x01) with its search response and a read-configuration packet (Id 0x03) with its configuration block,
// using the packet layouts of Welnovel.UsrManagement.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Welnovel.Panel.Common.ParamsModelPresenter;
using Welnovel.UsrManagement;

namespace UsrModule
{
    public class UsrModuleDevice : IDisposable
    {
        private readonly UdpClient _udp = new UdpClient { ExclusiveAddressUse = false };

        public string Name = "USR-TCP232";
        public IPAddress IpAddress = IPAddress.Parse("127.0.0.1");
        public ushort Port = 20108;
        public byte[] Mac = { 0xD8, 0xB0, 0x4C, 0x01, 0x02, 0x03 };

        public UsrModuleDevice(int port = 1500)
        {
            _udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _udp.Client.Bind(new IPEndPoint(IPAddress.Any, port));
            new System.Threading.Thread(Receive) { IsBackground = true }.Start();
        }

        private void Receive()
        {
            try
            {
                while (true)
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    Answer(_udp.Receive(ref from), from);
                }
            }
            catch (ObjectDisposedException) { }
            catch (SocketException) { }
        }

        private void Answer(byte[] data, IPEndPoint from)
        {
            using (var ms = new MemoryStream())
            {
                if (data.Length > 2 && data[2] == 0x01)
                {
                    var response = new SearchResponsePacket { IpAddress = IpAddress, MacAddress = Mac, Name = Name };
                    new PacketSerializer<byte>(() => new UsrHeaderPacket()).Serialize(ms, response);
                }
                else if (data.Length > 2 && data[2] == ReadConfigurationPacket.ID)
                {
                    var config = new ConfigPacket
                    {
                        ucSequenceNum = 0, ucVersion = 0x10, ulStaticIP = IpAddress, ulGatewayIP = IPAddress.Any,
                        ulSubnetMask = IPAddress.Any, ulTelnetIPAddr = IPAddress.Any, ucModName = Name, username = "admin",
                        password = "admin", ucUserMAC = Mac, ucReserved = new byte[8], usTelnetLocalPort = Port, uiTelnetURL = ""
                    };
                    config.Serialize(new WriterWrapper(ms, "", 0));
                }
                else return;
                var reply = ms.ToArray();
                _udp.Send(reply, reply.Length, from);
            }
        }

        public void Dispose()
        {
            _udp.Close();
        }
    }
}
