using System;
using System.Globalization;
using System.Windows.Data;

namespace Welnovel.Converter.Common.Converters
{
    /// <summary>
    /// Shows a time interval as text (hh:mm:ss) and reads it back; text that is not an interval is
    /// not written back.
    /// </summary>
    public class TimeSpanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is TimeSpan ? ((TimeSpan)value).ToString("c", culture) : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TimeSpan result;
            return TimeSpan.TryParse(value as string, culture, out result) ? (object)result : Binding.DoNothing;
        }
    }
}
