/*
 * Wraps one external item and keeps it a member of the external collection of the assigned
 * ExternalCollectionWrapper: reassigning the wrapper removes the item from the old collection and
 * adds it to the new one. The IsCollectionChanging flag on each collection wrapper marks a sync
 * already under way, so changes that start from the collection side are not written back a second
 * time.
 */
namespace Welnovel.Chromatogram.Model.Helpers
{
    public class ExternalItemWrapper<T> : NotifyPropertyChanged
        where T : class, new()
    {
        internal const string CollectionWrapperProp = nameof(CollectionWrapper);

        private ExternalCollectionWrapper<T> _collectionWrapper;

        public T ExternalItem { get; private set; }

        public ExternalCollectionWrapper<T> CollectionWrapper
        {
            get { return _collectionWrapper; }

            set
            {
                if (_collectionWrapper != null
                    && _collectionWrapper.ExternalCollection != null
                    && !_collectionWrapper.IsCollectionChanging)
                    try
                    {
                        _collectionWrapper.IsCollectionChanging = true;
                        _collectionWrapper.ExternalCollection.Remove(ExternalItem);
                    }
                    finally { _collectionWrapper.IsCollectionChanging = false; }

                SetProperty(ref _collectionWrapper, value, property: CollectionWrapperProp);

                if (_collectionWrapper != null
                    && _collectionWrapper.ExternalCollection != null
                    && !_collectionWrapper.IsCollectionChanging)
                    try
                    {
                        _collectionWrapper.IsCollectionChanging = true;
                        _collectionWrapper.ExternalCollection.Add(ExternalItem);
                    }
                    finally { _collectionWrapper.IsCollectionChanging = false; }
            }
        }

        /// <summary>
        /// Attaches to the collection wrapper without adding to its external collection, for items
        /// that already live there; a null item is replaced by a new T.
        /// </summary>
        internal ExternalItemWrapper(T item, ExternalCollectionWrapper<T> collection)
        {
            ExternalItem = item ?? new T();
            _collectionWrapper = collection;
        }

        public ExternalItemWrapper()
        {
            ExternalItem = new T();
        }
    }
}
