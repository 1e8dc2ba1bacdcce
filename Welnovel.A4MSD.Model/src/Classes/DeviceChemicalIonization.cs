/*
 * Holds the chemical-ionization settings that ToDeviceMethod copies into a device method.
 */
using System;


namespace Welnovel.A4MSD.Model.Classes {
	[Serializable]
	public class DeviceChemicalIonization {
		public int GasReagent { get; set; }
		public int GasReagentInlet { get; set; }
		public double GasReagentFlow { get; set; }
	}
}
