using System;
using System.ComponentModel;
using System.Globalization;
using Welnovel.Chromatogram.Report2.Properties;

namespace Welnovel.Chromatogram.Report2.Sections
{
    /// <summary>
    /// Shows an enum value of the report by its resource text "EnumType_Value" (for example
    /// "SortingPeak_Name"), else by its name.
    /// </summary>
    public class ResourceEnumConverter : EnumConverter
    {
        public ResourceEnumConverter(Type type) : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is Enum && destinationType == typeof(string))
            {
                var text = Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value), culture);
                if (!string.IsNullOrEmpty(text))
                {
                    return text;
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
