/*
 * Reuses instances of a reference type. GetObject hands back a queued instance or makes a new one
 * with the creator. PutObject optionally resets an instance with the cleaner before queueing it.
 * The queue is locked for each take and return.
 */
using System;
using System.Collections.Generic;

namespace Welnovel.Msd.Communication.Helpers
{
    public class ObjectPool<T> where T : class
    {
        /// <summary>
        /// 64 is only the starting capacity; the pool has no upper bound.
        /// </summary>
        private readonly Queue<T> _pool = new Queue<T>(64);
        private readonly Func<T> _creator;
        private readonly Action<T> _cleaner;

        public ObjectPool(Func<T> creator, Action<T> cleaner = null)
        {
            if (creator == null)
            {
                throw new ArgumentNullException("creator");
            }            
            _creator = creator;
            _cleaner = cleaner;
        }

        public int Count
        {
            get { return _pool.Count; }
        }

        public T GetObject()
        {
            lock (_pool)
            {
                if (_pool.Count > 0)
                {
                    return _pool.Dequeue();
                }
            }
            // Creating outside the lock keeps a slow creator from blocking other callers.
            return _creator();
        }

        public void PutObject(T obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            // The cleaner runs before the lock and before the duplicate check.
            if (_cleaner != null)
            {
                _cleaner(obj);
            }
            lock (_pool)
            {
                // Skips an instance that is already queued, so it is not queued twice.
                if (!_pool.Contains(obj))
                {
                    _pool.Enqueue(obj);
                }
            }
        }
    }
}
