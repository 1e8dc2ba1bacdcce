/*
 * Presents a plain IList<T> as an observable collection of wrappers, so each element can be bound
 * and edited through a Value property. An attached wrapper reads and writes the list at its own
 * current index in the wrapper collection, so both sequences must stay in the same order. Changes
 * to the wrapper collection are copied into the list in OnCollectionChanged before the event is
 * raised. A detached wrapper falls back to holding its own value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Welnovel.Reference.Helpers
{
    /// <summary>
    /// A detached wrapper keeps its value in _value. An attached one delegates to closures over the
    /// owning collection and list.
    /// </summary>
    public class BindingItemWrapper<T> : NotifyPropertyChanged
    {
        #region Private member variable

        private T             _value;
        private Func<T>       _getter;
        private Action<T>     _setter;

        #endregion

        #region Public property

        public T Value
        {
            // Every read also refreshes _value, so a wrapper that is later detached keeps the last
            // value it saw.
            get { return _value = _getter(); }
            set
            {
                _setter(value);
                _value = value;
                RaisePropertyChanged("Value");
            }
        }
        #endregion

        #region Internal Function

        internal void Init(IList<BindingItemWrapper<T>> wrappers = null, IList<T> collection = null)
        {
            if (wrappers != null && collection != null)
            {
                // IndexOf runs on every access, so the position follows inserts and removals, and
                // the wrapper must be present in wrappers whenever it is read or written.
                _getter = () => collection[wrappers.IndexOf(this)];
                _setter = value => collection[wrappers.IndexOf(this)] = value;
            }
            else
            {
                _getter = () => _value;
                _setter = value => _value = value;
            }
        }

        #endregion

        public BindingItemWrapper() { Init(null, null); }
    }

    public class BindingCollectionWrapper<T> : ObservableCollection<BindingItemWrapper<T>>
    {
        #region Private member variable

        private readonly IList<T> _collection;

        #endregion

        #region Overrided function

        protected override void ClearItems()
        {
            foreach (BindingItemWrapper<T> wrapper in Items)
            {
                // Reading Value caches the current item before the wrapper is detached.
                _ = wrapper.Value;
                wrapper.Init(null, null);
            }
            // The list is cleared here directly because the Reset event raised by base.ClearItems
            // carries no OldItems, so OnCollectionChanged would not copy the clear.
            _collection.Clear();
            base.ClearItems();
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (BindingItemWrapper<T> wrapper in e.OldItems.OfType<BindingItemWrapper<T>>())
                {
                    // A removal at a known index removes the same index from the list. For several
                    // old items, repeating the same index removes consecutive entries as later
                    // ones shift down.
                    if (e.OldStartingIndex >= 0) _collection.RemoveAt(e.OldStartingIndex);
                               else _collection.Remove(wrapper.Value);
                    wrapper.Init(null, null);
                }
            }

            if (e.NewItems != null)
            {
                foreach (BindingItemWrapper<T> wrapper in e.NewItems.OfType<BindingItemWrapper<T>>())
                {
                    // Inserting at NewStartingIndex keeps the list in the same order as the
                    // wrappers; for a move the old index was removed just above.
                    if (e.NewStartingIndex >= 0) _collection.Insert(e.NewStartingIndex, wrapper.Value);
                                            else _collection.Add(wrapper.Value);
                    // The wrapper is attached only after the list holds its value, so the getter
                    // finds it at the wrapper's index.
                    wrapper.Init(this, _collection);
                }
            }

            base.OnCollectionChanged(e);
        }

        #endregion

        public BindingCollectionWrapper(IList<T> collection)
        {
            _collection = collection;

            foreach (T item in _collection)
            {
                // Value is set while the wrapper is still detached, so it only fills _value.
                // Items.Add raises no notification, so the item is not appended to the list a
                // second time.
                var wrapper = new BindingItemWrapper<T> {Value = item};
                Items.Add(wrapper);
                wrapper.Init(this, _collection);
            }
        }
    }
}
