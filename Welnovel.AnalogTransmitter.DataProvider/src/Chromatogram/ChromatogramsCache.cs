/*
 * Caches chromatogram entries by path, and each entry removes itself 10 seconds after it was last
 * read. On the first read of a path, the indexer getter adds an empty entry. That entry carries a
 * timer whose callback removes the path from the dictionary. The setter stores the given entry as
 * is.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Project;

namespace Welnovel.AnalogTransmitter.DataProvider.Chromatogram
{
    internal class CachedChromatogram
    {
        public Converter.CommonTypes.ChromatogramBase Chromatogram { get; set; }
        public Timer RemoveTimer { get; set; }
    }

    public class ChromatogramsCache
    {
        readonly ConcurrentDictionary<string, CachedChromatogram> _cachedChromatograms
            = new ConcurrentDictionary<string, CachedChromatogram>();

        internal CachedChromatogram this[string path]
        {
            get
            {
                var cachedChromatogram = _cachedChromatograms.GetOrAdd(path, s => new CachedChromatogram
                {
                    RemoveTimer = new Timer(o =>
                    {
                        CachedChromatogram chromatogram;
                        _cachedChromatograms.TryRemove(path, out chromatogram);
                    }),
                });

                // Every read restarts the one-shot timer, so an entry is dropped 10,000 ms after
                // its last access rather than after its creation. For example, a read at 8 s moves
                // the removal to 18 s.
                cachedChromatogram.RemoveTimer.Change(10000, Timeout.Infinite);
                return cachedChromatogram;
            }
            set { _cachedChromatograms[path] = value; }
        }

    }
}
