/*
 * Registers the default report for the middle calculation, matched by its calculation ID string,
 * under a localized name. GetReportControl hands building to the shared
 * CalculationMiddleReportBuilder instance.
 */
#region

using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.CalculationMiddle.UI.Properties;

#endregion

namespace Welnovel.Analytic31.CalculationMiddle.UI
    {
    public class CalculationMiddleDefaultReport : IReportTemplate
        {
        public string IdCalculation
            {
            get { return "Welnovel.Analytic31.Calculation.CalculationMiddle"; }
            }

        public string Id { get { return "DefaultId"; } }


        public string Name
            {
            get { return Resources.CalculationMiddleDefaultReport_Name_По_умолчанию; }
            }

        public int Order
            {
            // Sorts after the tabular template, whose order is 10.
            get { return 100; }
            }

        public IReportControl GetReportControl(ICalculation calculation)
            {
            return CalculationMiddleReportBuilder.Instance.BuildReport(calculation, this);
            }
        }
    }
