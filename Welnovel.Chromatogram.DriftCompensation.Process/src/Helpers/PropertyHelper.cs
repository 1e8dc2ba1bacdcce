/*
 * Reads and writes drift-compensation settings stored as Extra entries, each keyed by
 * "DriftCompensation" plus the calling method's name without its first four characters. GetValue
 * creates a missing entry holding its default on first read.
 */
using System.ComponentModel;
using System.Reflection;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.DriftCompensation.Process.Helpers
{
    /// <summary>
    /// 配置帮助器
    /// </summary>
    [Localizable(false)]
    static 
    internal class PropertyHelper
    {
        /// <summary>
        /// 配置信息固定前缀
        /// </summary>
        private const string PREFIX = "DriftCompensation";

        /// <summary>
        /// 获取配置信息的值
        /// </summary>
        static public T GetValue<T>(this Extras extras,
                                    MethodBase method,
                                    string extraName = "",
                                    string extraGroup = "",
                                    T defaultValue = default(T))
        {
            if (method == null)
            {
                return default(T);
            }

            // Dropping four characters removes an accessor prefix such as "get_", so get_Threshold
            // gives the key DriftCompensationThreshold. A name shorter than four characters
            // throws.
            string key = PREFIX + method.Name.Substring(4);
            Extra extra = extras[key];
            if (extra == null)
            {
                // The new entry's display name pairs extraName with the process name from
                // resources, and later reads return the stored value instead of the default.
                extra = new Extra
                            {
                                Key = key,
                                Name = string.Format("{0}({1})", extraName, Properties.Resources.DriftCompensationProcess_Name),
                                Group = extraGroup,
                                Value = defaultValue
                            };
                extras.Add(extra);
            }
            // The cast throws if the stored value is not of type T.
            return (T)extra.Value;
        }

        /// <summary>
        /// 设置配置信息的值
        /// </summary>
        static public void SetValue<T>(this Extras extras, MethodBase method, T value)
        {
            if (method == null)
            {
                return;
            }
            // The key is derived as in GetValue, so get_X and set_X share one entry.
            string key = PREFIX + method.Name.Substring(4);
            extras.Item(new Extra { Key = key }).Value = value;
        }
    }
}
