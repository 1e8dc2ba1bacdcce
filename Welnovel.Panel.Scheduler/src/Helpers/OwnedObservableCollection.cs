/*
 * An observable collection that keeps each item's Owner in step with its own Owner: added items
 * take the collection's owner, removed items get null, and assigning Owner pushes the new value to
 * every current item.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Welnovel.Panel.Scheduler.Helpers
{
    public class OwnedObservableCollection<T> : ObservableCollection<T>, IOwnedItem
        where T : IOwnedItem
    {
        private object _owner;

        public OwnedObservableCollection()
        {
            CollectionChanged += SelfCollectionChanged;
        }


        private void SelfCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A move keeps every item in the collection, so the owners stay as they are.
            if (e.Action == NotifyCollectionChangedAction.Move)
            {
                return;
            }
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems.OfType<T>())
                {
                    item.Owner = Owner;
                }
            }
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems.OfType<T>())
                {
                    item.Owner = null;
                }
            }
        }

        /// <summary>
        /// Not written by XmlSerializer and hidden from property grids, so owners have to be
        /// assigned again at run time.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public object Owner
        {
            get { return _owner; }
            set
            {
                _owner = value;
                foreach (var item in this)
                {
                    item.Owner = value;
                }
            }
        }
    }
}
