/*
 * Holds one plotted calibration point: response on X, quantity with its delta on Y, the source
 * peak and chromatogram, and the reject flag, all fixed at construction.
 */
using Welnovel.Chromatogram.Model;

namespace Welnovel.UI.Chart
{
	class CalibrationPoint
	{
		public double Response { private set; get; }

		public DeltaValue Quantity { private set; get; }

		public Peak Peak { private set; get; }

		public Welnovel.Chromatogram.Model.Chromatogram Chromatogram { private set; get; }

		public bool IsReject { private set; get; }

		public CalibrationPoint(double response, DeltaValue quantity, Peak peak, Welnovel.Chromatogram.Model.Chromatogram chromatogram, bool isReject)
		{
			Response = response;
			Quantity = quantity;
			Peak = peak;
			Chromatogram = chromatogram;
			IsReject = isReject;
		}
	}
}
