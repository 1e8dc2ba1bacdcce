/*
 * Turns enum values into display text from the assembly's resources, falling back to the default
 * enum name when no resource matches.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Welnovel.DataGridHelper
{
    public static class ResultTypeEnumConvert
    {
        static readonly ResourceEnumConverter Converter = new ResourceEnumConverter(typeof(DataGridResultType));

        /// <summary>
        /// Written as value.ToString(), a call binds to Enum's own instance method, so this runs
        /// only as ResultTypeEnumConvert.ToString(value).
        /// </summary>
        public static string ToString(this Enum value)
        {
            return Converter.ConvertToString(value);
        }
    }

    /// <summary>
    /// 资源转换类
    /// </summary>
    public class ResourceEnumConverter : EnumConverter
    {
        public ResourceEnumConverter(Type type)
            : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var result = string.Empty;
            if (value is Enum && destinationType == typeof(string))
            {
                // The key joins type name and value name, e.g. DataGridResultType_Sum.
                result = Properties.Resources.ResourceManager.GetString(
                    string.Format("{0}_{1}", value.GetType().Name, value), culture);
            }

            // GetString gives null for a missing key, so null and empty both fall back to
            // EnumConverter's text.
            return !string.IsNullOrEmpty(result) ? result : base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
