/*
 * Converts enum values to display text from the app resources under the key
 * '<EnumTypeName>_<Value>', such as 'Polarity_Positive', in the given culture. A missing or empty
 * entry, or any conversion other than enum to string, falls back to the plain EnumConverter
 * result.
 */
namespace Welnovel.Msd.Tuner.Helpers
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    class ResourceEnumConverter : EnumConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var resourceKey = string.Empty;
            if (value is Enum && destinationType == typeof(string))
                resourceKey = Properties.Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value), culture);
            return !string.IsNullOrEmpty(resourceKey) ? resourceKey : base.ConvertTo(context, culture, value, destinationType);
        }

        public ResourceEnumConverter(Type type) : base(type)
        {
        }
    }
}
