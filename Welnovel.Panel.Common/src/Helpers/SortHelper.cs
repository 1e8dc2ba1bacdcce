/*
 * Sorts an ObservableCollection in place by a key, using Move so observers see individual moves
 * rather than one reset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Welnovel.Panel.Common.Helpers
{
    public static class SortHelper
    {
        public static void SortInPlace<T>(this ObservableCollection<T> collection, Func<T, object> keySelector)
        {
            var sortedItems = collection.ToList();
            sortedItems.Sort((a, b) =>
            {
                var aKey = keySelector(a);
                var bKey = keySelector(b);
                // Comparer<object>.Default needs keys that implement IComparable; a null key sorts
                // before others.
                return Comparer<object>.Default.Compare(aKey, bKey);
            });

            for (int i = 0; i < sortedItems.Count; i++)
            {
                // Walks the target positions in order. For each one it moves the item from
                // wherever it now sits; with duplicate references, IndexOf finds the first
                // occurrence.
                var oldIndex = collection.IndexOf(sortedItems[i]);
                if (oldIndex != i && oldIndex != -1)
                    collection.Move(oldIndex, i);
            }
        }
    }
}
