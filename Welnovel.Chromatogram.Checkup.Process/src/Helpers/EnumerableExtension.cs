/*
 * Copies a sequence into a new SensitiveObservableCollection, adding items one by one so that the
 * collection's change handler subscribes to each item's PropertyChanged.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Welnovel.Chromatogram.Checkup.Process.Helpers
{
    public static class EnumerableExtension
    {
        public static SensitiveObservableCollection<T> ToSensitiveCollection<T>(this IEnumerable<T> source) where T : INotifyPropertyChanged
        {
            var collection = new SensitiveObservableCollection<T>();
            foreach (var item in source)
            {
                collection.Add(item);
            }
            return collection;
        }
    }
}
