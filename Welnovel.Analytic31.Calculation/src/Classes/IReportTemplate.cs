/*
 * A report template tied to a calculation by IdCalculation; GetReportControl builds that
 * calculation's report control.
 */
namespace Welnovel.Analytic31.Calculation.Classes
{
    public interface IReportTemplate
    {
        string IdCalculation { get; }
        string Id { get; }
        string Name { get; }
        int Order { get; }
        IReportControl GetReportControl(ICalculation calculation);
    }
}
