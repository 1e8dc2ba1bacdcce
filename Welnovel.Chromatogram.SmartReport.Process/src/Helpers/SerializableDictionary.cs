/*
 * Key/value list that XML serialization can handle through its public Items list, with a
 * dictionary-style indexer on top. Lookups scan the list and compare keys with object.Equals; a
 * write removes any pair with that key and appends a new one, so keys stay unique but a rewritten
 * key moves to the end, and every write raises a property-change notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.SmartReport.Process.Helpers
{
    #region Serializable stuf
    [Serializable]
    [XmlType(TypeName="SerializableKeyValuePair")]
    public struct SerializableKeyValuePair<TKey, TValue>
    {
        public SerializableKeyValuePair(TKey key, TValue value)
            : this()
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

        public TValue this[TKey key]
        {
            get
            {
                var item = _items.FirstOrDefault(s => Equals(s.Key, key));
                // A missing key yields the default pair, whose Key is null for reference-type
                // keys, so default(TValue) is returned.
                return item.Key != null ? item.Value : default(TValue);
            }
            set
            {
                var i = _items.FindIndex(s => Equals(s.Key, key));
                if (i >= 0)
                    _items.RemoveAt(i);
                _items.Add(new SerializableKeyValuePair<TKey, TValue>(key, value));
                // Меняется не ссылка, индексер не сработает.
                RaisePropertyChanged();
            }
        }

        private List<SerializableKeyValuePair<TKey, TValue>> _items = new List<SerializableKeyValuePair<TKey, TValue>>();
        public List<SerializableKeyValuePair<TKey, TValue>> Items
        {
            get { return _items; }
            set { _items = value; }
        }

        public SerializableDictionary()
        {
        }
    }

    #endregion
}
