// Stand-in for the UDP command responder of the globals server (see Program.cs). A request is a
// command name, "#", then its payload (GlobalCommandsExecutor). GetServers is answered with this
// machine's address as seen by the asker; ReleaseConnection with an empty acknowledgement; this
// stand-in holds no instrument connections, so GetOccupyedConnection gets no answer.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Welnovel.Globals.Service
{
    public sealed class CommandsServer : IDisposable
    {
        public const int ServerPort = 2108;

        private readonly UdpClient _client;

        public CommandsServer(IPAddress address = null)
        {
            _client = new UdpClient(new IPEndPoint(address ?? IPAddress.Any, ServerPort));
            _client.BeginReceive(Received, null);
        }

        private void Received(IAsyncResult ar)
        {
            var remote = new IPEndPoint(IPAddress.Any, 0);
            byte[] request;
            try
            {
                request = _client.EndReceive(ar, ref remote);
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            var separator = Array.IndexOf(request, (byte)'#');
            var command = separator < 0 ? string.Empty : Encoding.UTF8.GetString(request, 0, separator);
            byte[] reply = null;
            if (command == "GetServers")
            {
                using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    socket.Connect(remote);
                    reply = ((IPEndPoint)socket.LocalEndPoint).Address.GetAddressBytes();
                }
            }
            else if (command == "ReleaseConnection")
            {
                reply = new byte[0];
            }
            if (reply != null) _client.Send(reply, reply.Length, remote);
            _client.BeginReceive(Received, null);
        }

        public void Dispose()
        {
            _client.Close();
        }
    }
}
