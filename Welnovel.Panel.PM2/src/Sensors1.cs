/*
 * Declares gas, vacuum, ignition and detector gas choices, a thermo cabinet alarm mask, and
 * indices for gas sensors.
 */
using System;
using Welnovel.Panel.PM2.Helpers;

namespace Welnovel.Panel.PM2
{
	public enum GasType
	{
		Nitrogen = 0,
		Argon,
		Helium,
		Hydrogen,
		Air,
	}

	public enum GasVacuum
	{
		V_101_3 = 0,
		On,
		Off,
		Enother,
	}

	public enum GasMode
	{
		Consumption = 0,
		Pressure,
		Speed,
		Flow,
	}

	public enum IgnitionMethod
	{
		Cristall = 0,
		Nr,
	}

	public enum DetectorGasType
	{
		Helium,
		Nitrogen,
	}

	/// <summary>
	/// Bits 0 and 1 cover the whole cabinet and bits 2 to 7 are unused; heater n fault is 1
	/// &lt;&lt; (7 + n) and its sensor fault is 1 &lt;&lt; (11 + n), so Heater3Fault is 0x400.
	/// </summary>
	[Flags]
	public enum ThermoCabinetAlarms
	{
		MainSensorFault = 1 << 0,
		TemperatureOutOfNorm = 1 << 1,
		Heater1Fault = 1 << 8,
		Heater2Fault = 1 << 9,
		Heater3Fault = 1 << 10,
		Heater4Fault = 1 << 11,
		Heater1SensorFault = 1 << 12,
		Heater2SensorFault = 1 << 13,
		Heater3SensorFault = 1 << 14,
		Heater4SensorFault = 1 << 15,
	}

	public enum GasSensors
	{
		MakeupGas1 = 0,
		MakeupGas2,
		MakeupGas3,
		MakeupGas4,
		Hydrogen,
		Air,
	}
}
