/*
 * Devices that report a detected leak through an event carrying the device.
 */
using System;

namespace Welnovel.VirtualChromatograph.Common.Interfaces
{
	public interface ILcLeakControlDevice
	{
		event Action<ILcLeakControlDevice> OnLeakDetected;
	}
}
