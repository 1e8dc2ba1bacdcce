/*
 * Lets a settings object hand out its report settings, which carry the report template id.
 */
namespace Welnovel.Analytic31.Calculation
{
    public interface IExtendedSettings
    {
        IBaseReportSettings GetReportSettings();
    }
}
