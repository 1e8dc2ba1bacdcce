/*
 * Presents several lists as one flat observable collection that tracks them. The constructor
 * copies every item of each sub-list in order, then subscribes to the sub-lists that raise
 * CollectionChanged, and SubCollectionChanged replays each change on the combined list. Copying
 * comes before subscribing, so no event arrives for an item not yet added. Items added later go to
 * the end, not beside their own sub-list's items: for sub-lists [a, b] and [c], adding d to the
 * first gives a, b, c, d.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Welnovel.Panel.Periphery.Common
{
    public class CompositeCollection<T> : ObservableCollection<T>
    {
        private readonly IEnumerable<IList<T>> _subCollections;

        public CompositeCollection(IEnumerable<IList<T>> subCollections)
        {
            _subCollections = subCollections;
            UniteSubCollections();
            foreach (var subCollection in _subCollections.OfType<INotifyCollectionChanged>())
                subCollection.CollectionChanged += SubCollectionChanged;
        }

        private void UniteSubCollections()
        {
            foreach (var subCollection in _subCollections)
                ProcessItems(subCollection, Add);
        }

        private static void ProcessItems(IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
                action(item);
        }

        private void SubCollectionChanged(object source, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    ProcessItems(e.NewItems.OfType<T>(), Add);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Remove drops the first equal item in the combined list, which may come from
                    // another sub-list when the same item sits in more than one.
                    ProcessItems(e.OldItems.OfType<T>(), obj => Remove(obj));
                    break;
                case NotifyCollectionChangedAction.Replace:
                    ProcessItems(e.OldItems.OfType<T>(), obj => Remove(obj));
                    ProcessItems(e.NewItems.OfType<T>(), Add);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    Clear();
                    UniteSubCollections();
                    break;
                case NotifyCollectionChangedAction.Move:
                    // Moves are ignored, so after a move the combined order no longer matches the
                    // sub-list order.
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
