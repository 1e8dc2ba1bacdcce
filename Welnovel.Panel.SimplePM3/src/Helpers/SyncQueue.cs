/*
 * A FIFO queue whose enqueue and dequeue operations each run under one private lock object. An
 * optional predicate passed to the constructor is checked under that same lock and can refuse a
 * whole batch of items at once.
 */
using System;
using System.Collections.Generic;

namespace Welnovel.Panel.SimplePM3.Helpers
{
    public class SyncQueue<T>
    {
        private readonly object _sync = new object();
        private readonly Queue<T> _queue = new Queue<T>();
        private readonly Func<bool> _enqueueAvailable;

        public SyncQueue()
        {}

        public SyncQueue(Func<bool> enqueueAvailable)
        {
            _enqueueAvailable = enqueueAvailable;
        }
 
        public decimal Count
        {
            get { return _queue.Count; }
        }

        public bool Enqueue(params T[] items)
        {
            lock (_sync)
            {
                // The predicate is checked inside the lock, so the decision and the adds happen
                // together. When it refuses, none of the items are added and false is returned.
                // With no predicate every call succeeds, including one that passes no items.
                if (_enqueueAvailable != null && !_enqueueAvailable())
                {
                    return false;
                }
                foreach (var item in items)
                {
                    _queue.Enqueue(item);
                }
                return true;
            }
        }

        public T[] Dequeue(int count)
        {
            lock (_sync)
            {
                var items = new List<T>();
                // Takes at most what is queued. Asking for 5 with 3 queued returns 3 items, and a
                // zero or negative count returns an empty array.
                var total = Math.Min(count, _queue.Count);
                for (int i = 0; i < total; i++)
                {
                    items.Add(_queue.Dequeue());
                }

                return items.ToArray();
            }
        }

        public T Dequeue()
        {
            lock (_sync)
            {
                // An empty queue yields default(T). For reference types that is null, which cannot
                // be told apart from a stored default value.
                return _queue.Count == 0 ? default(T) : _queue.Dequeue();
            }
        }
    }
}
