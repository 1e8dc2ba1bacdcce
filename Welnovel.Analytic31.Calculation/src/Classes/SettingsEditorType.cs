/*
 * Three settings editor kinds; Default is the zero value, so unset fields hold it.
 */
namespace Welnovel.Analytic31.Calculation.Classes
{
    public enum SettingsEditorType
    {
        Default,
        Report,
        OverrideSmartReport
    }
}
