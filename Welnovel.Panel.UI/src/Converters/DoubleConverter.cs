/*
 * Converts bound values to double with invariant culture in both directions, so "1.5" parses the
 * same in every locale; null or any unconvertible value leaves the target unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Welnovel.Panel.UI.Converters
{
    public class DoubleConverter : IValueConverter
    {
        /// <summary>
        /// Конвертирование во Double.
        /// </summary>
        /// <param name="value">Значение.</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return value == null ? Binding.DoNothing : System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return Binding.DoNothing;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }
    }
}
