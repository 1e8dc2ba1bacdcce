/*
 * Displays enum values as localized text. ConvertTo looks up a resource named TypeName_Value, such
 * as Dimension_Mass, and falls back to the standard enum conversion when the lookup returns
 * nothing or the target type is not string.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using CalcMassVolume.Properties;

namespace CalcMassVolume
{
    internal class ResourceEnumConverter : EnumConverter
    {
        public ResourceEnumConverter(Type type) : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
            Type destinationType)
        {
            var result = string.Empty;
            if (value is Enum && destinationType == typeof(string))
                result = Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value),
                    culture);
            // A null or empty lookup result counts as missing.
            if (!string.IsNullOrEmpty(result)) return result;
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
