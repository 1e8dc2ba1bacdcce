/*
 * Sends one datagram from each IPv4 unicast address on the host, using a separate socket bound to
 * that address, so the query leaves through every interface. Each socket keeps receiving replies:
 * the callback passes each datagram and its sender to the caller's action, then starts the next
 * receive. Bundle carries the socket and action through the async state.
 */
namespace Welnovel.Globals.Commands {
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Linq;

    internal static class UdpMessageSender {

        /// <summary>
        /// The sockets opened are added to clients; the caller closes them when it stops waiting for replies.
        /// </summary>
        public static bool SendMessage(IPAddress address,int port,byte[] message,Action<IPEndPoint,byte[]> dataReceived,List<UdpClient> clients) {
            // Any failure returns false; sockets already added stay in clients, so the caller can
            // still close them.
            try {
                var localAddresses = NetworkInterface.GetAllNetworkInterfaces()
                    .SelectMany(a => a.GetIPProperties().UnicastAddresses)
                    .Where(addr => addr.Address.AddressFamily == AddressFamily.InterNetwork).
                    Select(a => a.Address).ToArray();

                foreach (IPAddress localAddress in localAddresses) {
                    // Port 0 lets the operating system choose a free local port.
                    UdpClient client = new UdpClient(new IPEndPoint(localAddress, 0));
                    clients.Add(client);
                    // The receive is started before sending, so a reply arriving at once finds a
                    // read already waiting.
                    client.BeginReceive(ReceiveCallBack,new Bundle{Client = client,ReceivedAction = dataReceived});
                    client.Send(message, message.Length, new IPEndPoint(address, port));
                }
                return true;
            } catch (Exception) {
                return false;
            }
        }

        private static void ReceiveCallBack(IAsyncResult ar) {
            Bundle bundle = ar.AsyncState as Bundle;
            if(bundle == null || bundle.ReceivedAction == null) return;
            UdpClient client = bundle.Client;
            // A placeholder; EndReceive replaces it with the sender's endpoint.
            IPEndPoint remotePoint = new IPEndPoint(IPAddress.Any,0);
            byte[] bytes;
            try {
                bytes = client.EndReceive(ar, ref remotePoint);
            } catch (ObjectDisposedException) {
                return;
            } catch (SocketException) {
                // An unreachable notice skips this datagram; the next reply is still taken.
                bytes = null;
            }
            if (bytes != null) bundle.ReceivedAction(remotePoint, bytes);
            // Re-arming takes the next reply until the caller closes the socket.
            try {
                // The socket may be closed between the delivery and this call.
                client.BeginReceive(ReceiveCallBack, bundle);
            } catch (ObjectDisposedException) {
            }
        }
        
        private class Bundle {
            public UdpClient Client { get; set; }
            public Action<IPEndPoint, byte[]> ReceivedAction { get; set; }
        }
    }
}
