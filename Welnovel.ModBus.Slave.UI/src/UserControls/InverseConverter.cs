/*
 * Negates a boolean in both binding directions; any value that is not a bool, null included,
 * becomes false: true gives false, false gives true, null gives false.
 */
using System;
using System.Globalization;
 

namespace Welnovel.ModBus.Slave.UI.UserControls
{
    internal class InverseConverter : ConverterBase<InverseConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && !(bool) value;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && !(bool) value;
        }
    }
}
