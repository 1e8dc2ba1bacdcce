/*
 * Devices that raise an event when stopped externally implement this.
 */
using System;

namespace Welnovel.VirtualChromatograph.Common.Interfaces
{
	public interface ILcExtStopDevice
	{
		event EventHandler OnExternalStop;
	}
}
