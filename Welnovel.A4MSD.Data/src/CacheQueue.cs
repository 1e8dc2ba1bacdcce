/*
 * Keeps a fixed-capacity ring buffer of recently added items, oldest first, and hands each item it
 * evicts or discards to a caller-supplied release delegate. Init must be called before Add,
 * because Init allocates the array and sets both positions to -1. Add first looks for the same
 * reference through UpdateItem; if the item is found, it only moves one slot toward the newest
 * end, otherwise it is appended and the oldest item is evicted when the buffer is full. GetEnd
 * unwraps the end index so that loops can run from start to end and take each index modulo the
 * size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.A4MSD.Data.StoreUtils;

namespace Welnovel.A4MSD.Data
{
    /// <typeparam name="T">Тинас с IDesposable или просто интересно с высвобождением ресурсов</typeparam>
    public class CacheQueue<T> where T : class
    {
        /// <summary>
        /// Receives each element that leaves the cache, both on eviction and when Init discards the
        /// current contents.
        /// </summary>
        private readonly Action<T> _freeElement;
        private int _cacheStartPos;
        private int _cacheEndPos;
        private int _cacheSize;
        private T[] _cache;

        public CacheQueue(Action<T> freeElement)
        {
            _freeElement = freeElement;
        }

        public void Init(int cacheSize)
        {
            // Releases the items from a previous Init before the array is replaced; on the first
            // call _cache is null and nothing is released.
            FreeCache();
            if (cacheSize < 1)
                throw new MSDataException("Минимальный размер кэша - 1");
            _cacheSize = cacheSize;
            _cache = new T[_cacheSize];
            // A value of -1 in both positions marks an empty queue.
            _cacheStartPos = -1;
            _cacheEndPos = -1;
        }

        private void FreeCache()
        {
            var cache = _cache;
            if (cache == null)
                return;
            var end = GetEnd();
            if (_cacheStartPos < 0) return;
            for (var i = _cacheStartPos; i <= end; ++i)
            {
                _freeElement(_cache[(i) % _cacheSize]);
            }
        }

        private int GetEnd()
        {
            // A wrapped end is shifted by one capacity: with size 3, start 1 and end 0 give 3, so
            // positions 1..3 map to indexes 1, 2, 0.
            if (_cacheEndPos < _cacheStartPos)
                return _cacheEndPos + _cacheSize;
            return _cacheEndPos;
        }

        /// <summary>
        /// Добавляет элемент в кэш. В случае переполнения сбрасывает самый старый в установленный в Action делегат где там освобождают ресурсы. Если такой элемент уже есть - сдвигает его на одну позицию ближе к концу очереди
        /// </summary>
        public void Add(T item)
        {

            if (!UpdateItem(item))
            {
                if (_cacheStartPos >= 0)
                {
                    var end = GetEnd();

                    // The buffer is full when it holds _cacheSize items: with size 3, start 0 and
                    // end 2 give 2 == 2, so the oldest item is evicted and start becomes 1.
                    if (end - _cacheStartPos == _cacheSize - 1)
                    {
                        RemoveOld();
                    }
                }
                else
                {
                    _cacheStartPos = 0;
                }
                _cacheEndPos = (_cacheEndPos + 1) % _cacheSize;
                _cache[_cacheEndPos] = item;
            }
        }

        private void RemoveOld()
        {
            _freeElement(_cache[_cacheStartPos]);
            _cacheStartPos = (_cacheStartPos + 1) % _cacheSize;
        }
        
        private bool UpdateItem(T item)
        {
            if (_cacheStartPos >= 0)
            {
                var end = GetEnd();
                for (var pos = end; pos >= _cacheStartPos; --pos)
                {
                    var arrPos = pos % _cacheSize;
                    // Items are compared by reference, since T is only constrained to class.
                    if (_cache[arrPos] != item) continue;
                    // A match at the newest slot stays in place; any other match swaps with its
                    // next neighbour.
                    if (pos < end)
                    {
                        var nextPos = (pos + 1) % _cacheSize;
                        var temp = _cache[arrPos];
                        _cache[arrPos] = _cache[nextPos];
                        _cache[nextPos] = temp;
                    }
                    return true;
                }
            }
            return false;
        }

        public IEnumerable<T> GetAllCache()
        {
            if (_cacheStartPos >= 0)
            {
                var end = GetEnd();
                for (var i = _cacheStartPos; i <= end; ++i)
                {
                    yield return _cache[i % _cacheSize];
                }
            }
        }

        public override string ToString()
        {
            return string.Join(" ", GetAllCache());
        }
        
    }
}
