/*
 * A settings editor that also accepts an untyped result object; IControl already comes through
 * IExtensionSettingsEditor.
 */
namespace Welnovel.Analytic31.Calculation
{
    public interface IExtensionSettingsEditorResult : IExtensionSettingsEditor, IControl
    {
        void SetResult(object result);
    }
}
