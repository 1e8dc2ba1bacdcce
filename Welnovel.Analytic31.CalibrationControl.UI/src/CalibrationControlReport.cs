/*
 * Supplies the report view for the calibration-control calculation. It builds one result view
 * control around the calculation's extension and caches it in a static field for reuse.
 */
using Welnovel.Analytic31.CalibrationControl.UI.Properties;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.Calculation.Classes;

namespace Welnovel.Analytic31.CalibrationControl.UI
{
	public class CalibrationControlReport : BaseReportTemplate
	{
		private static IReportControl _reportControl;

		public override string IdCalculation
		{
			get { return "Welnovel.Analytic31.CalibrationControl"; }
		}

		public override IReportControl GetReportControl(ICalculation calculation)
		{
			IReportControl result = _reportControl;
			// The control is built only on the first call, and later calls return that same
			// control. If the calculation is not a CalibrationControlExtension, Extension is null.
			if (result == null)
			{
				result = new DefaultReportControl
				{
					Control = new CalibrationControlResultViewControl
					{
						Extension = calculation as CalibrationControlExtension,
					},
				};
				_reportControl = result;
			}
			return result;
		}
	}
}
