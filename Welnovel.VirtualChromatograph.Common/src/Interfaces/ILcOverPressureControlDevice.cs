/*
 * Devices that report a detected overpressure condition through a single event.
 */
using System;

namespace Welnovel.VirtualChromatograph.Common.Interfaces
{
	public interface ILcOverPressureControlDevice
	{
		event Action<ILcLeakControlDevice> OnOverPressureDetected;
	}
}
