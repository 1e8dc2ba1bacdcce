/*
 * Dictionary-like map stored as a list of key/value structs, so XmlSerializer can handle it
 * through the public Items property. Lookups scan the list linearly using Equals. Setting a key
 * raises both PropertyChanged and ItemChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Welnovel.Panel.Common.Helpers
{
    [Serializable]
    [XmlType("SerializableKeyValuePair")]
    public struct SerializableKeyValuePair<TKey, TValue>
    {
        public SerializableKeyValuePair(TKey key, TValue value) : this()
        {
            Key = key;
            Value = value;
        }

        public TKey Key { get; set; }
        public TValue Value { get; set; }
    }

    [Serializable]
    public class SerializableDictionary<TKey, TValue> : NotifyPropertyChanged
    {
        private List<SerializableKeyValuePair<TKey, TValue>> _items =
            new List<SerializableKeyValuePair<TKey, TValue>>();

        public TValue this[TKey key]
        {
            get
            {
                var value = _items.FirstOrDefault(s => Equals(s.Key, key));
                // A missing key gives a default pair whose Value is default(TValue). An entry
                // stored under a null key also reads back as default(TValue).
                return value.Key == null ? default(TValue) : value.Value;
            }
            set
            {
                // Removes the first matching entry and then appends, so an updated key moves to
                // the end of Items.
                var i = _items.FindIndex(s => Equals(s.Key, key));
                if (i >= 0)
                    _items.RemoveAt(i);
                _items.Add(new SerializableKeyValuePair<TKey, TValue>(key, value));
                RaisePropertyChanged();
                RaiseItemChanged(key, value);
            }
        }

        public List<SerializableKeyValuePair<TKey, TValue>> Items
        {
            get { return _items; }
            // Replacing the whole list raises no change events.
            set { _items = value; }
        }


        public event Action<TKey, TValue> ItemChanged;

        protected virtual void RaiseItemChanged(TKey key, TValue value)
        {
            Action<TKey, TValue> itemChanged = ItemChanged;
            if (itemChanged != null) itemChanged(key, value);
        }
    }
}
