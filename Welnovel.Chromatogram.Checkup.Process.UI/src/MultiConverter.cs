/*
 * Combines bound booleans into one result that is true only when every value is false, so false
 * and true give false, and an empty set gives true.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    class MultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any null or non-bool input leaves the target untouched.
            return values.Any(v => v == null || !(v is bool)) ? Binding.DoNothing : (!values.Cast<bool>().Any(v => v));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new bool[2].Cast<object>().ToArray();
        }
    }
}
