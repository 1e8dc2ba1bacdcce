/*
 * Turns a bool into a WPF Visibility the opposite way round: true collapses the bound element and
 * false shows it, so an element can hide while a flag is set.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GasCalculator2
{
    public class BoolToVisOpposite : IValueConverter
    {
        public object Convert(object value, Type targetType,
                              object parameter, CultureInfo culture)
        {
            return (bool)value ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, CultureInfo culture)
        {
            return (bool)value ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
