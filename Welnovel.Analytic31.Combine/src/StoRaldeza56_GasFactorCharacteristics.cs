/*
 * Captures the inputs and result of the gas-factor step. When the config asks for a calculated
 * factor, it is density times DG volume divided by DC mass; otherwise it is the configured
 * GasFactor. Example: density 1.2, volume 5 and mass 3 give 1.2 * 5 / 3 = 2.0.
 */
namespace Welnovel.Analytic31.Combine.Calculations
{
	public class StoRaldeza56_GasFactorCharacteristics
	{
		public StoRaldeza56_GasFactorCharacteristics(StoRaldeza56_Config config, RepeatabilityCompositionDistillationPackage package
			, double density, double dcMass)
		{
			CalculateGdGasFactor = config.CalculateGdGasFactor;
			GasFactorSettings = config.GasFactor;
			DgDensity = density;
			DgVolume = 0;
			UgcVolume = 0;
			TedlarPackageVolume = 0;
			DcMass = dcMass;

			// Without a package every volume stays 0, so a calculated factor is 0; a non-positive
			// package volume gives DG volume 0, while TedlarPackageVolume keeps the raw value.
			if (package != null)
			{
				TedlarPackageVolume = package.TedlarPackageVolume;
				UgcVolume = config.UgcVolume;
				DgVolume = TedlarPackageVolume > 0 ? TedlarPackageVolume : 0;
			}

			if (CalculateGdGasFactor)
			{
				double numeratorValue = density * DgVolume;
				// A DC mass of zero yields 0 instead of dividing by zero.
				GasFactor = DcMass == 0 ? 0 : numeratorValue / DcMass;
			}
			else
			{
				GasFactor = GasFactorSettings;
			}
		}

		public bool CalculateGdGasFactor { get; set; }

		public double GasFactorSettings { get; set; }

		public double GasFactor { get; set; }

		public double DcMass { get; set; }

		public double DgVolume { get; set; }

		public double TedlarPackageVolume { get; set; }

		public double UgcVolume { get; set; }

		public double DgDensity { get; set; }
	}
}
