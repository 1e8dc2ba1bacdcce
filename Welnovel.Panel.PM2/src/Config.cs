/*
 * Declares the shared numeric codes for device kinds, run stages, fault and status bit masks,
 * error indices, and thermostat, start and periphery numbering. Types marked [Flags] are masks in
 * which each member sets one bit. Several conditions combine with | and are tested with & or
 * HasFlag. The remaining enums are plain codes, where each value names exactly one case.
 */
using System;
using System.ComponentModel;
using Welnovel.Panel.PM2.Helpers;

namespace Welnovel.Panel.PM2
{
	/// <summary>
	/// Attaches ResourceEnumConverter as the type converter, so TypeDescriptor-based conversions of
	/// these values to and from text go through it rather than the default enum converter.
	/// </summary>
	[TypeConverter(typeof (ResourceEnumConverter))]
	public enum Pm2DeviceType
	{
		/// <summary>
		/// Values run from 0 (ModK50001) to 10 (ModUnk) in declaration order, so casting 4 gives
		/// ModK50002; reordering members changes the number behind each one.
		/// </summary>
		ModK50001,
		ModK2000M,
		ModAdcBox,
		ModGasBox,
		ModK50002,
		ModK7000Stream,
		ModGasochrom,
		ModK9000,
		ModK7000Transmitter,
		ModVacuumBlower,
		ModUnk,
	}

	/// <summary>
	/// With no access modifier this enum is internal to the assembly; Null = 0 is what an unset
	/// field holds.
	/// </summary>
	enum Pm2Stage
	{
		Null = 0,
		Preparation,
		Ignition,
		Ready,
		AnalysisStarting,
		Analysis,
		Blowing,
		Cooling,
		Waiting,
		Sleeping,
		WaitingPeriphery,
		BlowingPreparation,
		MethoRunning,
		ReadyWaiting,
		FindCoeff,
	}

	/// <summary>
	/// Each member is one bit, so Ready | Analysis is 0x40 | 0x20 = 0x60 (96).
	/// </summary>
	[Flags]
	public enum Leds
	{
		Blowing = 1 << 0,
		Cooling = 1 << 1,
		IsoTherm = 1 << 2,
		Programming = 1 << 3,
		Tolerance = 1 << 4,
		Analysis = 1 << 5,
		Ready = 1 << 6,
		Preparation = 1 << 7,
	}

	[Flags]
	public enum GasTolerance
	{
		MakeUpGas1OutOfNorm = 1 << 0,
		MakeUpGas2OutOfNorm = 1 << 1,
		MakeUpGas3OutOfNorm = 1 << 2,
		MakeUpGas4OutOfNorm = 1 << 3,
		HydrogenOutOfNorm = 1 << 4,
		AirOutOfNorm = 1 << 5,
		FEYOff = 1 << 6,
		SearchCoeff = 1 << 7,
	}

	[Flags]
	public enum TemperatureTolerance
	{
		ToOutOfNorm = 1 << 0,
		Ti1OutOfNorm = 1 << 1,
		Td1OutOfNorm = 1 << 2,
		Ti2OutOfNorm = 1 << 3,
		Td2OutOfNorm = 1 << 4,
		ToOff = 1 << 5,
		Ti1Off = 1 << 6,
		ProgInlet = 1 << 7,
	}

	/// <summary>
	/// Bits 0 to 4 follow TemperatureTolerance name for name (To, Ti1, Td1, Ti2, Td2); only bits 5
	/// to 7 differ.
	/// </summary>
	[Flags]
	public enum TemperatureBlocking
	{
		ToOutOfBlock = 1 << 0,
		Ti1OutOfBlock = 1 << 1,
		Td1OutOfBlock = 1 << 2,
		Ti2OutOfBlock = 1 << 3,
		Td2OutOfBlock = 1 << 4,
		Tii2Off = 1 << 5,
		Td1Off = 1 << 6,
		Td2Off = 1 << 7,
	}

	/// <summary>
	/// Values count up from As1 = 0 to Pyrolysis2 = 23, while Chromatograph is fixed at 0xFF (255),
	/// so casting a number from 24 to 254 yields a value with no name.
	/// </summary>
	public enum ErrorDeviceCode
	{
		As1 = 0,
		As2,
		Gas1,
		Gas2,
		Hss1,
		Hss2,
		SamplingValve1,
		SamplingValve2,
		FlashCard,
		As2Mp1,
		As2Mp2,
		Vaqlves,
		Conditioner,
		Dbv1,
		Dbv2,
		StreamValve,
		As2M2,
		Reactor,
		StreamThermoBox,
		ProgrmmingInlet,
		Pyrolysis,
		Tds,
		FlowSwitch,
		Pyrolysis2,
		Chromatograph = 0xFF,
	}

