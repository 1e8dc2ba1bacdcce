using System.Linq;
using Welnovel.Reference.Helpers;
using static Welnovel.Analytic31.Combine.Calculations.AbsoluteExtensions;

namespace Welnovel.Analytic31.Combine.Calculations
{
	/// <summary>
	/// Компонент для перегонки
	/// </summary>
	public class DistComponent : System.ICloneable
	{
		/// <summary>Referens FormulaResult</summary>
		private const string RefFormulaResult = "FormulaResult";
		/// <summary>
		/// Extras flags count as set only when the value is exactly "1"; any other text, including
		/// "true", leaves the flag off.
		/// </summary>
		private const string ExtrasTrue = "1";

		/// <summary>
		/// понятный пользователю идентификатор
		/// </summary>
		public string Name
		{
			get;
			private set;
		}

		/// <summary>
		/// альтернативные идентификаторы
		/// </summary>
		public System.Collections.Generic.List<string> Names
		{
			get;
			private set;
		}

		/// <summary>
		/// температура кипения
		/// </summary>
		public double BoilingTemperature
		{
			get;
			private set;
		}

		/// <summary>
		/// Молекулярная масса
		/// </summary>
		public double Mr
		{
			get;
			private set;
		}

		/// <summary>
		/// Формула в простом текстовом виде
		/// </summary>
		public string Formula
		{
			get;
			private set;
		}

		/// <summary>
		/// Информация о формуле
		/// </summary>
		public Base.ChemFormulaInfo FormulaInfo
		{
			get
			{
				// A new formula object is parsed on every access, so callers reading several flags
				// pay for parsing each time.
				return new Base.ChemFormulaInfo(this.Formula);
			}
		}

		/// <summary>
		/// Количество атомов углерода в компоненте
		/// </summary>
		public int Cn
		{
			get;
			private set;
		}

		/// <summary>
		/// Количество углеродов в формуле
		/// </summary>
		/// <remarks>
		/// Это дублирующее поле для случаев, когда компонет только CO2 или CH3OH
		/// из-за особенностей расчетов к кол-во атомов углерода в компоненте Cn
		/// - это выдуманное нами число, не имеющее отношения к формуле.
		/// Это надо другое - количество атомов углерода в формуле!
		/// </remarks>
		public int FormulaCn
		{
			get;
			private set;
		}

		/// <summary>
		/// Количество атомов водорода в формуле
		/// </summary>
		public int FormulaHn
		{
			get;
			private set;
		}

		/// <summary>
		/// Количество атомов серы в формуле
		/// </summary>
		public int FormulaSn
		{
			get;
			private set;
		}

		/// <summary>
		/// признак углеводорода
		/// </summary>
		public bool IsHydrocarbon
		{
			get
			{
				return this.FormulaInfo.IsHydrocarbon;
			}
		}

		/// <summary>
		/// признак CO2
		/// </summary>
		public bool IsCarbonDioxide
		{
			get
			{
				return this.Formula.ToSynonym() == "CO2";
			}
		}

		/// <summary>
		/// признак кислорода
		/// </summary>
		public bool IsOxygen
		{
			get
			{
				return this.Formula.ToSynonym() == "O2";
			}
		}

		/// <summary>
		/// признак гелия
		/// </summary>
		public bool IsHelium
		{
			get
			{
				return this.Formula.ToSynonym() == "HE";
			}
		}

		/// <summary>
		/// признак водорода
		/// </summary>
		public bool IsHydrogen
		{
			get
			{
				return this.Formula.ToSynonym() == "H2";
			}
		}

		/// <summary>
		/// Является ли формулой метанол
		/// </summary>
		public bool IsMethanol
		{
			get
			{
				return this.Formula.ToSynonym() == "CH3OH";
			}
		}

