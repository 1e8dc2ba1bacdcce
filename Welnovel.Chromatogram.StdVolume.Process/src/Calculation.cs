using System;

namespace Welnovel.Chromatogram.StdVolume.Process
{
	public class Calculation
	{
		/// <summary>
		/// Приведение объема к стандартным условиям
		/// </summary>
		/// <param name="volume">объем газа</param>
		/// <param name="pressure">абсолютное давление газа, kПа</param>
		/// <param name="stdPressure">давление при стандартных условиях, kПа</param>
		/// <param name="valveTemperature">температура датчика, С</param>
		/// <param name="stdTemperature">температура при стандартных условиях, С</param>
		public static double CalcStdVolume(double volume, double pressure, double stdPressure, double valveTemperature, double stdTemperature)
		{
			// Temperatures arrive in °C and are shifted to kelvin by adding 273.15, so a sensor at
			// 20 °C counts as 293.15 K.
			double demoninator = (valveTemperature + StdVolumeSettings.NormalTemperatureK) * stdPressure;
			// A zero denominator (stdPressure of 0, or a sensor temperature of -273.15 °C) returns
			// the measured volume unchanged instead of dividing by zero.
			if (Math.Abs(demoninator - 0) < 0.000001)
				return volume;

			// V·P·Tstd/(Tsensor·Pstd): 1000 at 101.325 kPa and 20 °C with a 0 °C standard gives
			// 1000·273.15/293.15 ≈ 931.8.
			return volume * pressure * (stdTemperature + StdVolumeSettings.NormalTemperatureK) / demoninator;
		}

		/// <summary>
		/// Приведение объема к стандартным условиям
		/// </summary>
		public static double CalcStdVolume(StdVolumeSettings settings)
		{
			return CalcStdVolume(settings.Volume, settings.AbsolutePressure, settings.StdPressure, settings.ValveTemperature, settings.StdTemperature);
		}
	}
}
