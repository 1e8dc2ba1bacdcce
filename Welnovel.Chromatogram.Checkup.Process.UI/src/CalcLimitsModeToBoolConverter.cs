using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    /// <summary>
    /// Whether limits are calculated (any mode but NotCalc): a bool when the parameter is true (for
    /// IsEnabled), else a Visibility.
    /// </summary>
    class CalcLimitsModeToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var calculated = value is CalcLimitsMode && (CalcLimitsMode)value != CalcLimitsMode.NotCalc;
            if (parameter is bool && (bool)parameter)
                return calculated;
            return calculated ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    /// <summary>
    /// Visible only for the HPLC limits mode.
    /// </summary>
    class HplcConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is CalcLimitsMode && (CalcLimitsMode)value == CalcLimitsMode.Hplc ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
