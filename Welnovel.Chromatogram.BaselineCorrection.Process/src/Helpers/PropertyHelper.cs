/*
 * Stores settings in Extras under keys built from the calling accessor's name: its first four
 * characters are dropped and BaseLineCorrection is put in front. GetValue adds a missing extra
 * holding the default value, named by the given name followed by the process name in parentheses,
 * then casts the stored value to T; SetValue writes the value to the extra that Extras.Item
 * returns for the key.
 */
using System.Reflection;
using Welnovel.Chromatogram.BaselineCorrection.Process.Properties;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.BaselineCorrection.Process.Helpers
{
    internal static class PropertyHelper
    {
        private const string Prefix = "BaseLineCorrection";
        public static T GetValue<T>(this Extras extras, MethodBase method, string extraName = "", string extraGroup = "", T defaultValue = default(T))
        {
            if (method == null)
            {
                return default(T);
            }
            var key = Prefix + method.Name.Substring(4);
            var extra = extras[key];
            if (extra == null)
            {
                extra = new Extra
                {
                    Key = key,
                    Name = string.Format("{0}({1})", extraName, Resources.BaseLineCorrectionProcess_Name),
                    Group = extraGroup,
                    Value = defaultValue
                };
                extras.Add(extra);
            }
            return (T)extra.Value;
        }
        public static void SetValue<T>(this Extras extras, MethodBase method, T value)
        {
            if (method == null)
            {
                return;
            }
            var key = Prefix + method.Name.Substring(4);
            extras.Item(new Extra
            {
                Key = key
            }).Value = value;
        }
    }
}
