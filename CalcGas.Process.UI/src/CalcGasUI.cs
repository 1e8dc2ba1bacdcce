/*
 * Registers an edit plugin under a fixed identifier and builds its editor control, handing it a
 * new CalcGasSettings made from that identifier, the plugin data and the extras.
 */
using Welnovel.Chromatogram.Model;

namespace CalcGas.Process.UI
{
    [PluginExport("Rennodex.Chromatogram.CalcGas.Process")]
    public class CalcGasUI : IEditPlugin
    {
        public string Id
        {
            get
            {
                return "Rennodex.Chromatogram.CalcGas.Process";
            }
        }

        public object GetUserControl(PluginData data, Extras settings)
        {
            // Each call makes a fresh control and settings object, so nothing is shared between
            // editor instances.
            var uc = new CalcGasUC
            {
                 Settings = new CalcGasSettings(Id, data, settings)
            };
            return uc;
        }
    }
}
