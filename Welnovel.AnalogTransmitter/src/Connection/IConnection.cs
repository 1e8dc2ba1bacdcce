/*
 * Contract for a device connection set by IP and password, with Open, Close and a Connected event.
 */
using System;
using System.Net;

namespace Welnovel.AnalogTransmitter.Connection
{
	public interface IConnection
	{
		string IpAddressAsString { get; set; }
		IPAddress Ip { get; set; }
	    string Password { get; set; }
		bool IsConnected { get; }

		bool Open();
		void Close();
		event EventHandler Connected;
	}
}
