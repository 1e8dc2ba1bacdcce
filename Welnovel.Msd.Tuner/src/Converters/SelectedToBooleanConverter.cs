namespace Welnovel.Msd.Tuner.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Markup;

    [ValueConversion(typeof(object), typeof(bool))]
    class SelectedToBooleanConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// One shared instance is returned for every use in XAML.
        /// </summary>
        private static readonly Lazy<SelectedToBooleanConverter> Instance = new Lazy<SelectedToBooleanConverter>();

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Value comparison, so equal but separately boxed values such as two boxed enums
            // compare true.
            return Equals(value, parameter);
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Gives the parameter when checked; unchecking leaves the bound source as it is, since
            // it already holds the newly selected value.
            return System.Convert.ToBoolean(value) ? parameter : Binding.DoNothing;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance.Value;
        }
    }
}
