/*
 * Turns a nullable test result into display text. True gives the passed resource, false gives the
 * failed resource, and null or any non-bool value gives a dash. Values are never converted back.
 */
using System;
using System.Windows.Data;
using LiquidAutosampler.Properties;

namespace LiquidAutosampler.Controls
{
    class TestResultConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Equals compares boxed values, so only a boolean true matches here.
            if (Equals(value, true))
            {
                return Resources.Test_Passed;
            }
            if (Equals(value, false))
            {
                return Resources.Test_Failed;
            }
            // Shown when no test result is available yet.
            return "-";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
