/*
 * Exposes the evaporator as a passive-device plugin with a fixed id, a display name taken from
 * localized resources, and a new PyrolyticEvaporator instance for each GetDevice call.
 */
using Welnovel.Panel.PassiveDevices.Common;
using Welnovel.Panel.PassiveDevices.PyrolyticEvaporator.Properties;

namespace Welnovel.Panel.PassiveDevices.PyrolyticEvaporator
{
	public class Plugin : IPassiveDevicePlugin
	{
		public string Id
		{
			get { return "Welnovel.Panel.PassiveDevices.PyrolyticEvaporator"; }
		}
		
		public string Name
		{
			get { return Resources.Plugin_Name; }
		}

		public IPassiveDevice GetDevice(string connectionId)
		{
			return new PyrolyticEvaporator();
		}
	}
}
