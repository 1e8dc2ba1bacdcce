/*
 * A plugin entry point that gives the host a CombineStreamUC with fresh settings, built from the
 * host's plugin data and extras, and the shared settings directory.
 */
using Welnovel.Chromatogram.Model;
using CombineStream.Process;

namespace CombineStream.Process.UI
{
    public class CombineStreamUI : Welnovel.Chromatogram.Model.IEditPlugin, Welnovel.Chromatogram.Model.IPluginMetadata
    {
        public string Id
        {
            get { return "Rennodex.Chromatogram.CombineStream.Process"; }
        }

        static CombineStreamSettings _settings = null;
        public object GetUserControl(Welnovel.Chromatogram.Model.PluginData data, Welnovel.Chromatogram.Model.Extras settings)
        {
            // Each call replaces the static instance, so it holds the most recent control's
            // settings.
            _settings = new CombineStreamSettings(Id, data, settings);
            return new CombineStreamUC() { Settings = _settings, SettingsDir = CombineStream.SettingsDir };
        }
    }
}
