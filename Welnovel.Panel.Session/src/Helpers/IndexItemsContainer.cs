/*
 * Keeps the Index of every item in an observable collection equal to its 1-based position,
 * renumbering the whole list after any change that carries new or old items.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace Welnovel.Panel.Session.Helpers
{
    [Serializable]
    public class IndexItemsContainer<T> where T : IIndexItem
    {
        private readonly ObservableCollection<T> _items = new ObservableCollection<T>();

        public IndexItemsContainer()
        {
            Items.CollectionChanged += ItemsCollectionChanged;
        }

        /// <summary>
        /// Formatter deserialization does not run the constructor, so the renumbering handler is
        /// attached again here.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            Items.CollectionChanged += ItemsCollectionChanged;
        }

        private void ItemsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Example: removing the middle of three items leaves two, renumbered 1 and 2.
            if (e.NewItems != null || e.OldItems != null)
            {
                for (var i = 0; i < Items.Count; i++)
                {
                    var item = Items[i];
                    item.Index = i + 1;
                }
            }

        }

        public ObservableCollection<T> Items
        {
            get { return _items; }
        }
    }
}
