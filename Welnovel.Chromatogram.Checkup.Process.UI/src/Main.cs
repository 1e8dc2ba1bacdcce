/*
 * Two edit plugins, each with a fixed Id, that hand control creation to the sensitivity and noise
 * UI factories.
 */
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    public class Process : IEditPlugin
    {
        #region IEditPlugin Members

        string IPluginMetadata.Id
        {
            get
            {
                return "Rennodex.Chromatogram.Sensitivity.Process";
            }
        }

        object IEditPlugin.GetUserControl(PluginData data, Extras extras)
        {
            return SensitivityProcessUi.GetControl(data, extras);
        }

        #endregion
    }

    public class NoiseProcess : IEditPluginSingle
    {

        #region IEditPlugin Members

        string IPluginMetadata.Id
        {
            get
            {
                return "Rennodex.Chromatogram.Noise.Process";
            }
        }

        object IEditPlugin.GetUserControl(PluginData data, Extras extras)
        {
            // Both paths wrap the incoming extras in a new NoiseSettings over the package's
            // chromatogram. Passing false gets a fresh control, while the single-edit path below
            // gets NoiseProcessUi's shared instance with its Settings and Package overwritten.
            return NoiseProcessUi.GetControl(new NoiseSettings(extras, data.Package.Chromatogram), data.Package, false);
        }

        public ISingleEdit GetSingleUserControl(PluginData data, Extras settings)
        {
            return NoiseProcessUi.GetControl(new NoiseSettings(settings, data.Package.Chromatogram), data.Package, true);
        }

        #endregion
    }
}
