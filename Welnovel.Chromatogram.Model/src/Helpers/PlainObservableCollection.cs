/*
 * Holds ItemWrapper objects for items spread over several registered lists. Adding or removing
 * wrappers through the standard collection methods moves items into or out of their lists: removed
 * wrappers lose their Collection, and added ones without a Collection get the first registered
 * list. The Add and Remove overloads taking a T set _disableOnCollectionChanged to bypass this, so
 * they change only this collection.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Welnovel.Chromatogram.Model.Helpers
{
    public class PlainObservableCollection<T> : ObservableCollection<ItemWrapper<T>>
        where T : class, new()
    {
        private readonly ObservableCollection<CollectionWrapper> _collections = new ObservableCollection<CollectionWrapper>();

        private bool _disableOnCollectionChanged;

        public ObservableCollection<CollectionWrapper> Collections { get { return _collections; } }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Listeners are still notified; only the list synchronization is skipped.
            if (_disableOnCollectionChanged)
            {
                base.OnCollectionChanged(e);
                return;
            }

            using (BlockReentrancy())
            {
                base.OnCollectionChanged(e);

                // Setting Collection to null removes the item from its list.
                if (e.OldItems != null)
                    foreach (var i in e.OldItems.OfType<ItemWrapper<T>>())
                        i.Collection = null;

                if (e.NewItems != null)
                    foreach (var i in e.NewItems.OfType<ItemWrapper<T>>())
                    {
                        if (i.Collection == null)
                            i.Collection = Collections.FirstOrDefault();
                    }
            }
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            Collections.Clear();
        }

        /// <summary>
        /// Returns the existing wrapper when the item is already present, compared by reference;
        /// otherwise reuses or registers a CollectionWrapper for the list and wraps the item
        /// without inserting it into that list.
        /// </summary>
        public ItemWrapper<T> Add(T item, IList collection, object tag = null)
        {
            try
            {
                _disableOnCollectionChanged = true;

                for (int i = Count - 1; i >= 0; i--)
                    if (this[i].Wrapped == item) return this[i];

                var c = Collections.FirstOrDefault(r => r.Wrapped == collection);
                if (c == null) Collections.Add(c = new CollectionWrapper(collection, tag));

                var w = new ItemWrapper<T>(item, c);
                base.Add(w);
                return w;
            }
            finally { _disableOnCollectionChanged = false; }
        }

        /// <summary>
        /// Removes every wrapper of the item while leaving the item in its list.
        /// </summary>
        public void Remove(T item)
        {
            try
            {
                _disableOnCollectionChanged = true;
                for (int i = Count - 1; i >= 0; i--)
                    if (this[i].Wrapped == item) RemoveAt(i);
            }
            finally { _disableOnCollectionChanged = false; }
        }

        public void AddCollection(IList collection, object tag = null)
        {
            Collections.Add(new CollectionWrapper(collection, tag));
        }

        public void RemoveCollection(IList collection)
        {
            for (int i = Collections.Count - 1; i >= 0; i--)
                if (Collections[i].Wrapped == collection)
                    Collections.RemoveAt(i);
        }
    }
}
