/*
 * Report settings with a readable and writable string naming the report template to use.
 */
namespace Welnovel.Analytic31.Calculation
{
    public interface IBaseReportSettings
    {
        string ReportTemplateId { get; set; }
    }
}
