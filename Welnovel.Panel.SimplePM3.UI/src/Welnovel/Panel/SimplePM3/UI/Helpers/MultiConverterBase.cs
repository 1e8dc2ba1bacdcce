/*
 * Base class for multi-value converters that can also be written directly in XAML as markup
 * extensions. Each subclass supplies Convert, and every use of the extension hands back one shared
 * instance of T.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Welnovel.Panel.SimplePM3.UI.Helpers
{
    public abstract class MultiConverterBase<T> : MarkupExtension, IMultiValueConverter where T : class, new()
    {
        /// <summary>
        /// Static per closed generic type, so each T gets its own cached instance, created on first
        /// use.
        /// </summary>
        private static T _instance;
        public abstract object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance ?? (_instance = new T());
        }
        /// <summary>
        /// By default, returns one Binding.DoNothing element; subclasses override this for two-way
        /// bindings.
        /// </summary>
        public virtual object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new[] { Binding.DoNothing };
        }
    }
}
