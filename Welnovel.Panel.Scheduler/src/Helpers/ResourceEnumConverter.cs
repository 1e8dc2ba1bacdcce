/*
 * Turns enum values into display strings taken from the Scheduler resources, falling back to the
 * standard enum conversion when no text is found.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Welnovel.Panel.Scheduler.Properties;

namespace Welnovel.Panel.Scheduler.Helpers
{
    internal class ResourceEnumConverter : EnumConverter
    {
        public ResourceEnumConverter(Type type) : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
            Type destinationType)
        {
            var str = string.Empty;
            if (value is Enum && destinationType == typeof(string))
            {
                // The key is the type name, an underscore and the value text:
                // SchedulerDayOfWeek.Monday looks up SchedulerDayOfWeek_Monday.
                str = Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value));
            }
            return string.IsNullOrEmpty(str) ? base.ConvertTo(context, culture, value, destinationType) : str;
        }
    }
}
