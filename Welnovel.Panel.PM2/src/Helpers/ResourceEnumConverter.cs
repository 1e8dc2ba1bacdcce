/*
 * Turns enum values into localized text using the resource key TypeName_Member; for example,
 * AsError.InletBlocking looks up AsError_InletBlocking. It is applied to AsError and
 * ChromatographError through TypeConverterAttribute.
 */
#region Using Directives

using Welnovel.Panel.PM2.Properties;
using System;
using System.ComponentModel;
using System.Globalization;

#endregion

namespace Welnovel.Panel.PM2.Helpers
{
    internal class ResourceEnumConverter : EnumConverter
    {
        #region Constructors

        public ResourceEnumConverter(Type type) : base(type)
        {
        }

        #endregion

        #region Overrides

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var result = string.Empty;
            if (value is Enum && destinationType == typeof(string))
                result = Resources.ResourceManager.GetString(
                    $"{value.GetType().Name}_{value}");
            // A missing or empty resource falls through to EnumConverter, which gives the member
            // name.
            if (!string.IsNullOrEmpty(result)) return result;
            return base.ConvertTo(context, culture, value, destinationType);
        }

        #endregion
    }
}
