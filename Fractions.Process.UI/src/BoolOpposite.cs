/*
 * One-way WPF value converter that negates a boolean binding value; null yields false, a non-bool
 * value throws on the cast, and ConvertBack is not supported.
 */
using System;
using System.Globalization;

namespace Fractions.Process.UI
{
    public class BoolOpposite : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && !((bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
