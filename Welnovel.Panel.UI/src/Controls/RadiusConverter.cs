/*
 * Converts a double into one third of its value, for example a radius from a size.
 */
using System;
using System.Globalization;
using System.Windows.Data;


namespace Welnovel.Panel.UI.Controls
{
  internal class RadiusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed double. For example, 30 gives 10.
            return (double)(value)/3d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
