/*
 * Coerces bound values to bool in both directions with invariant culture, so text such as "True"
 * parses the same under any UI language; a null value leaves the other side untouched.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Welnovel.Panel.UI.Converters
{
    public class BoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null ? System.Convert.ToBoolean(value, CultureInfo.InvariantCulture) : Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null ? System.Convert.ToBoolean(value, CultureInfo.InvariantCulture) : Binding.DoNothing;
        }
    }
}
