/*
 * Makes a display name by removing "SHOW" and turning underscores into spaces.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Welnovel.Chromatogram.FReport.Process.UI.UserControls
{
    class NameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Adding string.Empty turns null into "". Example: "SHOWPeak_Area" becomes "Peak
            // Area".
            return (value + string.Empty).Replace("SHOW", string.Empty).Replace("_", " ");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
