using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    /// <summary>
    /// Base for single-value converters that XAML can use directly as a markup extension, the twin of
    /// MultiConverterBase; T is the concrete converter type and must have a parameterless constructor.
    /// </summary>
    public abstract class ConverterBase<T> : MarkupExtension, IValueConverter
        where T : class, new()
    {
        private static T _instance;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance ?? (_instance = new T());
        }

        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
