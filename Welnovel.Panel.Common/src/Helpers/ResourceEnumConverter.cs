/*
 * Turns enum values into display text taken from the project's Resources. When no entry exists, it
 * falls back to the standard EnumConverter name.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Welnovel.Panel.Common.Properties;

namespace Welnovel.Panel.Common.Helpers
{
    internal class ResourceEnumConverter : EnumConverter
    {
        public ResourceEnumConverter(Type type)
            : base(type)
        {
        }

        public override object ConvertTo(
            ITypeDescriptorContext context,
            CultureInfo culture,
            object value,
            Type destinationType)
        {
            string msg = string.Empty;
            if (value is Enum && destinationType == typeof(string))
            {
                // For a value Red of an enum named Color, the key looked up is "Color_Red". A
                // missing or empty resource string leads to the base conversion below.
                msg = Resources.ResourceManager.GetString(
                    String.Format("{0}_{1}", value.GetType().Name, value));
            }

            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
