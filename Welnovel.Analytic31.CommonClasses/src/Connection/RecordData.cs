using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Analytic31.CommonClasses.Connection
{
    /// <summary>
    /// Fixed-size buffer behind an IList facade: Add drops items once Count reaches Capacity, and
    /// only Resize grows the array.
    /// </summary>
    [Serializable]
    /// <summary>
    /// Реализует данные канала. Может автоматом расти.
    /// </summary>
    /// <typeparam name="T">Тип данных</typeparam>
    public class RecordData<T> : IList<T>, IRecordData
    {
        public RecordData(int capacity)
        {
            _data = new T[capacity];
            Count = 0;
            Capacity = capacity;
        }

        private T[] _data = new T[0];

        /// <summary>
        /// Текуща вместимость 
        /// </summary>
        public int Capacity { get; private set; }

        /// <summary>
        /// Резервирует вместимость для данных
        /// </summary>
        /// <param name="capacity">Размер вместимости</param>
        public void Resize(int capacity)
        {
            // Shrinking is ignored, so Data never loses samples already read.
            if(capacity < Capacity) return;
            Array.Resize(ref _data, capacity);
            Capacity = capacity;
        }

        public IRecordData Clone()
        {
            // Sized to Count, so the copy drops the spare capacity and the clone is full.
            var rd = new RecordData<T>(Count);
            rd.GetDataFrom(_data);
            return rd;
        }

        private void GetDataFrom(T[] mus)
        {
            // Copies no more than the target holds; with a source of 10 items and Capacity 4, only
            // 4 are taken.
            var count = Math.Min(mus.Length, Capacity);
            Array.Copy(mus, _data, count);
            Count = count;
        }

        /// <summary>
        /// Данные, может быть несколько с запасом по количеству данных, для оптимизации
        /// При обращении к данным используйте Count для определение реального размера
        /// </summary>
        public T[] Data { get { return _data; } }

        #region IEnumerable<T> Members

        /// <summary>
        /// Возвращает перечисление реальных данных
        /// </summary>
        /// <returns>Перечисление реальных данных</returns>
        public IEnumerator<T> GetEnumerator()
        {
            // Stops at Count, so the unused tail of the backing array is never enumerated.
            for (int i = 0; i < Count; i++)
                yield return _data[i];
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region ICollection<T> Members

        public void Add(T item)
        {
            // A full buffer drops the item without an error.
            if (Count < Capacity)
                _data[Count++] = item;
        }

        public void Clear()
        {
            Count = 0;
        }

        /// <summary>
        /// Searches the whole backing array, including slots past Count.
        /// </summary>
        public bool Contains(T item)
        {
            return _data.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            // Copies the first Count items into array starting at arrayIndex.
            for (int i = 0, count = Math.Min(array.Length - arrayIndex, Count); i < count; i++)
                array[arrayIndex + i] = _data[i];
        }

        public bool Remove(T item)
        {
            // The backing array has a fixed size, so these list-changing calls throw
            // NotSupportedException.
            return ((ICollection<T>)_data).Remove(item);
        }

        public int Count { get; private set; }

        /// <summary>
        /// Более быстрый метод, изменения Count без обработки Resize. Потенциально опасный метод. Использовать на свой страх и риск
        /// </summary>
        /// <param name="count">новое значение Count</param>
        public void SetCount(int count)
        {
            // No range check: a count above Capacity makes the enumerator run past the end of the
            // array.
            Count = count;
        }

        public bool IsReadOnly
        {
            get { return false; }
        }
        #endregion

        #region IList<T> Members

        public int IndexOf(T item)
        {
            return ((IList<T>)_data).IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            ((IList<T>)_data).Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            ((IList<T>)_data).RemoveAt(index);
        }

        /// <summary>
        /// Indexes the backing array directly; any index below Capacity works, even past Count.
        /// </summary>
        public T this[int index]
        {
            get
            {
                return _data[index];
            }
            set
            {
                _data[index] = value;
            }
        }
        #endregion
    }
}
