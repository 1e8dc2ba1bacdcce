/*
 * Registers the Hamming filter as an edit plugin; its panel offers only the channel selection,
 * bound through to the common filtration settings.
 */
#region

using Welnovel.Chromatogram.Model;

#endregion

namespace Welnovel.Chromatogram.Filtration.Process.UI
{
    [PluginExport("Rennodex.Chromatogram.Filtration.Hamming.Process")]
    public class FiltrationHammingProcess : IEditPlugin
    {
        public string Id
        {
            get { return "Rennodex.Chromatogram.Filtration.Hamming.Process"; }
        }

        public object GetUserControl(PluginData data, Extras settings)
        {
            var s = new CommonFiltrationSettings(settings);

            // No Settings adapter is given, so the panel's Settings property stays null for this
            // filter.
            return new ProcessUi
            {
                AllChannels = data.Package.Chromatogram.Channels,
                ChannelsToFilter =
                    new StringAdapter(() => s.ChannelsToFilter.Value, a => s.ChannelsToFilter.Value = a),
                FilterType = FilterType.Hamming
            };
        }
    }
}
