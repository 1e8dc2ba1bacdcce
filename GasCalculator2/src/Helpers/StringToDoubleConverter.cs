/*
 * Shows a bound number as text and parses edited text back after cleaning it; null shows 0 and
 * unparseable text yields 0.
 */
using System;
using System.Globalization;
using GasCalculator2.Properties;

namespace GasCalculator2.Helpers
{
    public class StringToDoubleConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Parsing uses the current thread culture; only the output uses the binding's.
            return value == null ? (object)0 : double.Parse(value.ToString()).ToString(culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double number;
            return double.TryParse(InputValidation.NumberValidation(value.ToString(), culture), NumberStyles.Number, culture, out number) ? number : 0;
        }
    }
}
