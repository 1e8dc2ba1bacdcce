namespace Welnovel.Chromatogram.DriftCompensation.Process.UI
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    internal class CompensationMethodConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {           
            // True only for Average; any other method or a non-method value, including null, shows
            // unchecked.
            return value is DriftCompensationMethod && (DriftCompensationMethod)value == DriftCompensationMethod.Average;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed true maps to Average; false, null or any other value maps to BaseLine.
            return true.Equals(value) ? DriftCompensationMethod.Average : DriftCompensationMethod.BaseLine;
        }
    }
}
