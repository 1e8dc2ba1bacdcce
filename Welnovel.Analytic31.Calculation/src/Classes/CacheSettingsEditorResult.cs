/*
 * Adds SetResult for editors cached as the Report type. It casts the loaded editor, so an editor
 * lacking IExtensionSettingsEditorResult throws InvalidCastException.
 */
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.Calculation.Classes
{
    public class CacheSettingsEditorResult : CacheSettingsEditor , IExtensionSettingsEditorResult
    {


        public CacheSettingsEditorResult(ExtensionCache cache) : base(cache)
        {
        }

        public void SetResult(object result)
        {
            ((IExtensionSettingsEditorResult)Instance).SetResult(result);
        }
    }
}
