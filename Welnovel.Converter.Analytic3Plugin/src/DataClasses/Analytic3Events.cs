/*
 * A collection element for events: it passes parentResult through in both directions, creates an
 * Analytic3Event for each entry, and when reading from the model yields one ChannelMarker per
 * marker of every channel.
 */
using Welnovel.Chromatogram.Model;
using System.Linq;
using Welnovel.Converter.CommonTypes;
using System.Collections.Generic;

namespace Welnovel.Converter.Analytic3Plugin.DataClasses
{
    public class Analytic3Events : EventsBase
    {
        protected override object SelfToNative(object target, object parentResult)
        {
            return parentResult;
        }

        protected override object SelfFromNative(object source, object parentResult)
        {
            return parentResult;
        }

        protected override ElementBase GetNewElement()
        {
            return new Analytic3Event();
        }

        public override IEnumerable<object> GetSources(object source, object parentResult)
        {
            return GetMarkers((Chromatogram.Model.Chromatogram)parentResult);
        }

        private static IEnumerable<ChannelMarker> GetMarkers(Chromatogram.Model.Chromatogram chromatogram)
        {
            // Pairs come out in channel order, then in marker order within each channel; a
            // chromatogram without markers yields nothing.
            return chromatogram.Channels.SelectMany(channel => channel.Markers, (channel, marker) => new ChannelMarker { Channel = channel, Marker = marker });
        }
    }
}
