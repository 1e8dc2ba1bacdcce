using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>Коллекция элементов хроматографических данных с поддержкой ExtraProperty и Tag</summary>
    [Serializable]
    [DataContract]
    public abstract class Items<T> : ObservableCollection<T>, IOwned2, IOwned
    {
        /// <summary>
        /// Held weakly, like Item's owner, so a collection does not keep its parent alive.
        /// </summary>
        private WeakReference _owner;
        [Browsable(false)]
        public object Owner { get { return _owner == null ? null : _owner.Target; } }
        void IOwned2.SetOwner(object value) { _owner = new WeakReference(value); }

        [NonSerialized]
        private object _tag;
        [XmlIgnore, Browsable(false)]
        public object Tag { get { return _tag; } set { _tag = value; } }
        [XmlIgnore, Browsable(false)]
        public bool SyncChange { get; set; }
        [XmlIgnore, Browsable(false)]
        public bool BlockCollectionChanged { get; set; }

        /// <summary>
        /// Added items are adopted before listeners run, so handlers already see their owner.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null) 
                foreach (var owned in e.NewItems.OfType<IOwned2>()) owned.SetOwner(this);          
            // With BlockCollectionChanged set, nothing is raised, yet ownership is still updated.
            // SyncChange waits for the UI thread; otherwise the notice is queued and may arrive
            // after later changes.
            if (!BlockCollectionChanged)
                if (SyncChange) GuiHelper.InvokeInGui(() => base.OnCollectionChanged(e));       
                else GuiHelper.BeginInvokeInGui(() => base.OnCollectionChanged(e));
            // Removed items lose their owner only after the notice has been raised or queued.
            if (e.OldItems != null) 
                foreach (var owned in e.OldItems.OfType<IOwned2>()) owned.SetOwner(null);
            // A reset carries no old items, so every element still in the collection is adopted.
            if (e.Action == NotifyCollectionChangedAction.Reset)
                foreach (var owned in this.OfType<IOwned2>()) owned.SetOwner(this);
        }        

        /// <summary>
        /// Cleared items lose their owner before they are removed, since the reset carries no old items.
        /// </summary>
        protected override void ClearItems()
        {
            foreach (var owned in this.OfType<IOwned2>()) owned.SetOwner(null);
            base.ClearItems();
        }
    }
}
