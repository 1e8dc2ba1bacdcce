/*
 * Extension methods that read and write typed values in an Extras collection by key. Reads go
 * through GetExtra, which fetches the item for the key, copies over a non-empty name and group,
 * and fills in the default when the stored value is null. The MethodBase overloads derive the key
 * from a method name and do nothing, or return default, for a null method.
 */
using System.Reflection;
using Welnovel.Chromatogram.Model;

namespace Diagnostics.Process
{
    static class DiagnosticsExtraHelper
    {
        const string Prefix = "Diagnostics_";

        public static T GetValue<T>(this Extras extras, string extraKey, string extraName = "", string extraGroup = "",
            T defaultValue = default(T))
        {
            var extra = new Extra {Key = extraKey, Group = extraGroup, Value = defaultValue, Name = extraName};
            // The cast throws InvalidCastException when an existing stored value is of a type
            // other than T.
            return (T) extras.GetExtra(extra).Value;
        }

        public static T GetValue<T>(this Extras extras, MethodBase method, string extraName = "", string extraGroup = "",
            T defaultValue = default(T))
        {
            if (method == null)
                return default(T);

            // Drops the first four characters of the method name, so get_Threshold becomes
            // Diagnostics_Threshold; a name shorter than four characters makes Substring throw.
            string extraKey = Prefix + method.Name.Substring(4);

            return extras.GetValue(extraKey, extraName, extraGroup, defaultValue);
        }

        public static Extra GetExtra(this Extras extras, Extra key)
        {
            Extra extra = extras.Item(key);

            if (!string.IsNullOrEmpty(key.Name))
                extra.Name = string.Format("{0}", key.Name);

            if (!string.IsNullOrEmpty(key.Group))
                extra.Group = key.Group;

            if (extra.Value == null)
                extra.Value = key.Value;

            return extra;
        }

        public static void SetValue<T>(this Extras extras, string extraKey, T value)
        {
            extras.Item(new Extra {Key = extraKey}).Value = value;
        }

        public static void SetValue<T>(this Extras extras, MethodBase method, T value)
        {
            if (method == null)
                return;

            string extraKey = Prefix + method.Name.Substring(4);

            extras.SetValue(extraKey, value);
        }
    }
}
