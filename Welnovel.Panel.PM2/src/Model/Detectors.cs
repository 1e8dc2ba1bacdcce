/*
 * Declares detector, gas sensor and valve settings with explicit values from 0, so a default field
 * holds MonoPolar, Linear, Pressure or Disabled.
 */
using Welnovel.Panel.PM2.Helpers;

namespace Welnovel.Panel.PM2.Model
{
	public enum DetectorPolarity
	{
		MonoPolar = 0,
		BiPolar = 1,
	}

	public enum DetectorCorrection
	{
		Linear = 0,
		Quadratic = 1,
	}

	public enum GasSensorType
	{
		Pressure = 0,
		Consumption = 1,
	}

	public enum ValveConfig
	{
		Disabled = 0,
		NormalClosed = 1,
		NormalOpened = 2,
	}
}
