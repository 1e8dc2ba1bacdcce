/*
 * Runs before a TCP client connects: if the local routes cannot reach the target IP, it refreshes
 * the Moxa list and asks the matching Moxa to check its route. Pm2Searcher uses the silent
 * variant. Clients that are not ClientTcp, and machines with no network interfaces, are left
 * alone.
 */
using Welnovel.Panel.Common.Communication;
using Welnovel.MoxaManagement;
using Welnovel.RouteHelper;
using System.Linq;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.PM2.Properties;
using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.Panel.PM2.Helpers
{
    internal class PrepareConnectionHelper
    {
        public static void PrepareConnection(Client cl)
        {
            PrepareConnection(cl, false);
        }

        public static void PrepareConnectionWithMessage(Client cl)
        {
            PrepareConnection(cl, true);
        }

        public static void PrepareConnection(Client cl, bool messages)
        {
            var client = cl as ClientTcp;
            if (client == null) return;
            var interfaces = Route.GetInterfaces();
            if (!interfaces.Any()) return;

            // Nothing more happens when the address is already routable, so the Moxa refresh and
            // the ping run only for unreachable subnets.
            if (!Route.IsNetworkUnreachable(client.Ip)) return;

            MoxaManager.Instance.Refresh();

            var moxa = MoxaManager.Instance.FirstOrDefault(m => Equals(m.IpAddress, client.Ip));

            if (moxa != null && Equals(moxa.IpAddress, client.Ip))
                moxa.CheckRoute(false);

            // With messages on, a failed ping shows an error popup naming the IP.
            if (messages &&
                Route.Ping(client.Ip) != System.Net.NetworkInformation.IPStatus.Success)
                MessageHelper.PopupMessage(Resources.Instrument_UnreachableSubnet, Ph.P(client.Ip), Messages.MessageTypes.Error);
        }
    }
}
