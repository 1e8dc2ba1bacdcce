using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Peripheral.Common;

namespace Welnovel.Panel.Scheduler.Model
{
    /// <summary>
    /// Хранилище значений периферии (профиля и планировщика), сохраняемое вместе с ними в XML.
    /// </summary>
    [Serializable]
    public class PeripheralStorage : IPeripheralStorage
    {
        /// <summary>
        /// XmlSerializer writes this list through Items, which a dictionary would not allow.
        /// Lookups scan the list, and keys compare ordinally, case included.
        /// </summary>
        private readonly List<SerializableKeyValuePair<string, string>> _items = new List<SerializableKeyValuePair<string, string>>();

        /// <summary>
        /// Значение по имени; несуществующее значение создается (get возвращает string.Empty).
        /// </summary>
        [XmlIgnore]
        public string this[string id]
        {
            get
            {
                lock (_items)
                {
                    var index = _items.FindIndex(i => i.Key == id);
                    if (index < 0)
                    {
                        // A plain read of an unknown id stores it, so the key then appears in the
                        // saved XML.
                        _items.Add(new SerializableKeyValuePair<string, string>(id, string.Empty));
                        return string.Empty;
                    }
                    // A stored null reads back as string.Empty.
                    return _items[index].Value ?? string.Empty;
                }
            }
            set
            {
                lock (_items)
                {
                    var index = _items.FindIndex(i => i.Key == id);
                    // Setting a value keeps the key's place in the list, and a null value is
                    // stored as null.
                    if (index < 0)
                        _items.Add(new SerializableKeyValuePair<string, string>(id, value));
                    else
                        _items[index] = new SerializableKeyValuePair<string, string>(id, value);
                }
            }
        }

        public event Action<IPeripheralStorage> Saving;

        /// <summary>
        /// Сигнализировать о сохранении: подписчики записывают в хранилище свои значения.
        /// </summary>
        public void RaiseSaving()
        {
            // The local copy means an unsubscribe between the check and the call cannot leave a
            // null delegate.
            var saving = Saving;
            if (saving != null) saving(this);
        }

        /// <summary>
        /// Get-only: XmlSerializer loads into this existing list by adding to it.
        /// </summary>
        public List<SerializableKeyValuePair<string, string>> Items
        {
            get { return _items; }
        }
    }
}
