/*
 * Inverts a boolean in both binding directions. Convert.ToBoolean also accepts strings such as
 * "True" and numbers. Null reads as false, so it yields true. ProvideValue hands every markup use
 * the one lazily created shared instance.
 */
namespace Welnovel.Msd.Tuner.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Markup;

    [ValueConversion(typeof(bool), typeof(bool))]
    class BooleanToBooleanConverter : MarkupExtension, IValueConverter
    {
        private static readonly Lazy<BooleanToBooleanConverter> Instance = new Lazy<BooleanToBooleanConverter>();

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !System.Convert.ToBoolean(value);
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !System.Convert.ToBoolean(value);
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance.Value;
        }
    }
}
