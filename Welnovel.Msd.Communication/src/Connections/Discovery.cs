/*
 * Finds devices on the local network over UDP and returns one entry per distinct device id. Run
 * works out a broadcast address for every IPv4 interface that is up and not loopback. It adds an
 * optional explicit address range, opens one UdpClient per target and starts an asynchronous
 * receive on each. It then sends the request three times with pauses. OnReceived unwraps each
 * datagram with FrameParser.Parse, checks the reply prefix, records the device under a lock and
 * re-arms the receive. After the last pause Run closes every client, which ends the receive loops,
 * and returns the collected list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using Welnovel.Logger;
using Welnovel.Msd.Communication.Frames;

namespace Welnovel.Msd.Communication.Connections
{
    /// <summary>
    /// Id comes from the reply payload and Address from the sender of the datagram.
    /// </summary>
    public class DiscoveryInfo
    {
        public string Id { get; private set; }
        public IPAddress Address { get; private set; }

        internal DiscoveryInfo(string id, IPAddress address)
        {
            Id = id;
            Address = address;
        }
    }

    public static class Discovery
    {
        private const int Port = 2011;

        private static IEnumerable<UnicastIPAddressInformation> GetLocalUnicasts()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                                   .Where(networkInterface => networkInterface.OperationalStatus == OperationalStatus.Up && networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                                   .SelectMany(networkInterface => networkInterface.GetIPProperties().UnicastAddresses, (networkInterface, unicast) => new { networkInterface, unicast })
                                   .Where(c => c.unicast.Address.AddressFamily == AddressFamily.InterNetwork)
                                   .Select(c => c.unicast);
        }

        private static IPAddress CalcBroadcast(IPAddress address, IPAddress subnetMask)
        {
            var ipAdressBytes = address.GetAddressBytes();
            var subnetMaskBytes = subnetMask.GetAddressBytes();

            var broadcastAddress = new byte[ipAdressBytes.Length];
            for (var i = 0; i < broadcastAddress.Length; i++)
                broadcastAddress[i] = (byte)(ipAdressBytes[i] | ~subnetMaskBytes[i]);
            return new IPAddress(broadcastAddress);
        }

        /// <summary>
        /// Yields the inclusive range from lower to upper. With only one bound that address alone
        /// is yielded, and with neither nothing is yielded.
        /// </summary>
        private static IEnumerable<IPAddress> CalcUnicasts(IPAddress lowerAddress, IPAddress upperAddress)
        {
            if (lowerAddress == null || upperAddress == null)
            {
                var result = lowerAddress ?? upperAddress;
                if (result != null)
                    yield return result;
                yield break;
            }

            var lowerAddressValue = BitConverter.ToUInt32(lowerAddress.GetAddressBytes().Reverse().ToArray(), 0);
            var upperAddressValue = BitConverter.ToUInt32(upperAddress.GetAddressBytes().Reverse().ToArray(), 0);
            for (var address = lowerAddressValue; address <= upperAddressValue; ++address)
            {
                var bytes = BitConverter.GetBytes(address);
                if (bytes[0] == 0 || bytes[0] == 255)
                    continue;
                yield return new IPAddress(bytes.Reverse().ToArray());
            }
        }

        /// <summary>
        /// There is one instance per UdpClient, while the DiscoveryInfos list and the callback are
        /// shared by every client of one Run.
        /// </summary>
        private class AsyncState
        {
            public readonly UdpClient UdpClient;
            public readonly List<DiscoveryInfo> DiscoveryInfos;
            public readonly Action<DiscoveryInfo> OnDiscoveryInfo;
            public readonly ILogWriter Log;

            public AsyncState(UdpClient udpClient, List<DiscoveryInfo> discoveryInfos, Action<DiscoveryInfo> onDiscoveryInfo, ILogWriter log)
            {
                UdpClient = udpClient;
                DiscoveryInfos = discoveryInfos;
                OnDiscoveryInfo = onDiscoveryInfo;
                Log = log;
            }
        }

        private static readonly byte[] Request = Globals.Encoding.GetBytes("Hello, Mozg!");
        private static readonly byte[] Reply = Globals.Encoding.GetBytes("MSD1SerialNumber1s");

        /// <summary>
        /// Handles one datagram and then starts the next receive, so each client keeps listening
        /// until Run closes it.
        /// </summary>
        private static void OnReceived(IAsyncResult result)
        {
            var asyncState = (AsyncState)result.AsyncState;
            var udpClient = asyncState.UdpClient;
            var log = asyncState.Log;
            try
            {
                var remoteEP = new IPEndPoint(IPAddress.Any, 0);
                // A null Client is taken as the client having been closed by Run, so nothing is
                // ended or re-armed.
                if (udpClient.Client == null)
                    return;

                var parsed = FrameParser.Parse(udpClient.EndReceive(result, ref remoteEP), log);
                if (parsed.Count > Reply.Length && parsed.Array != null && parsed.Array.Skip(parsed.Offset).Take(Reply.Length).SequenceEqual(Reply))
                {
                    lock (asyncState.DiscoveryInfos)
                    {
                        var id = Globals.Encoding.GetString(parsed.Array, parsed.Offset + Reply.Length, 8);
                        // Devices are deduplicated by id, so a device that answers in several
                        // rounds or on both broadcast and unicast is reported once. The callback
                        // runs inside the lock, so its calls never overlap.
                        if (!asyncState.DiscoveryInfos.Exists(item => item.Id == id))
                        {
                            var discoveryInfo = new DiscoveryInfo(id, remoteEP.Address);
                            asyncState.DiscoveryInfos.Add(discoveryInfo);

                            if (asyncState.OnDiscoveryInfo != null)
                                asyncState.OnDiscoveryInfo(discoveryInfo);
                        }
                    }
                }

                if (udpClient.Client == null)
                    return; // Operation Canceled
                udpClient.BeginReceive(OnReceived, asyncState);
            }
            catch (ObjectDisposedException)
            {
                // Операция отменена
            }
            catch (NullReferenceException)
            {
                // Операция отменена
            }
            catch (Exception e)
            {
                var socketException = e as SocketException;
                if (socketException != null)
                {
                    // A reset ends this client's receive loop without logging; any other failure
                    // is logged and also ends it.
                    if (socketException.SocketErrorCode == SocketError.ConnectionReset) // ICMP unreachable
                        return;
                }
                log.Error(e);
            }
        }

        public static ReadOnlyCollection<DiscoveryInfo> Run(int millisecondsTimeout = 1000, IPAddress lowerAddress = null, IPAddress upperAddress = null, Action<DiscoveryInfo> onDiscoveryInfo = null, ILogWriter log = null)
        {
            var broadcasts = GetLocalUnicasts().Select(local => CalcBroadcast(local.Address, local.IPv4Mask));
            var unicasts = CalcUnicasts(lowerAddress, upperAddress);

            // ToArray makes the lazy query run once, so each target gets exactly one client;
            // enumerating the query again would open new sockets with no pending receive. Each
            // client binds an ephemeral port and may send to broadcast addresses.
            var remotes =
                broadcasts.Concat(unicasts).Select(remote =>
                                                   new
                                                   {
                                                       UdpClient = new UdpClient(new IPEndPoint(IPAddress.Any, 0))
                                                                   {
                                                                       EnableBroadcast = true
                                                                   },
                                                       Address = remote
                                                   }).ToArray();

            if (log == null)
                log = Log.Default;

            var discoveryInfos = new List<DiscoveryInfo>();
            // Receives start before the first send so early replies are not lost.
            foreach (var remote in remotes)
                remote.UdpClient.BeginReceive(OnReceived, new AsyncState(remote.UdpClient, discoveryInfos, onDiscoveryInfo, log));

            // The timeout is split over three rounds: 1000 ms gives three sends, each followed by
            // a 333 ms pause.
            millisecondsTimeout /= 3;
            for (int retry = 0; retry < 3; retry++)
            {
                foreach (var remote in remotes)
                {
                    var actual = remote.UdpClient.Send(Request, Request.Length, new IPEndPoint(remote.Address, Port));
                    if (actual != Request.Length)
                        log.Error("UDP send error: " + remote.Address);
                }
                Thread.Sleep(millisecondsTimeout);
            }

            // Closing ends the pending receives; replies that arrive later are not counted.
            foreach (var remote in remotes)
                remote.UdpClient.Close();

            return discoveryInfos.AsReadOnly();
        }

        /// <summary>
        /// Sends one fixed 8-byte datagram to the address on the discovery port and waits for no
        /// answer.
        /// </summary>
        public static void ResetConnection(IPAddress address)
        {
            using (var udpClient = new UdpClient())
            {
                var request = new byte[] { 0XA0, 0X25, 0XEB, 0X20, 0X6C, 0X7C, 0XEE, 0X3C };
                udpClient.Send(request, request.Length, new IPEndPoint(address, Port));
            }
        }
    }
}
