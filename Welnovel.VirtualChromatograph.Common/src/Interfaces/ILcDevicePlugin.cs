/*
 * Plugin contract that reports a device class and name, creates a remote device and lists its
 * usable connections.
 */
using System.Collections.Generic;
using Welnovel.Panel.Plugin.Common;
using Welnovel.VirtualChromatograph.Common.Helpers;

namespace Welnovel.VirtualChromatograph.Common.Interfaces
{
	public interface ILcDevicePlugin : IPluginMetadata
	{
		LcDeviceClass DeviceClass { get; }

		string Name { get; }

		ILcRemoteDevice GetDevice();

		IEnumerable<ILcConnection> AvailableConnections { get; }
	}
}
