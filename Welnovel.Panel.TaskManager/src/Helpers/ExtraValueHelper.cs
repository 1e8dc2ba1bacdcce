/*
 * Reads a typed value from Extras by key. It returns the given default when the entry is null or
 * when the lookup or cast throws.
 */
using Welnovel.Chromatogram.Model;

namespace Welnovel.Panel.TaskManager.Helpers
{
    internal static class ExtraValueHelper
    {
        public static T GetExtraValue<T>(this Extras extras, string key, T defaultValue)
        {
            try
            {
                var extra = extras[key];
                if (extra == null)
                    return defaultValue;

                // The cast through object needs the stored value to be exactly of type T: a boxed
                // int read as long throws, and the catch turns that into the default.
                return (T)(object)extra.Value;
            }
            catch
            {
                return defaultValue;
            }
        }
    }
}
