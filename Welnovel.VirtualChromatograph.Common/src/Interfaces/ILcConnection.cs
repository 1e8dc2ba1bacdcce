/*
 * Connection contract with open, close, a state query and connect/disconnect notifications.
 */
using System;

namespace Welnovel.VirtualChromatograph.Common.Interfaces
{
	public interface ILcConnection
	{
		bool Open();

		bool IsConnected { get; }

		void Close();

		event EventHandler Connected;

		event EventHandler Disconnected;
	}
}
