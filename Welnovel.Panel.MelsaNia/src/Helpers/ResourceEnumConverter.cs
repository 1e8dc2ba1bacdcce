/*
 * Converts enum values to strings from resource entries named TypeName_Value, such as
 * AsAlarmStatus_SystemBusy. When the entry is missing or empty, or the conversion is not enum to
 * string, the base EnumConverter result is used.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Welnovel.Panel.MelsaNia.Properties;

namespace Welnovel.Panel.MelsaNia.Helpers
{
    internal class ResourceEnumConverter : EnumConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var description = string.Empty;
            if (value is Enum && destinationType == typeof(string))
                description = Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value));
            if (!string.IsNullOrEmpty(description))
                return description;
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public ResourceEnumConverter(Type type)
            : base(type)
        {
        }
    }
}
