/*
 * Adds an extension method that runs an action on each item of a sequence, in order and eagerly.
 */
using System;
using System.Collections.Generic;

namespace Welnovel.Converter.Common.Helpers
{
    public static class EnumerableProcessor
    {
        public static void ProcessAll<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }
    }
}
