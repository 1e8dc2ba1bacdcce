/*
 * Provides the tabular report for the middle calculation, ordered ahead of the default one, whose
 * control wraps a MiddleResults view bound to the calculation.
 */
#region

using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.CalculationMiddle.UI.Properties;

#endregion

namespace Welnovel.Analytic31.CalculationMiddle.UI
    {
    public class CalculationMiddleUserControlReport : IReportTemplate
        {
        private IReportControl _tableReport;

        public string IdCalculation
            {
            get { return "Welnovel.Analytic31.Calculation.CalculationMiddle"; }
            }

        public string Id { get { return "ReportId"; } }


        public string Name
            {
            get { return Resources.CalculationMiddleUserControlReport_Name_Табличный; }
            }

        public int Order
            {
            get { return 10; }
            }

        public IReportControl GetReportControl(ICalculation calculation)
            {
            // The control is built on the first call and cached, so later calls return the same
            // control even for a different calculation.
            return _tableReport ?? (_tableReport = new DefaultReportControl
                {
                Control = (IControl) new MiddleResults
                                         {
                                         // A calculation that does not implement
                                         // ICalculationMiddle leaves this null, and
                                         // MiddleResults.Refresh then returns without loading
                                         // results.
                                         CalculationMiddle = calculation as ICalculationMiddle
                                         }
                });
            }
        }
    }
