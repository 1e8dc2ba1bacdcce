/*
 * Enum converter that shows enum values as localized text. For enum-to-string conversion it looks
 * up a resource named TypeName_Value, e.g. Mode_Auto for Mode.Auto. It falls back to the standard
 * EnumConverter output when the resource is missing or empty, or when the target type is not
 * string.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Welnovel.AnalogTransmitter.Properties;

namespace Welnovel.AnalogTransmitter.Helpers
{
    internal class ResourceEnumConverter : EnumConverter
    {
        public ResourceEnumConverter(Type type) : base(type) { }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var resValue = String.Empty;
            if (value is Enum && destinationType == typeof(String))
            {
                resValue = Resources.ResourceManager.GetString(String.Format("{0}_{1}", value.GetType().Name, value));
            }

            return !String.IsNullOrEmpty(resValue) ? resValue : base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
