/*
 * Wraps one item and puts its innermost unwrapped value into the list of the assigned
 * CollectionWrapper, moving it from the old list to the new one when Collection changes.
 */
using System;

namespace Welnovel.Chromatogram.Model.Helpers
{
    public class ItemWrapper<T> : NotifyPropertyChanged, IWrappable<T>
        where T : class, new()
    {
        /// <summary>
        /// Held weakly, so the wrapper does not keep its CollectionWrapper alive; once that is
        /// collected, Collection reads as null.
        /// </summary>
        private readonly WeakReference _collection = new WeakReference(null);

        public T Wrapped { get; private set; }

        private object RecurseWrapped
        {
            get
            {
                object item = Wrapped;
                while (item is IWrappable<object>) item = ((IWrappable<object>)item).Wrapped;
                return item;
            }
        }

        public CollectionWrapper Collection
        {
            get { return _collection.Target as CollectionWrapper; }

            set
            {
                var oldValue = Collection;

                if (oldValue == value) return;

                if (oldValue != null)
                    oldValue.Wrapped.Remove(RecurseWrapped);

                _collection.Target = value;

                if (value != null)
                    value.Wrapped.Add(RecurseWrapped);

                RaisePropertyChanged(nameof(Collection));
            }
        }

        /// <summary>
        /// Records the collection without adding the item to its list, so the item is expected to
        /// be there already.
        /// </summary>
        public ItemWrapper(T item, CollectionWrapper collection)
        {
            if (item == null) throw new ArgumentNullException();
            Wrapped = item;
            _collection.Target = collection;
        }

        public ItemWrapper()
            : this(new T(), null)
        { }
    }
}
