/*
 * Registers the signal parameter editor under the noise parameter's id. Noise parameters are
 * therefore edited with the signal control.
 */
using System.Windows;
using Diagnostics.Process.UI.Plugins;
using Welnovel.Chromatogram.Model;

namespace Diagnostics.Process.UI.PluginControls
{
    class NoiseParamPluginControl : IDiagnosticUIPlugin
    {
        #region Implementation of IDiagnosticUIPlugin

        public string Id => "NoiseControlDiagnosticParam";


        public FrameworkElement GetControl(Chromatogram chromatogram)
        {
            // The chromatogram is not passed on, so the returned control's Chromatogram stays
            // null.
            return new SignalParamPluginControl();
        }

        #endregion
    }
}
