/*
 * Caches deserialized chromatogram models by file path, and each entry removes itself 10 seconds
 * after it was last read. The first read of a path adds an empty entry. That entry holds a timer
 * that is not yet started and whose callback removes the path. The setter stores an entry
 * unchanged.
 */
using System.Collections.Concurrent;
using System.Threading;
using Welnovel.Chromatogram.Model;

namespace Welnovel.AnalogTransmitter.DataProvider.ChromatogramProperties
{
    class Anl3CachedChromatogram
    {
        public Welnovel.Chromatogram.Model.Chromatogram Chromatogram { get; set; }
        public Timer RemoveTimer { get; set; }
    }

    public class Anl3ChromatogramsCache
    { 
        readonly ConcurrentDictionary<string, Anl3CachedChromatogram> _cachedChromatograms
            = new ConcurrentDictionary<string, Anl3CachedChromatogram>();

        internal Anl3CachedChromatogram this[string path]
        {
            get
            {
                var cachedChromatogram = _cachedChromatograms.GetOrAdd(path, s => new Anl3CachedChromatogram
                {
                    RemoveTimer = new Timer(o =>
                    {
                        Anl3CachedChromatogram chromatogram;
                        _cachedChromatograms.TryRemove(path, out chromatogram);
                    }),
                });

                // Every read restarts the one-shot timer, so the entry lives 10,000 ms past its
                // most recent access. For example, reads at 0 s and 6 s keep it until 16 s.
                cachedChromatogram.RemoveTimer.Change(10000, Timeout.Infinite);
                return cachedChromatogram;
            }
            set { _cachedChromatograms[path] = value; }
        }
    }
}
