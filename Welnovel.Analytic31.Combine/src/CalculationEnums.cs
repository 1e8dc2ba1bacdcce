/*
 * Option enumerations for the calculations in this namespace: absolute-type flags, ASTM, EN and
 * GOST method options, distillation settings, chart modes and passport key sets. Every member has
 * an explicit number, so reordering members doesn't change any value. Enums marked with
 * ResourceEnumConverter route TypeDescriptor-based conversion of their values through that
 * converter. StoRaldeza56_Config stores or pins several of them, such as
 * DistillationResponseFactor, DistillationCalibrationUnits, CompositionCalculationType and
 * StoRaldeza56Keys.
 */
namespace Welnovel.Analytic31.Combine.Calculations
{
	#region using

	using System;
	using System.ComponentModel;

	using Welnovel.Analytic3.SourceProcess;

	#endregion

	/// <summary>
	/// Flags enum: Abs is 3, the union of AbsDG (1) and AbsDC (2), so HasFlag(AbsDG) is true for
	/// both AbsDG and Abs, and None (0) carries no bits.
	/// </summary>
	[Flags]
	public enum AbsoluteType
	{
		None = 0,
		AbsDG = 1,
		AbsDC = 2,
		Abs = AbsDG | AbsDC
	}

	public enum Astm2598Calculate
	{
		Astm = 0,
		CtPkAstm = 1
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Astm2598ConcentrationType
	{
		Mass = 0,
		Molar = 1,
		VolumeInGasPhase = 2,
		VolumeInLiquidPhase = 3
	}

	/// <summary>
	/// The Astm, Gost and StoRaldeza56 key enums share the same shape, Empty as 0 and Info as 1, so
	/// a default-initialized value is Empty.
	/// </summary>
	public enum Astm5307Keys
	{
		Empty = 0,
		Info = 1
	}

	public enum Astm5442Keys
	{
		Empty = 0,
		Info = 1
	}

	public enum Astm7169Keys
	{
		Empty = 0,
		Info = 1
	}

	public enum Gost57851Keys
	{
		Empty = 0,
		Info = 1
	}

	/// <summary>
	/// Empty is the default value StoRaldeza56_Config gives its passport-keys parameter.
	/// </summary>
	public enum StoRaldeza56Keys
	{
		Empty = 0,
		Info = 1
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum CalibrationControlType
	{
		Rsd = 0,
		R2 = 1,
		Accuracy = 2
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum ChromatogramRenderMode
	{
		One = 0,
		All = 1,
		All3D = 2,
		Peaks = 3
	}

	public enum CommonInfoSource
	{
		FirstChrom = 0,
		LastChrom = 1,
		Settings = 2
	}

	/// <summary>
	/// This converter comes from Welnovel.Chromatogram.Checkup.Process.Helpers, not the
	/// ResourceEnumConverter imported at the top; StoRaldeza56_Config returns ByGroups for this
	/// type unconditionally.
	/// </summary>
	[TypeConverter(typeof(Welnovel.Chromatogram.Checkup.Process.Helpers.ResourceEnumConverter))]
	public enum CompositionCalculationType
	{
		ByComponentTemperatureFractions = 0,
		ByGroups = 1
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum ConvergenceConcOutOfRange
	{
		Actual = 0,
		Limit = 1,
		LimitAndActual = 2
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum ConvergenceFunction
	{
		Linear = 0,
		Degree = 1,
		Ln = 2,
		DegreeEx = 3
	}

	/// <summary>
	/// None is 0, so an unset value means no unit conversion is selected.
	/// </summary>
	public enum ConvertUnits
	{
		None = 0,
		CombustionHeatMolarSi2Eng = 1,
		CombustionHeatMassSi2Eng = 2,
		CombustionHeatVolumeSi2Eng = 3
	}

	public enum DeadTimeFrom
	{
		Default = 0,
		Passport = 1,
		FirstPeak = 2
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum DhaDetector
	{
		NoFilter = 0,
		Fid1 = 1,
		Fid2 = 2
	}

	/// <summary>
	/// DhaKeys and En13132Keys use Hint as 1 instead of Info.
	/// </summary>
	public enum DhaKeys
	{
		Empty = 0,
		Hint = 1
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum DhaReportType
	{
		Detailed = 0,
		Summary = 1
	}

	/// <summary>
	/// StoRaldeza56_Config fixes CalculateK1 and CalculateMr to ByGroups.
	/// </summary>
	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum DistillationCalculationType
	{
		Standard = 0,
		ByGroups = 1,
		ByFractions = 2,
		ByGroupsByParaffin = 3
	}

	/// <summary>
	/// The StoRaldeza56 configuration uses Molar.
	/// </summary>
	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum DistillationCalibrationUnits
	{
		Mass = 0,
		Molar = 1
	}

	/// <summary>
	/// Seven members numbered 0 to 6, each one less than the ordinal in its name.
	/// </summary>
	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum DistillationComponentFractionSortingMode
	{
		First = 0,
		Second = 1,
		Third = 2,
		Forth = 3,
		Fifth = 4,
		Sixth = 5,
		Seventh = 6
	}

	public enum DistillationCorrelation
	{
		AstmD2887 = 0,
		STP577 = 1,
		AstmD1160 = 2,
		Custom = 3
	}

	public enum DistillationFlashPoint
	{
		AstmD56 = 0,
		AstmD93 = 1,
		AstmD3828 = 2,
		All = 3
	}

	public enum DistillationInterpolation
	{
		Linear = 0,
		Polynomial = 1
	}

	public enum DistillationMethane
	{
		ByDifferenсe = 0,
		ByAnalysis = 1
	}

	public enum DistillationMethanol
	{
		Direct = 0,
		Water = 1
	}

	/// <summary>
	/// StoRaldeza56 uses Absolute.
	/// </summary>
	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum DistillationResponseFactor
	{
		Absolute = 0,
		Relative = 1
	}

	public enum En13132ConcType
	{
		Mass = 0,
		Volume = 1
	}

	public enum En13132Keys
	{
		Empty = 0,
		Hint = 1
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum En27941GasType
	{
		Propane = 0,
		Butane = 1,
		Other = 2
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum En27941Phase
	{
		Liquid = 0,
		Gas = 1
	}

	public enum GasGroup
	{
		GrParaffins = 0,
		GrIsoparaffins = 1,
		GrAromatics = 2,
		GrNaphthenes = 3,
		GrOlefins = 4,
		GrOcsigenates = 5,
		GrNotDeclared = 6,
		GrUnknowns = 7
	}

	public enum GasTypePercent
	{
		CpMass = 0,
		CpVolume = 1,
		CpMolar = 2
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Gost10679ConcType
	{
		Mass = 0,
		Molar = 1
	}

	/// <summary>
	/// Numbering differs from Gost10679ConcType: here Molar is 0 and Mass is 1, so casting one enum
	/// to the other by number swaps the meaning.
	/// </summary>
	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Gost28656ConcType
	{
		Molar = 0,
		Mass = 1
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Gost31369AdditionalCalcs
	{
		None = 0,
		Calorie = 1,
		Kwh = 2,
		English = 3
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Gost31369AirCorrection
	{
		NoCorrection = 0,
		ColumnDivideO2N2 = 1,
		ColumnNotDivideO2N2 = 2
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Gost31369CalcMethod
	{
		Average = 0,
		Individual = 1
	}
}
