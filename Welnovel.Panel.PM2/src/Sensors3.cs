/*
 * Declares configuration and status bit masks whose members each set one bit, so values combine
 * with | and are read with &.
 */
using System;

namespace Welnovel.Panel.PM2
{
	/// <summary>
	/// Valve4Off is 0, so HasFlag(ConfigSign3.Valve4Off) returns true for every value; only a check
	/// that bits 0 and 1 are both clear singles it out.
	/// </summary>
	[Flags]
	public enum ConfigSign3
	{
		Valve4Off = 0,
		Valve4Closed = 1 << 0,
		Valve4Opened = 1 << 1,
		PressureSensor_MPX4115 = 1 << 2,
		PressureSensor_MPXH6400 = 1 << 3,
	}

	[Flags]
	public enum DeviceSign
	{
		FlashFormatting = 1 << 0,
		FlashReading = 1 << 1,
		FlowSwitchTempertureOutOfNorm = 1 << 2,
		PeripheryOutrOfNorm = 1 << 3,
		Reserve1 = 1 << 4,
		Reserve2 = 1 << 5,
		Reserve3 = 1 << 6,
		Reserve4 = 1 << 7,
	}

	/// <summary>
	/// Bits 6 and 7 are Reserved; Tcd3Spiral and Tcd3Inversion take the top bits 14 and 15, apart
	/// from the Tcd1 and Tcd2 bits at 8 to 11.
	/// </summary>
	[Flags]
	public enum DetectorsSign
	{
		Ccd1Spiral = 1 << 0,
		Ccd1Inversion = 1 << 1,
		Ccd2Spiral = 1 << 2,
		Ccd2Inversion = 1 << 3,
		Ccd3Spiral = 1 << 4,
		Ccd3Inversion = 1 << 5,
		Reserved1 = 1 << 6,
		Reserved2 = 1 << 7,
		Tcd1Spiral = 1 << 8,
		Tcd2Spiral = 1 << 9,
		Tcd1Inversion = 1 << 10,
		Tcd2Inversion = 1 << 11,
		PidLamp = 1 << 12,
		Fpd800V = 1 << 13, // 800V -> 1400V
		Tcd3Spiral = 1 << 14,
		Tcd3Inversion = 1 << 15,
	}

	/// <summary>
	/// Bits 3 to 7 are Reserve members, while the sampling valve, switching valve and methanizer
	/// bits fill 8 to 15.
	/// </summary>
	[Flags]
	public enum TapsConfig
	{
		IsMsdPresent = 1 << 0,
		IsSwitchingValve3Automatic = 1 << 1,
		IsSwitchingValve2Heated = 1 << 2,
		Reserve1 = 1 << 3,
		Reserve2 = 1 << 4,
		Reserve3 = 1 << 5,
		Reserve4 = 1 << 6,
		Reserve5 = 1 << 7,
		SamplingValvePresent = 1 << 8,
		SwitchingValvePresent = 1 << 9,
		MethanizerPresent = 1 << 10,
		IsSamplingValveHeated = 1 << 11,
		IsSwitchingValveHeated = 1 << 12,
		IsSamplingValveAutomatic = 1 << 13,
		IsSwitchingValve1Automatic = 1 << 14,
		IsSwitchingValve2Automatic = 1 << 15,
	}
}
