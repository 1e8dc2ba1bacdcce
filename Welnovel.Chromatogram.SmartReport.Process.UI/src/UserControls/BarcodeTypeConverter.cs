/*
 * Converter that removes every "Barcode" from a string, so "Code128Barcode" shows as "Code128";
 * null and empty values pass through unchanged. As a markup extension it supplies a cached
 * converter of the same name from the FReport namespace rather than itself.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace Welnovel.Chromatogram.SmartReport.Process.UI.UserControls
{
    class BarcodeTypeConverter : MarkupExtension, IValueConverter
    {
        Welnovel.Chromatogram.FReport.Process.UI.BarcodeTypeConverter _instance;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance ?? (_instance = new Welnovel.Chromatogram.FReport.Process.UI.BarcodeTypeConverter());
        }

        public object Convert(object value, Type targetType, object parameter,
                                      System.Globalization.CultureInfo culture)
        {
            var data = value as string;
            return !String.IsNullOrEmpty(data) ? data.Replace("Barcode", "") : data;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                          System.Globalization.CultureInfo culture)
        {
            // The conversion is one-way; the source value is never written back.
            return Binding.DoNothing;
        }
    }


}
