/*
 * Reads and writes values in an Extras collection under keys made from the calling method's name.
 * The key is "MsdxConverter_" plus the method name without its first four characters, so property
 * accessors get_X and set_X share one key. GetExtra fills in the name, group and default value on
 * the stored item.
 */
using System.Reflection;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.CdfConverter.Process.Helpers
{
    /// <summary>
    ///     扩展信息处理方法集
    /// </summary>
    static class ExtraHelper
    {
        const string Prefix = "MsdxConverter_";

        /// <summary>
        /// A null method gives default(T), not defaultValue. A method name shorter than four
        /// characters makes Substring throw. The stored value is cast to T, so a value of another
        /// type throws InvalidCastException.
        /// </summary>
        public static T GetValue<T>(this Extras extras, MethodBase method, string extraName = "", string extraGroup = "", T defaultValue = default(T))
        {
            if (method == null)
            {
                return default(T);
            }
            var name = Prefix + method.Name.Substring(4);
            return (T)GetExtra(extras, new Extra
            {
                Key = name,
                Group = extraGroup,
                Value = defaultValue,
                Name = extraName
            }).Value;
        }

        /// <summary>
        /// The name and the group are overwritten only when the key gives non-empty values. A
        /// stored null Value is replaced by the key's default, so later reads see that default.
        /// </summary>
        public static Extra GetExtra(this Extras extras, Extra key)
        {
            var ex = extras.Item(key);
            if (!string.IsNullOrEmpty(key.Name))
            {
                ex.Name = string.Format("{0}", key.Name);
            }
            if (!string.IsNullOrEmpty(key.Group))
            {
                ex.Group = key.Group;
            }
            if (ex.Value == null)
            {
                ex.Value = key.Value;
            }
            return ex;
        }

        public static void SetValue<T>(this Extras extras, MethodBase method, T value)
        {
            if (method == null)
            {
                return;
            }
            // Dropping four characters turns "set_Rate" into "MsdxConverter_Rate", the same key
            // that GetValue builds from "get_Rate".
            var name = Prefix + method.Name.Substring(4);
            extras.Item(new Extra
            {
                Key = name
            }).Value = value;
        }
    }
}
