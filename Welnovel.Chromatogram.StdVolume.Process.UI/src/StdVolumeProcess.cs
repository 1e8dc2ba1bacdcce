/*
 * Exports the standard-volume editing plugin under its Id. On request it builds the editor control
 * for a package, with settings made from the extras and the package's chromatogram.
 */
namespace Welnovel.Chromatogram.StdVolume.Process.UI
{
    using Welnovel.Chromatogram.Model;

    [PluginExport("Rennodex.Chromatogram.StdVolume.Process")]
    public class StdVolumeProcess : IEditPlugin, IPluginMetadata
    {
        string IPluginMetadata.Id
        {
            get
            {
                return "Rennodex.Chromatogram.StdVolume.Process";
            }
        }

        object IEditPlugin.GetUserControl(PluginData data, Extras extras)
        {
            return StdVolumeProcessUI.GetControl(data.Package, new StdVolumeSettings(extras, data.Package.Chromatogram));
        }
    }
}
