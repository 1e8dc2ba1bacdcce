/*
 * Negates a bound number for display. The converter is one-way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Welnovel.Analytic31.UserControls
{
    /// <summary>
    /// Делает отрицательным число
    /// </summary>
    public class InvertConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed double, or the unboxing throws. For example, 5.0 becomes
            // -5.0.
            return -(double)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
