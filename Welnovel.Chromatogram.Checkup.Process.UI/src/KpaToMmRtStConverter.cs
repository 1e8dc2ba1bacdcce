/*
 * Converts a double pressure in kPa to mm Hg for display, and converts edited values back to kPa,
 * through UnitsConverter.
 */
using System;
using System.Globalization;
using System.Windows;
using Welnovel.Chromatogram.Checkup.Process.Helpers;

namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    internal class KpaToMmRtStConverter : ConverterBase<KpaToMmRtStConverter>
    {
        #region Overridden Implementation

        /// <summary>
        /// The value must be a boxed double; any other type fails the unboxing cast.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return UnitsConverter.ToMmHgSt((double) value);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return UnitsConverter.TokPa((double) value);
        }

        #endregion
    }
}
