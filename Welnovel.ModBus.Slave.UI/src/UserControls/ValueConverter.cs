/*
 * Adapts a plain delegate to IValueConverter: Convert hands only the source value to the delegate,
 * ignoring target type, parameter and culture, and ConvertBack returns Binding.DoNothing, so edits
 * never flow back.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Welnovel.ModBus.Slave.UI.UserControls
{
    class ValueConverter : IValueConverter
    {
        private readonly Func<object, object> _converter;

        public ValueConverter(Func<object, object> converter)
        {
            _converter = converter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return  _converter.Invoke(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
