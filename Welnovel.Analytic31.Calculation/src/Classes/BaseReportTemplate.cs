/*
 * Abstract base for report templates: subclasses supply IdCalculation and GetReportControl, while
 * Id and Name always return null and Order always returns 0 here.
 */
using Welnovel.Analytic31.Calculation.Classes;

namespace Welnovel.Analytic31.Calculation.Classes
{
    public abstract class BaseReportTemplate : IReportTemplate
    {
        public abstract string IdCalculation { get; }

        public abstract IReportControl GetReportControl(ICalculation calculation);

        public string Id
        {
            get { return null; }
        }

        public string Name
        {
            get { return null; }
        }

        public int Order
        {
            get { return 0; }
        }
    }
}
