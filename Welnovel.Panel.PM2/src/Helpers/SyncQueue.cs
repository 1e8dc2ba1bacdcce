/*
 * A FIFO queue whose enqueue and dequeue calls each run under one lock. An optional predicate,
 * checked inside the same lock, can refuse an Enqueue.
 */
#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace Welnovel.Panel.PM2.Helpers
{
    public class SyncQueue<T>
    {
        #region Fields

        private readonly Func<bool> _enqueueAvailable;
        private readonly object _sync = new object();

        private readonly Queue<T> _queue = new Queue<T>();

        #endregion

        #region Constructors

        public SyncQueue()
        {
        }

        public SyncQueue(Func<bool> enqueueAvailable)
        {
            _enqueueAvailable = enqueueAvailable;
        }

        #endregion

        #region Propities

        public decimal  Count => _queue.Count;

        #endregion

        #region Methods

        public bool Enqueue(params T[] items)
        {
            lock (_sync)
            {
                // Enqueue is all-or-nothing. When the predicate returns false, none of the items
                // are added and the call returns false.
                if (_enqueueAvailable != null && !_enqueueAvailable()) return false;
                foreach (var item in items) _queue.Enqueue(item);
                return true;
            }
        }

        /// <summary>
        /// Returns up to count items in FIFO order. An empty queue, or a count of zero or less,
        /// gives an empty array.
        /// </summary>
        public T[] Dequeue(int count)
        {
            lock (_sync)
            {
                var result = new List<T>();
                var take = Math.Min(count, _queue.Count);
                for (var i = 0; i < take; i++)
                    result.Add(_queue.Dequeue());
                return result.ToArray();
            }
        }

        /// <summary>
        /// An empty queue returns default(T). For reference types this cannot be told apart from a
        /// queued null.
        /// </summary>
        public T Dequeue()
        {
            lock (_sync)
                return _queue.Count > 0 ? _queue.Dequeue() : default(T);
        }

        public void Clear()
        {
            lock (_sync)
                _queue.Clear();
        }

        #endregion
    }
}
