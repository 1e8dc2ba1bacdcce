/*
 * Immutable pairing of a name with a polynomial calibration function; both are set once in the
 * constructor and exposed read-only.
 */
namespace Welnovel.Analytic31.Combine.Calculations
{
	#region using

	using Welnovel.Chromatogram.Model;

	#endregion

	public class StoRaldeza56_CalibrationData
	{
		public StoRaldeza56_CalibrationData(string name, PolynomialCalibrationFunction calibrationFunction)
		{
			CalibrationFunction = calibrationFunction;
			Name = name;
		}

		public PolynomialCalibrationFunction CalibrationFunction { get; }

		public string Name { get; }
	}
}
