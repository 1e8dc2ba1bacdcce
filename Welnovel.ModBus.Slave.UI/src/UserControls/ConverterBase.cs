/*
 * Base for value converters that double as XAML markup extensions, so a converter can be written
 * inline in a binding; each concrete converter type T is created once and that single instance is
 * handed out.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Welnovel.ModBus.Slave.UI.UserControls
{
    abstract class ConverterBase<T> : MarkupExtension, IValueConverter where T : class, new()
    {
        private static T _instance;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Static fields are separate for each closed generic type, so every converter subclass
            // keeps its own cached instance, created on first use.
            return _instance ?? (_instance = new T());

        }

        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
