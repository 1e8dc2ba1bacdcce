/*
 * A small dictionary kept as a list of key-value pairs so that XmlSerializer can write it; lookups
 * are linear and use object.Equals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.Checkup.Process.Helpers
{
    /// <summary>
    /// Unlike KeyValuePair, Key and Value have public setters, which XmlSerializer needs in order
    /// to write and read them.
    /// </summary>
    [Serializable()]
    [XmlType(TypeName = "SerializableKeyValuePair")]
    public struct SerializableKeyValuePair<TKey, TValue>
    {
        /// <summary>
        /// Calling this() first initializes the struct so that its auto-property setters may be
        /// used in the constructor.
        /// </summary>
        public SerializableKeyValuePair(TKey key, TValue value) : this()
        {
            Key = key;
            Value = value;
        }

        public TKey Key { get; set; }
        public TValue Value { get; set; }
    } 

    [Serializable()]
    public class SerializableDictionary<TKey, TValue> : NotifyPropertyChanged
    {
        public TValue this[TKey key]
        {
            get
            {
                var v = _items.FirstOrDefault(s => Equals(s.Key, key));
                // A miss yields a default pair, so the getter returns default(TValue) either way.
                if (v.Key != null)
                {
                    return v.Value;
                }
                return default(TValue);
            }
            set
            {
                // An existing pair is removed and the new one appended, which keeps keys unique
                // but moves an updated key to the end.
                var i = _items.FindIndex(s => Equals(s.Key, key));
                if (i >= 0)
                {
                    _items.RemoveAt(i);
                }
                _items.Add(new SerializableKeyValuePair<TKey, TValue>(key, value));
                RaisePropertyChanged("[]");
            }
        }

        private List<SerializableKeyValuePair<TKey, TValue>> _items = new List<SerializableKeyValuePair<TKey, TValue>>();

        public List<SerializableKeyValuePair<TKey, TValue>> Items
        {
            get { return _items; }
            set { _items = value; }
        }
    }
}
