/*
 * Converts enum values to display strings taken from the resource table. When no resource text
 * exists, it falls back to the standard EnumConverter text.
 */
using System;
using System.ComponentModel;
using System.Globalization;

using Welnovel.Panel.TaskManager.Properties;

namespace Welnovel.Panel.TaskManager.Helpers
{
    class ResourceEnumConverter : EnumConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var resourceDisplayName = string.Empty;
            if (value is Enum && destinationType == typeof(string))
            {
                // The key joins the enum type name and the value name, so DaysOfWeek.Friday looks
                // up DaysOfWeek_Friday. A missing key gives null, which fails the check below and
                // leads to the base conversion.
                resourceDisplayName = Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value));
            }

            if (!string.IsNullOrEmpty(resourceDisplayName))
            {
                return resourceDisplayName;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public ResourceEnumConverter(Type type)
            : base(type)
        {
        }
    }
}
