/*
 * Maps a bool binding to Red for false and Green for true; converting back is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace UPSMonitor.ViewModels
{
    /// <summary>
    /// BatteryIsPresent to brush converter.
    /// </summary>
    internal class BoolToBrushConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing throws if the bound value is null or is not a bool.
            if (!(bool)value)
                return Brushes.Red;
            return Brushes.Green;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
