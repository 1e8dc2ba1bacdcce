/*
 * Formats a GasItem for display as its name followed by its pressure in parentheses, separated by
 * two spaces.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Welnovel.Chromatogram.Checkup.Process.Helpers;

namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    internal class GasControlConverter : ConverterBase<GasControlConverter>
    {
        #region Overridden Implementation

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var gasItem = value as GasItem;

            // A value that is not a GasItem leaves the target unchanged.
            if (gasItem == null)
                return Binding.DoNothing;

            // For example, the name Air and the pressure 300 give "Air  (300)".
            return string.Format("{0}  ({1})", gasItem.Name, gasItem.Pressure);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return UnitsConverter.TokPa((double)value);
        }

        #endregion
    }
}
