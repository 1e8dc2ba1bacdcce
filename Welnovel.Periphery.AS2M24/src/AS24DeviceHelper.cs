/*
 * Turns an enum value into display text by looking up a resource string keyed by its type name and
 * member name. If that lookup gives nothing, it falls back to the type's TypeDescriptor converter,
 * then to ToString.
 */
using System;
using System.ComponentModel;

namespace Welnovel.Periphery.AS2M24
{
    public static class AS24DeviceHelper
    {
        /// 将 Enum 转换为字符串。
        public static string ConvertToString(this Enum value)
        {
            if (value == null) 
            {
                return null;
            }

            // Values with no declared member, such as combined flags or cast integers, skip the
            // lookup and use ToString, which gives the number or the comma-joined names.
            if (!Enum.IsDefined(value.GetType(), value)) 
            {
                return value.ToString();
            }

            // For member Ready of enum State the key is "State_Ready".
            string name = FormKey(value.GetType(), value.ToString());
            var result = Properties.Resources.ResourceManager.GetString(name);
            // An empty resource string counts as missing, the same as an absent key.
            if (string.IsNullOrEmpty(result)) 
            {
                return DefaultConvert(value);
            }

            return result;
        }

        #region private methods
        /// 至少有声明一个 _。
        private static string FormKey(Type type, string parameterName)
        {
            return string.Format("{0}_{1}", type.Name, parameterName);
        }

        private static string DefaultConvert(Enum value)
        {
            var converter = TypeDescriptor.GetConverter(value);
            if (converter != null) 
            {
                return converter.ConvertToString(value);
            }

            return value.ToString();
        }
        #endregion
    }
}
