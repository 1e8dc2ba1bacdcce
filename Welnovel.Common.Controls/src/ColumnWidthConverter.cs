/*
 * Converts a bound number into a pixel GridLength, scaled by the converter parameter and by 0.9;
 * the reverse direction is ignored.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Welnovel.Controls.Common
{
    internal class ColumnWidthConverter: IValueConverter
    {
        private static ColumnWidthConverter _instance;

        public static ColumnWidthConverter Instance { get { return _instance ?? (_instance = new ColumnWidthConverter()); } }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Value and parameter must both be boxed doubles or the casts throw; for example 200
            // and 0.5 give 90 pixels.
            return new GridLength((double)value * (double) parameter * 0.9, GridUnitType.Pixel);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
