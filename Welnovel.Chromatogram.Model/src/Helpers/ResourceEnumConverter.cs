/*
 * Enum converter that looks up display text in resources under the key TypeName_Value, such as
 * CalibrationType_None. It falls back to standard enum conversion when the value isn't an enum,
 * the target isn't string, or the resource is missing or empty.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Welnovel.Chromatogram.Model.Properties;

namespace Welnovel.Chromatogram.Model.Helpers
{
    class ResourceEnumConverter : EnumConverter
    {
        public ResourceEnumConverter(Type type) : base(type){}

        public override Object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destinationType)
        {
            var resculture = String.Empty;
            if (value is Enum && destinationType == typeof(String))
                resculture = Resources.ResourceManager.GetString(String.Format("{0}_{1}", value.GetType().Name, value), culture);
            if (!String.IsNullOrEmpty(resculture))
                return resculture;
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
