/*
 * Views a flat list as rows of Size2 items in row-major order, without copying it.
 */
using System.Collections.Generic;

namespace Welnovel.UI.Chart.Helpers {

  public struct List2D<T> {

    private readonly IList<T> _list;

    public readonly int Size2;

    public int Count1 {
      // Integer division, so a trailing partial row is not counted.
      get { return _list.Count / Size2; }
    }

    public void Add(params T[] items) {
      for (var i = 0; i < Size2; i++) {
        _list.Add(items[i]);
      }
    }
    
    public T this[int index1, int index2] {
      // With Size2 = 3, [2, 1] reads flat index 7.
      get { return _list[index1 * Size2 + index2]; }
      set { _list[index1 * Size2 + index2] = value; }
    }

    public ListSegment<T> this[int index1] { 
      get {
        int index = index1 * Size2;
        return new ListSegment<T>(_list, index, index + Size2 - 1);
      }
    }

    public List2D(IList<T> list, int size2) {
      _list = list;
      Size2 = size2;
    }

  }

}
