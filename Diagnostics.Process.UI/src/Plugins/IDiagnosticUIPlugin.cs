/*
 * Contract pairing a parameter id with a factory for its editor.
 */
using System.Windows;
using Welnovel.Chromatogram.Model;

namespace Diagnostics.Process.UI.Plugins
{
    public interface IDiagnosticUIPlugin
    {
        string Id { get; }
        FrameworkElement GetControl(Chromatogram chromatogram);
    }
}
