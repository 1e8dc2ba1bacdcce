/*
 * Type converter that shows enum values as localized text. When an enum is converted to a string,
 * it looks up the resource named Type_Member (for example AsymmetryFormula_Basic). If the lookup
 * gives null or empty text, the standard EnumConverter handles the conversion.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Welnovel.Chromatogram.PeaksParameters.Process.Properties;
using System.Resources;
namespace Welnovel.Chromatogram.PeaksParameters.Process
{
    internal class ResourceEnumConverter : EnumConverter
    {
        public override Object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destinationType)
        {
            string result = string.Empty;
            if ((value is Enum) && (destinationType == typeof(string)))
            {
                result =Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value), culture);
            }
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public ResourceEnumConverter(Type type) : base(type) {}
    }
}
