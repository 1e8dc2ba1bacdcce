/*
 * One-way converter for a WPF binding: display values are never pushed to the view, and edits
 * coming back map true to 1, anything else to 2.
 */
using System;
using System.Windows.Data;

namespace LiquidAutosampler.Controls
{
    class Bool2ByteConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Equals(true, value) ? 1 : 2;
        }
    }
}
