/*
 * Negates a bool in both directions; a value that is not a bool, null included, becomes true in
 * Convert and ConvertBack alike.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    internal class InverseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool) || !((bool) value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool) || !((bool) value);
        }
    }
}
