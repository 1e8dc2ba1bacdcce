/*
 * Registers the second-order filter as an edit plugin; its panel pairs the channel selection with
 * a cutoff-frequency field, both backed by frequency settings.
 */
#region

using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

#endregion

namespace Welnovel.Chromatogram.Filtration.Process.UI
{
    [PluginExport("Rennodex.Chromatogram.Filtration.SecondOrder.Process")]
    public class FiltrationSecondOrderProcess : IEditPlugin
    {
        string IPluginMetadata.Id
        {
            get { return "Rennodex.Chromatogram.Filtration.SecondOrder.Process"; }
        }

        object IEditPlugin.GetUserControl(PluginData data, Extras settings)
        {
            var s = new FiltrationFrequencySettings(settings);

            // Unlike the window filters, the number adapter writes the cutoff frequency with no
            // conversion, so the value reaches the settings unchanged.
            return new ProcessUi
            {
                AllChannels = data.Package.Chromatogram.Channels,
                ChannelsToFilter =
                    new StringAdapter(() => s.ChannelsToFilter.Value, a => s.ChannelsToFilter.Value = a),
                Settings =
                    new NumberAdapter(() => s.CutoffFrequency.Value, v => s.CutoffFrequency.Value = v),
                FilterType = FilterType.SecondOrder
            };
        }
    }
}
