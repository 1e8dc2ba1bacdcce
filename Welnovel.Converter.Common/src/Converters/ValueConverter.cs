using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Welnovel.Converter.Common
{
    /// <summary>How ValueConverter and ValueVisibilityConverter compare the bound value with Value.</summary>
    public enum ValueConverterMode
    {
        Equal,
        NotEqual
    }

    /// <summary>
    /// True when the bound value equals Value (differs from it with Mode=NotEqual); a null string
    /// counts as empty. Setting the result back writes Value when it should then hold.
    /// </summary>
    public class ValueConverter : MarkupExtension, IValueConverter
    {
        public object Value { get; set; }

        public ValueConverterMode Mode { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        internal static bool Matches(object value, object expected, ValueConverterMode mode)
        {
            var equal = Equals(value ?? (expected is string ? string.Empty : null), expected);
            return equal == (mode == ValueConverterMode.Equal);
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Matches(value, Value, Mode);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value == (Mode == ValueConverterMode.Equal) ? Value : Binding.DoNothing;
        }
    }

    /// <summary>
    /// Visible when the bound value equals Value (differs from it with Mode=NotEqual), else collapsed.
    /// </summary>
    public class ValueVisibilityConverter : MarkupExtension, IValueConverter
    {
        public object Value { get; set; }

        public ValueConverterMode Mode { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ValueConverter.Matches(value, Value, Mode) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
