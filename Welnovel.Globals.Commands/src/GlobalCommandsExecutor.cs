/*
 * Sends a query datagram to UDP port 2108 and collects every reply that arrives within a fixed 150
 * ms wait. Each public query uses its own method name plus "#" as the request text, followed by an
 * argument payload. GetResponse hands the request to UdpMessageSender and gathers replies from
 * receive callbacks that run on other threads, so the list is locked. It then sleeps, closes the
 * sockets and returns a snapshot. Each caller filters malformed replies, parses the rest and
 * removes duplicates.
 */
namespace Welnovel.Globals.Commands {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Threading;

    public static class GlobalCommandsExecutor {
        private const int ServerPort = 2108;
        private const int ReceiveTimeOut = 150; //ms

        /// <summary>
        /// Where the queries go: the broadcast address, or one server's address.
        /// </summary>
        public static IPAddress ServerAddress = IPAddress.Broadcast;

        public static IPEndPoint[] GetOccupyedConnection(IPAddress ip) {
            return GetResponse(System.Reflection.MethodBase.GetCurrentMethod(), ip.GetAddressBytes())
                .Where(bytes => bytes != null && bytes.Length >= 8 && IsPortInRange(BitConverter.ToInt32(bytes, 4)))
                .Select(
                bytes => new IPEndPoint(new IPAddress(bytes.Take(4).ToArray()), BitConverter.ToInt32(bytes.Skip(4).ToArray(), 0)))
                .Distinct().ToArray();
        }

        /// <summary>
        /// True when at least one reply of any content arrived within the wait.
        /// </summary>
        public static bool ReleaseConnection(IPAddress ip) {
            return GetResponse(System.Reflection.MethodBase.GetCurrentMethod(),ip.GetAddressBytes()).Any();
        }

        /// <summary>
        /// A reply is taken as a raw address only if it is 4 bytes (IPv4) or 16 bytes (IPv6).
        /// </summary>
        public static IPAddress[] GetServers() {
            return GetResponse(System.Reflection.MethodBase.GetCurrentMethod(),new byte[0])
                .Where(bytes => bytes != null && (bytes.Length == 4 || bytes.Length == 16))
                .Select(bytes => new IPAddress(bytes)).Distinct().ToArray();
        }

        private static bool IsPortInRange(int port) {
            return port >= IPEndPoint.MinPort && port <= IPEndPoint.MaxPort;
        }

        private static byte[][] GetResponse(System.Reflection.MethodBase method,byte[] bytes) {
            List<byte[]> result = new List<byte[]>();
            List<System.Net.Sockets.UdpClient> clients = new List<System.Net.Sockets.UdpClient>();
            // The request is the UTF-8 text of the caller's name plus "#" followed by the payload,
            // for example "GetServers#" with an empty payload.
            UdpMessageSender.SendMessage(ServerAddress, ServerPort,
                                         (System.Text.Encoding.UTF8.GetBytes(method.Name + "#")).
                                             Concat(bytes).ToArray(),
                                         (point, recBytes) => {
                                             lock (result) {
                                                 result.Add(recBytes);
                                             }
                                         }, clients);
            // Anything arriving after this fixed wait is not returned, so the sockets are closed.
            Thread.Sleep(ReceiveTimeOut);
            // Closing ends the pending receives, and the callback then stops without re-arming.
            clients.ForEach(client => client.Close());
            // A callback that finished just before the close may still be adding a reply.
            lock (result) {
                return result.ToArray();
            }
        }
    }
}
