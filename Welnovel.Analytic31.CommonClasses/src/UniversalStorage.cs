/*
 * Holds named settings in a key-to-value dictionary and mirrors them onto live registered
 * elements. Register seeds or reuses a key's stored value and gives each element a ValueFunc that
 * reads the dictionary, so Refresh pulls values into objects. UpdateStore and UpdateAllStore copy
 * values the other way. Save and load methods serialize the dictionary as an XML list of key/value
 * pairs to a file, stream, byte array or Base64 string. Loading is followed by RefreshAll to push
 * values out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Reflection;
using System.Xml.Serialization;
using Welnovel.Analytic31.CommonClasses.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.CommonClasses
{
    public class UniversalStorage
    {
        /// <summary>
        /// The serialized key/value pair. XmlSerializer needs the parameterless constructor, and
        /// types stored in V beyond the defaults must be added with AddArrayType.
        /// </summary>
        [Serializable]
        public class E
        {
            public E(string key, object value)
            {
                K = key;
                V = value;
            }

            public E()
            {
            }

            public string K { get; set; }
            public object V { get; set; }
        }

        public const string DefaultObjectPrefix = "[{0}] ";

        /// <summary>
        /// Keeps the last known value of every key, including keys with no registered element,
        /// until SetList or ResetToDefault changes them.
        /// </summary>
        private readonly Dictionary<string, object> _storedValues = new Dictionary<string, object>();
        private readonly List<IUniversalStorageElement> _usList = new List<IUniversalStorageElement>();
        /// <summary>
        /// Subset of _usList registered with disposeOnRemoved; only these are disposed on removal.
        /// </summary>
        private readonly List<IUniversalStorageElement> _disposableList = new List<IUniversalStorageElement>();
        private readonly List<Type> _additionTypes = new List<Type>();
        private string _fileName;

        public string Id
        {
            get { return _fileName; }
        }

        /// <summary>
        /// For example, str "Width" with value 3 gives "[3] Width".
        /// </summary>
        public static string BuildDefaultKey(string str, params object[] values)
        {
            return String.Format(DefaultObjectPrefix + str, values);
        }

        public T GetStoredValue<T>(string id, T defValue)
        {
            try
            {
                // Reads the live element, not the dictionary, so a key with only a stored value
                // returns defValue. A failed cast is logged and also returns defValue.
                var element = _usList.FirstOrDefault(a => a.Key == id) ?? _disposableList.FirstOrDefault(a => a.Key == id);
                if (element == null)
                    return defValue;
                return (T)element.CurrentValue;
            }
            catch (Exception e)
            {
                e.Log();
                return defValue;
            }
        }

        public void Register(IUniversalStorageElement us, bool disposeOnRemoved = false)
        {
            if (string.IsNullOrEmpty(us.Key))
                throw new Analytic31Exception(Resources.UniversalStorage_Register_Ключ_элемента_хранения_не_может_быть_пустым);

            // Removing an earlier element with the same key first snapshots its current value into
            // the dictionary, so the new element inherits it.
            RemoveRegistered(us.Key);
            var isStored = false;
            if (!_storedValues.ContainsKey(us.Key))
                _storedValues[us.Key] = us.DefaultValue;
            else
                isStored = true;

            // The lookup runs at refresh time, so values loaded later are picked up.
            us.ValueFunc = a => _storedValues[a.Key];
            _usList.Add(us);
            if (disposeOnRemoved)
                _disposableList.Add(us);

            // Only a key that already had a stored value is refreshed; a new key leaves the
            // element in its current state.
            if (isStored)
                us.Refresh();
        }

        public UniversalStorage AddArrayType(Type type)
        {
            if (!_additionTypes.Contains(type))
                _additionTypes.Add(type);
            return this;
        }

        [Localizable(false)]
        public void RegisterObject(object value, string prefix)
        {
            // Collections, including strings passed directly, and null are not registered.
            if (value is IEnumerable)
                return;

            if (value == null)
                return;

            foreach (var item in value.GetType().GetProperties())
            {
                var closure = item;
                var s = item.GetCustomAttributes(typeof(BrowsableAttribute), true);
                // Properties marked [Browsable(false)] are skipped.
                if (s.Any() && !((BrowsableAttribute)s.First()).Browsable)
                    continue;

                // When both the property type and its base type are outside Utils.AllowedTypes,
                // the value is registered recursively under "prefix.Name". For example, prefix
                // "Opts" with property "Font" gives keys such as "Opts.Font.Size". A type with no
                // base type, or with an allowed base, is registered as a leaf.
                if (!Utils.AllowedTypes.Contains(item.PropertyType.FullName))
                {
                    var baseType = item.PropertyType.BaseType;
                    if (baseType != null && !Utils.AllowedTypes.Contains(baseType.FullName))
                    {
                        RegisterObject(item.GetValue(value, null), String.Format("{0}.{1}", prefix, item.Name));
                        continue;
                    }
                }

                // Only read-write properties become elements.
                if (item.CanRead && item.CanWrite && item.DeclaringType != null)
                {
                    var key = String.Format("{0}.{1}", prefix, item.Name);
                    Register(key,
                            () => closure.GetValue(value, null),
                            a => closure.SetValue(value, a, null)
                            );
                }
            }
        }
        [Localizable(false)]
        public void Register(string name, Func<object> getter, Action<object> setter, object defaultValue = null)
        {
            // A null default means the getter's current value becomes the default.
            Register(new StorageElement(name, getter, setter, defaultValue ?? getter()));
        }

        public void RegisterExtras(string name, Func<Extras> getter, Action<Extras> setter, Extras defaultValue = null)
        {
            Register(new ExtrasStorageElement(name, getter, setter, defaultValue ?? getter()));
        }

        public void RemoveRegistered(string name)
        {
            foreach (var us in _usList.Where(a => a.Key == name).ToList())
            {
                // The value is stored before removal, so it survives re-registration and saving.
                _storedValues[us.Key] = us.CurrentValue;
                _usList.Remove(us);
                if (_disposableList.Contains(us))
                {
                    _disposableList.Remove(us);
                    var d = us as IDisposable;
                    if (d != null)
                        d.Dispose();
                }
            }
        }

        public void RefreshAll()
        {
            foreach (var us in _usList)
                us.Refresh();
        }

        public void RefreshStartsWith(string id)
        {
            foreach (var us in _usList.Where(a => a.Key.StartsWith(id)))
                us.Refresh();
        }

        private List<E> GetList()
        {
            return _storedValues.Select(storedValue => new E(storedValue.Key, storedValue.Value)).ToList();
        }

        private List<E> GetListEx(params string[] keys)
        {
            // Pairs every entry with every key prefix, compared ignoring case. An entry matching
            // two prefixes appears twice: with keys "A" and "AB", the entry "ABC" yields two E
            // items.
            return _storedValues.SelectMany(storedValue => keys, (storedValue, key) => new { storedValue, key })
                .Where(a => a.storedValue.Key.StartsWith(a.key, StringComparison.InvariantCultureIgnoreCase))
                .Select(a => new E(a.storedValue.Key, a.storedValue.Value))
                .ToList();
        }

        /// <summary>
        /// Loaded entries overwrite stored ones. Stored keys absent from the loaded list are reset
        /// to their registered element's default. Absent keys without an element keep their old
        /// value.
        /// </summary>
        private void SetList(List<E> elements)
        {
            foreach (var e in elements)
                _storedValues[e.K] = e.V;
            var delete = new List<string>();
            foreach (var storedValue in _storedValues)
                if (!elements.Any(a => a.K == storedValue.Key))
                    delete.Add(storedValue.Key);
            foreach (var key in delete)
            {
                var element = _usList.FirstOrDefault(a => a.Key == key);
                if (element != null)
                    _storedValues[key] = element.DefaultValue;
            }
        }

        /// <summary>
        /// Defaults go into the elements, not the dictionary. Keys with no registered element are
        /// dropped.
        /// </summary>
        public void ResetToDefault()
        {
            foreach (var us in _usList)
                us.CurrentValue = us.DefaultValue;

            var delete = new List<string>();
            foreach (var storedValue in _storedValues)
            {
                var key = storedValue.Key;
                if (!_usList.Any(a => a.Key == key))
                    delete.Add(key);
            }
            foreach (var s in delete)
                _storedValues.Remove(s);
        }



        public void Save()
        {
            if (String.IsNullOrEmpty(_fileName))
                return;
            Save(_fileName);
        }

        public void SaveToFile(string fileName)
        {

            // The dictionary is refreshed from live elements so the file holds current values.
            UpdateAllStore();

            using (var memStream = new MemoryStream())
            {

                // Serializing into memory first means a serialization error leaves the file
                // untouched.
                InternalSaveToStream(memStream);
                memStream.Position = 0;


                // Saved is raised only when Utils.GetAccess returns true.
                if (Utils.GetAccess(fileName, () =>
                {
                    using (var file = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                    {
                        memStream.CopyTo(file);
                    }
                }))
                    OnSaved(fileName);
            }
        }

        [Localizable(false)]
        public void UpdateStoreStartWith(string key)
        {
            foreach (var item in _usList.Where(a => a.Key.StartsWith(key)))
                UpdateStore(item);
        }

        public void UpdateStore(string key)
        {
            var us = _usList.FirstOrDefault(a => a.Key == key);
            if (us == null)
                return;
            UpdateStore(us);
        }

        public void UpdateStore(IUniversalStorageElement element)
        {
            _storedValues[element.Key] = element.CurrentValue;
        }

        public void UpdateAllStore()
        {
            foreach (var item in _usList)
            {
                var value = item.CurrentValue;
                _storedValues[item.Key] = value;
            }
        }

        private void InternalSaveToStream(Stream stream)
        {
            var xs = CreateXmlSerializer();
            xs.Serialize(stream, GetList());
        }

        public void SaveToStream(Stream stream)
        {
            UpdateAllStore();
            InternalSaveToStream(stream);
        }

        public byte[] SaveToArray(params string[] keys)
        {
            UpdateAllStore();
            var xs = CreateXmlSerializer();

            using (var s = new MemoryStream())
            {
                // With no keys, every entry is written; otherwise only entries whose key starts
                // with one of them.
                xs.Serialize(s, keys.Length == 0 ? GetList() : GetListEx(keys));
                s.Position = 0;
                return s.ToArray();
            }
        }

        public string SaveToString()
        {
            var a = SaveToArray();
            return Convert.ToBase64String(a);
        }

        public event EventHandler<SavedEventArgs> Saved;

        private void OnSaved(string fileName)
        {
            var saved = Saved;
            if (saved != null)
                saved(this, new SavedEventArgs(fileName));
        }

        public void Save(string fileName)
        {
            try
            {
                Utils.CheckDir(Path.GetDirectoryName(fileName));
                // The name is stored before the empty check, so an empty name clears the target
                // used by Save() and Id. Errors are logged, not thrown.
                _fileName = fileName;
                if (string.IsNullOrEmpty(fileName))
                    return;
                SaveToFile(fileName);
            }
            catch (Exception e)
            {
                e.Log(false);
            }
        }

        public void SyncLoad(UniversalStorage storage)
        {
            // Copies only from a storage bound to the same file name, compared exactly, unlike
            // FileUpdated.
            if (storage._fileName != _fileName)
                return;
            Load(storage);
        }

        public void Load(UniversalStorage storage)
        {
            LoadNoRefresh(storage);
            RefreshAll();
        }

        public void LoadNoRefresh(UniversalStorage storage)
        {
            // Takes the other storage's live element values, not its dictionary.
            foreach (var us in storage._usList)
                _storedValues[us.Key] = us.CurrentValue;
        }

        public void LoadFromFile(string fileName)
        {
            using (var memStream = new MemoryStream())
            {
                // When GetAccess returns false, one more direct read is made, and its exception
                // reaches the caller.
                if (!Utils.GetAccess(fileName, () => FillStream(memStream, fileName)))
                    FillStream(memStream, fileName);
                memStream.Position = 0;
                
                LoadFromStream(memStream, false);
                RefreshAll();
            }
        }

        private void FillStream(MemoryStream memStream, string fileName)
        {
            using (var file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                file.CopyTo(memStream);
            }
        }

        public void LoadFromArray(byte[] ar)
        {
            using (var stream = new MemoryStream(ar))
            {
                LoadFromStream(stream);
                RefreshAll();
            }
        }

        private XmlSerializer CreateXmlSerializer()
        {
            // Extra types are passed so that objects of those types held in V can be serialized.
            if (!_additionTypes.Any())
                return new XmlSerializer(typeof(List<E>));
            return new XmlSerializer(typeof(List<E>), _additionTypes.ToArray());
        }

        public void LoadFromStream(Stream stream, bool refresh = true)
        {
            try
            {
                var xs = CreateXmlSerializer();
                SetList((List<E>)xs.Deserialize(stream));
                if (refresh)
                    RefreshAll();
            }
            catch (Exception)
            {
            }
        }

        public void LoadFromString(string value)
        {
            // An empty string resets to defaults instead of loading.
            if (String.IsNullOrEmpty(value))
            {
                ResetToDefault();
                return;
            }
            // Invalid Base64 throws here, outside LoadFromStream's catch, so the caller sees the
            // FormatException.
            LoadFromStream(new MemoryStream(Convert.FromBase64String(value)));
        }

        public void Load(string fileName)
        {
            try
            {
                _fileName = fileName;
                // A missing or unnamed file resets to defaults, while _fileName still records the
                // name.
                if (String.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                    ResetToDefault();
                else if (File.Exists(fileName))
                    LoadFromFile(fileName);
            }
            catch (InvalidOperationException ex)
            {
                ex.Log(true);
            }
            catch (Exception e)
            {
                e.Log(false);
            }
        }

        public List<IUniversalStorageElement> GetElements(Predicate<IUniversalStorageElement> accepted)
        {
            return _usList.Where(universalStorageElement => accepted(universalStorageElement)).ToList();
        }

        /// <summary>
        /// Returns the live list itself, so a caller's changes alter registration.
        /// </summary>
        public IList<IUniversalStorageElement> AllElements { get { return _usList; }}

        public void FileUpdated(string value)
        {
            // Reloads only when the changed path matches the bound file, ignoring case.
            if (String.Equals(_fileName, value, StringComparison.InvariantCultureIgnoreCase))
                Load(value);
        }
    }
}
