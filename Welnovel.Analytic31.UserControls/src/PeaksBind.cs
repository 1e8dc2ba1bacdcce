/*
 * Binds a chromatogram's channel collection and the peak collections of its channels. Channels
 * added later have their peaks bound as well.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Welnovel.Analytic31.UserControls
{
    /// <summary>
    /// Привязка пиков
    /// </summary>
    public class PeaksBind : CollectionBind
    {
        /// <summary>
        /// The channel collection is bound first. Then the peaks of each channel that is integrable
        /// at this moment are bound.
        /// </summary>
        public void Bind(Chromatogram.Model.Chromatogram chromatogram)
        {
            if (chromatogram == null)
                return;

            Chromatogram.Model.Channels channels = chromatogram.Channels;
            Bind(channels);

            foreach (var c in channels.Where(a => a.IsIntegrable))
                Bind(c.Peaks);
        }

        protected override void InformCollectionChanged(object sender, EventArgs e)
        {
            // Only notifications from a channel collection pass this check, so changes in the peak
            // collections end here.
            if (!(sender is IEnumerable<Chromatogram.Model.Channel>))
                return;

            var args = e as NotifyCollectionChangedEventArgs;
            if (args == null)
                return;

            var items = args.NewItems;
            if (items == null)
                return;

            // Peaks of added channels are bound without checking IsIntegrable. Removed channels
            // are not handled here.
            foreach (var i in items)
            {
                var channel = i as Chromatogram.Model.Channel;
                if (channel != null)
                    Bind(channel.Peaks);
            }
        }
    }
}
