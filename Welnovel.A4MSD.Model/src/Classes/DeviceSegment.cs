/*
 * One segment of a device method: its start time, cathode flag, optional emission current and
 * gain, and its scans.
 */
using System;
using Welnovel.A4MSD.Model.Utils;
using Welnovel.A4MSD.Model.Classes.Modes;


namespace Welnovel.A4MSD.Model.Classes {
	[Serializable]
	public class DeviceSegment {
		public double BeginTime { get; set; }
		public bool IsCatodeOn { get; set; }
		public double? EmissionCurrent { get; set; }
		public double? Gain { get; set; }
		public DeviceScan[] Scans { get; set; }
	}
}
