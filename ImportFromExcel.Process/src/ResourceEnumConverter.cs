/*
 * Shows enum values as localized text: ConvertTo looks up a resource built from the type and
 * value, and falls back to the default enum name when none is found.
 */
using Welnovel.Analytic3.SourceProcess;
using ImportFromExcel.Properties;
using System;
using System.ComponentModel;
using System.Globalization;


namespace ImportFromExcel
{

    class ResourceEnumConverter : EnumConverter
    {
        public ResourceEnumConverter(Type type)
            : base(type)
        {

        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            string resourse = string.Empty;
            if (value is Enum && destinationType == typeof(string))
                resourse = Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value), culture);
            if (!string.IsNullOrEmpty(resourse))
                return resourse;

            return base.ConvertTo(context, culture, value, destinationType);
        }

    }
}
