/*
 * Holds the host name and port, defaulting to 5300, for reaching an instrument, optionally taken
 * from a discovered address.
 */
namespace Welnovel.Msd.Communication.Connections
{
	public class ConnectionInfo
	{
		public string Hostname { get; private set; }

		public int Port { get; private set; }

		public ConnectionInfo(string hostname, int port = 5300)
		{
			Hostname = hostname;
			Port = port;
		}

		public ConnectionInfo(DiscoveryInfo info, int port = 5300)
			: this(info.Address.ToString(), port)
		{
		}
	}
}
