/*
 * Adds the smart-report edit control for editors cached as OverrideSmartReport, by casting the
 * loaded editor to IExtensionOverrideSmartReport; SetResult is inherited from its base.
 */
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.Calculation.Classes
{
    public class CacheSettingsEditorSmartReportResult : CacheSettingsEditorResult, IExtensionOverrideSmartReport
    {
        public CacheSettingsEditorSmartReportResult(ExtensionCache cache) : base(cache)
        {
        }

        public object GetSmartReportEditControl()
        {
            return ((IExtensionOverrideSmartReport)Instance).GetSmartReportEditControl();
        }
    }
}
