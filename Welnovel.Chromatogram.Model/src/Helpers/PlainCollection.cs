/*
 * Mirrors the items of several external collections as wrappers in one observable list and keeps
 * both sides in step: edits here are written to each wrapper's external collection, and edits to
 * notifying external collections are copied back here. Every write sets IsCollectionChanging on
 * the affected collection wrapper so the opposite handler skips it instead of echoing the change.
 * Sources must be registered with AddCollection before their items appear or their changes are
 * followed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Welnovel.Chromatogram.Model.Helpers
{
    [Obsolete("Use PlainObservableCollection instead")]
    public class PlainCollection<T> : ObservableCollection<ExternalItemWrapper<T>>
        where T : class, new()
    {
        public IEnumerable<ExternalCollectionWrapper<T>> CollectionWrappers { get { return _collectionWrappers; } }

        private readonly List<ExternalCollectionWrapper<T>> _collectionWrappers = new List<ExternalCollectionWrapper<T>>();

        /// <summary>
        /// The collection wrapper most recently written to or registered; new wrappers without one
        /// are given it, so consecutive additions go to the same external collection.
        /// </summary>
        private ExternalCollectionWrapper<T> _lastCollectionWrapper;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // The external writes below raise OnExternalCollectionChanged synchronously for
            // notifying collections; the IsCollectionChanging flag set before each write makes
            // that handler skip them.
            using (BlockReentrancy())
            {
                base.OnCollectionChanged(e);

                if (e.OldItems != null)
                    foreach (var i in e.OldItems.OfType<ExternalItemWrapper<T>>())
                    {
                        if (i.CollectionWrapper != null
                            && i.CollectionWrapper.ExternalCollection != null
                            && !i.CollectionWrapper.IsCollectionChanging)
                            try
                            {
                                i.CollectionWrapper.IsCollectionChanging = true;
                                i.CollectionWrapper.ExternalCollection.Remove(i.ExternalItem);
                            }
                            finally { i.CollectionWrapper.IsCollectionChanging = false; }
                    }

                if (e.NewItems != null)
                    foreach (var i in e.NewItems.OfType<ExternalItemWrapper<T>>())
                    {
                        // A wrapper arriving without a collection wrapper gets the last used one,
                        // or else the first registered one with an external collection; assigning
                        // it through the property adds the item to that collection.
                        if (i.CollectionWrapper != null)
                        {
                            if (i.CollectionWrapper.ExternalCollection != null
                                && !i.CollectionWrapper.IsCollectionChanging)
                                try
                                {
                                    i.CollectionWrapper.IsCollectionChanging = true;
                                    i.CollectionWrapper.ExternalCollection.Add(i.ExternalItem);
                                    _lastCollectionWrapper = i.CollectionWrapper;
                                }
                                finally { i.CollectionWrapper.IsCollectionChanging = false; }
                        }
                        else
                        {
                            if (_lastCollectionWrapper == null)
                                _lastCollectionWrapper =
                                    _collectionWrappers.FirstOrDefault(r => r.ExternalCollection != null);
                            i.CollectionWrapper = _lastCollectionWrapper;
                        }
                    }
            }
        }

        private void OnExternalCollectionChanged(object collection, NotifyCollectionChangedEventArgs e)
        {
            // Removed items are matched by owning collection and by item; the query is copied to
            // an array because Remove changes this list while it would still be enumerated.
            if (e.OldItems != null)
                foreach (var i in this.Where(r =>
                    r.CollectionWrapper != null
                    && r.CollectionWrapper.ExternalCollection == collection
                    && !r.CollectionWrapper.IsCollectionChanging
                    && e.OldItems.Contains(r.ExternalItem)).ToArray())
                {
                    try
                    {
                        // CheckReentrancy throws if this runs inside a CollectionChanged
                        // notification of this list that has more than one handler.
                        CheckReentrancy();
                        i.CollectionWrapper.IsCollectionChanging = true;
                        Remove(i);
                    }
                    finally { i.CollectionWrapper.IsCollectionChanging = false; }
                }

            if (e.NewItems != null)
            {
                // A change from an unregistered collection, or one this list is itself writing, is
                // ignored; otherwise each new item is wrapped with the internal constructor, which
                // does not add it back to its source.
                _lastCollectionWrapper = _collectionWrappers.FirstOrDefault(r => r.ExternalCollection == collection);
                if (_lastCollectionWrapper == null) return;
                if (_lastCollectionWrapper.IsCollectionChanging) return;
                foreach (T i in e.NewItems.OfType<T>())
                    try
                    {
                        CheckReentrancy();
                        _lastCollectionWrapper.IsCollectionChanging = true;
                        Add(new ExternalItemWrapper<T>(i, _lastCollectionWrapper));
                    }
                    finally
                    {
                        _lastCollectionWrapper.IsCollectionChanging = false;
                    }
            }
        }

        public void AddCollection(ICollection<T> collection, object tag)
        {
            _lastCollectionWrapper = new ExternalCollectionWrapper<T>(collection, tag);
            _collectionWrappers.Add(_lastCollectionWrapper);

            try
            {
                // The flag stops OnCollectionChanged from adding the source's own items back into
                // it while they are copied in.
                _lastCollectionWrapper.IsCollectionChanging = true;
                foreach (T i in collection)
                    Add(new ExternalItemWrapper<T>(i, _lastCollectionWrapper));
            }
            finally { _lastCollectionWrapper.IsCollectionChanging = false; }

            var n = collection as INotifyCollectionChanged;
            if (n == null) return;
            // Detaching first keeps the handler subscribed only once when the same collection is
            // added again.
            n.CollectionChanged -= OnExternalCollectionChanged;
            n.CollectionChanged += OnExternalCollectionChanged;
        }

        public void RemoveCollection(ICollection<T> collection)
        {
            var n = collection as INotifyCollectionChanged;
            // Lists without change notification have no handler to detach.
            if (n != null)
                n.CollectionChanged -= OnExternalCollectionChanged;

            foreach (var i in this.Where(r =>
                r.CollectionWrapper != null && r.CollectionWrapper.ExternalCollection == collection).ToArray())
            {
                // With the flag set the items are dropped only from this list and stay in the
                // external collection.
                try
                {
                    i.CollectionWrapper.IsCollectionChanging = true;
                    Remove(i);
                }
                finally { i.CollectionWrapper.IsCollectionChanging = false; }
            }

            foreach (var i in _collectionWrappers.Where(r => r.ExternalCollection == collection).ToArray())
                _collectionWrappers.Remove(i);

            if (_lastCollectionWrapper != null && _lastCollectionWrapper.ExternalCollection == collection)
                _lastCollectionWrapper = null;
        }

        protected override void ClearItems()
        {
            // A reset notification carries no OldItems, so the external collections keep their
            // items; only the wrapper list is emptied afterwards.
            base.ClearItems();
            _collectionWrappers.Clear();
        }
    }
}
