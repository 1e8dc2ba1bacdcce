/*
 * Manages IPv4 network routes from a static helper: it traces a hop-by-hop path with
 * increasing-TTL pings, checks reachability with a throttled ping, and adds or deletes /24 entries
 * in the system routing table. Route changes go through RunRoute, which first tries the delegate
 * set by InitSystemExecutor and otherwise launches the route command elevated. Ping spaces its
 * calls through a shared reset event, while SendPing serializes its calls with a lock. The
 * interface queries return only IPv4 unicast addresses.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;

namespace Welnovel.RouteHelper
{


    public static class Route
    {
        /// <summary>
        /// Starts signalled so the first Ping goes straight through; each Ping resets it, and a
        /// timer sets it again 1.5 seconds later.
        /// </summary>
        private static readonly ManualResetEvent UnreachableChecking = new ManualResetEvent(true);
        private static readonly Dictionary<string, bool> Routs = new Dictionary<string, bool>();

        /// <summary>
        /// Receives the program name, its arguments and a timeout in milliseconds, and returns true
        /// when it handled the command.
        /// </summary>
        private static Func<string, string, int, bool> _execute;

        public static void InitSystemExecutor(Func<string, string, int, bool> execute)
        {
            _execute = execute;
        }

        /// <summary>
        /// Its ASCII bytes are the payload of every echo request sent here.
        /// </summary>
        private const string Data = "{1EE99608-9054-4FE3-83E5-CF9854AAD48D}";
        public static IEnumerable<IPAddress> GetTraceRoute(IPAddress ip)
        {
            return GetTraceRoute(ip, 1);
        }

        /// <summary>
        /// Возвращает последовательность узлов для достижения 
        /// </summary>
        private static IEnumerable<IPAddress> GetTraceRoute(IPAddress ip, int ttl)
        {
            // A reply from a router means the packet expired at that hop, so raising ttl by one
            // walks one hop further each call.
            var pingReply = SendPing(ip, ttl);

            var result = new List<IPAddress>();
            // A null reply yields an empty list, and any status not handled below also ends the
            // trace with no address for this hop.
            if (pingReply == null)
            {
                return result;
            }
            switch (pingReply.Status)
            {
                case IPStatus.Success:
                    result.Add(pingReply.Address);
                    // послали пакет, дошли за отведённое кол-во шагов.
                    break;
                case IPStatus.TimedOut:
                case IPStatus.TtlExpired:
                    // пакет "прожил", но до адресата не дошёл. 
                    if (pingReply.Status == IPStatus.TtlExpired)
                    {
                        result.Add(pingReply.Address);
                    }
                    // Stops at TTL 255, the largest value the IP header can hold, so the recursion
                    // is at most 255 levels deep.
                    if (ttl >= byte.MaxValue)
                    {
                        break;
                    }
                    IEnumerable<IPAddress> replys = GetTraceRoute(ip, ttl + 1); // пошлём ещё один пакет с увеличеным временем жизни.
                    result.AddRange(replys);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Проверяет, недоступен ли указанны адрес.
        /// </summary>
        /// <param name="ip"> Адрес для проверки. </param>
        /// <returns> Возвращает значение true в случае, если запрашиваемый ресурс недоступен. </returns>
        public static bool IsNetworkUnreachable(IPAddress ip)
        {
            return Ping(ip) == IPStatus.DestinationNetworkUnreachable;
        }

        public static IPStatus Ping(IPAddress ip)
        {
            // Waits up to 5 seconds for the previous call's 1.5-second cooldown, then closes the
            // gate again, so calls are spaced at least 1.5 seconds apart unless the wait times
            // out.
            UnreachableChecking.WaitOne(5000);
            UnreachableChecking.Reset();

            try
            {
                using (var ping = new Ping())
                {
                    // TTL 64 with don't-fragment set, and a 100 ms reply timeout below.
                    var options = new PingOptions(64, true);

                    var reply = ping.Send(ip, 100, Encoding.ASCII.GetBytes(Data), options);

                    return reply == null ? IPStatus.Unknown : reply.Status;
                }
            }
            catch (PingException)
            {
                // A ping that cannot be sent at all is reported the same way as an unreachable
                // network, so IsNetworkUnreachable returns true for it.
                return IPStatus.DestinationNetworkUnreachable;
            }
            finally
            {
                // Opens the gate 1.5 seconds after this attempt, whether it succeeded, failed or
                // threw.
                new Timer(state =>
                    {
                        UnreachableChecking.Set();
                    }).Change(1500, 0);
            }
        }

        public static PingReply SendPing(IPAddress ip, int ttl, int timeOut = 1000)
        {
            // Holding the lock lets only one SendPing run at a time, so trace hops are probed one
            // after another.
            lock (Routs)
            {
                using (var ping = new Ping())
                {
                    var options = new PingOptions(ttl, true);
                    byte[] data = Encoding.ASCII.GetBytes(Data);

                    return ping.Send(ip, timeOut, data, options);
                }
            }
        }

        public static bool Add(IPAddress destination, IPAddress gateway, bool isPermanent = false)
        {
            var destinationForTable = new IPAddress(destination.GetAddressBytes().Take(3).Concat(new byte[] { 0 }).ToArray());

            // When isPermanent is false the flag slot is left empty, giving a double space that
            // the command line ignores.
            return RunRoute(string.Format("add {0} {1} mask 255.255.255.0 {2}", isPermanent ? "-p" : "", destinationForTable, gateway));
        }

        public static bool Delete(IPAddress destination, bool isPermanent)
        {
            var destinationForTable = new IPAddress(destination.GetAddressBytes().Take(3).Concat(new byte[] { 0 }).ToArray());

            return RunRoute(string.Format("delete {0} {1}", isPermanent ? "-p" : "", destinationForTable));
        }

        private static bool RunRoute(string arguments)
        {
            if (_execute != null)
            {
                // If the delegate returns false, the command still falls through to launching
                // route directly.
                if (_execute("Route", arguments, 5000))
                    return true;
            }
            var process = new Process();
            process.StartInfo.CreateNoWindow = true;
            // The runas verb with shell execute asks Windows to run route elevated, because
            // changing the routing table needs administrator rights.
            process.StartInfo.Verb = "runas";
            process.StartInfo.UseShellExecute = true;
            process.StartInfo.FileName = "route";
            process.StartInfo.Arguments = arguments;

            try
            {
                process.Start();
            }
            catch
            {
                return false;
            }
            // Returns true after at most 5 seconds, whatever the process exit code is; only a
            // failed start returns false.
            process.WaitForExit(5000);
            return true;
        }

        /// <summary>
        /// Получает IP адреса локального компьютера. 
        /// </summary>
        /// <returns> Возвращает список IP адресов по всем сетевым адаптерам. </returns>
        public static ICollection<IPAddress> GetLocalIpAddresses()
        {
            return (from @interface in NetworkInterface.GetAllNetworkInterfaces()
                    from addr in @interface.GetIPProperties().UnicastAddresses
                    where addr.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork
                    select addr.Address).ToArray();
        }

        public static ICollection<KeyValuePair<NetworkInterface, ICollection<IPAddress>>> GetInterfaces()
        {
            // Keeps only Ethernet and Wi-Fi adapters, and drops any adapter that has no IPv4
            // unicast address.
            return (from ifc in (from i in NetworkInterface.GetAllNetworkInterfaces().ToArray()
                                 where i.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                                       i.NetworkInterfaceType == NetworkInterfaceType.Wireless80211
                                 select new
                                 {
                                     ifc = i,
                                     addreses = i.GetIPProperties().UnicastAddresses.
                                         Where(addr => addr.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork).
                                         Select(a => a.Address).
                                         ToList()
                                 })
                    where ifc.addreses.Count != 0
                    select new KeyValuePair<NetworkInterface, ICollection<IPAddress>>(ifc.ifc, ifc.addreses)).ToList();
        }
    }
}
