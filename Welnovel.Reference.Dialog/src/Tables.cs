/*
 * Flag set choosing which tables a dialog includes; members combine bitwise.
 */
using System;

namespace Welnovel.Reference.Dialog
{
	/// <summary>
	/// Специфицирует, какие таблицы должны быть включены в диалог.
	/// </summary>
	[Flags]
	public enum Tables
	{
		None = 0,
		/// <summary>
		/// Alias of None: zero, meaning no tables.
		/// </summary>
		Empty = None,

		AbsoluteDensity = 0x1,
		AddFactor = 0x2,
		CompressFactor = 0x4,
		Fugacity = 0x8,
		HighCombastionHeat = 0x10,
		LowCombastionHeat = 0x20,
		Sensitivity = 0x40,
		TemperatureToPress = 0x80,
		Extra = 0x100,
		Uncertainty = 0x200,
		Fractions = 0x400,
		Group = 0x800,
		CustomCorrelation = 0x1000,
		Enthalpy = 0x2000,
		BoilingTemperature = 0x4000,
		/// <summary>
		/// Sets twenty bits, covering every defined table flag.
		/// </summary>
		All = 0xfffff
	}
}
