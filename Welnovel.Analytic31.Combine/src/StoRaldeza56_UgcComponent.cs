/*
 * Per-component UGC row holding mass concentrations, masses, sulfur fractions and sulfur masses
 * for UGC, DG and DC. The constructor stores the name as RefName, creates the three DeltaValue
 * properties and sets RangeInfo empty; masses and fractions not set explicitly default to 0.
 */
namespace Welnovel.Analytic31.Combine.Calculations
{
	#region using

	using Welnovel.Chromatogram.Model;

	#endregion

	public class StoRaldeza56_UgcComponent
	{
		public StoRaldeza56_UgcComponent(string name)
		{
			RangeInfo = "";
			RefName = name;
			UgcConcMass2 = new DeltaValue();
			DgConcMass2 = new DeltaValue();
			DcConcMass2 = new DeltaValue();
			UgcSulfurMass = 0;
			UgcMass = 0;
		}

		public string RangeInfo { get; set; }

		public string RefName { get; set; }

		public double RefMolarMass { get; set; }

		public DeltaValue UgcConcMass2 { get; set; }

		public DeltaValue DgConcMass2 { get; set; }

		public DeltaValue DcConcMass2 { get; set; }

		public double UgcMass { get; set; }

		public double DgMass { get; set; }

		public double DcMass { get; set; }

		public double UgcSulfurFraction { get; set; }

		public double DgSulfurFraction { get; set; }

		public double DcSulfurFraction { get; set; }

		public double UgcSulfurMass { get; set; }

		public double DgSulfurMass { get; set; }

		public double DcSulfurMass { get; set; }


	}
}
