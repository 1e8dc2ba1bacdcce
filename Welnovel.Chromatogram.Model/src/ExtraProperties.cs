/*
 * Gives the property grid one entry per extra key for chromatograms, channels and peaks. Update
 * gathers every Extra at each of the three levels. BuildProperties reduces each set to a map from
 * name to type. Each map is then registered with TypeDescriptor as an ExtraTypeDescriptionProvider
 * for the matching ExtraPresenter type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>Регистрирует TypeDescriptionProvider для дополнительных свойств</summary>
    public static class ExtraProperties
    {
        /// <summary>
        /// Duplicate keys collapse to one entry typed by the first non-null value, so values null
        /// then 3.5 give double; an all-null key gets object.
        /// </summary>
        private static IDictionary<string, Type> BuildProperties(IEnumerable<Extra> extras)
        {
            return
                extras
                    .GroupBy(extra => extra.Key)
                    .Select(g => new {Name = g.Key, Type = (g.Select(extra => extra.Value).FirstOrDefault(value => value != null) ?? new object()).GetType()})
                    .ToDictionary(item => item.Name, item => item.Type);            
        }

        public static void Update(IEnumerable<Chromatogram> chromatograms)
        {
            // TypeDescriptor uses the most recently added provider first, so each later Update
            // takes precedence for the same presenter type.
            TypeDescriptor.AddProvider(new ExtraTypeDescriptionProvider(
                BuildProperties(chromatograms.SelectMany(chromatogram => chromatogram.Extras, (chromatogram, extra) => extra))), typeof(ExtraPresenter<Chromatogram>));

            // This query is deferred, and both uses below enumerate chromatograms again, so the
            // input must be re-enumerable.
            var channels = chromatograms.SelectMany(chromatogram => chromatogram.Channels, (chromatogram, channel) => channel);

            TypeDescriptor.AddProvider(new ExtraTypeDescriptionProvider(
                BuildProperties(channels.SelectMany(channel => channel.Extras, (channel, extra) => extra))), typeof(ExtraPresenter<Channel>));

            TypeDescriptor.AddProvider(new ExtraTypeDescriptionProvider(
                BuildProperties(channels.SelectMany(channel => channel.Peaks, (channel, peak) => peak).SelectMany(peak => peak.Extras, (peak, extra) => extra))), typeof(ExtraPresenter<Peak>));
        }
    }
}
