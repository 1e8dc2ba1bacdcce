/*
 * Aggregates one StoRaldeza56 calculation's output: the DC and DG component lists, UGC components,
 * DG molar values, density and gas-factor characteristics. The constructor creates the four lists
 * and DgMolSulfur empty, while GasFactorCharacteristics and WarningMessages stay null until
 * assigned.
 */
namespace Welnovel.Analytic31.Combine.Calculations
{
	#region using

	using System.Collections.Generic;

	using Welnovel.Chromatogram.Model;

	#endregion

	public class StoRaldeza56_Result
	{
		public StoRaldeza56_Result()
		{
			DcSComponents = new List<StoRaldeza56_Component>();
			DgHComponents = new List<StoRaldeza56_Component>();
			DgMolSulfur = new DeltaValue();
			DgSComponents = new List<StoRaldeza56_Component>();
			UgcComponents = new List<StoRaldeza56_UgcComponent>();
		}

		public double DcDensity { get; set; }

		public List<StoRaldeza56_Component> DcSComponents { get; set; }

		public List<StoRaldeza56_Component> DgHComponents { get; set; }

		public double DgMolarMass { get; set; }

		public DeltaValue DgMolSulfur { get; set; }

		public List<StoRaldeza56_Component> DgSComponents { get; set; }

		public StoRaldeza56_GasFactorCharacteristics GasFactorCharacteristics { get; set; }

		public List<StoRaldeza56_UgcComponent> UgcComponents { get; set; }

		public List<string> WarningMessages { get; set; }
	}
}
