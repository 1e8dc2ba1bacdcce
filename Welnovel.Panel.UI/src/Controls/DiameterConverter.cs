/*
 * Value converter that scales a double size into a length proportional to a circle's
 * circumference.
 */
using System;
using System.Globalization;
using System.Windows.Data;


namespace Welnovel.Panel.UI.Controls
{
    internal class DiameterConverter:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value yields the integer 20, not a double.
            if (value == null) return 20;

            var size = (double)value;

            // The divisor is 17.5. For example, 35 gives π·35/17.5 = 2π ≈ 6.28.
            return Math.PI * size / (7d*5/2);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
