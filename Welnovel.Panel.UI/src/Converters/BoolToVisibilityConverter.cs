/*
 * Maps a bound bool to Visible or Collapsed, and flips the result when the converter parameter is
 * the text "invert" in any letter case.
 */
using System;
using System.Globalization;
using System.Windows;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.UI.Converters
{
    class BoolToVisibilityConverter : ConverterBase<BoolToVisibilityConverter>
    {
        public static string Invert = "invert";

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool bValue = (bool)value;
            if (string.Equals((string)parameter, Invert, StringComparison.CurrentCultureIgnoreCase))
            {
                bValue = !bValue;
            }
            // Collapsed, not Hidden, so a false value also frees the element's layout space.
            return bValue ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
