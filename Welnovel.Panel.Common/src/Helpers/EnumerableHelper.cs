/*
 * Runs an action over every element, optionally with its index, either handing each exception to a
 * handler and carrying on or rethrowing the first one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Panel.Common.Helpers
{
  public static class EnumerableHelper
  {
    public static IEnumerable<T> ProcessAll<T>(this IEnumerable<T> source, Action<T> action, Action<Exception> exception=null)
    {
      return ProcessAll(source, (a, i) => action(a),exception);
    }

    public static IEnumerable<T> ProcessAll<T>(this IEnumerable<T> source, Action<T, int> action, Action<Exception> exception = null)
    {
      // The source is enumerated once into an array, which is also returned; an empty source
      // returns an empty array.
      var array = source.ToArray();
      for (int i = 0; i < array.Length; i++)
      {
        try
        {
          action(array[i], i);
        }
        catch (Exception excep)
        {
          if (exception != null)
            exception(excep);
          else
            throw;
        }
      }
      return array;
    }
  }
}
