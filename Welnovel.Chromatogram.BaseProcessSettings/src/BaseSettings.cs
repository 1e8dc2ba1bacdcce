/*
 * Maps the properties of derived settings classes onto Extra entries kept at several storage
 * levels, and re-raises changes to those entries as property-change notifications. The constructor
 * runs Init, which passes every read-write property through its own getter and setter, so each key
 * is registered with its level and missing entries are created with the getter's default. Get and
 * Set both go through GetExtra, which picks the process, chromatogram or helper-supplied Extras by
 * level. During Init each Extra that is touched gets a ProxyObject, whose Value changes come back
 * as PropertyChanged with the key as the name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.BaseProcessSettings
{
    public abstract class BaseSettings : INotifyPropertyChanged
    {
        private readonly Extras _processExtras;
        private readonly Extras _chromatogramExtras;
        private readonly string _id;

        private bool _isInit;
        /// <summary>
        /// Holds the level each key was last set with, so Get knows where the key lives; a key
        /// never passed to Set reads as its default.
        /// </summary>
        private readonly Dictionary<string, VariableLevel> _dicVariable;

        /// <summary>
        /// Holds the proxies strongly, because the Extras reach them only through weak references;
        /// without this list they could be collected and change notifications would stop.
        /// </summary>
        private readonly List<ProxyObject> _proxyObjects;

        public PluginData PluginData { get; private set; }

        protected BaseSettings(string id, PluginData data, Extras settings)
        {
            PluginData = data;
            _chromatogramExtras = data.Package.Chromatogram.Extras;
            _processExtras = settings;
            _id = id;
            _dicVariable = new Dictionary<string, VariableLevel>();
            _proxyObjects = new List<ProxyObject>();
            Init();
        }

        private void Init()
        {
            // Set and GetExtra check this flag: while it is true, values already stored win over
            // property defaults, and proxies are attached.
            _isInit = true;
            foreach (var property in GetType().GetProperties())
            {
                if (property.CanWrite && property.CanRead)
                {
                    // No key is registered yet, so a getter built on Get returns its default, and
                    // the setter hands it to Set. For example, Get("Flow", 1.5) creates a process
                    // Extra holding 1.5, but an already stored 2.0 is left untouched.
                    property.SetValue(this, property.GetValue(this, null), null);
                }
            }
            _isInit = false;
        }

        protected T Get<T>(string key, T defValue)
        {
            if (!_dicVariable.ContainsKey(key))
            {
                return defValue;
            }
            // forceCreate is false, so reading never creates an entry, and a missing entry yields
            // defValue.
            var extra = GetExtra(key, null, _dicVariable[key], false);
            return extra == null ? defValue : (T)extra.Value;
        }

        protected T Get<T>(string key)
        {
            return Get(key, default(T));
        }

        /// <summary>Хранит значение на уровне процесса под именем вызывающего свойства</summary>
        protected void Set(object value, [CallerMemberName] string key = null)
        {
            // T binds as IConvertible, so the value is stored at the Process level with no display
            // name; a value that is not IConvertible throws InvalidCastException here.
            Set(key, (IConvertible)value);
        }

        protected void Set<T>(string key, T value, VariableLevel level = VariableLevel.Process, string name = null) where T : IConvertible
        {
            _dicVariable[key] = level;
            if (_isInit)
            {
                if (GetExtra(key, name, level, false) == null)
                {
                    SetValue(key, name, value, level);
                }
            }
            else
            {
                SetValue(key, name, value, level);
            }
        }

        private void SetValue<T>(string key, string name, T value, VariableLevel level)
            where T : IConvertible
        {
            if (value != null && value.GetType() == typeof(Enum))
            {
                var intValue = ((IConvertible)value).ToInt16(CultureInfo.CurrentCulture);
                GetExtra(key, name, level, true).Value = intValue;
            }
            else
            {
                GetExtra(key, name, level, true).Value = value;
            }
        }

        private Extra GetExtra(string key, string name, VariableLevel level, bool forceCreate)
        {
            switch (level)
            {
                case VariableLevel.Process:
                case VariableLevel.Conserved:
                    return GetExtra(key, name, _processExtras, forceCreate);
                case VariableLevel.Chromatogram:
                case VariableLevel.ChromatogramParameters:
                    // Passing true regroups the entry under "Input" plus the id on every lookup,
                    // including entries that already exist.
                    return GetExtra(key, name, _chromatogramExtras, forceCreate, true);
                case VariableLevel.Project:
                case VariableLevel.User:
                case VariableLevel.Session:
                case VariableLevel.Current:
                    // Kept by the program where the level belongs (the project, the user), Session
                    // for the program's run.
                    return GetExtra(key, name, PluginHelper.GetExtras(_id, level.ToString()), forceCreate);
                default:
                    return null;
            }
        }

        private Extra GetExtra(string key, string name, Extras extras, bool forceCreate, bool chromatogramField = false)
        {
            // A null result from the indexer marks a missing key; new entries are grouped under
            // the settings id.
            var extra = extras[key];
            if (extra == null)
            {
                if (!forceCreate)
                {
                    return null;
                }
                extra = new Extra
                {
                    Key = key,
                    Group = _id
                };
                extras.Add(extra);
            }

            // Proxies are attached only during Init, so an Extra first created by a later Set
            // raises no notification.
            if (_isInit)
            {
                var proxyObject = new ProxyObject(extra);
                proxyObject.PropertyChanged += ProxyPropertyChanged;
                _proxyObjects.Add(proxyObject);
            }

            // A null or empty name keeps the existing display name.
            if (!string.IsNullOrEmpty(name))
            {
                extra.Name = name;
            }

            if (chromatogramField)
            {
                extra.Group = "Input" + _id;
            }

            return extra;
        }

        private void ProxyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The key becomes the property name; for values stored through Set(object), the key is
            // the calling property's name, so listeners see that property change.
            OnPropertyChanged(e.PropertyName);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Mirrors an Extra's Value changes and reports them under the Extra's key, so the settings
    /// object re-raises them with that key as the property name. The Extra holds the proxy weakly.
    /// </summary>
    class ProxyObject : INotifyPropertyChanged
    {
        private readonly string _key;

        private static PropertyChangedEventHandler CreateListener(ProxyObject proxy)
        {
            // Only the proxy is held weakly, so the Extra's subscription does not keep the proxy
            // alive.
            var weakProxy = new WeakReference(proxy);
            return (sender, e) =>
            {
                var target = weakProxy.Target as ProxyObject;
                // A null or empty property name means all properties changed, so it is forwarded
                // too; changes to other properties of the Extra are ignored.
                if (target != null && (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "Value"))
                    target.RaisePropertyChanged();
            };
        }

        private void RaisePropertyChanged()
        {
            OnPropertyChanged(_key);
        }

        internal ProxyObject(Extra extra)
        {
            _key = extra.Key;
            extra.PropertyChanged += CreateListener(this);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
