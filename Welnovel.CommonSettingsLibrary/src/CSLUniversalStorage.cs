/*
 * Holds a key-to-value dictionary and binds keys to getter/setter pairs, so object properties can
 * be pushed from it and pulled into it, and persists the dictionary as an XML list of key/value
 * pairs. Registering an element captures its current value as the default and, if the key already
 * holds a stored value, writes that value into the element. Save pulls every element's current
 * value in before writing, and Load replaces values from the file and pushes them into every
 * element through Refresh. Keys with no registered element stay in the dictionary and are written
 * back on each Save.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using System;

namespace Welnovel.CommonSettingsLibrary
{
    public interface ICSLUniversalStorageElement
    {
        string Key { get; }
        object DefaultValue { get; }
        object CurrentValue { get; set; }
        Func<ICSLUniversalStorageElement, object> ValueFunc { get; set; }
        void Refresh();
    }

    internal class CSLStorageElement : ICSLUniversalStorageElement
    {
        public string Key { get; private set; }
        private readonly Func<object> _getter;
        private readonly Action<object> _setter;

        public CSLStorageElement(string key, Func<object> getter, Action<object> setter)
        {
            _getter = getter;
            _setter = setter;
            Key = key;
            // The default is read once, here, so later changes to the property don't move it.
            DefaultValue = _getter();
        }

        public void Refresh()
        {
            var dele = ValueFunc;
            object value = DefaultValue;
            if (dele != null) value = dele.Invoke(this);
            _setter.Invoke(value);
        }

        public override string ToString()
        {
            return Key;
        }

        public object DefaultValue { get; private set; }

        public object CurrentValue
        {
            get { return _getter.Invoke(); }
            set { _setter.Invoke(value); }
        }

        public Func<ICSLUniversalStorageElement, object> ValueFunc { get; set; }
    }

    public class CSLUniversalStorage
    {
        [Serializable]
        public class CustomDicElement
        {
            public string Key { get; set; }
            public object Value { get; set; }

            public CustomDicElement(string key, object value)
            {
                Key = key;
                Value = value;
            }

            public CustomDicElement()
            {
            }
        }

        private readonly Dictionary<string, object> _storedValues = new Dictionary<string, object>();
        private readonly List<ICSLUniversalStorageElement> _usList = new List<ICSLUniversalStorageElement>();
        private readonly List<ICSLUniversalStorageElement> _disposableList = new List<ICSLUniversalStorageElement>();
        /// <summary>
        /// Holds the last name passed to Save or Load, even an empty one; the parameterless Save
        /// uses it.
        /// </summary>
        private string _fileName;

        public void Register(ICSLUniversalStorageElement us, bool disposeOnRemoved = false)
        {
            // Removing first keeps at most one element per key in _usList.
            RemoveRegistered(us.Key);
            var exists = false;
            if (!_storedValues.ContainsKey(us.Key)) _storedValues[us.Key] = us.DefaultValue;
            else exists = true;
            // While the element stays registered, its key is present here. Register adds the key
            // above, and ResetToDefault, the only code that removes keys, drops only keys with no
            // registered element.
            us.ValueFunc = a => _storedValues[a.Key];
            _usList.Add(us);
            if (disposeOnRemoved) _disposableList.Add(us);
            // Example: if Load already read CSLSettings_ShowFullTime=true before CSLSettings
            // registered, the property is set to true here rather than keeping its default.
            if (exists) us.Refresh();
        }

        public void RegisterObject(object value, string prefix = "")
        {
            // Collection objects, including a string passed in directly, are not walked;
            // string-typed properties are registered through the type check below instead.
            if (value is System.Collections.IEnumerable) return;
            var prefixStr = string.IsNullOrEmpty(prefix) ? "" : string.Format("[{0}] ", prefix);
            if (value == null) return;
            var infos = value.GetType().GetProperties();
            foreach (var info in infos)
            {
                var info1 = info;
                // Enum properties pass through their System.Enum base type. A type whose own name
                // and base type are both outside the list, such as a class deriving from object,
                // is walked recursively with the same prefix instead of being registered. Types
                // with no base type, such as object or an interface, fall through and are
                // registered.
                if (!CSLUtils.AllowedTypes.Contains(info.PropertyType.FullName))
                {
                    var baseType = info.PropertyType.BaseType;
                    if (baseType != null && !CSLUtils.AllowedTypes.Contains(baseType.FullName))
                    {
                        RegisterObject(info.GetValue(value, null), prefix);
                        continue;
                    }
                }
                if (!info.CanRead) continue;
                if (!info.CanWrite) continue;
                if (info.DeclaringType == null) continue;
                // Example: ShowFullTime declared on CSLSettings gives "CSLSettings_ShowFullTime",
                // or "[A] CSLSettings_ShowFullTime" with prefix "A". Inherited properties use the
                // name of the declaring base class.
                var key = string.Format("{0}{1}_{2}", prefixStr, info.DeclaringType.Name, info.Name);
                // info1 gives each lambda its own property; compilers before C# 5 shared one
                // foreach variable across iterations.
                Register(key, () => info1.GetValue(value, null), a => info1.SetValue(value, a, null));
            }
        }

        public void Register(string name, Func<object> getter, Action<object> setter)
        {
            Register(new CSLStorageElement(name, getter, setter), false);
        }

        public void RemoveRegistered(string name)
        {
            // ToList takes a snapshot so _usList can be modified during the loop. The stored value
            // for the key is kept.
            foreach (var us in _usList.Where(a => a.Key == name).ToList())
            {
                _usList.Remove(us);
                if (!_disposableList.Contains(us)) continue;
                _disposableList.Remove(us);
                var disposable = us as IDisposable;
                if (disposable != null) disposable.Dispose();
            }
        }

        public void RefreshAll()
        {
            foreach (var us in _usList) us.Refresh();
        }

        private List<CustomDicElement> GetList()
        {
            return _storedValues.Select(storedValue => new CustomDicElement(storedValue.Key, storedValue.Value)).ToList();
        }

        private void SetList(List<CustomDicElement> elements)
        {
            // Example: stored {A:1, B:2, C:3}, file {A:5}, B registered with default 0, C
            // unregistered gives {A:5, B:0, C:3}. When the file has duplicate keys, the last one
            // wins.
            foreach (var element in elements)
            {
                _storedValues[element.Key] = element.Value;
            }
            var removed = new List<string>();
            foreach (var storedValue in _storedValues)
            {
                if (elements.Any(a => a.Key == storedValue.Key)) continue;
                removed.Add(storedValue.Key);
            }
            foreach (var key in removed)
            {
                var us = _usList.FirstOrDefault(a => a.Key == key);
                if (us != null) _storedValues[key] = us.DefaultValue;
            }
        }

        public void ResetToDefault()
        {
            foreach (var us in _usList)
            {
                // Writes defaults straight into the objects. Stored values of registered keys keep
                // their old contents until the next Save or UpdateStore copies current values in.
                us.CurrentValue = us.DefaultValue;
            }
            var removed = new List<string>();
            foreach (var value in _storedValues)
            {
                var key = value.Key;
                if (_usList.Any(a => a.Key == key)) continue;
                removed.Add(key);
            }
            foreach (var key in removed) _storedValues.Remove(key);
        }

        public void Save()
        {
            Save(_fileName);
        }

        public void UpdateStoreStartWith(string key)
        {
            // Matches by prefix; for example, "[A] " selects every element RegisterObject created
            // with prefix "A".
            var list = _usList.Where(a => a.Key.StartsWith(key));
            foreach (var us in list) UpdateStore(us);
        }

        public void UpdateStore(string key)
        {
            var us = _usList.FirstOrDefault(a => a.Key == key);
            if (us == null) return;
            UpdateStore(us);
        }

        public void UpdateStore(ICSLUniversalStorageElement element)
        {
            // Updates the dictionary only; nothing reaches disk until Save.
            _storedValues[element.Key] = element.CurrentValue;
        }

        public void Save(string fileName)
        {
            try
            {
                _fileName = fileName;
                if (string.IsNullOrEmpty(fileName)) return;
                foreach (var us in _usList)
                {
                    _storedValues[us.Key] = us.CurrentValue;
                }
                var serializer = new XmlSerializer(typeof(List<CustomDicElement>));
                // Serialized in memory first, so a serialization failure leaves the existing file
                // untouched. Errors are only logged.
                using (var ms = new MemoryStream())
                {
                    serializer.Serialize(ms, GetList());
                    // Rewrites the whole file; CSLFileConnector's watcher then reports the change
                    // and reloads the other objects connected to it.
                    File.WriteAllBytes(fileName, ms.ToArray());
                }
            }
            catch (System.Exception ex)
            {
                CSLStaticLog.Log(ex);
            }
        }

        public void Load(string fileName)
        {
            try
            {
                _fileName = fileName;
                if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                {
                    // A missing file is not an error: registered objects get their defaults, and
                    // keys with no registered element are dropped.
                    ResetToDefault();
                    return;
                }
                if (File.Exists(fileName))
                {
                    var serializer = new XmlSerializer(typeof(List<CustomDicElement>));
                    var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                    using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    using (var reader = XmlReader.Create(fs, readerSettings))
                    {
                        SetList((List<CustomDicElement>)serializer.Deserialize(reader));
                    }
                    // Skipped when reading fails, so objects keep their current values and the
                    // exception is only logged.
                    RefreshAll();
                }
            }
            catch (System.Exception ex)
            {
                CSLStaticLog.Log(ex);
            }
        }
    }
}