		/// <summary>
		/// Является ли метаном
		/// </summary>
		/// <remarks>
		/// Для метана формула является дубль-формулой - для него одновременно
		/// взвоводиться два типа расчета - и метан и CO2.
		/// </remarks>
		public bool IsMethane
		{
			get
			{
				// Depends on the synonym mapping of Formula giving "CO2" for methane too; a
				// formula with one carbon atom then counts as methane as well.
				return this.IsCarbonDioxide && this.FormulaCn == 1;
			}
		}

		/// <summary>
		/// признак содержит атомы серы
		/// </summary>
		public bool HasSulfur
		{
			get
			{
				return this.FormulaInfo.AtomCount("S") > 0;
			}
		}

		/// <summary>
		/// Является ли формулой азот
		/// </summary>
		/// <remarks>
		/// Формула должна содержать только атомы азота.
		/// </remarks>
		public bool IsNitrogen
		{
			get
			{
				var formulaInfo = this.FormulaInfo;
				// Any atom other than nitrogen excludes the formula, so "N2" qualifies while "NO"
				// does not.
				bool other = System.Linq.Enumerable.Any<global::TemperatureFractions.Atom>((System.Collections.Generic.IEnumerable<global::TemperatureFractions.Atom>)formulaInfo.Atoms, a => a.Name != "N");
				return formulaInfo.AtomCount("N") > 0 && !other;
			}
		}

		/// <summary>
		/// Парафиновый ли компонент
		/// </summary>
		public bool IsParaffin
		{
			get;
			private set;
		}

		/// <summary>
		/// Признаки абсолютной концентрации из дополнительных параметров компонента
		/// </summary>
		public AbsoluteType Absolute
		{
			get;
			private set;
		}

		/// <summary>
		/// Признак необходимости коррекции 
		/// </summary>
		public bool IsAbsolute
		{
			get;
			private set;
		}

		/// <summary>
		/// Взодить Компонент на индивидуальную хроматограмму
		/// </summary>
		public bool IsIndividual
		{
			get;
			private set;
		}

		/// <summary>
		/// Учитывать компонент только в одной фракции, а не во всех, что соответтвствуют температуре кипения
		/// </summary>
		public bool IsOnce
		{
			get;
			private set;
		}

		public bool IsNonMonotonic
		{
			get;
			private set;
		}

		public bool IsFixedMr
		{
			get;
			private set;
		}

		public string FormulaResult
		{
			get;
			private set;
		}

		public bool HasFormulaResult => !string.IsNullOrEmpty(FormulaResult);

		/// <summary>
		/// Коэффициент суммирования при температуре измерения
		/// </summary>
		public double S
		{
			get;
			private set;
		}

		public double S0
		{
			get;
			private set;
		}

		public double Hcg
		{
			get;
			private set;
		}

		private DistComponent()
		{
		}

