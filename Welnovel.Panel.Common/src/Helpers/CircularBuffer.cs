/*
 * Keeps the most recent items up to the static Capacity, overwriting the oldest once full, and
 * reads them back oldest first. Add writes at _cursor and advances it modulo Capacity. While the
 * buffer fills, _cursor equals Count. Once it is full, _cursor marks the oldest slot, which the
 * enumerator and the indexer both use as their starting point.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Welnovel.Panel.Common.Helpers
{
    /// <summary>
    /// Circular buffer
    /// </summary>
    [Serializable]
    public class CircularBuffer<T> : IList<T>
    {
        /// <summary>
        /// A static field in a generic class, so it is shared by every buffer with the same T but
        /// kept separately for each T.
        /// </summary>
        public static int Capacity = 3600;

        readonly List<T> _data = new List<T>();
        private int _cursor;

        public IList<T> Data => _data;
        public Func<int> CapacityGetter = () => Capacity;

        public IEnumerator<T> GetEnumerator()
        {
            // With Capacity 3 and a, b, c, d added, _data is [d, b, c] and _cursor is 1, so this
            // yields b, c and then d.
            for (int i = Capacity == Count ? _cursor : 0; i < Count; i++)
                yield return _data[i];
            if (Capacity != Count) yield break;
            for (int i = 0; i < _cursor; i++)
                yield return _data[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(T item)
        {
            lock (this)
            {
                if (Capacity > Count)
                    _data.Add(item);
                else
                    _data[_cursor] = item;
                _cursor = (_cursor + 1) % Capacity;
            }
        }

        public void Clear()
        {
            lock (this)
            {
                _data.Clear();
                _cursor = 0;
            }
        }

        public bool Contains(T item)
        {
            return false;
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            throw new NotImplementedException("Not Supported");
        }

        public bool Remove(T item)
        {
            throw new NotImplementedException("Not Supported");
        }

        public int Count => _data.Count;

        public bool IsReadOnly => false;

        public int IndexOf(T item)
        {
            return 0;
        }

        public void Insert(int index, T item)
        {
            throw new NotImplementedException("Not Supported");
        }

        public void RemoveAt(int index)
        {
            throw new NotImplementedException("Not Supported");
        }

        public T this[int index]
        {
            get
            {
                // Same mapping as the enumerator: with _cursor 1 and Capacity 3, index 0 reads
                // slot 1.
                if (Count == Capacity)
                    index = (_cursor + index) % Capacity;
                return _data[index];
            }
            set => throw new NotImplementedException("Not Supported");
        }
    }
}
