/*
 * Extension shortcuts that wrap an IList in a ListSegment or List2D view over the same list.
 */
using System.Collections.Generic;

namespace Welnovel.UI.Chart.Helpers {

  public static class ListExtension {

    public static ListSegment<T> AsListSegment<T>(this IList<T> list, int index1, int index2) {
      return new ListSegment<T>(list, index1, index2);
    }

    public static List2D<T> AsList2D<T>(this IList<T> list, int size2) {
      return new List2D<T>(list, size2);
    }

  }

}
