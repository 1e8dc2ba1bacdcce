/*
 * Holds one detector's frequency, start and thermostat settings as change-notifying properties.
 * ConfigPacket keeps sixteen of these and packs each value into a 4-bit nibble, so every value has
 * to fit in 0–15.
 */
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.PM2
{
	public class DetectorConfig : NotifyPropertyChanged
	{
		private Frequency _frequency;
		private DetectorStart _start;
		private DetectorThermostat _thermostat;

		public Frequency Frequency
		{
			get { return this._frequency; }
			// Raises the change under the property name.
			set { this.SetProperty(ref this._frequency, value); }
		}

		public DetectorStart Start
		{
			get { return this._start; }
			set { this.SetProperty(ref this._start, value); }
		}

		public DetectorThermostat Thermostat
		{
			get { return this._thermostat; }
			set { this.SetProperty(ref this._thermostat, value); }
		}
	}
}
