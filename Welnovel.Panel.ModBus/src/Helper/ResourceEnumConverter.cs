/*
 * Converts enum values to display text taken from the resource table. It falls back to the
 * standard enum conversion when no resource entry exists.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Welnovel.Panel.ModBus.Properties;
// ReSharper disable All

namespace Welnovel.Panel.ModBus.Helper
{
    internal class ResourceEnumConverter : EnumConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var descr = string.Empty;
            if (value is Enum && destinationType == typeof (string))
            {
                // The key joins the enum type name and the member name with an underscore, so
                // PanelParamType.Measured looks up "PanelParamType_Measured".
                descr = Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value));
            }

            // A missing or empty resource string falls through to EnumConverter.
            if(!string.IsNullOrEmpty(descr))
                return descr;

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public ResourceEnumConverter(Type type) : base(type)
        {
        }
    }
}
