/*
 * Turns enum values into display text by looking up a resource named after the enum type and
 * value, falling back to standard enum conversion when no such resource exists.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class EnumValueConverter : EnumConverter
    {
        public EnumValueConverter(Type type)
            : base(type)
        {
        }



        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // For GasGroup.GrUnknowns the key is "GasGroup_GrUnknowns"; GetString returns null for
            // a missing key, which lets ?? hand over to EnumConverter.
            return Properties.Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value)) ?? base.ConvertTo(context, culture, value, destinationType);

        }
    }
}
