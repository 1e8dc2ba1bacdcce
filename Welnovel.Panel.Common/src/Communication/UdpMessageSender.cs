using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Welnovel.Panel.Common.Communication
{
    /// <summary>
    /// Sends one UDP datagram from an ephemeral port with broadcast enabled, and hands every reply
    /// to dataReceived.
    /// </summary>
    public static class UdpMessageSender
    {
        public static bool SendMessage(IPAddress address, int port, byte[] message, Action<IPEndPoint, byte[]> dataReceived = null)
        {
            try
            {
                var localAddresses = NetworkInterface.GetAllNetworkInterfaces()
                    .SelectMany(a => a.GetIPProperties().UnicastAddresses)
                    .Where(addr => addr.Address.AddressFamily == AddressFamily.InterNetwork)
                    .Select(a => a.Address).ToArray();

                foreach (var ip in new[] {IPAddress.Any})
                {
                    try
                    {
                        var client = new UdpClient(new IPEndPoint(ip, 0)){EnableBroadcast =  true};
                        // Receiving starts before Send so that a fast reply is not lost. Nothing
                        // disposes a socket with a handler, so it keeps receiving until the process ends.
                        client.BeginReceive(ReceiveCallBack, new Bundle { Client = client, ReceivedAction = dataReceived });

                        // Any send error is swallowed, so the return value shows only whether the
                        // interface listing succeeded.
                        client.Send(message, message.Length, new IPEndPoint(address, port));
                        // Without a handler no reply is read, so the socket is closed once sent.
                        if (dataReceived == null) client.Close();
                    }
                    catch
                    {
                    }
                   
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Re-arms itself after each datagram, so dataReceived is called for every reply, from
        /// every responder.
        /// </summary>
        static void ReceiveCallBack(IAsyncResult ar)
        {
            var bundle = ar.AsyncState as Bundle;
            if (bundle == null || bundle.ReceivedAction == null)
                return;

            var client = bundle.Client;
            
            IPEndPoint ep = new IPEndPoint(IPAddress.Any, 0);

            // A socket error from EndReceive (such as an unreachable notice) skips this datagram
            // and the receive loop goes on.
            byte[] received;
            try
            {
                received = client.EndReceive(ar, ref ep);
            }
            catch (SocketException)
            {
                client.BeginReceive(ReceiveCallBack, bundle);
                return;
            }
            bundle.ReceivedAction(ep, received);

            client.BeginReceive(ReceiveCallBack, bundle);
        }

        

        class Bundle
        {
            public UdpClient Client { get; set; }
            public Action<IPEndPoint, byte[]> ReceivedAction { get; set; }
        }
    }
}
