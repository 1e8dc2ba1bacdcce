/*
 * Reads and writes plugin settings in an Extras collection, keyed by the name of the calling
 * property accessor. The first four characters (the get_ or set_ part of an accessor name) are
 * dropped and, by default, PREFIX is put in front, so a property's getter and setter share one
 * entry. GetValue gives back the stored value only when it is present and of type T, and otherwise
 * the supplied default.
 */
using Welnovel.Chromatogram.Model;
using System.Reflection;

namespace Welnovel.Chromatogram.PeaksParameters.Process.Helpers
{
    static class ExtraValue
    {
        const string PREFIX = "PeaksParameters_";

        public static T GetValue<T>(this MethodBase method, Extras extras, T defaultValue, bool usePrefix = true)
        {
            // For the accessor get_ColumnLength the key is PeaksParameters_ColumnLength. A method
            // name shorter than four characters makes Substring throw.
            var key = usePrefix
                ? PREFIX + method.Name.Substring(4)
                : method.Name.Substring(4);
            var item = extras[key];
            if (item !=null)
                return (item.Value == null) ? defaultValue : ((item.Value is T) ? (T)item.Value : defaultValue);
            return defaultValue;
        }

        public static void Setvalue<T>(this MethodBase method, Extras extras, T value, string description, bool usePrefix = true, string group = "")
        {
            var key = usePrefix
                ? PREFIX + method.Name.Substring(4)
                : method.Name.Substring(4);

            var item = new Extra
                           {
                               Key = key,
                               Value = value,
                               Name = description,
                               Group = group,
                           };

            // Group and value are assigned again on whatever extras.Item returns, so they take
            // effect even when that is not the object built above.
            item = extras.Item(item);
            item.Group = group;
            item.Value = value;
        }

        public static T GetValue<T>(this MethodBase method, Extras extras, bool usePrefix = true)
        {
            return GetValue<T>(method, extras, default(T), usePrefix);
        }
    }
}
