/*
 * Two-way converter that treats any positive int as true and writes a bool back as 1 or 0.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Welnovel.Panel.UI.Converters
{
    internal class IntToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            // Null passes through as null; any other non-int value fails the unboxing cast. Zero
            // and negatives give false.
            return (int)value > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The round trip is lossy: 5 becomes true and comes back as 1.
            return ((bool)value) ? 1 : 0;
        }
    }
}
