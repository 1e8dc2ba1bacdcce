/*
 * Displays enum values as resource strings named after the enum type and value, fetched for the
 * requested culture. Anything that is not an enum going to a string, or has no resource text, is
 * handled by the base enum converter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Welnovel.AnalogTransmitter.DataProvider.Properties;
using Welnovel.AnalogTransmitter.DataProvider.Helpers;

namespace Welnovel.AnalogTransmitter.DataProvider.Helpers
{
    class ResourceEnumConverter : EnumConverter
    {
        public ResourceEnumConverter(Type type) : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            string result = string.Empty;
            if (value is Enum && destinationType == typeof(string)) 
                result = Resources.ResourceManager.GetString(
                    string.Format("{0}_{1}", value.GetType().Name, value), culture);
            return string.IsNullOrEmpty(result) ?  base.ConvertTo(context, culture, value, destinationType) : result;
        }
    }
}
