/*
 * Makes a TCP instrument address reachable before connecting. For an address owned by a device
 * listed by MoxaManager, it forces TcpClient mode and calls CheckRoute when the network is
 * unreachable. For any other unreachable address on a /24 shared with no local address, it
 * broadcasts a route request, then runs a broadcast-only Pm3Searcher search that adds a route.
 * When messages is set, a failed ping afterwards raises a popup.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Welnovel.Converter.Logger;
using Welnovel.MoxaManagement;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Communication;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.SimplePM3.Properties;
using Welnovel.RouteHelper;

namespace Welnovel.Panel.SimplePM3.Helpers
{
    internal static class PrepareConnectionHelper
    {
        /// <summary>
        /// Does nothing off Windows; PrepareConnectionWithMessage has no such check.
        /// </summary>
        public static void PrepareConnection(Client cl)
        {
            if (Flags.IsWindows) PrepareConnection(cl, false);
        }

        public static void PrepareConnectionWithMessage(Client cl)
        {
            PrepareConnection(cl, true);
        }

        public static void PrepareConnection(Client cl, bool messages)
        {
            var client = cl as ClientTcp;
            if (client == null)
                return;
            if (!Route.GetInterfaces().Any()) return;
            
            MoxaManager.Instance.Refresh();
            var moxa = MoxaManager.Instance.FirstOrDefault(m => Equals(m.IpAddress, client.Ip));
            if (moxa != null && Equals(moxa.IpAddress, client.Ip))
            {
                var mode = moxa.GetOperationMode();
                // Any mode other than TcpClient or Systemonly is switched to TcpClient, and the
                // thread then waits 7 s before checking the route.
                if (mode != OperationMode.TcpClient && mode != OperationMode.Systemonly)
                {
                    EventsLogger.Info("PrepareConnection Helper PM3", "Меняю настройки МОХА OperationMode = ({1} {IpAddress})", client.Ip, mode);
                    moxa.SetOperationMode(OperationMode.TcpClient);
                    Thread.Sleep(7000);
                }
                if (Route.IsNetworkUnreachable(client.Ip))
                {
                    moxa.CheckRoute();
                }
                else
                {
                    return;
                }
                if (messages && Route.Ping(client.Ip) != System.Net.NetworkInformation.IPStatus.Success)
                {
                    MessageHelper.PopupMessage(Resources.Instrument_UnreachableSubnet, Ph.P(client.Ip), 0xFFFF0000u);
                }
                return;
            }

            if (!Route.IsNetworkUnreachable(client.Ip)) return;

            var clientSubnet = client.Ip.GetAddressBytes().Take(3).ToArray();
            var ips = Route.GetLocalIpAddresses();
            if (!ips.Any())
                return;
            if (!ips.Any(lip => lip.GetAddressBytes().Take(3).SequenceEqual(clientSubnet)))
            {
                // Отправляем пакет, что бы прописали статический маршрут
                UdpMessageSender.SendMessage(IPAddress.Broadcast,
                    2011,
                    client.Ip.GetAddressBytes().Concat(Encoding.ASCII.GetBytes("rt")).ToArray());

                // The broadcast payload is the target's four address bytes plus ASCII "rt", for
                // example C0 A8 37 0A 72 74 for 192.168.55.10.
                Thread.Sleep(2000);

                // With skip55 true only the broadcast socket is used; a route is added only for a
                // GC reply whose Address maps back to the target while the target is still
                // unreachable.
                Pm3Searcher.Search(parameters =>
                {
                    if (Equals(parameters.LocalEndpoint.Address, IPAddress.Any)) return;
                    if (!Equals(new IPAddress(parameters.Address), client.Ip)) return;
                    if (!Route.IsNetworkUnreachable(client.Ip)) return;
                    Route.Add(client.Ip, parameters.LocalEndpoint.Address);
                }, DeviceType.GC, true);

                // Таймаут на прописывание маршрута
                if (Route.IsNetworkUnreachable(client.Ip))
                {
                    // Search returns before replies arrive, so this wait gives the route callback
                    // time to run.
                    Thread.Sleep(5000);
                }
            }

            if (messages && Route.Ping(client.Ip) != System.Net.NetworkInformation.IPStatus.Success)
            {
                MessageHelper.PopupMessage(Resources.Instrument_UnreachableSubnet, Ph.P(client.Ip),
                    0xFFFF0000u);
            }
        }

        
    }
}
