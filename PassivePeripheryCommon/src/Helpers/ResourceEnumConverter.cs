using System.ComponentModel;
using System.Globalization;
using PassivePeripheryCommon.Properties;

namespace PassivePeripheryCommon.Helpers
{
    internal class ResourceEnumConverter : EnumConverter
    {
        public ResourceEnumConverter(System.Type type) : base(type)
        {
        }

        /// <summary>
        /// Converts the given value object to the specified destination type.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Object"/> that represents the converted value.
        /// </returns>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> that provides a format context.</param>
        /// <param name="value">An <see cref="T:System.Object"/> that represents the value to convert.</param>
        /// <param name="destinationType">A <see cref="T:System.Type"/> that represents the type you want to convert to </param>
        /// <param name="culture">A <see cref="T:System.Globalization.CultureInfo"/>. If a null reference (Nothing in Visual Basic) is passed, the current culture is assumed. </param>
        /// <exception cref="T:System.ArgumentException">The <paramref name="destinationType"/> parameter is null. </exception>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
        {
            string text = string.Empty;
            // The resource key is built as the enum type name, an underscore and the member name,
            // e.g. AnalysisStatus_Paused.
            if (value is System.Enum && destinationType == typeof(string))
            {
                // Looks up the string in the thread's current UI culture, since the culture
                // argument is not passed.
                text = Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value));
            }

            // A missing resource, or conversion to something other than string, falls back to the
            // standard enum conversion.
            if (!string.IsNullOrEmpty(text)) return text;
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
