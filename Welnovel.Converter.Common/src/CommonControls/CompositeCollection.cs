/*
 * Merges several source sequences into one observable list of their T items, rebuilt in source
 * order at construction and whenever any source resets. The constructor fills the list before
 * subscribing to each source that raises change notifications, and Dispose detaches those handlers
 * so the list stops following the sources.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Welnovel.Converter.Common.CommonControls
{
    /// <summary>
    /// One list made of the items of T of several source collections, in source order; it follows
    /// the sources' additions, removals and resets until it is disposed.
    /// </summary>
    public class CompositeCollection<T> : ObservableCollection<T>, IDisposable
    {
        private readonly IEnumerable[] _subCollections;

        public CompositeCollection(params IEnumerable[] subCollections)
        {
            _subCollections = subCollections;
            UniteSubCollections();
            foreach (var collection in _subCollections.OfType<INotifyCollectionChanged>())
                collection.CollectionChanged += SubCollectionChanged;
        }

        private void UniteSubCollections()
        {
            foreach (var collection in _subCollections)
                foreach (var item in collection.OfType<T>())
                    Add(item);
        }

        private void SubCollectionChanged(object source, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // New items are appended at the end rather than at their place among the
                    // sources, and items that are not T are skipped.
                    foreach (var item in e.NewItems.OfType<T>())
                        Add(item);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Only the first equal item is removed, so with duplicates the earlier copy
                    // goes.
                    foreach (var item in e.OldItems.OfType<T>())
                        Remove(item);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Rebuilds from every source, since which items came from the resetting source
                    // is not tracked.
                    Clear();
                    UniteSubCollections();
                    break;
            }
        }

        public void Dispose()
        {
            foreach (var collection in _subCollections.OfType<INotifyCollectionChanged>())
                collection.CollectionChanged -= SubCollectionChanged;
        }
    }
}