	[Flags]
	public enum TapsPrelaunch
	{
		SwitchingTap1 = 1 << 0,
		SwitchingTap2 = 1 << 1,
		SwitchingTap3 = 1 << 2,
	}

	public enum Thermostats
	{
		Oven = 0,
		InletThermostat1,
		DetectorThermostat1,
		InletThermostat2,
		DetectorThermostat2,
	}

	public enum DetectorThermostat
	{
		Td1 = 0,
		Td2,
	}

	/// <summary>
	/// MakeUpGas1 = 5 through Air = 10 sit 5 above the matching GasSensors members, e.g. Hydrogen
	/// is 9 here and 4 there; the first five members share values with Thermostats.
	/// </summary>
	public enum DiagnosticsCode
	{
		Oven = 0,
		InletThermostat1,
		DetectorTermostat1,
		InletThermostat2,
		DetectorTermostat2,
		MakeUpGas1,
		MakeUpGas2,
		MakeUpGas3,
		MakeUpGas4,
		Hydrogen,
		Air,
	}

	public enum DetectorStart
	{
		Start1 = 0,
		Start2,
		Start3,
		NotSupported,
	}

	public enum Start
	{
		Start1 = 0,
		Start2,
		StartPeriphery1,
		StartPeriphery2,
		PeripheryNotActive,
	}

	[Flags]
	public enum GasFlags
	{
		Savings = 1 << 0,
		Tightness = 1 << 1,
		SearchCoeffs = 1 << 2,
		IgnoreTroubles = 1 << 3,
	}

	[Flags]
	public enum Faults
	{
		Regulator = 1 << 0,
		TemperatureSensor = 1 << 1,
		Heater = 1 << 2,
		Tap = 1 << 3,
		Valve = 1 << 4,
		Amplifier = 1 << 5,
	}

	[Flags]
	public enum Leaks
	{
		Gas1 = 1 << 0,
		Gas2 = 1 << 1,
		Gas3 = 1 << 2,
		Gas4 = 1 << 3,
		Tcd3SpiralOn = 1 << 4,
		Tcd3NotReady = 1 << 5,
		Ccd1SpiralOn = 1 << 6,
		Ccd1NotReady = 1 << 7,
	}

	[Flags]
	public enum Flame
	{
		Fid1NoFlame = 1 << 0,
		Fid2NoFlame = 1 << 1,
		MpdNoFlame = 1 << 2,
		FpdNoFlame = 1 << 3,
		Tcd1SpiralOn = 1 << 4,
		Tcd2SpiralOn = 1 << 5,
		Tcd1NotReady = 1 << 6,
		Tcd2NotReady = 1 << 7,
	}

	[Flags]
	public enum Periphery
	{
		GASTemperature = 1 << 0,
		SamplingValveTemperature = 1 << 1,
		SwitchValve1Temperature = 1 << 2,
		SwitchValve2Temperature = 1 << 3,
		HssSampleTemperature = 1 << 4,
		HssValveTemperature = 1 << 5,
		SwitchValve3Temperature = 1 << 6,
		SwitchValve4Temperature = 1 << 7,
	}

	[Flags]
	public enum Others
	{
		CommunicationModule = 1 << 0,
		Reserved1 = 1 << 1,
		Reserved2 = 1 << 2,
		Reserved3 = 1 << 3,
		Reserved4 = 1 << 4,
		PeripheryChannel2 = 1 << 5,
		PeripheryChannel1 = 1 << 6,
		ComputerChannel = 1 << 7,
		ExtensionCard = 1 << 8,
		Reserved5 = 1 << 9,
		Reserved6 = 1 << 10,
		Reserved7 = 1 << 11,
		Reserved8 = 1 << 12,
		Reserved9 = 1 << 13,
		Flash = 1 << 14,
		Keyboard = 1 << 15,
	}

