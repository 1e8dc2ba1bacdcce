/*
 * Converts enum values to display text taken from the project's string resources. It falls back to
 * the standard EnumConverter output when no matching entry exists or the request is not
 * enum-to-string.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Welnovel.Panel.SimplePM3.UI.Helpers
{
    class ResourceEnumConverter : EnumConverter
    {
        public ResourceEnumConverter(Type type) : base(type)
        {}

        public override object ConvertTo(ITypeDescriptorContext context,
            CultureInfo culture, object value, Type destinationType)
        {
            string ret = string.Empty;

            if (value is Enum && destinationType == typeof(string))
            {
                // The key is the enum type name, an underscore and the value's text, e.g.
                // Color.Red looks up "Color_Red".
                ret = Properties.Resources.ResourceManager.GetString(
                    string.Format("{0}_{1}", value.GetType().Name, value));
            }

            // A missing or empty resource, and any non-string target, go to the base conversion.
            if (string.IsNullOrEmpty(ret))
            {
                return base.ConvertTo(context, culture, value, destinationType);
            }
            else
            {
                return ret;
            }
        }
    }
}
