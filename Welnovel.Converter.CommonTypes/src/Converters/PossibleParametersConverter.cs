using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Welnovel.Converter.Common.Converters
{
    /// <summary>
    /// The values an editable combo box offers for a chromatogram parameter (instrument, document):
    /// the parameter's present value, none when it is empty.
    /// </summary>
    public class PossibleParametersConverter : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            return string.IsNullOrEmpty(text) ? new string[0] : new[] { text };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
