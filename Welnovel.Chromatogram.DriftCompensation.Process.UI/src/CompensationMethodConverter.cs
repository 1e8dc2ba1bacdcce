namespace Welnovel.Chromatogram.DriftCompensation.Process.UI
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    internal class CompensationMethodConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {           
            // True only for SimDist; any other method or a non-method value, including null, shows
            // unchecked.
            return value is DriftCompensationMethod && (DriftCompensationMethod)value == DriftCompensationMethod.SimDist;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed true maps to SimDist; false, null or any other value maps to Default.
            return true.Equals(value) ? DriftCompensationMethod.SimDist : DriftCompensationMethod.Default;
        }
    }
}
