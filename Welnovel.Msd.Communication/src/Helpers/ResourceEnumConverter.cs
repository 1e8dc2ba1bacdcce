/*
 * Turns enum values into localized text by looking up one resource string per flag. It falls back
 * to the standard EnumConverter when the lookup yields nothing.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Welnovel.Msd.Communication.Properties;

namespace Welnovel.Msd.Communication.Helpers
{
    internal class ResourceEnumConverter : EnumConverter
    {
        public ResourceEnumConverter(Type type) : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            string result = null;
            if (value is Enum && destinationType == typeof(string))
            {
                var type = value.GetType().Name;
                // A flags value such as "A, B" splits into two names, looked up as keys
                // AlarmsState_A and AlarmsState_B for that type. The resulting texts are joined
                // with newlines.
                var flags = value.ToString().Split(new[] { ", " }, StringSplitOptions.RemoveEmptyEntries);
                result = string.Join(System.Environment.NewLine,
                    flags.Select(flag => Resources.ResourceManager.GetString(type + "_" + flag, culture)));
            }
            // A null or empty result, including every non-string target, falls back to the base
            // converter.
            if (string.IsNullOrEmpty(result)) return base.ConvertTo(context, culture, value, destinationType);
            return result;
        }
    }
}
