/*
 * Supplies an untyped edit control for planner settings; unlike IExtensionSettingsEditor, it has
 * no Refresh or validity event.
 */
namespace Welnovel.Analytic31.Calculation
{
    public interface IExtensionPlannerSettingsEditor
    {
        object GetPlannerSettingsEditControl();
    }
}
