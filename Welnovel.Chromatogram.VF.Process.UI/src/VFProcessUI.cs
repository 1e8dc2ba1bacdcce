/*
 * Exports the VF process editor plugin and builds its control, wrapping the incoming plugin data
 * and extras in a new VFProcessSettings tagged with this plugin's Id.
 */
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.VF.Process.UI
{
    [PluginExportAttribute("Rennodex.Chromatogram.VF.Process")]
    public class VFProcessUI : IEditPlugin, IPluginMetadata
    {
        public string Id
        {
            get
            {
                // Same string as the export attribute above.
                return "Rennodex.Chromatogram.VF.Process";
            }
        }
        public object GetUserControl(PluginData data, Extras settings)
        {
            return new VFProcessUC()
            {
                Settings = new VFProcessSettings(this.Id,data, settings),
            };
        }
    }
}
