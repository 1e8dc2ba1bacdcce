/*
 * Connection over TCP, set up with an IP address and a port number.
 */
using System.Net;

namespace Welnovel.VirtualChromatograph.Common.Interfaces
{

	public interface ILcTcpConnection : ILcConnection
	{
		IPAddress Ip { get; set; }

		int Port { get; set; }
	}
}
