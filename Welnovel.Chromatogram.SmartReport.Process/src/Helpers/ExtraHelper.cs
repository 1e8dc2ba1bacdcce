/*
 * Reads and writes typed values in an Extras store, keyed either by an explicit string or by a
 * prefixed name taken from a property accessor.
 */
using System.Reflection;

namespace Welnovel.Chromatogram.SmartReport.Process.Helpers
{
    internal static class ExtraHelper
    {
        private const string Prefix = "SmartReportProcess_";

        public static T GetValue<T>(this Welnovel.Chromatogram.Model.Extras extras, MethodBase method, T defaultValue = default(T))
        {
            if (method == null)
            {
                return default(T);
            }
            // Substring(4) drops the get_ or set_ accessor prefix, so a getter named get_Height
            // reads key SmartReportProcess_Height.
            string key = Prefix + method.Name.Substring(4);

            var extra = extras.GetExtra(new Welnovel.Chromatogram.Model.Extra { Key = key, Value = defaultValue });
            return (T) extra.Value;
        }

        public static Welnovel.Chromatogram.Model.Extra GetExtra(this Welnovel.Chromatogram.Model.Extras extras, Welnovel.Chromatogram.Model.Extra key)
        {
            var extra = extras.Item(key);
            // When the stored value is null, the default carried by the lookup object is written
            // into the returned entry before it is handed back.
            if (extra.Value == null)
            {
                extra.Value = key.Value;
            }
            return extra;
        }

        public static string SetValue<T>(this Welnovel.Chromatogram.Model.Extras extras, MethodBase method, T value)
        {
            if (method == null)
            {
                return null;
            }
            // The returned key lacks the SmartReportProcess_ prefix, although the stored key
            // includes it.
            string key = method.Name.Substring(4);
            extras.Item(new Welnovel.Chromatogram.Model.Extra {Key = Prefix + key}).Value = value;
            return key;
        }

        public static T GetValue<T>(this Welnovel.Chromatogram.Model.Extras extras, string key, T defaultValue = default(T))
        {
            return (T)extras.GetExtra(new Welnovel.Chromatogram.Model.Extra {Key = key, Value = defaultValue}).Value;
        }
    }
}
