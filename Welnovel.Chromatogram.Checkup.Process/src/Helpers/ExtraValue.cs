/*
 * Reads and writes values in an Extras collection under a key built from the given method's name,
 * optionally prefixed with Checkup_.
 */
using System.Reflection;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.Checkup.Process.Helpers
{
    static class ExtraValue
    {
        private const string Prefix = "Checkup_";

        public static T GetValue<T>(this MethodBase method, Extras extras, T defaultValue, bool usePrefix = true)
        {
            // The first four characters are dropped, so get_Foo and set_Foo both map to
            // Checkup_Foo; a name shorter than four characters makes Substring throw.
            var key = usePrefix ? Prefix + method.Name.Substring(4) : method.Name.Substring(4);
            var extra = ((IdItems<Extra>) extras)[key];
            if (extra != null)
            {
                if (extra.Value != null)
                {
                    // No conversion is attempted, so a stored boxed int read as double fails the
                    // type test and returns defaultValue.
                    if (!(extra.Value is T))
                    {
                        return defaultValue;
                    }
                    return (T)extra.Value;
                }
                return defaultValue;
            }

            return defaultValue;
        }

        public static void Setvalue<T>(this MethodBase method, Extras extras, T value, string description, bool usePrefix = true, string group = "")
        {
            var key = usePrefix ? Prefix+method.Name.Substring(4) : method.Name.Substring(4);
            var extra = new Extra
                            {
                                Key = key,
                                Value = value,
                                Name = description,
                                Group = group
                            };
            // Group and Value are set again on the object that Item returns, so they apply even
            // when that object is not the extra just built.
            extra = extras.Item(extra);
            extra.Group = group;
            extra.Value = value;
        }

        public static T GetValue<T>(this MethodBase method, Extras extras, bool usePrefix = true)
        {
            return GetValue(method, extras, default(T), usePrefix);
        }
    }
}
