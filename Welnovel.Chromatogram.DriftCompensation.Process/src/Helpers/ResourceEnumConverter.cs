/*
 * Shows enum values as localized text by looking up a resource named after the enum type and
 * member. When no text is found, it falls back to the standard enum conversion.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Welnovel.Chromatogram.DriftCompensation.Process.Properties;

namespace Welnovel.Chromatogram.DriftCompensation.Process.Helpers
{
    /// <summary>
    /// 资源枚举类型转换器
    /// </summary>
    [Localizable(false)]
    internal class ResourceEnumConverter : EnumConverter
    {
        /// <summary>
        /// 资源枚举类型转换器
        /// </summary>
        public ResourceEnumConverter(Type type) : base(type)
        {
        }

        /// <summary>
        /// 转化为
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
                                         Type destinationType)
        {
            string result = string.Empty;
            if (value is Enum && destinationType == typeof(string))

            {
                // DriftCompensationMethod.SimDist looks up "DriftCompensationMethod_SimDist" for
                // the given culture.
                result = Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value), culture);
            }

            // A missing resource or a non-string target leaves result empty, so the base
            // EnumConverter handles the value.
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
