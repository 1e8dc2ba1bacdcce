using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Welnovel.Panel.SimplePM3.UI.Helpers
{
    public abstract class ConverterBase<T> : MarkupExtension, IValueConverter where T : class, new()
    {
        private static T _instance;
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        /// <summary>
        /// Every XAML use of a given T shares one lazily created instance.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance ?? (_instance = new T());
        }
        /// <summary>
        /// Binding.DoNothing leaves the source unchanged unless a subclass overrides this.
        /// </summary>
        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
