/*
 * One-way converter that shows a stored value path with "; " separators replaced by " - ". For
 * example, "Well; Flow" becomes "Well - Flow", and any non-string value gives null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Welnovel.Analytic.ModBus.UI.UserControls.Providers.NaturalGas
{
    class ValuePathConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string path = value as string;
            if (path == null)
            {
                return null;
            }

            return path.Replace("; ", " - ");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Editing the displayed text never changes the stored path.
            return Binding.DoNothing;
        }
    }
}
