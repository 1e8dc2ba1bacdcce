/*
 * Shows enum values as localized text by looking up a resource named after the enum type and
 * value, for example Mode_Fast for Mode.Fast, and falls back to the normal enum conversion when
 * none is found.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Threading;

namespace Welnovel.Chromatogram.FReport.Process.Helpers
{
    class ResourceEnumConverter : EnumConverter 
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            string displayValue = String.Empty;

            if (value is Enum && destinationType == typeof(string))
            {
                // The lookup uses the thread's current culture, not the culture argument.
                displayValue = Welnovel.Chromatogram.FReport.Process.Properties.Resources.
                    ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value), Thread.CurrentThread.CurrentCulture);
            }

            if (!String.IsNullOrEmpty(displayValue))
                return displayValue;
            else
                return base.ConvertTo(context, culture, value, destinationType);
        }

        public ResourceEnumConverter(Type type) : base(type) { }
    }
}
