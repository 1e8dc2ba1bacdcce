/*
 * Shows enum values as localized text by looking them up in the Resources table under the key
 * "EnumTypeName_Value".
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Welnovel.Chromatogram.CdfConverter.Process.Properties;

namespace Welnovel.Chromatogram.CdfConverter.Process.Helpers
{
    class ResourceEnumConverter : EnumConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var result = string.Empty;

            // For an enum type Unit with the value Minute, the key is "Unit_Minute", looked up in
            // the given culture.
            if (value is Enum && destinationType == typeof(string))
            {
                result = Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value),
                                                            culture);
            }
            // Non-enum values, other destination types, and keys that are missing or empty all
            // fall back to the base EnumConverter.
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public ResourceEnumConverter(Type type)
            : base(type)
        {
        }
    }
}
