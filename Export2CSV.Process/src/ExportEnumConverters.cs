/*
 * Gives enum values localized display text. ResourceEnumConverter, attached to ExportFormat and
 * PeakFilter, turns a value into the resource string keyed by its type and member name. When no
 * such string is found, it falls back to the plain EnumConverter result.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Export2CSV.Properties;

namespace Export2CSV
{
    internal class ResourceEnumConverter : EnumConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var displayName = string.Empty;
            if (value is Enum && destinationType == typeof(string))
            {
                // For example, PeakFilter.AllPeaks looks up the key PeakFilter_AllPeaks. A member
                // renamed without renaming its resource entry gets no text here and falls back to
                // its name.
                displayName = Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value), culture);
            }
            return (!string.IsNullOrEmpty(displayName)) ? displayName : base.ConvertTo(context, culture, value, destinationType);
        }

        public ResourceEnumConverter(Type type)
            : base(type)
        {
        }
    }

    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum ExportFormat
    {
        Csv,
        Txt
    }

    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum PeakFilter
    {
        All,
        Permanent,
        PermanentConcNotZero,
        AllPeaks,
        PeaksConcNotZero
    }
}
