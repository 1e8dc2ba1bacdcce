/*
 * Report builder for the middle calculation, reached through one shared instance exposed by
 * Instance.
 */
#region

using Welnovel.Analytic31.Calculation.Classes;

#endregion

namespace Welnovel.Analytic31.CalculationMiddle.UI
    {
    public class CalculationMiddleReportBuilder : BaseReportBuilder
        {
        private readonly DefaultReportControl _reportControl = new DefaultReportControl();

        private static CalculationMiddleReportBuilder _instance;

        public static CalculationMiddleReportBuilder Instance
            {
            // The first read creates the instance; later reads return that same object.
            get { return _instance ?? (_instance = new CalculationMiddleReportBuilder()); }
            }

        #region IReportBuilder Members

        public override IReportControl BuildReport(ICalculation calculation, IReportTemplate reportTemplate)
            {
            return null;
            }

        #endregion
        }
    }
