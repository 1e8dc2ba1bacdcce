/*
 * Read-write view over the inclusive index range Index1..Index2 of another list. Items are read
 * from and written to that list. Members that would change the size, and Contains and CopyTo,
 * throw InvalidOperationException.
 */
using System.Collections;
using System.Collections.Generic;

namespace Welnovel.UI.Chart.Helpers {

  public struct ListSegment<T> : IList<T> {

    public readonly IList<T> List;

    public readonly int Index1, Index2;

    public int Count { 
      get {
        return Index2 - Index1 + 1;
      }
    }

    private static int ToRange(int index, int index1, int index2) {
      if (index < index1) {
        index = index1;
      }
      if (index > index2) {
        index = index2;
      }
      return index;
    }

    /// <param name="index1">[index1 .. index2]</param>
    /// <param name="index2">[index1 .. index2]</param>
    public ListSegment(IList<T> list, int index1, int index2) {
      List = list;
      // Index1 is clamped to 0..Count and Index2 to Index1..Count-1. With 5 items, (2, 10) gives
      // 2..4 and Count 3; (5, 7) gives Index1 5, Index2 4 and Count 0; an empty list gives 0..-1
      // and Count 0.
      Index1 = ToRange(index1, 0, list.Count);
      Index2 = ToRange(index2, Index1, list.Count - 1);
    }

    public ListSegment(IList<T> list) : this(list, 0, list.Count - 1) {
    }

    int ICollection<T>.Count {
      get { return Count; }
    }

    bool ICollection<T>.IsReadOnly {
      get { return List.IsReadOnly; }
    }

    void ICollection<T>.Add(T item) {
      throw new System.InvalidOperationException();
    }

    void ICollection<T>.Clear() {
      throw new System.InvalidOperationException();
    }

    bool ICollection<T>.Contains(T item) {
      throw new System.InvalidOperationException();
    }

    void ICollection<T>.CopyTo(T[] array, int arrayIndex) {
      throw new System.InvalidOperationException();
    }

    bool ICollection<T>.Remove(T item) {
      throw new System.InvalidOperationException();
    }

    T IList<T>.this[int index] {
      // The index is shifted by Index1 and passed on to List without a check against Index2.
      get { return List[index + Index1]; }
      set { List[index + Index1] = value; }
    }

    void IList<T>.Insert(int index, T item) {
      throw new System.InvalidOperationException();
    }

    int IList<T>.IndexOf(T item) {
      return List.IndexOf(item) - Index1;
    }

    void IList<T>.RemoveAt(int index) {
      throw new System.InvalidOperationException();
    }

    public IEnumerator<T> GetEnumerator() {
      // Reads the list lazily, so changes made to it show up during enumeration.
      for (int i = Index1; i <= Index2; i++) {
        yield return List[i];
      }
    }
    IEnumerator IEnumerable.GetEnumerator() {
      return GetEnumerator();
    }

  }

}
