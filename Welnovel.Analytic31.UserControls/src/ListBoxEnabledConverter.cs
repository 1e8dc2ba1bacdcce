/*
 * Turns a count, and optionally a threshold, into a boolean for enabling a list box.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Welnovel.Analytic31.UserControls
{
    /// <summary>
    /// Конвертер, разрешает доступ к ListBox`у, если число пиков больше 0.
    /// [0] - число пиков
    /// </summary>
    public class ListBoxEnabledConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding.DoNothing leaves the target unchanged while values are null, unset or empty.
            if (values == null)
                return Binding.DoNothing;

            if (values.Any(a => a == DependencyProperty.UnsetValue))
            {
                return Binding.DoNothing;
            }

            if (values.Length < 1)
                return Binding.DoNothing;

            // Both values must be boxed doubles. With one value the result is count > 0, so 3
            // gives true. With a second value the test flips to count < threshold, so 3 and 5 give
            // true, and 5 and 3 give false.
            double count = (double)values[0];
            double testValue = 0;
            bool firstStyle = true;

            if (values.Length > 1)
            {
                testValue = (double)values[1];
                firstStyle = false;
            }

            return firstStyle
                ? count > testValue
                : count < testValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
