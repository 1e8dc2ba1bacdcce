/*
 * Pairs a control with a ReportType saying whether it is shown inline or externally.
 */
namespace Welnovel.Analytic31.Calculation.Classes
{
    public interface IReportControl
    {
        ReportType ReportType { get; }
        IControl Control { get; }
    }
}
