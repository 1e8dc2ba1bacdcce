/*
 * Turns enum values into display text taken from the assembly's resources, under the key made of
 * the enum type name, an underscore and the member name. If the value is not an enum, the target
 * is not string, or the resource is missing or empty, it falls back to the standard EnumConverter
 * conversion.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Welnovel.Panel.ServiceOperations.Helpers
{
    class ResourceEnumConverter : EnumConverter
    {
        #region Constructors and Destructors

        public ResourceEnumConverter(Type type)
            : base(type)
        {
        }

        #endregion

        #region Methods

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
                                         Type destinationType)
        {
            var resValue = string.Empty;
            if (value is Enum && destinationType == typeof (string))
            {
                // For example, ParamType.Assigned is looked up as "ParamType_Assigned". The
                // culture argument is not passed, so the ResourceManager uses the current UI
                // culture.
                resValue = Properties.Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name,
                                                                                        value.ToString()));
            }
            if (!string.IsNullOrEmpty(resValue))
            {
                return resValue;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        #endregion
    }
}
