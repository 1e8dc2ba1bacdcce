/*
 * Converts a kilopascal value for display in the unit given as a second bound value, and turns
 * edited text back into kilopascals. Convert must run first, because it records the unit that
 * ConvertBack reverses and returns.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GasCalculator2.Helpers
{
    public class PressureUnitConverter : IMultiValueConverter
    {
        /// <summary>
        /// Before any Convert this holds KPA, the enum's zero value.
        /// </summary>
        private PressureUnit _unit;
        private NumberStyles numStyle = NumberStyles.Number;


        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing unit falls back to kilopascals, which leaves the number as it is.
            _unit = values[1] != null && values[1].Equals(DependencyProperty.UnsetValue) == false
                        ? (PressureUnit)values[1]
                        : PressureUnit.KPA;
            
            if (values[0] == null || values[0].Equals(DependencyProperty.UnsetValue))
                return DependencyProperty.UnsetValue;

            double number = double.Parse(values[0].ToString());
            
            // Example: 200 kPa shows as 29.008 psi (200 × 0.145038 = 29.0076, rounded to three
            // places) or as 2 bar.
            if (_unit.Equals(PressureUnit.PSI))
                number *= 0.145038;
            else if (_unit.Equals(PressureUnit.BAR))
                number /= 100;

            return Math.Round(number, 3).ToString(culture);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            var returnValue = new object[2];

            double number;

            var convertResult = double.TryParse(value.ToString(), numStyle, culture,
                                                out number);
            if (convertResult == true)
            {
                if (_unit.Equals(PressureUnit.PSI))
                    number /= 0.145038;
                else if (_unit.Equals(PressureUnit.BAR))
                    number *= 100;
            }

            // Unparseable text goes back as an empty string, not a number.
            returnValue[0] = convertResult ? (object)number : "";
            returnValue[1] = _unit;

            return returnValue;
        }


    }

    public static class InputValidation
    {
        public static string NumberValidation(string text, CultureInfo cultureInfo)
        {
            // Keeps only digits, commas and dots, then for ru-RU or en-US turns every separator
            // into that culture's own; other cultures get the stripped text.
            var digitsRegex = new System.Text.RegularExpressions.Regex(@"[^0-9,\.]");
            text = digitsRegex.Replace(text, @"");

            if (cultureInfo.Equals(CultureInfo.CreateSpecificCulture("ru-RU")))
                text = text.Replace(".", ",");
            else if (cultureInfo.Equals(CultureInfo.CreateSpecificCulture("en-US")))
                text = text.Replace(",", ".");

			return text;
        }
    }
}
