/*
 * Gives enum values display text from the plugin's resources and falls back to the normal
 * EnumConverter text when no resource applies.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Welnovel.Periphery.Autostart.Properties;

namespace Welnovel.Periphery.Autostart.Helpers
{
    internal class ResourceEnumConverter : EnumConverter
    {
        public ResourceEnumConverter(Type type)
            : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
            Type destinationType)
        {
            var res = string.Empty;
            if (value is Enum && destinationType == typeof (string))
                res = Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value));
            if (!string.IsNullOrEmpty(res)) return res;
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
