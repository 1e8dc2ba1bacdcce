using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using Welnovel.Chromatogram.SmartReport.Process.Properties;

namespace Welnovel.Chromatogram.SmartReport.Process.Helpers
{
    /// <summary>
    /// This converter use resources instead of the default enum's names in the properties grid.
    /// This converter needs specific resources:
    /// - The name of each resource must be formed as xx_yy where xx is the name of the enum and yy is the selected value of the enum
    /// </summary>
    class ResourceEnumConverter : EnumConverter
    {
        public ResourceEnumConverter(Type type) : base(type)
        { }

        /// <summary>
        /// Resource keys take the form EnumType_Value, for example "Color_Red" for Color.Red. They
        /// are looked up in the current thread culture, not in the culture argument.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var resourceString = string.Empty;

            if ((value is Enum) && (destinationType == typeof(string)))
            {
                resourceString = Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value), Thread.CurrentThread.CurrentCulture);
            }

            // If a key is missing or empty, or the value is not an enum converted to a string, the
            // base EnumConverter handles it.
            if (!string.IsNullOrEmpty(resourceString))
            {
                return resourceString;
            }

            // otherwise, fallback into application's default behavior
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
