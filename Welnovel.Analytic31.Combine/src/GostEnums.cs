namespace Welnovel.Analytic31.Combine.Calculations
{
	using System.ComponentModel;

	using Welnovel.Analytic3.SourceProcess;

	/// <summary>
	/// Member text comes through ResourceEnumConverter. The Gost31371SettingsNote comment shows
	/// resource keys built as type name, underscore, member name, so renaming a member changes the
	/// resource it needs.
	/// </summary>
	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Gost31369ConcUnit
	{
		Percents = 0,
		UnitFraction = 1
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Gost31369ParamsRounding
	{
		ByGost = 0,
		ByUncert123 = 1,
		ByUncertG2 = 2
	}

	/// <summary>
	/// Uses the same member names as Gost57851_1FractionExpandedUncertaintyType but different
	/// numbers (C6Plus is 0 here and 1 there). A cast between the two changes the meaning, so
	/// convert by name.
	/// </summary>
	public enum Gost57851_2DgFractionExpandedUncertaintyType
	{
		C6Plus = 0,
		Component = 1,
		Methanol = 2,
		Sulphide = 3,
		Undefined = 4
	}

	public enum Gost57851_1FractionExpandedUncertaintyType
	{
		C2C10 = 0,
		C6Plus = 1,
		Component = 2,
		Methane = 3,
		Methanol = 4,
		Sulphide = 5,
		Undefined = 6
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Gost32918DiluentGas
	{
		Argon = 0,
		Ethane = 1,
		Helium = 2,
		Methane = 3,
		Nitrogen = 4,
		Propane = 5
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Gost32918Conc
	{
		Mgm3 = 0,
		PpmMass = 1,
		PpmMolar = 2,
		PpmVolume = 3,
		VolPercent = 4
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Mi2024UncertaintyOMR
	{
		Approximation = 0,
		LessMore = 1,
		NoCalc = 2
	}

	/// <summary>
	/// Правило округления погрешности для DeltaValueRounded (число значащих цифр погрешности; 0 - автоматически: одна или две).
	/// </summary>
	public static class UncertaintyRule
	{
		/// <summary>
		/// These are plain int constants, not an enum, so whatever they feed accepts any int.
		/// </summary>
		public const int IntegerNear = 0;
		public const int CountValueAfterSeparator2 = 2;
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum RRaldeza59CalculateType
	{
		CompositionDetermination = 0,
		GradControl = 1
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Mi2024QualityControl
	{
		Accuracy = 0,
		Precision = 1
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Mi2024CalculateType
	{
		Composition = 0,
		GradControl = 1
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Iso6974CheckingOutliersCriteria
	{
		Grubbs1 = 0,
		Grubbs2Hight1Low1 = 1,
		GrubbsNAllHightAndLow = 2,
		/// <summary>
		/// None is 3, not 0, so a default-initialized field of this type holds Grubbs1.
		/// </summary>
		None = 3,
		NormalDistribution = 4
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Gost31371Method
	{
		A = 0,
		B = 1,
		V = 2,
		/// <summary>
		/// Методика выбирается автоматически (в отчёте - для пика без своей методики при автоматическом выборе)
		/// </summary>
		Auto = 3
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Gost31369UncertaintyOutOfRange
	{
		Approximation = 0,
		ClosestLimit = 1
	}

	/// <summary>
	/// Has the same members and numbers as StoRaldeza55AGasType. A cast between them keeps its
	/// meaning only while both lists stay identical.
	/// </summary>
	public enum Gost57851GasType
	{
		Dc = 0,
		Dg = 1,
		Ugc = 2
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Gost55598TypePNG
	{
		Type1 = 0,
		Type2 = 1,
		Type3 = 2,
		Type4 = 3
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Gost55598ClassPNG
	{
		Class1 = 0,
		Class2 = 1,
		Class3 = 2,
		Class4 = 3
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Gost54484UncertaintlyMolars
	{
		AnnexA = 0,
		Main = 1
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Gost53367TemperatureToken
	{
		C00 = 0,
		C15 = 1,
		C20 = 2,
		C25 = 3
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Gost53367CalculateType
	{
		GradControl = 0,
		SulfurContainingComponents = 1
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Gost34858ConcType
	{
		Gas = 0,
		Liq = 1,
		Mass = 2,
		Molar = 3
	}

	public enum StoRaldeza55AGasType
	{
		Dc = 0,
		Dg = 1,
		Ugc = 2
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Sto03776Mark
	{
		A = 0,
		B = 1
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum RRaldeza59AirCorrection
	{
		/// <summary>
		/// NoCorrection is 1, so a default-initialized field selects ColumnDivideO2N2.
		/// </summary>
		ColumnDivideO2N2 = 0,
		NoCorrection = 1
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Sto03776CalculateType
	{
		Grad = 0,
		Passport = 1
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Gost31369CombustionTemperature
	{
		/// <summary>
		/// F60 is 4 here and 3 in Gost31369MeasurementTemperature, which also has no C25, so values
		/// must not be cast between the two.
		/// </summary>
		C0 = 0,
		C15 = 1,
		C20 = 2,
		C25 = 3,
		F60 = 4
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Gost31369MeasurementTemperature
	{
		C0 = 0,
		C15 = 1,
		C20 = 2,
		F60 = 3
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Probability31369
	{
		P95 = 0,
		P9545 = 1,
		P99 = 2
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Gost31369CorrelationMatrix
	{
		Calculate = 0,
		Single = 1
	}

	/// <summary>
	/// Компонент газа в таблицах расчета: свойства эталона и концентрации; имена членов служат
	/// ключами полей эталона и столбцов таблиц.
	/// </summary>
	public interface IComponent
	{
		string Component { get; }

		string Formula { get; }

		int CarbonAtomsNumber { get; }

		double MolarMass { get; }

		/// <summary>
		/// Typed as object, so the table's actual type is not checked at compile time and each
		/// reader casts it.
		/// </summary>
		object Temperatures2CompressFactors { get; }

		object Temperatures2SumFactors { get; }

		object Temperatures2HighCombustionHeats { get; }

		double MolarConc { get; }

		double MassConc { get; }

		double VolumeConc { get; }

		double MolarConcUncert { get; }

		double MolarConcUncertExt { get; }
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Iso6974CalculateType
	{
		CompositionGgp = 0,
		RegressionMnk = 1
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Iso6974Measurements
	{
		Equal = 0,
		NotEqual = 1
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Iso6974ConfidenceProbability
	{
		Value95 = 0,
		Value99 = 1
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Gost34723CalculateType
	{
		GradControl = 0,
		SulfurContainingComponents = 1
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Gost34723TemperatureToken
	{
		C00 = 0,
		C15 = 1,
		C20 = 2,
		C25 = 3
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Gost34723ConversionFactor
	{
		D = 0,
		/// <summary>
		/// None is 1, so the default value 0 is D.
		/// </summary>
		None = 1
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Gost31371UncertOutOfRange
	{
		AnnexA = 0,
		Approximation = 1,
		ClosestLimit = 2,
		NaN = 3
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Gost31371AnalysisMethod
	{
		/// <summary>
		/// Auto here and MethodAOrV in the amended type both hold 0, and MethodB is 1 in both. A
		/// stored 0 read under the other type therefore means a different method.
		/// </summary>
		Auto = 0,
		MethodB = 1
	}

	/// <summary>
	/// Методика анализа по ГОСТ 31371.7-2020 с изменением 1: А или В, либо Б.
	/// </summary>
	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Gost31371Amend1AnalysisMethod
	{
		MethodAOrV = 0,
		MethodB = 1
	}

	/// <summary>
	/// Примечание к настройкам расчёта: единственное значение, выводимое текстом ресурса Gost31371SettingsNote_Value.
	/// </summary>
	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Gost31371SettingsNote
	{
		Value = 0
	}

	/// <summary>
	/// Ключи паспорта ГОСТ 32918-2014 (как DhaKeys): пусто или подсказка.
	/// </summary>
	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Gost32918Keys
	{
		Empty = 0,
		Hint = 1
	}

	[TypeConverter(typeof(ResourceEnumConverter))]
	public enum Gost31371CompositionInCustomFormat
	{
		F3 = 0,
		F4 = 1,
		F5 = 2,
		Gost31371 = 3,
		/// <summary>
		/// None is last with value 4, so default(Gost31371CompositionInCustomFormat) is F3.
		/// </summary>
		None = 4
	}
}
