/*
 * Converts enum values to display strings taken from the project's resources. It uses the base
 * enum conversion when no resource text exists.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Welnovel.Panel.Periphery.Common.Properties;

namespace Welnovel.Panel.Periphery.Common.Helpers
{
    class ResourceEnumConverter : EnumConverter
    {
        public ResourceEnumConverter(Type type) : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var res = string.Empty;

            if (value is Enum && (destinationType == typeof(string)))
            {
                // The key is the type name, an underscore and the member name: RinseType.FromVials
                // looks up "RinseType_FromVials". A missing or empty entry falls through to the
                // base converter.
                res = Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value));
            }

            if (!string.IsNullOrEmpty(res))
            {
                return res;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