	/// <summary>
	/// CommonChannel takes bit 0 and FID1 bit 15; All = 0xFFFF sets all 16, so Detectors.All &amp;
	/// ~Detectors.FID1 is 0x7FFF.
	/// </summary>
	[Flags]
	public enum Detectors
	{
		CommonChannel = 1 << 0,
		CCD1 = 1 << 1,
		ТСД3 = 1 << 2,
		ACD4 = 1 << 3,
		ACD3 = 1 << 4,
		ACD2 = 1 << 5,
		ACD1 = 1 << 6,
		FPD1 = 1 << 7,
		ECD2 = 1 << 8,
		ECD1 = 1 << 9,
		TCD2 = 1 << 10,
		TCD1 = 1 << 11,
		PID = 1 << 12,
		NPD = 1 << 13,
		FID2 = 1 << 14,
		FID1 = 1 << 15,
		All = 0xFFFF,
	}

	/// <summary>
	/// The top bit 0x8000 is To, so To | Ti1 = 0xC000; bits 2 to 10 are Reserved, and Gases below
	/// uses the same layout.
	/// </summary>
	[Flags]
	public enum Temperatures
	{
		CommonChannel = 1 << 0,
		AdditionalData = 1 << 1,
		Reserved1 = 1 << 2,
		Reserved2 = 1 << 3,
		Reserved3 = 1 << 4,
		Reserved4 = 1 << 5,
		Reserved5 = 1 << 6,
		Reserved6 = 1 << 7,
		Reserved7 = 1 << 8,
		Reserved8 = 1 << 9,
		Reserved9 = 1 << 10,
		Td2 = 1 << 11,
		Ti2 = 1 << 12,
		Td1 = 1 << 13,
		Ti1 = 1 << 14,
		To = 1 << 15,
	}

	[Flags]
	public enum Gases
	{
		CommonChannel = 1 << 0,
		AdditionalData = 1 << 1,
		Reserved1 = 1 << 2,
		Reserved2 = 1 << 3,
		Reserved3 = 1 << 4,
		Reserved4 = 1 << 5,
		Reserved5 = 1 << 6,
		Reserved6 = 1 << 7,
		Reserved7 = 1 << 8,
		Reserved8 = 1 << 9,
		Air = 1 << 10,
		Hydrogen = 1 << 11,
		Gas3 = 1 << 12,
		Gas2 = 1 << 13,
		Gas1 = 1 << 14,
		Gas0 = 1 << 15,
	}

	/// <summary>
	/// As = 0 through Bon = 17 count up, and None = 0xFF stands apart, so a check such as id &lt;=
	/// PeripheryId.Bon excludes None.
	/// </summary>
	public enum PeripheryId
	{
		As = 0,
		Gas,
		Hss,
		SamplingValve,
		Pyrolysis,
		As2Mp,
		Taps,
		Conditioner,
		Dbv,
		StreamValve,
		As2M2,
		ThermooxidizingReactor,
		StreamThermoBox,
		ProgrammingInlet,
		Tds,
		FlowSwitch,
		As3D,
		Bon,

		None = 0xFF,
	}

	[Flags]
	public enum Periphery2
	{
		AS2MSampleTemperature = (1 << 0),
		SamplingValveTemerature = (1 << 1),
		SwicthValveTemperature = (1 << 2),
		MethanizerValveTemperature = (1 << 3),
		ConditionerNotReady = (1 << 4),
		DBVValveTemperature = (1 << 5),
		MsdNotReady = (1 << 6),
		MsdValveTemperature = (1 << 7),
	}

	[Flags]
	public enum Periphery3
	{
		Fpd2NoFlame = (1 << 0),
		ReactorTemperature = (1 << 1),
		ThirdPartyPuNotReady = (1 << 2),
		ProgrammingInletTemperature = (1 << 3),
		Ccd2SpiralOn = (1 << 4),
		Ccd2NotReady = (1 << 5),
		Ccd3SpiralOn = (1 << 6),
		Ccd3NotReady = (1 << 7),
	}

	/// <summary>
	/// Valve n is 1 &lt;&lt; (n - 1) in bits 0 to 7 and switching tap n is 1 &lt;&lt; (n + 7), so
	/// Valve3Present | SwitchingTap1Present = 0x4 | 0x100 = 0x104.
	/// </summary>
	[Flags]
	public enum StreamTapsFlags
	{
		Valve1Present = (1 << 0),
		Valve2Present = (1 << 1),
		Valve3Present = (1 << 2),
		Valve4Present = (1 << 3),
		Valve5Present = (1 << 4),
		Valve6Present = (1 << 5),
		Valve7Present = (1 << 6),
		Valve8Present = (1 << 7),
		SwitchingTap1Present = (1 << 8),
		SwitchingTap2Present = (1 << 9),
		SwitchingTap3Present = (1 << 10),
		SwitchingTap4Present = 1 << 11,
	}
}
