/*
 * Turns enum values into display strings taken from the assembly's resources, keyed by type name
 * and member name. Every other conversion is left to the standard EnumConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Welnovel.Chromatogram.Recognition.Process.Properties;

namespace Welnovel.Chromatogram.Recognition.Process.Helpers
{
    internal class ResourceEnumConverter : EnumConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            string result = string.Empty;
            if (value is Enum && destinationType == typeof(string))
                result = Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value), culture);

            // A missing or empty resource falls through to the base conversion.
            if (!string.IsNullOrEmpty(result))
                return result;

            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// TypeConverterAttribute supplies the enum type through this constructor.
        /// </summary>
        public ResourceEnumConverter(Type type)
            : base(type)
        {
        }
    }
}
