/*
 * Turns a numeric string into an opacity by dividing it by 300.
 */
using System;
using System.Globalization;
using System.Windows.Data;


namespace Welnovel.Panel.UI.Controls
{
    internal class OpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is parsed with the current culture, not the culture argument. For example,
            // "150" gives 0.5 and "300" gives 1.
            return double.Parse((string)(value))/300d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
