/*
 * Turns enum values into display text by looking up the resource key "TypeName_Value" for the
 * requested culture. For example, UnitEnum.Temperature uses the key "UnitEnum_Temperature".
 */
using Fractions.Properties;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace Fractions
{
    class ResourceEnumConverter : EnumConverter
    {
        public ResourceEnumConverter(Type type)
            : base(type)
        {

        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            string result = string.Empty;
            if (value is Enum && destinationType == typeof(string))
            {
                result = Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value), culture);
            }
            // A missing or empty resource string, or any request other than enum to string, falls
            // back to the base EnumConverter.
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
