/*
 * Displays enum values as localized text by looking up resource strings, and falls back to the
 * standard enum conversion.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Globalization;

namespace CalcPyrogas
{
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    internal class ResourceEnumConverter : EnumConverter
    {
        /// <summary>
        /// The resource key is the enum type name and the value joined by an underscore, so
        /// Mode.Fast looks up "Mode_Fast". Non-enum values, non-string targets, and missing or
        /// empty resources use the base conversion.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var resourceValue = string.Empty;
            if (value is Enum && destinationType == typeof(string))
            {
                resourceValue = Properties.Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value), culture);
            }
            
            if (!string.IsNullOrEmpty(resourceValue))
                return resourceValue;

            return base.ConvertTo(context, culture, value, destinationType);
        }


        public ResourceEnumConverter(Type type)
            : base(type)
        { }
    }
}
