/*
 * Supplies localized display text for enum values, such as PeakFilter modes, by looking up
 * resource strings, and falls back to the standard EnumConverter text.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Export2HTML
{
    class ResourceEnumConverter : EnumConverter
    {
        public ResourceEnumConverter(Type type)
            : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var result = string.Empty;
            // The key is the enum type name, an underscore and the member name, for example
            // PeakFilter_PermanentConcNotZero. A missing or empty resource, or a target type other
            // than string, uses the base conversion.
            if (value is Enum && destinationType == typeof(string))
                result = Properties.Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value), culture);
            if (!(string.IsNullOrEmpty(result)))
                return result;
            else
                return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
