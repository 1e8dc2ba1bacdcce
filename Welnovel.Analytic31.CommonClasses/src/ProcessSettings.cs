/*
 * Stores the option sets of user processes, keyed by text, and persists them through
 * UniversalStorage as one Base64 string of serialized key-value pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// Контейнер настроек пользовательских процессов
    /// </summary>
    public class ProcessSettings : IUniversalStorageElement
    {
        /// <summary>
        /// Reading an unknown key creates, stores and returns an empty Extras, so the indexer never
        /// returns null and every key read is saved with the rest.
        /// </summary>
        public Extras this[string index]
        {
            get
            {
                Extras extras;
                if (!Dic.TryGetValue(index, out extras))
                {
                    extras = new Extras();
                    Dic[index] = extras;
                }
                return extras;
            }
        }

        public Dictionary<string, Extras> Dic = new Dictionary<string, Extras>();

        public string Key
        {
            get { return Prefixs.Process; }
        }

        public object DefaultValue
        {
            get
            {
                return null;
            }
        }

        public object CurrentValue
        {
            get
            {
                // Each read serializes the whole dictionary anew.
                return
                    Serializer.SerializeToBase64String(
                        Dic.Select(keyValue => new ProcessDicElement { Key = keyValue.Key, Value = keyValue.Value })
                           .ToArray());
            }
            set
            {
                try
                {
                    var text = value as string;
                    
                    // A null, empty or non-string value clears all entries.
                    if (string.IsNullOrEmpty(text))
                    {
                        Dic.Clear();
                        return;
                    }

                    var deserialized = Serializer.DeserializeFromBase64String<ProcessDicElement[]>(text);
                    
                    Dic.Clear();
                    // When the stored array has duplicate keys, the last entry wins.
                    foreach (var element in deserialized)
                    {
                        // Loaded entries replace the dictionary contents; keys absent from the
                        // stored value are removed.
                        Dic[element.Key] = element.Value;
                    }
                }
                catch (Exception e)
                {
                    // On any failure, including bad Base64 or failed deserialization, the error is
                    // logged and Dic is replaced with a new empty instance. Code still holding the
                    // old dictionary keeps its former contents.
                    StaticLog.Log(e);
                    Dic = new Dictionary<string, Extras>();
                }
            }
        }

        public Func<IUniversalStorageElement, object> ValueFunc { get; set; }

        /// <summary>
        /// Without ValueFunc the default null is assigned, which empties the dictionary.
        /// </summary>
        public void Refresh()
        {
            var func = ValueFunc;
            var val = DefaultValue;
            if (func != null)
            {
                val = func(this);
            }
            CurrentValue = val;
        }
    }

    [Serializable]
    public class ProcessDicElement
    {
        public string Key { get; set; }
        public Extras Value { get; set; }
    }
}
