/*
 * A XAML markup extension that also acts as a value converter, turning type names into display
 * labels by removing the text "Barcode". It hands out one converter cached on the extension
 * object.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Welnovel.Chromatogram.FReport.Process.UI
{
    public class BarcodeTypeConverter : MarkupExtension, IValueConverter
    {
        private BarcodeTypeConverter _instance;

        /// <summary>
        /// The first call creates the converter and stores it in _instance, and later calls on this
        /// same extension object return that stored converter.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance ?? (_instance = new BarcodeTypeConverter());
        }

        /// <summary>
        /// Values that are not strings become null. Example: "QRBarcode" becomes "QR".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var input = value as string;
            if (!string.IsNullOrEmpty(input))
            {
                return input.Replace("Barcode", "");
            }

            return input;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
