/*
 * Keyed collection of Extra objects with get-or-add and typed value lookups.
 */
using System;
using System.Runtime.Serialization;
using Welnovel.Chromatogram.Model.Properties;

namespace Welnovel.Chromatogram.Model
{
    [DataContract, Serializable]
    public class Extras : IdItems<Extra>
    {
        public Extra Item(Extra extra)
        {
            var item = this[extra];
            if (item == null)
            {
                // When nothing matches, a copy of the template is added rather than the template
                // itself, so later changes to the argument do not reach the collection.
                Add(item = new Extra { Key = extra.Key, Name = extra.Name, Value = extra.Value, Group = extra.Group });
            }
            else if (item.Value == null)
            {
                // An existing element takes the template's Value only while its own Value is null.
                item.Value = extra.Value;
            }
            return (item);
        }

        public object Value(string id)
        {
            var element = this[id];
            return element != null ? element.Value : null;
        }

        public T Value<T>(string id, T defaultValue)
        {
            try
            {
                object value = Value(id);
                // A failed cast also yields defaultValue, e.g. a boxed int read as long throws
                // InvalidCastException and defaultValue is returned.
                return (value != null) ? (T)value : defaultValue;
            }
            catch
            {
                return defaultValue;
            }
        }

        public override string ToString()
        {
            return Resources.Extras_ToString_Extras;
        }
    }
}
