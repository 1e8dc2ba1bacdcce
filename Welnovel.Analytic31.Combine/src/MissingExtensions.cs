/*
 * Sorts DHA peak wrappers with known peaks before unknown ones, since false orders before true.
 * Ties are broken by ComponentGroupStr through GroupComparer, then by ComponentCn, then by Time.
 * The result is materialized as an array.
 */
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Analytic31.Combine.Calculations {
    public static class MissingExtensions {
        public static IEnumerable<T> SortPeaks<T>(this IEnumerable<T> source) where T:DhaPeakWrapper {
            return source
                .OrderBy(p => p.IsUnknown)
                .ThenBy(p => p.ComponentGroupStr, new GroupComparer())
                .ThenBy(p => p.ComponentCn)
                .ThenBy(p => p.Time)
                .ToArray();
        }
    }
}
