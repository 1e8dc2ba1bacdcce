/*
 * Value converter that negates a boolean in both directions, so a bound true shows as false and
 * back; a null or non-bool value throws in the cast.
 */
using System;
using System.Windows.Data;

namespace Welnovel.Panel.Periphery.ASCommon
{
    public class BoolToNotBool : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(bool) value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
