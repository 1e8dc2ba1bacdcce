/*
 * Shows enum values as localized text: a conversion to string looks up the resource named after
 * the enum type and value, such as CorrectionType_CutPeaks, for the requested culture, and falls
 * back to the standard EnumConverter when that lookup yields nothing or the target is not string.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Welnovel.Chromatogram.BaselineCorrection.Process.Properties;

namespace Welnovel.Chromatogram.BaselineCorrection.Process.Helpers
{
    internal class ResourceEnumConverter : EnumConverter
    {
        public ResourceEnumConverter(Type type)
            : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var str = string.Empty;
            if (value is Enum && destinationType == typeof(string))
            {
                str = Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value), culture);
            }
            return !string.IsNullOrEmpty(str) ? str : base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
