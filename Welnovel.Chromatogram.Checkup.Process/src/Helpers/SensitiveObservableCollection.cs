/*
 * An ObservableCollection that also reports changes inside its items. It subscribes to each item's
 * PropertyChanged and turns any such change into a PropertyChanged for its own Instance property.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Welnovel.Chromatogram.Checkup.Process.Helpers
{
    [Serializable]
    public class SensitiveObservableCollection<T> : System.Collections.ObjectModel.ObservableCollection<T> where T : INotifyPropertyChanged
    {
        public SensitiveObservableCollection()
        {
            CollectionChanged += SensitiveObservableCollectionCollectionChanged;
        }

        private void SensitiveObservableCollectionCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Added items are subscribed and removed items unsubscribed; a Replace carries both
            // lists and is handled by both branches.
            if (e.NewItems != null)
            {
                foreach (INotifyPropertyChanged item in e.NewItems)
                {
                    item.PropertyChanged += ItemPropertyChanged;
                }
            }
            if (e.OldItems != null)
            {
                foreach (INotifyPropertyChanged item in e.OldItems)
                {
                    item.PropertyChanged -= ItemPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Returns the collection itself, so a binding to Instance is refreshed whenever any
        /// element changes.
        /// </summary>
        public SensitiveObservableCollection<T> Instance
        {
            get { return this; }
        }

        void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(new PropertyChangedEventArgs("Instance"));
        }
    }
}
