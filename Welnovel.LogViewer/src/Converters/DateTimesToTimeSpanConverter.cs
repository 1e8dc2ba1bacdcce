/*
 * Turns two date/time strings from a WPF multi-binding into the signed time between them, as text,
 * and shares one converter instance across all XAML uses.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Data;
using System.Windows.Markup;
using Welnovel.Logger;
using System.Windows;
using System.Globalization;

namespace Welnovel.LogViewer.Converters
{
    [ValueConversion(typeof(DateTime[]), typeof(string))]
    public class DateTimesToTimeSpanConverter : MarkupExtension, IMultiValueConverter
    {
        private static readonly System.Lazy<DateTimesToTimeSpanConverter> Instance = new System.Lazy<DateTimesToTimeSpanConverter>();

        object IMultiValueConverter.Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Only string inputs count; unless exactly two remain and both parse as dates,
            // Binding.DoNothing leaves the target unchanged.
            var items = values.OfType<string>().ToArray();
            DateTime time1, time2;
            if (items.Length != 2 || !DateTime.TryParse(items[0], out time1) || !DateTime.TryParse(items[1], out time2))
            {
                return Binding.DoNothing;
            }
            // The first value minus the second, e.g. 10:00:05 and 10:00:00 give 0:00:05 in
            // invariant general form, shown as +0:00:05; a negative span keeps its own minus sign
            // and zero gets no sign.
            var span = time1 - time2;
            var text = span.ToString("g", CultureInfo.InvariantCulture);
            return span > TimeSpan.Zero ? "+" + text : text;
        }

        object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Every XAML use of the markup extension gets the same lazily created converter.
            return Instance.Value;
        }
    }
}
