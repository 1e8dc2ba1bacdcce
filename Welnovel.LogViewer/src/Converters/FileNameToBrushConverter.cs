/*
 * Gives each log file name a faint background colour taken from the hashes of its source and
 * suffix, so equal names get the same tint within a run. The colour is a frozen brush, and one
 * converter instance serves every XAML use.
 */
using System;
using System.Text;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Markup;
using Welnovel.Logger;
using System.Windows;

namespace Welnovel.LogViewer.Converters
{
    [ValueConversion(typeof(LogFileName), typeof(Brush))]
    public class FileNameToBrushConverter : MarkupExtension, IValueConverter
    {
        private static readonly System.Lazy<FileNameToBrushConverter> Instance = new System.Lazy<FileNameToBrushConverter>();

        private static int GetHash(string text)
        {
            // Null or empty parts hash to 0, so a name whose parts are both empty yields all-zero
            // bytes, a black tint.
            return !string.IsNullOrEmpty(text) ? text.GetHashCode() : 0;
        }

        private static byte B(byte b1, byte b2)
        {
            return (byte)(b1 ^ b2);
        }

        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var ln = value as LogFileName;
            if (ln == null) return DependencyProperty.UnsetValue;
            // Byte 0 of the combined hash is XORed into each of the other three to give red, green
            // and blue at alpha 32; e.g. bytes 10, 30, 50, 70 in hex give 20, 40, 60.
            var bytes = BitConverter.GetBytes(GetHash(ln.Source) ^ GetHash(ln.Suffix));
            var brush = new SolidColorBrush(Color.FromArgb(32, B(bytes[1], bytes[0]), B(bytes[2], bytes[0]), B(bytes[3], bytes[0])));
            // A frozen brush cannot be changed and can be used from any thread.
            brush.Freeze();
            return brush;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance.Value;
        }
    }
}
