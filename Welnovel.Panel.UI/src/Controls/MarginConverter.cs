/*
 * Converts a width into a margin that shifts an element up and left by half that width.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;


namespace Welnovel.Panel.UI.Controls
{
    internal class MarginConverter:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed double or the cast throws. For example, 40 gives
            // Thickness(-20, -20, 0, 0).
            double halfwidth = (double)(value) / 2d;
            return new Thickness(-halfwidth, -halfwidth, 0d, 0d);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        
    }
}
