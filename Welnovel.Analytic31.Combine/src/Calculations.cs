/*
 * Plain data holders with no logic of their own: a min/max/norm triple of doubles, a set of three
 * error-message strings, and a record tying a peak to its channel, chromatogram and molar mass.
 */
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.ReportHelper;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.Combine.Calculations;
using Welnovel.Analytic31.Calculation;

namespace Welnovel.Analytic31.Combine.Calculations
{
	public class SulfurRepeatability
	{
		/// <summary>
		/// Границы сходимости
		/// </summary>
		public double Min { get; set; }
		/// <summary>
		/// Границы сходимости
		/// </summary>
		public double Max { get; set; }

		public double Norm { get; set; }
	}


	public class ErrorsForSection
	{
		public ErrorsForSection()
		{
			// All three messages start as empty strings rather than null, so readers can test them
			// with IsNullOrEmpty or append to them directly.
			NoMolarMass = string.Empty;
			EmptyConc = string.Empty;
			CalibrationFunctionNotFound = string.Empty;
		}

		public string NoMolarMass { get; set; }
		public string EmptyConc { get; set; }
		public string CalibrationFunctionNotFound { get; set; }
	}

	public class CalibrationPeakWithMolarMass
	{
		public CalibrationPeakWithMolarMass(Peak peak, Channel channel, Welnovel.Chromatogram.Model.Chromatogram chromatogram, double molarMass)
		{
			Peak = peak;
			Channel = channel;
			Chromatogram = chromatogram;
			MolarMass = molarMass;
		}

		public Peak Peak { get; set; }
		public Channel Channel { get; set; }
		public Welnovel.Chromatogram.Model.Chromatogram Chromatogram { get; set; }
		public double MolarMass { get; set; }
	}
}
