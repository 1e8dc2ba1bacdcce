/*
 * Turns enum values into localized text by looking up a resource named after the enum type and
 * member, such as ComponentParamSource_Group, in the requested culture. When no text is found or
 * the target is not a string, it falls back to the standard EnumConverter result.
 */
using System;
using System.ComponentModel;
namespace Welnovel.Analytic.ModBus.Helpers
{
    class ResourceEnumConverter : EnumConverter
    {
        public ResourceEnumConverter(Type type)
            : base(type)
        {

        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            var str = string.Empty;
            if (value is Enum && destinationType == typeof(string))
            {
                str = Properties.Resources.ResourceManager.GetString(String.Format("{0}_{1}", value.GetType().Name, value), culture);
            }

            if (!String.IsNullOrEmpty(str)) return str;

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
