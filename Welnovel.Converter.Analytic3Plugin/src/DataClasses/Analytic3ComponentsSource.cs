/*
 * Walks every channel of a chromatogram and, inside each channel, every peak, yielding one
 * PeakChannel per peak with string ids for both. The ids come from the LoadingDictionaries of the
 * root Analytic3Chromatogram. A channel or peak seen for the first time gets a new GUID, which is
 * stored there, so later enumerations and any other code reading those dictionaries see the same
 * id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Welnovel.Chromatogram.Model;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.Analytic3Plugin.DataClasses
{
    public class Analytic3ComponentsSource : IEnumerable<object>
    {
        private readonly Welnovel.Chromatogram.Model.Chromatogram _chromatogram;
        private readonly ElementBase _parent;

        public Analytic3ComponentsSource(object source, ElementBase parent)
        {
            // The cast runs in the constructor, so a source of the wrong type fails at
            // construction rather than at enumeration.
            _chromatogram = (Welnovel.Chromatogram.Model.Chromatogram) source;
            this._parent = parent;
        }

        public IEnumerator<object> GetEnumerator()
        {
            ElementBase rootElement = _parent.GetRoot(_parent);

            // This method is an iterator, so the root check and its exception happen on the first
            // MoveNext, not when GetEnumerator is called.
            if (!(rootElement is Analytic3Chromatogram))
            {
                throw new Exception("Root must be Analytic3Chromatogram.");
            }

            LoadingDictionaries ld = ((Analytic3Chromatogram) rootElement).LoadingDictionaries;

            foreach (Channel channel in _chromatogram.Channels)
            {
                string idChannel;

                if (ld.Channels.ContainsKey(channel))
                {
                    idChannel = ld.Channels[channel];
                }
                else
                {
                    // The "B" format gives the braced form {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx},
                    // and ToUpper turns its hex letters into capitals.
                    idChannel = Guid.NewGuid().ToString("B").ToUpper();
                    ld.Channels.Add(channel, idChannel);
                }

                foreach (Peak peak in channel.Peaks)
                {
                    string idPeak;

                    if (ld.Peaks.ContainsKey(peak))
                    {
                        idPeak = ld.Peaks[peak];
                    }
                    else
                    {
                        idPeak = Guid.NewGuid().ToString("B").ToUpper();
                        ld.Peaks.Add(peak, idPeak);
                    }

                    // A channel with no peaks yields nothing, but it still gets an id recorded
                    // above.
                    yield return new PeakChannel
                    {
                        Channel = channel,
                        Peak = peak,
                        ChannelId = idChannel,
                        PeakId = idPeak
                    };
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
