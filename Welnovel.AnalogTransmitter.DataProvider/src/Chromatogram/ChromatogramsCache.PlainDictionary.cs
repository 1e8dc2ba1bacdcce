/*
 * Keeps one CachedChromatogram per string key, creating entries on demand; entries are never
 * removed.
 */
namespace Welnovel.AnalogTransmitter.DataProvider.Chromatogram
{
    using System.Collections.Generic;
    using Welnovel.Converter.CommonTypes;

    class ChromatogramsCache
    {
        private readonly Dictionary<string, CachedChromatogram> _chromatograms = new Dictionary<string, CachedChromatogram>();

        /// <summary>
        /// Reading a missing key adds and returns an empty entry, so the result is never null; the
        /// provider locks this instance around its use.
        /// </summary>
        public CachedChromatogram this[string project]
        {
            get
            {
                CachedChromatogram chromatogram;
                var retVal = _chromatograms.TryGetValue(project, out chromatogram) 
                    ? chromatogram 
                    : _chromatograms[project] = new CachedChromatogram();
                return retVal;
            }
            set
            {
                _chromatograms[project] = value;
            }
        }
    }
}
