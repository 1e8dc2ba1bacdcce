/*
 * Enum converter that takes an enum's string form from the resource table under the key
 * TypeName_Value, so DeviceType.GC looks up "DeviceType_GC". A missing or empty entry, or any
 * non-string conversion, falls back to EnumConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Welnovel.Panel.SimplePM3.Properties;

namespace Welnovel.Panel.SimplePM3.Helpers
{
    internal class ResourceEnumConverter : EnumConverter
    {
        public ResourceEnumConverter(Type type) : base(type)
        {
        }
        
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
    
            string result = string.Empty;
    
            if (value is Enum && destinationType == typeof(string))
            {
                result = Resources.ResourceManager.GetString(string.Format("{0}_{1}", (value.GetType()).Name, value));
            }
            return !string.IsNullOrEmpty(result) ? result : base.ConvertTo(context, culture, value, destinationType);
        }

        
    }
}
