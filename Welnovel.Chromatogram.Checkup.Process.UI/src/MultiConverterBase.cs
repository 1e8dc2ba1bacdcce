using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    /// <summary>
    /// Base for multi-value converters that XAML can use directly as a markup extension; T is the
    /// concrete converter type and must have a parameterless constructor.
    /// </summary>
    public abstract class MultiConverterBase<T> : MarkupExtension, IMultiValueConverter
        where T : class, new()
    {
        #region Fields

        private static T _instance;

        #endregion

        #region Overridden

        /// <summary>
        /// When implemented in a derived class, returns an object that is set as the value of 
        /// the target property for this markup extension. 
        /// </summary>
        /// <param name="serviceProvider"><see cref="IServiceProvider"/></param>
        /// <returns><see cref="MarkupExtension.ProvideValue"/></returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Every use in XAML gets the same lazily created instance of T, so derived converters
            // must keep no per-binding state.
            return _instance ?? (_instance = new T());
        }

        #endregion
        #region Abstract Implementation

        public abstract object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);

        public abstract object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture);

        #endregion
    }
}
