using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Browser
{
    /// <summary>
    /// Байты в строку шестнадцатеричных пар через "-" ("A1-B2-C3") и обратно.
    /// </summary>
    public class BytesToString : IValueConverter
    {
        public static BytesToString Instance { get; } = new BytesToString();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var bytes = value as byte[];
            // Anything that is not a byte array shows as null.
            return bytes == null ? null : BitConverter.ToString(bytes);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ConvertFromString(value as string);
        }

        public static byte[] ConvertFromString(string value)
        {
            // Inverse of Convert: "A1-B2" gives {0xA1, 0xB2}. A null or empty string, or any part
            // that is not a hex byte, throws instead of returning null.
            return value.Split('-').Select(pair => byte.Parse(pair, NumberStyles.HexNumber)).ToArray();
        }
    }
}
