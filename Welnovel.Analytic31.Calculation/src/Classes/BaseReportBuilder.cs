/*
 * Abstract base whose subclasses build a report control from a calculation and a template.
 */
namespace Welnovel.Analytic31.Calculation.Classes
{
    public abstract class BaseReportBuilder
    {
        public abstract IReportControl BuildReport(ICalculation calculation, IReportTemplate reportTemplate);
    }
}
