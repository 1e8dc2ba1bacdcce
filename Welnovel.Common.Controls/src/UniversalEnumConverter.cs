/*
 * WPF value converter that turns enum values into display text through Enums.ConvertToString;
 * strings pass through unchanged and ConvertBack leaves the source untouched.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Welnovel.Controls.Common
{
    public class UniversalEnumConverter: IValueConverter
    {
        public string Convert(Enum value)
        {
            return Enums.ConvertToString(value);
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
                return value;

            // Null casts to a null Enum and returns null; a value that is neither a string nor an
            // enum makes the cast throw.
            return Convert((Enum)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding.DoNothing tells WPF to leave the bound source as it is.
            return Binding.DoNothing;
        }
    }
}