		/// <summary>
		/// Создать на основе компонента
		/// </summary>
		public static DistComponent Create(Welnovel.Reference.Component component, double measurementTemperature = 20.0, double combustionTemperature = 25.0)
		{
			var abs = AbsoluteType.None;
			var individual = false;
			var once = false;
			var nonmonotonic = false;
			var fixedmr = false;
			var formulaResult = "";

			// Unknown extra names are ignored; if a name repeats, absolute flags accumulate by OR,
			// and a later non-empty FormulaResult replaces an earlier one.
			foreach (var extra in component.Extras)
			{
				switch (extra.Name)
				{
					case "AbsoluteDC":
						if (extra.Value == ExtrasTrue) abs |= AbsoluteType.AbsDC;
						break;
					case "AbsoluteDG":
						if (extra.Value == ExtrasTrue) abs |= AbsoluteType.AbsDG;
						break;
					case "Absolute":
						if (extra.Value == ExtrasTrue) abs |= AbsoluteType.Abs;
						break;
					case "Individual":
						if (extra.Value == ExtrasTrue)
							individual = true;
						break;
					case "Once":
						if (extra.Value == ExtrasTrue)
							once = true;
						break;
					case "Nonmonotonic":
						if (extra.Value == ExtrasTrue)
							nonmonotonic = true;
						break;
					case "FixedMr":
						if (extra.Value == ExtrasTrue)
							fixedmr = true;
						break;
					case RefFormulaResult:
						if (!string.IsNullOrEmpty(extra.Value))
							formulaResult = extra.Value;
						break;
				}
			}

			var formulaInfo = new Base.ChemFormulaInfo(component.Formula);
			// True only when the sole absolute flag is Abs; Abs combined with AbsDC or AbsDG gives
			// false here. ChangeIsAbsoluteToCheck can later recompute this.
			bool check = abs == AbsoluteType.Abs;
			bool isparaffin = DistillationCommonFunctions.IsParaffinComponent(component);

			// Sum factors are matched by exact double equality with the temperature; a missing
			// list or missing entry yields 0, not NaN.
			var s = component.Temperatures2SumFactors?.FirstOrDefault(f => f.Temperature == measurementTemperature)?.SumFactor ?? default(double);
			var s0 = component.Temperatures2SumFactors?.FirstOrDefault(f => f.Temperature == 0)?.SumFactor ?? default(double);
			// A combustion heat missing at the requested temperature also becomes 0, so zero
			// cannot be told apart from absent data.
			var hcg = component.Temperatures2HighCombustionHeats?.FirstOrDefault(h => h.Temperature == combustionTemperature)?.CombustionHeat ?? default(double);

			// Missing boiling temperature and molar mass become NaN, so later comparisons with
			// them are false; a missing carbon number becomes 0.
			var result = new DistComponent
			{
				Name = component.Name,
				Names = component.Names.ToList(),
				BoilingTemperature = component.BoilingTemperature ?? double.NaN,
				Mr = component.MolarMass ?? double.NaN,
				Formula = component.Formula,
				FormulaCn = formulaInfo.AtomCount("C"),
				FormulaHn = formulaInfo.AtomCount("H"),
				FormulaSn = formulaInfo.AtomCount("S"),
				Cn = component.CarbonAtomsNumber ?? default(int),
				IsParaffin = isparaffin,
				Absolute = abs,
				IsIndividual = individual,
				IsOnce = once,
				IsNonMonotonic = nonmonotonic,
				IsAbsolute = check,
				IsFixedMr = fixedmr,
				FormulaResult = formulaResult,
				S = s,
				S0 = s0,
				Hcg = hcg,
			};
			return result;
		}

		public void ChangeIsAbsoluteToCheck(AbsoluteType target)
		{
			// True when any bit of target is present, so AbsDC set alongside Abs still passes a
			// check for AbsDC.
			IsAbsolute = Absolute.HasAFlag(target);
		}

		object System.ICloneable.Clone() => Clone();

		/// <summary>
		/// Names is the same list instance as in the source, so changing it through one object
		/// changes it for both.
		/// </summary>
		public DistComponent Clone()
		{
			return new DistComponent
			{
				Name = this.Name,
				Names = this.Names,
				BoilingTemperature = this.BoilingTemperature,
				Mr = this.Mr,
				Formula = this.Formula,
				FormulaCn = this.FormulaCn,
				FormulaHn = this.FormulaHn,
				FormulaSn = this.FormulaSn,
				Cn = this.Cn,
				IsParaffin = this.IsParaffin,
				Absolute = this.Absolute,
				IsIndividual = this.IsIndividual,
				IsOnce = this.IsOnce,
				IsNonMonotonic = this.IsNonMonotonic,
				IsAbsolute = this.IsAbsolute,
				IsFixedMr = this.IsFixedMr,
				FormulaResult = this.FormulaResult,
				S = this.S,
				S0 = this.S0,
				Hcg = this.Hcg,
			};
		}
	}

	public static class AbsoluteExtensions
	{
		/// <summary>
		/// Есть ли у значения хотя бы один из проверяемых флагов
		/// </summary>
		public static bool HasAFlag(this AbsoluteType abs, AbsoluteType check)
		{
			// Uses a greater-than-zero test on the int value, so a check value of None always
			// gives false.
			return ((int)abs & (int)check) > 0;
		}
	}
}
