/*
 * Converts enum values to display strings from resource entries and falls back to standard enum
 * conversion.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Welnovel.Panel.Common.Primitives.Properties;

namespace Welnovel.Panel.Common.Primitives.Helpers
{
    internal class ResourceEnumConverter : EnumConverter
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
                // The resource key is the enum type name, an underscore and the value's name, so
                // value Auto of an enum Mode looks up "Mode_Auto".
                result = Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value));
            }
            // A missing or empty resource, a non-enum value or a destination type other than
            // string is handed to the base EnumConverter.
            return
                !string.IsNullOrEmpty(result) ? result : base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
