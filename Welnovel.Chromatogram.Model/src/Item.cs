/*
 * Base class for model elements. It keeps a weak reference to the owning object and a Tag that is
 * not serialized. Its SetProperty overloads make each IOwned2 child stored in a property record
 * this item as its owner, so owner chains can be walked upward.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>Элемент хроматографических данных с поддержкой ExtraProperty и Tag</summary>
    [Serializable]
    [DataContract]
    public abstract class Item : NotifyPropertyChanged, IOwned2, IOwned
    {
        /// <summary>
        /// The reference is weak, so a child never keeps its owner alive; Owner returns null once
        /// the owner has been collected.
        /// </summary>
        private WeakReference _owner;
        [Browsable(false)]
        public object Owner { get { return _owner == null ? null : _owner.Target; } }        
        void IOwned2.SetOwner(object value) { _owner = new WeakReference(value); }

        [NonSerialized]    
        private object _tag;
        [XmlIgnore, Browsable(false)]
        public object Tag { get { return _tag; } set { _tag = value; } }
        
        /// <summary>
        /// Used for lazily created defaults: it adopts the value and returns it without raising a
        /// change notification.
        /// </summary>
        protected T SetProperty<T>(T newValue)
        {
            var owned = newValue as IOwned2;
            if(owned != null) owned.SetOwner(this);
            return newValue;
        }

        protected bool SetProperty<T>(ref T value, T newValue, string property = null, params string[] properties)
        {
            var changedCore = base.SetProperty(ref value, newValue, property, properties);            
            // Adopts the field's current value even when the base call reported no change.
            if (value is IOwned2) ((IOwned2)value).SetOwner(this);
            return changedCore;
        }

        public override string ToString()
        {
            var item = this as IIdItem;
            return item != null ? "Id=" + item.Id : Properties.Resources.Item_ToString_IdUnknown + base.ToString() + ")";
        }
    }    
}
