/*
 * Lazily yields objects of a given type from a band and all nested bands, listing matches inside
 * nested bands before the band's own direct children.
 */
using System.Collections.Generic;
using System.Linq;
using FastReport;

namespace Welnovel.Chromatogram.SmartReport.Process.Helpers
{
    internal static class ReportExtension
    {
        public static IEnumerable<T> GetChildren<T>(this BandBase band)
        {
            foreach (var item in band.ChildObjects.OfType<BandBase>().SelectMany(GetChildren<T>))
            {
                yield return item;
            }
            foreach (var item in band.ChildObjects.OfType<T>())
            {
                yield return item;
            }
        }
    }
}
