using System;
using System.ComponentModel;
using Welnovel.Analytic31.Calculation;

namespace Welnovel.Analytic31.GroupProcessing {
    /// <summary>
    /// Конвертер для локализации перечислений для показа в PropertyEditor 
    /// </summary>
    internal class ResourceEnumConverter : EnumConverter {
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) {
            string str = string.Empty;
            // The resource key is the enum type name and value, such as
            // GroupProcessingType_Export, looked up in this assembly's resources.
            if (value is Enum && destinationType == typeof(string)) {
                str = Properties.Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value), culture);
            }
            // A missing or empty resource falls back to the standard enum text.
            if (!string.IsNullOrEmpty(str)) {
                return str;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
        public ResourceEnumConverter(Type type) : base(type) {
        }
    }
}
