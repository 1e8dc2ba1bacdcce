/*
 * Supplies display text for enum values by looking up a resource string keyed as the enum type
 * name, an underscore and the value, in the requested culture. If the value is not an enum, the
 * target type is not string, or the lookup yields nothing non-empty, the standard EnumConverter
 * conversion is used instead.
 */
using System;
using System.ComponentModel;
using System.Globalization;

using Resources = Welnovel.Chromatogram.Quantitation.Process.Properties.Resources;

namespace Welnovel.Chromatogram.Quantitation.Process.Helpers
{
    /// <summary>Конвертер для значений перечислений с названиями из ресурсов</summary>
    internal class ResourceEnumConverter : EnumConverter
    {
        /// <summary>Конвертирует объект перечисления в объект другого типа</summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            string result = string.Empty;
            if ((value is Enum) && (destinationType == typeof(string)))
                result = Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value), culture);
            return !string.IsNullOrEmpty(result) ? result : base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>Конструктор</summary>
        public ResourceEnumConverter(Type type) : base(type) { }
    }
}
