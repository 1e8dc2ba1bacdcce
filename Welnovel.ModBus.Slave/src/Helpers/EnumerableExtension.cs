/*
 * Runs an action over a snapshot of a sequence. An optional handler takes each failure so that the
 * remaining items still run.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.ModBus.Slave.Helpers
{
    internal static class EnumerableExtension
    {
        internal static IEnumerable<T> ProcessAll<T>(this IEnumerable<T> source,
            Action<T> action, Action<Exception> exception = null)
        {
            // The snapshot lets the action add to or remove from the source collection while the
            // loop runs.
            var array = source.ToArray();
            foreach (var obj in array)
            {
                try
                {
                    action(obj);
                }
                catch (Exception e)
                {
                    // With no handler, the first exception is rethrown and the remaining items are
                    // skipped.
                    if (exception == null) throw;
                    exception(e);
                }
            }
            return array;
        }
    }
}
