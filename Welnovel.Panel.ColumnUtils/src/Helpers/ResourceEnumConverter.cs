/*
 * Turns enum values into display text by looking up a resource named TypeName_Value in the
 * requested culture; for example, CfgColumnType.Capillary looks up CfgColumnType_Capillary.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Welnovel.Panel.ColumnUtils.Properties;

namespace Welnovel.Panel.ColumnUtils.Helpers
{
    class ResourceEnumConverter : EnumConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            string result = string.Empty;
            if (value is Enum && destinationType == typeof(string))
            {
                result = Resources.ResourceManager.GetString(String.Format("{0}_{1}", value.GetType().Name, value), culture);
            }

            // A missing or empty resource, a non-enum value or a target type other than string
            // falls back to the base EnumConverter.
            return !string.IsNullOrEmpty(result) ? result : base.ConvertTo(context, culture, value, destinationType);
        }

        public ResourceEnumConverter(Type type)
            : base(type)
        {
        }
    }
}
