/*
 * A plugin entry point that builds a new TimeShiftControlProcessUC on each GetUserControl call,
 * giving it settings made from its fixed Id, the plugin data and the extras.
 */
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.TimeShiftControl.Process
{
    public class TimeShiftControlProcessUI : IEditPlugin, IPluginMetadata
    {
        public string Id
        {
            get { return "Rennodex.Chromatogram.TimeShiftControl.Process"; }
        }

        public object GetUserControl(PluginData data, Extras settings)
        {
            var uc = new TimeShiftControlProcessUC
            {
                Settings = new TimeShiftControlProcessSettings(Id, data, settings)
            };
            return uc;
        }
    }
}
