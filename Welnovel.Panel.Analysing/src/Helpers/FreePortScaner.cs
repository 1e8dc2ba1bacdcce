/*
 * Finds the lowest local port at or above a starting value that no active TCP connection, TCP
 * listener or UDP listener holds, by first collecting the ports in use and then scanning upward.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace Welnovel.Panel.Analysing.Helpers
{
	internal static class FreePortScaner
	{
		public static int GetFreePort(int start)
		{
			var usedPorts = new List<int>();

			var properties = IPGlobalProperties.GetIPGlobalProperties();

			var activeConnections = properties.GetActiveTcpConnections();
			
			usedPorts.AddRange(activeConnections.Where(n => n.LocalEndPoint.Port >= start).Select(n => n.LocalEndPoint.Port));

			var endPoints = properties.GetActiveTcpListeners();
			usedPorts.AddRange(endPoints.Where(n => n.Port >= start).Select(n => n.Port));

			endPoints = properties.GetActiveUdpListeners();
			usedPorts.AddRange(endPoints.Where(n => n.Port >= start).Select(n => n.Port));

			usedPorts.Sort();

			// The scan stops before 65535, so that port is never returned, and 0 comes back when
			// every port from start up to 65534 is taken.
			for (int port = start; port < ushort.MaxValue; port++)
			{
				if (!usedPorts.Contains(port))
				{
					return port;
				}
			}
			return 0;
		}
	}
}
