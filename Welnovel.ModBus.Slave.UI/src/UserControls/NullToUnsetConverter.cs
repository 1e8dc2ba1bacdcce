/*
 * Turns a null source value into DependencyProperty.UnsetValue, so the binding uses its
 * FallbackValue or the target's default instead of null; other values and writes back pass
 * unchanged.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Welnovel.ModBus.Slave.UI.UserControls
{
    class NullToUnsetConverter : ConverterBase<NullToUnsetConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value ?? DependencyProperty.UnsetValue;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value ;
        }
    }
}
