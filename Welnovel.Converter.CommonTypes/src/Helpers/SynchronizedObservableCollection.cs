using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace Welnovel.Chromatogram.Model.General
{
    /// <summary>
    /// Observable list that loader threads fill while the screen that made it reads it: changes
    /// and enumeration take one lock (enumeration walks a copy), and a change made on another
    /// thread reaches the owner's thread as a Reset, posted without waiting.
    /// </summary>
    public class SynchronizedObservableCollection<T> : ObservableCollection<T>, IEnumerable<T>
    {
        private readonly object _sync = new object();
        /// <summary>
        /// Captured at construction, so the creating thread's context owns notifications. If the
        /// list is made where there is no context, every thread counts as owner.
        /// </summary>
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        protected override void InsertItem(int index, T item)
        {
            lock (_sync) base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            lock (_sync) base.RemoveItem(index);
        }

        protected override void SetItem(int index, T item)
        {
            lock (_sync) base.SetItem(index, item);
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            lock (_sync) base.MoveItem(oldIndex, newIndex);
        }

        protected override void ClearItems()
        {
            lock (_sync) base.ClearItems();
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            // The copy is taken under the lock, so a caller may enumerate while other threads
            // change the list.
            lock (_sync) return Items.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<T>)this).GetEnumerator();
        }

        public new IEnumerator<T> GetEnumerator()
        {
            // Hides the base enumerator so that foreach on this type also walks the copy.
            return ((IEnumerable<T>)this).GetEnumerator();
        }

        private bool IsOwnerThread
        {
            get { return _context == null || SynchronizationContext.Current == _context; }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // A change from another thread is sent as Reset, since its index may be stale by the
            // time the post runs on the owner's thread.
            if (IsOwnerThread)
                base.OnCollectionChanged(e);
            else
                _context.Post(state => base.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset)), null);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Property changes are posted with their original arguments.
            if (IsOwnerThread)
                base.OnPropertyChanged(e);
            else
                _context.Post(state => base.OnPropertyChanged(e), null);
        }
    }
}
