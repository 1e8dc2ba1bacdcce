/*
 * Holds a settable control and always reports InlineReport, whatever control is assigned to it.
 */
namespace Welnovel.Analytic31.Calculation.Classes
{
    public class DefaultReportControl: IReportControl
    {
        public IControl Control { get; set; }

        public ReportType ReportType
        {
            get { return ReportType.InlineReport; }
        }
    }
}
