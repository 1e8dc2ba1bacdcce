/*
 * Four parameter kinds with no members or attributes besides their names.
 */
namespace Welnovel.Panel.UI.Controls.TemplateSelectors
{
    internal enum ParameterKind
    {
        Sample,
        Target,
        Mode,
        Config
    }
}
