/*
 * Flattens an exception tree into one sequence: the exception itself, then its InnerException
 * chain depth-first, then, for an AggregateException, each further inner exception with its own
 * subtree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Manager;

namespace Welnovel.Chromatogram.Manager
{
    static internal class ExceptionExtension
    {
        public static IEnumerable<Exception> Enumerate(this Exception e)
        {
            // A null exception yields nothing, and that ends the recursion at the bottom of each
            // chain.
            if (e != null)
            {
                yield return e;
                foreach (var inner in e.InnerException.Enumerate())
                {
                    yield return inner;
                }
            }

            var aggregate = e as AggregateException;
            if (aggregate != null && aggregate.InnerExceptions != null)
            {
                // The first inner exception of an aggregate is its InnerException, which was
                // already walked above, so it is skipped here to avoid yielding it twice.
                foreach (var inner in aggregate.InnerExceptions.Where(exception => exception != aggregate.InnerException))
                {
                    foreach (var _inner in inner.Enumerate())
                    {
                        yield return _inner;
                    }
                }
            }
        }
    }
}
