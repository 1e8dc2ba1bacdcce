/*
 * Shared enumerations for the Combine calculations; most carry the ResourceEnumConverter type
 * converter for value conversion.
 */
namespace Welnovel.Analytic31.Combine
{
	#region using

	using System.ComponentModel;

	using Welnovel.Analytic3.SourceProcess;

	#endregion

	/// <summary>
	/// StoRaldeza56_Config compares its stored CompositionOrCalibration parameter with Composition
	/// to set IsCalcComposition.
	/// </summary>
	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum CompositionOrCalibration
	{
		Composition = 0,
		CalibrationAcceptability = 1
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum ConcType
	{
		Molar = 0,
		Mass = 1,
		Volume = 2
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum ConcUnit
	{
		Percent = 0,
		PartOfOne = 1
	}

	/// <summary>
	/// Each member names how a first value compares with a second, strictly or inclusively.
	/// </summary>
	public enum ConditionType
	{
		FirstLess = 0,
		FirstLessOrEqual = 1,
		FirstMore = 2,
		FirstMoreOrEqual = 3
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum ConfidenceProbabilityEnum
	{
		P95 = 0,
		P99 = 1
	}

	public enum GasChromatogramType
	{
		Source = 0
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum NormalizationMethod
	{
		Step = 0,
		Average = 1
	}
}
