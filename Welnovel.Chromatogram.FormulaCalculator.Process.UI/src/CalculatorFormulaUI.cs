/*
 * Exposes a plugin whose fixed identifier is passed into Settings; each call to GetUserControl
 * builds a fresh ProcessEdit around those settings.
 */
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.FormulaCalculator.Process.UI
{
    public class CalculatorFormulaUI : IEditPlugin, IPluginMetadata
    {
        public string Id
        {
            get { return "Welnovel.Chromatogram.FormulaCalculator.Process"; }
        }

        public object GetUserControl(PluginData data, Extras settings)
        {
            // Nothing is cached here, so every call yields a separate control and Settings.
            return new ProcessEdit { Settings = new Settings(Id,data, settings) };
        }
    }
}
