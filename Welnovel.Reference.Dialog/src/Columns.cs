/*
 * Flag set choosing which component columns a dialog shows; each member uses its own bit, so
 * values combine bitwise.
 */
using System;

namespace Welnovel.Reference.Dialog
{
	/// <summary>
	/// Специфицирует, какие колонки компонентов должны быть включены в диалог.
	/// </summary>
	[Flags]
	public enum Columns
	{
		AcentricityCoeff = 0x1,
		BoilingTemperature = 0x2,
		CarbonAtomsNumber = 0x4,
		CriticalPressure = 0x8,
		CriticalTemperature = 0x10,
		Formula = 0x20,
		Index = 0x40,
		MolarMass = 0x80,
		Name = 0x100,
		OctaneNumberMotor = 0x200,
		OctaneNumber = 0x400,
		VapourPressure = 0x800,
		Uncertainty = 0x1000,
		Group = 0x2000,
		FractionsCross = 0x4000,
		MolarMassMass = 0x8000,

		/// <summary>
		/// Combines four columns: carbon atoms number, formula, molar mass and name.
		/// </summary>
		GentlemansSet = CarbonAtomsNumber | Formula | MolarMass | Name,
		/// <summary>
		/// Sets twenty bits, covering every defined column flag.
		/// </summary>
		All = 0xfffff
	}
}
