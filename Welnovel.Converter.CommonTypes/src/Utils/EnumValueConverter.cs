/*
 * Shows enum values as localized text by looking up a resource named after the enum type and
 * value, and falls back to the standard enum conversion when no such resource exists.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Welnovel.Converter.CommonTypes.Utils
{
    public class EnumValueConverter : EnumConverter
    {
        public EnumValueConverter(Type type) : base(type) { }

        public override object ConvertTo(ITypeDescriptorContext context,
                CultureInfo culture, object value, Type destinationType)
        {
            // For an enum Color with value Red the key is "Color_Red". A null resource string
            // hands the call to EnumConverter.
            return Properties.Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value)) ?? base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
