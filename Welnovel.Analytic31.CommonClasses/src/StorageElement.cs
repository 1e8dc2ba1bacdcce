/*
 * Wraps a getter and setter pair as a keyed storage element. Refresh pushes the ValueFunc result,
 * or the default, into the setter.
 */
using System;

namespace Welnovel.Analytic31.CommonClasses
{
    public class StorageElement : IUniversalStorageElement
    {
        private readonly Func<object> _getter;
        private readonly Action<object> _setter;

        /// <summary>
        /// The default is taken by calling the getter once, so it is the value at construction
        /// time.
        /// </summary>
        public StorageElement(string key, Func<object> getter, Action<object> setter)
            : this(key, getter, setter, getter())
        {
            
        }

        public StorageElement(string key, Func<object> getter, Action<object> setter, object defaultValue)
        {
            _getter = getter;
            _setter = setter;
            Key = key;
            DefaultValue = defaultValue;
        }

        public string Key { get; private set; }
        public object DefaultValue { get; private set; }
        public object CurrentValue { get { return _getter(); } set { _setter(value); } }
        public Func<IUniversalStorageElement, object> ValueFunc { get; set; }

        public void Refresh()
        {
            var valueFunc = ValueFunc;
            var value = valueFunc != null ? valueFunc(this) : DefaultValue;
            try
            {
                _setter(value);
            }
            catch(Exception e)
            {
                e.Log();
                _setter(DefaultValue);
            }
        }

        public override string ToString()
        {
            return Key;
        }
    }
}
