/*
 * Devices that raise an event when started externally implement this.
 */
using System;

namespace Welnovel.VirtualChromatograph.Common.Interfaces
{
	public interface ILcExtStartDevice
	{
		event EventHandler OnExternalStart;
	}
}
