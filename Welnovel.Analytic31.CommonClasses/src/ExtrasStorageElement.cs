/*
 * Exposes an Extras value, reached through getter and setter delegates, as a storage element whose
 * value is exchanged as a Base64 string. Reads serialize the object, while writes and Refresh
 * deserialize it. Empty or unreadable text falls back to the default.
 */
using System;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.CommonClasses
{
    public class ExtrasStorageElement : IUniversalStorageElement
    {
        private readonly Func<Extras> _getter;
        private readonly Action<Extras> _setter;

        public ExtrasStorageElement(string key, Func<Extras> getter, Action<Extras> setter, Extras defaultValue)
        {
            _getter = getter;
            _setter = setter;
            Key = key;
            DefaultValue = defaultValue;
        }

        public string Key { get; private set; }
        public object DefaultValue { get; private set; }
        /// <summary>
        /// A value that is not a string becomes null here and so yields the default Extras.
        /// </summary>
        public object CurrentValue { get { return _getter().Yield(a=>a.SerializeToBase64String()); } set { _setter(GetValueFromString(value as string)); } }

        private Extras GetValueFromString(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                try
                {
                    return value.DeserializeFromBase64String<Extras>();
                }
                catch (Exception e)
                {
                    // Deserialization errors are logged, not thrown, and the setter then receives
                    // DefaultValue.
                    e.Log();
                }
            }
            return DefaultValue as Extras;
        }
        public Func<IUniversalStorageElement, object> ValueFunc { get; set; }

        public void Refresh()
        {
            var valueFunc = ValueFunc;
            // Before a ValueFunc is assigned, Refresh applies the default directly.
            _setter(valueFunc != null ? GetValueFromString(valueFunc(this) as string) : DefaultValue as Extras);
        }
    }
}
