/*
 * Runs an action on each element and returns the same elements, copied into an array first so the
 * source is enumerated once and every action has run before the caller reads the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Analytic31.Combine.Calculations
{
    static class EnumerableProcessor
    {
        public static IEnumerable<T>ProcessAll<T>(this IEnumerable<T> source, Action<T>action)
        {
            var listSource = source.ToArray();
            foreach (var item in listSource)
            {
                action.Invoke(item);
            }
            return listSource;
        }
    }
}
