/*
 * Turns an enum value into localized text by looking up a resource string keyed by the enum's type
 * name and value, and otherwise defers to the standard enum conversion.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using Welnovel.Cryptography.Properties;

namespace Welnovel.Cryptography.Helpers
{
    internal class ResourceEnumConverter : EnumConverter
    {
        public ResourceEnumConverter(Type type)
            : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            string text = string.Empty;
            if (value is Enum && destinationType == typeof(string))
                text = Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value), culture);

            if (!string.IsNullOrEmpty(text))
                return text;

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
