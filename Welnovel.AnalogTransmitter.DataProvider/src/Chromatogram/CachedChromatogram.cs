/*
 * Holds a chromatogram reference that the chromatograms cache keeps for each key.
 */
namespace Welnovel.AnalogTransmitter.DataProvider.Chromatogram
{
    using Welnovel.Converter.CommonTypes;

    class CachedChromatogram
    {
        public ChromatogramBase Chromatogram { get; set; }
    }
}
