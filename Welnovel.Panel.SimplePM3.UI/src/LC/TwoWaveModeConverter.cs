/*
 * Converters for a two-wave setting: one turns the stored number into a bool for a toggle and back
 * into an int, the other decides whether related controls are shown.
 */
using System;
using System.Globalization;
using System.Windows;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC
{
    class TwoWaveModeConverter : ConverterBase<TwoWaveModeConverter>
    {
        public override object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Any nonzero number becomes true, zero becomes false.
            return System.Convert.ToBoolean(value);
        }

        public override object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToInt32(value);
        }
    }

    class TwoWaveVisibilityConverter : ConverterBase<TwoWaveVisibilityConverter>
    {
        public override object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Any int value, including 0, gives Visible; a bool gives Visible only when true;
            // everything else is Collapsed.
            return value is int || value is bool && (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
