/*
 * Shows a reference component's molar mass, or the MolarMassConverter_NotSet resource text when
 * the value is not a Component. The display is one-way and writes nothing back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    internal class MolarMassConverter : ConverterBase<MolarMassConverter>
    {
        #region Overridden Implementation

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var component = value as Welnovel.Reference.Component;

            if (component == null)
            {
                return Properties.Resources.MolarMassConverter_NotSet;
            }

            // Returns the raw molar mass, so formatting is left to the binding target.
            return component.MolarMass;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        #endregion
    }
}
