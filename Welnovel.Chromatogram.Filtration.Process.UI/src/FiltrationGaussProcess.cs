/*
 * Registers the Gaussian filter as an edit plugin and builds its settings panel: a ProcessUi whose
 * channel list and half-width field read and write straight through to the stored settings.
 */
#region

using System.Diagnostics.CodeAnalysis;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

#endregion

namespace Welnovel.Chromatogram.Filtration.Process.UI
{
    [PluginExport("Rennodex.Chromatogram.Filtration.Gauss.Process")]
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable",
        Justification = "Review. Suppression is OK here.")]
    public class FiltrationGaussProcess : IEditPlugin
    {
        string IPluginMetadata.Id
        {
            get { return "Rennodex.Chromatogram.Filtration.Gauss.Process"; }
        }

        object IEditPlugin.GetUserControl(PluginData data, Extras settings)
        {
            // The adapters capture s, so every read or write on the panel reaches these settings;
            // a fractional half width such as 3.7 is stored as 3 by the int cast.
            var s = new FiltrationWindowSettings(settings);

            return new ProcessUi
            {
                AllChannels = data.Package.Chromatogram.Channels,
                ChannelsToFilter =
                    new StringAdapter(() => s.ChannelsToFilter.Value, a => s.ChannelsToFilter.Value = a),
                Settings =
                    new NumberAdapter(() => s.HalfWidth.Value, v => s.HalfWidth.Value = (int) v),
                FilterType = FilterType.Gauss
            };
        }
    }
}
