using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Welnovel.Converter.Common
{
    /// <summary>
    /// Visible for true, collapsed for false (the other way round with Invert); used as
    /// {BooleanToVisibilityConverter Invert=True}.
    /// </summary>
    public class BooleanToVisibilityConverter : MarkupExtension, IValueConverter
    {
        public bool Invert { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returns itself, so each XAML use gets its own instance with its own Invert.
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or non-bool counts as false: Collapsed, or Visible when Invert is set.
            return (value is bool && (bool)value) != Invert ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Visible maps back to true (false under Invert); Hidden counts as not visible.
            return (value is Visibility && (Visibility)value == Visibility.Visible) != Invert;
        }
    }
}
