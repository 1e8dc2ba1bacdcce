/*
 * Gives enums localized text: converting an enum value to string looks up the resource named type,
 * underscore, value (for example DetectorType_Fid) in the requested culture.
 */
using System.ComponentModel;
using System.Globalization;
using Welnovel.Chromatogram.Checkup.Process.Properties;

namespace Welnovel.Chromatogram.Checkup.Process.Helpers
{
    public class ResourceEnumConverter:EnumConverter
    {
        public ResourceEnumConverter(System.Type type) : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
        {
            string description = string.Empty;
            if (value is System.Enum&&destinationType==typeof(string))
            {
                description = Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value), culture);
            }
            // A missing or empty resource, or a conversion to anything other than string, falls
            // back to EnumConverter, which gives the member name for strings.
            if (!string.IsNullOrEmpty(description))
            {
                return description;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
