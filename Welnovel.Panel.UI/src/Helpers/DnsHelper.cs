/*
 * Reverse-resolves an address through DNS and returns the first dot-separated label of the host
 * name, or null on any failure.
 */
using System;
using System.Linq;
using System.Net;

namespace Welnovel.Panel.UI.Helpers
{
    static class DnsHelper
    {
        public static string GetComputerName(this IPAddress ip)
        {
            try
            {
                return Dns.GetHostEntry(ip).HostName.Split('.').ToList().First();
            }
            catch
            {
                return null;
            }
        }
    }
}
