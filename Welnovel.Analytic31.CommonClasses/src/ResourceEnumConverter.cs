/*
 * Turns enum values into display text from resources using a "TypeName_Value" key; for example,
 * MethodOrder.ByName is looked up as "MethodOrder_ByName". SimpleEnumConverter reads a supplied
 * ResourceManager, and ResourceEnumConverter reads this assembly's Resources for the requested
 * culture. Both fall back to standard enum conversion when no text is found.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Welnovel.Analytic31.CommonClasses.Properties;

namespace Welnovel.Analytic31.CommonClasses
{
    public class SimpleEnumConverter
    {
        private readonly System.Resources.ResourceManager _manager;

        public SimpleEnumConverter(System.Resources.ResourceManager manager)
        {
            _manager = manager;
        }

        public string ConvertToString(Enum value)
        {
            var type = value.GetType();
            var valString = value.ToString(CultureInfo.InvariantCulture);
            // Falls back only when the lookup returns null, so an empty resource string is
            // returned as is. GetString without a culture uses the current UI culture.
            return _manager.GetString(String.Format("{0}_{1}", type.Name, valString)) ?? DefaultConvert(value);
        }

        private static string DefaultConvert(Enum value)
        {
            var typeConv = TypeDescriptor.GetConverter(value);
            if (typeConv != null) return typeConv.ConvertToString(value);
            return value.ToString();
        }
    }

    class ResourceEnumConverter : EnumConverter
    {
        public ResourceEnumConverter(Type type) : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var ret = string.Empty;
            // Only an Enum converted to string is looked up. Other conversions, and empty or
            // missing resource text, go to the base EnumConverter.
            if(value is Enum && destinationType == typeof(string))
                ret = Resources.ResourceManager.GetString(
                    String.Format("{0}_{1}", value.GetType().Name, value), culture);

            if (!string.IsNullOrEmpty(ret)) return ret;
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
