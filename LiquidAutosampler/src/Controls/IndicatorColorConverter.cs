/*
 * Chooses an indicator brush from the application resources by the bound value's text form. "1"
 * gives green, "2" gives red, any other value gives the neutral resource, and null gives null.
 * Values are never converted back.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace LiquidAutosampler.Controls
{
    class IndicatorColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            var result = value.ToString();
            switch (result)
            {
                case "1":
                    // TryFindResource returns null instead of throwing if the key is absent, so a
                    // missing resource leaves the indicator unset.
                    return Application.Current.TryFindResource("IndicatorGreen");
                case "2":
                    return Application.Current.TryFindResource("IndicatorRed");
                // Covers every other string, including "0", "3" or a value that only prints like a
                // number.
                default:
                    return Application.Current.TryFindResource("IndicatorNull");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
