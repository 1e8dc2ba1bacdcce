/*
 * Extension methods that store checkup settings in an Extras collection under keys built from the
 * calling property accessor's name, so a property's getter and setter reach the same entry.
 * GetValue builds the key and hands it to GetExtra, which fills in the display name, group and
 * default on the entry returned by Item; SetValue writes through the same key.
 */
using System.Reflection;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.Checkup.Process
{
    static class CheckupExtraHelper
    {
        private const string Prefix = "Checkup_";

        public static T GetValue<T>(this Extras extras, MethodBase method,
            string extraName = "", string extraGroup = "",
            T defaultValue = default(T))
        {
            // A null method yields default(T), not the supplied defaultValue.
            if (method == null)
                return default(T);
            // Substring(4) strips the accessor prefix: get_Volume and set_Volume both become
            // Checkup_Volume, so renaming a property changes the key its value is stored under.
            var key = Prefix + method.Name.Substring(4);
            // The cast unboxes the stored object, so the entry must hold a value of type T.
            return (T)extras.GetExtra(new Extra { Key = key, Group = extraGroup, Value = defaultValue, Name = extraName }).Value;
        }

        public static Extra GetExtra(this Extras extras, Extra key)
        {
            
            var extra = extras.Item(key);
            if (!string.IsNullOrEmpty(key.Name))
            {
                extra.Name = string.Format("{0}", key.Name);
            }

            if (!string.IsNullOrEmpty(key.Group))
            {
                extra.Group = key.Group;
            }

            // The default is written only when the entry has no value, so a value already present
            // always wins over key.Value.
            if (extra.Value == null)
            {
                extra.Value = key.Value;
            }

            return extra;
        }

        public static void SetValue<T>(this Extras extras, MethodBase method, T value)
        {
            if (method == null)
                return;
            var key = Prefix + method.Name.Substring(4);
            extras.Item(new Extra { Key = key }).Value = value;
        }
    }
}
