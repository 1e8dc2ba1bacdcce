/*
 * Converts enum values to display text from the application's resources, keyed as TypeName_Value,
 * e.g. an enum Color with value Red looks up "Color_Red"; a missing or empty entry, or any other
 * conversion, falls back to the standard EnumConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Welnovel.Panel.UI.Properties;

namespace Welnovel.Panel.UI.Helpers
{
    internal class ResourceEnumConverter : EnumConverter
    {
        public ResourceEnumConverter(Type type) : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var str = string.Empty;

            if (value is Enum && destinationType == typeof(string))
            {
                // The lookup uses the resource manager's current UI culture; the culture argument
                // is not applied to it.
                str = Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value));
            }

            return !string.IsNullOrEmpty(str) ? str : base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
