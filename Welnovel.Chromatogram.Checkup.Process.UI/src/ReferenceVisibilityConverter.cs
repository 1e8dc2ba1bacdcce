/*
 * Decides whether an element is visible from two bound values: the concentration units first and
 * the calc limits mode second.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    internal class ReferenceVisibilityConverter : MultiConverterBase<ReferenceVisibilityConverter>
    {
        #region IValueConverter Members

        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var concentrationUnits = (ConcentrationUnits)values[0];
            var calcLimitsMode = (CalcLimitsMode)values[1];

            // && binds tighter than ||. Manual mode is always Visible, and Hplc is Visible only
            // with Mg; for example, Hplc with any other unit gives Collapsed. Every other mode
            // gives Collapsed.
            return calcLimitsMode == CalcLimitsMode.Manual || calcLimitsMode == CalcLimitsMode.Hplc && concentrationUnits == ConcentrationUnits.Mg
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        /// <summary>
        /// The reverse direction writes nothing back to the sources.
        /// </summary>
        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new[] { Binding.DoNothing };
        }

        #endregion
    }
}
