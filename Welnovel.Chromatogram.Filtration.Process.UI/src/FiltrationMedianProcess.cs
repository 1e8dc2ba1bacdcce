/*
 * Registers the median filter as an edit plugin and builds the same panel as the Gaussian one,
 * with channel selection and a half-width field backed by window settings.
 */
#region

using System.Diagnostics.CodeAnalysis;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

#endregion

namespace Welnovel.Chromatogram.Filtration.Process.UI
{
    [PluginExport("Rennodex.Chromatogram.Filtration.Median.Process")]
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable",
        Justification = "Reviewed. Suppression is OK here.")]
    public class FiltrationMedianProcess : IEditPlugin
    {
        string IPluginMetadata.Id
        {
            get { return "Rennodex.Chromatogram.Filtration.Median.Process"; }
        }

        object IEditPlugin.GetUserControl(PluginData data, Extras settings)
        {
            // Each adapter reads and writes these settings on every access; the half width is
            // stored as an int, so the cast drops any fractional part the field passes in.
            var s = new FiltrationWindowSettings(settings);

            return new ProcessUi
            {
                AllChannels = data.Package.Chromatogram.Channels,
                ChannelsToFilter =
                    new StringAdapter(() => s.ChannelsToFilter.Value, a => s.ChannelsToFilter.Value = a),
                Settings =
                    new NumberAdapter(() => s.HalfWidth.Value, v => s.HalfWidth.Value = (int) v),
                FilterType = FilterType.Median
            };
        }
    }
}
