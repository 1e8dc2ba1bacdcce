/*
 * Flattens several source sequences into one observable list of the items of type T they hold. The
 * items are copied once at construction, and after that the list follows every source that raises
 * CollectionChanged, so adds, removes and resets there are repeated here. Items of other types are
 * skipped throughout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Diagnostics;
using System.Windows.Data;

namespace Welnovel.Chromatogram.Checkup.Process.UI.Helpers
{
    /// <summary>
    /// Коллекция, наследующая ObservableCollection
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class CompositeCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// The sources are kept so that a Reset can rebuild the whole list from them.
        /// </summary>
        readonly IEnumerable<IEnumerable> _subCollections;
        public CompositeCollection(params IEnumerable[] subCollections)
        {
            _subCollections = subCollections;

            UniteSubCollections();

            foreach (var collection in _subCollections.OfType<INotifyCollectionChanged>())
            {
                collection.CollectionChanged += SubCollectionChanged;
            }
        }

        /// <summary>
        /// Appends the matching items source by source, in each source's own order, to whatever
        /// this list already holds.
        /// </summary>
        void UniteSubCollections()
        {
            foreach (var collection in _subCollections)
                ProcessItems(collection.OfType<T>(), Add);
        }

        static void ProcessItems(IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
                action.Invoke(item);
        }

        /// <summary>
        /// Adds always go to the end, whatever the index in the source. Remove drops the first
        /// equal item here, so duplicates from different sources can be taken from the wrong place.
        /// A Reset from any one source clears the list and reloads every source. Replace and Move
        /// leave the list unchanged.
        /// </summary>
        private void SubCollectionChanged(object source, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    ProcessItems(e.NewItems.OfType<T>(), Add);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    ProcessItems(e.OldItems.OfType<T>(), obj => { Remove(obj); });
                    break;
                case NotifyCollectionChangedAction.Reset:
                    Clear(); UniteSubCollections();
                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
